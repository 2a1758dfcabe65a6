/*
 * Shows one of three result banners for an ordering turn: correct, incorrect or skipped. Each Show
 * method activates the object, sets localized text and an icon, then fires the animator's
 * showResult trigger, while Hide just deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderAnswer : MonoBehaviour 
{
	public Image resultImage;
	public Text resultText;

	private Sprite correctSprite;
	private Sprite incorrectSprite;

	private Animator animator;
	
	void Awake()
	{
		correctSprite = Resources.Load<Sprite>("Sprites/Icons/UI_icons/SOLID_STAR");
		incorrectSprite = Resources.Load<Sprite>("Sprites/Icons/UI_icons/cancel");

		animator = gameObject.GetComponent<Animator>();

		// Starts hidden once the sprites and the animator are cached, so it appears only through a
		// Show call.
		gameObject.SetActive(false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowCorrectResult()
	{
		gameObject.SetActive(true);
		resultText.text = StringUtil.Instance.GetString("order-it_correct_result");
		resultImage.sprite = correctSprite;
		animator.SetTrigger("showResult");
	}

	public void ShowIncorrectResult()
	{
		gameObject.SetActive(true);
		resultText.text = StringUtil.Instance.GetString("order-it_incorrect_result");
		resultImage.sprite = incorrectSprite;
		animator.SetTrigger("showResult");
	}

	public void ShowSkippedResult()
	{
		gameObject.SetActive(true);
		resultText.text = StringUtil.Instance.GetString("order-it_skipped_result");
		resultImage.sprite = incorrectSprite;
		animator.SetTrigger("showResult");
	}
}
