/*
 * A draggable card in the ordering pad, holding its label text and the InitialIndex that
 * identifies it wherever it currently sits.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderItem : TransformableObject
{
	public GameObject successObject;
	public Text itemTextObject;

	private string itemText;
	private int initialIndex;

	private Image itemBox;
	private Color SHOW_COLOR = Color.white;
	private Color HIDE_COLOR = new Color(1f, 1f, 1f, 0f);

	public string ItemText
	{
		get { return itemText; }
		set { SetItemText(value); }
	}

	public int InitialIndex
	{
		get { return initialIndex; }
		set { initialIndex = value; }
	}

	public OrderPadController orderPadController;

	protected override void Start()
	{
		// Its starting position becomes the move target, so MoveToTarget returns it here until a
		// new TargetLocation is set.
		targetLocation = transform.position;
		itemBox = gameObject.GetComponent<Image>();
	}

	public void SetItemText(string newText)
	{
		itemText = newText;
		itemTextObject.text = itemText;
	}

	public void SetSuccessObject(bool isOn)
	{
		successObject.SetActive(isOn);
	}

	public void ShowBox(bool shouldShowBox)
	{
		// Hiding only zeroes the alpha; the object stays active.
		itemBox.color = shouldShowBox ? SHOW_COLOR : HIDE_COLOR;
	}
}
