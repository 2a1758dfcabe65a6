/*
 * Shows a yes/no overlay filled in by Setup that reports the answer to the PromptResponseInterface
 * passed there and then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromptInterface : MonoBehaviour
{
	public Image promptImage;
	public Image backgroundImage;

	public Text promptTitle;
	public Text promptText;
	public Text yesText, noText;

	private PromptResponseInterface responseInterface;

	public void Setup(PromptResponseInterface response, Sprite backgroundSprite, Sprite promptSprite, string title, string prompt, string yes, string no)
	{
		responseInterface = response;
		
		backgroundImage.sprite = backgroundSprite;
		promptImage.sprite = promptSprite;
		
		promptTitle.text = title;
		promptText.text = prompt;
		yesText.text = yes;
		
		// An empty no label hides the object holding noText, leaving only the yes choice.
		if(no != string.Empty)
		{
			noText.text = no;
		}
		else
		{
			noText.gameObject.transform.parent.gameObject.SetActive(false);
		}
	}
	
	public void OnYesPressed()
	{
		responseInterface.PromptResponse(true);
		Destroy(gameObject);
	}
	
	public void OnNoPresseed()
	{
		responseInterface.PromptResponse(false);
		Destroy(gameObject);
	}
	
	
}
