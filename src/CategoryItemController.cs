/*
 * One item in a category list: clicks are passed to the turn controller, and Select and Deselect
 * swap the empty box image for the check image and back.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryItemController : MonoBehaviour
{

	public CategoryPickerTurnController taskController;
	public GameObject boxImage;
	public GameObject correctImage;
	private string itemName;
	private int itemIndex;
	private bool isSelected;

	public int ItemIndex {
		get {
			return itemIndex;
		}
		set {
			itemIndex = value;
		}
	}

	public bool IsSelected {
		get {
			return isSelected;
		}
	}

	// Use this for initialization
	void Start ()
	{
		boxImage.SetActive (true);
		correctImage.SetActive (false);
	}

	public void ItemClicked ()
	{
		taskController.SelectItem (this);
	}


	public void Select ()
	{
		// Repeat calls return early, so callers can call Select or Deselect without checking state
		// first.
		if (isSelected) {
			return;
		}
		isSelected = true;
		boxImage.SetActive (false);
		correctImage.SetActive (true);
	}

	public void Deselect ()
	{
		if (!isSelected) {
			return;
		}
		isSelected = false;
		boxImage.SetActive (true);
		correctImage.SetActive (false);
	}
}
