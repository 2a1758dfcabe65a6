/*
 * Shrinks a UI button while pressed and restores it on release, and dims its icon and label when
 * disabled; pressing only shrinks it if the same object has a Button that is interactable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.UI;

public class ButtonAnimation : MonoBehaviour
{
	public Image icon;
	public Text words;
	public Animator animator;
	private Button button;
	public float pressedScale = 0.95f;
	public float unpressedScale = 1.0f;

	private Color ENABLED_COLOR = Color.white;
	/// <summary>
	/// Same white as the enabled colour, but at quarter opacity.
	/// </summary>
	private Color DISABLED_COLOR = new Color (1, 1, 1, 0.25f);

	// Use this for initialization
	void Start ()
	{
		this.button = this.gameObject.GetComponent<Button> ();
	}

	public void OnPressed ()
	{
		if (button != null && button.interactable) {
			Vector3 newScale = new Vector3 (pressedScale, pressedScale, pressedScale);
			gameObject.transform.localScale = newScale;
		}
	}

	public void OnReleased ()
	{
		// Release restores the scale without checking interactable, so a button disabled mid-press
		// does not stay shrunk.
		Vector3 newScale = new Vector3 (unpressedScale, unpressedScale, unpressedScale);
		gameObject.transform.localScale = newScale;
	}

	public void SetEnabledColors (bool isEnabled)
	{
		Color enableColor = isEnabled ? ENABLED_COLOR : DISABLED_COLOR;
		if (icon != null) {
			icon.color = enableColor;
		}
		if (words != null) {
			words.color = enableColor;
		}
		if (animator != null) {
			animator.enabled = isEnabled;
		}
	}
}
