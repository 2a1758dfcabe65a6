/*
 * Answer box shown in one of five result states. Unanswered shows the edge and text in white;
 * answered-unselected keeps the edge but fades edge and text to quarter alpha; each remaining
 * state hides the edge, shows exactly one of the three marker objects and keeps the text white.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriviaAnswerController : ButtonAnimation 
{
	public const int STATE_UNANSWERED = 0;
	public const int STATE_ANSWERED_UNSELECTED = 1;
	public const int STATE_ANSWERED_CORRECT = 2;
	public const int STATE_ANSWERED_INCORRECT = 3;
	public const int STATE_ANSWERED_CORRECT_NOT_SELECTED = 4;
	
	private Color COLOR_ACTIVE = Color.white;
	private Color COLOR_INACTIVE = new Color(1.0f, 1.0f, 1.0f, 0.25f);

	public Image boxEdge;
	public Text answerText;
	public GameObject correctSelection;
	public GameObject incorrectSelection;
	public GameObject correctNotSelected;

	/// <summary>
	/// Only sets the label; the visual state comes from SetState.
	/// </summary>
	public void SetAnswer(string answer)
	{
		answerText.text = answer;
	}
	
		
	public void SetState(int newState)
	{
		// State codes are the STATE_ constants above; any other value leaves every object as it
		// was.
		switch (newState)
		{
			case STATE_UNANSWERED:
				boxEdge.gameObject.SetActive(true);
				correctSelection.SetActive(false);
				incorrectSelection.SetActive(false);
				correctNotSelected.SetActive(false);
				
				boxEdge.color = COLOR_ACTIVE;
				answerText.color = COLOR_ACTIVE;
				break;
			case STATE_ANSWERED_UNSELECTED:
				boxEdge.gameObject.SetActive(true);
				correctSelection.SetActive(false);
				incorrectSelection.SetActive(false);
				correctNotSelected.SetActive(false);
				
				boxEdge.color = COLOR_INACTIVE;
				answerText.color = COLOR_INACTIVE;
				break;
			case STATE_ANSWERED_CORRECT:
				// The marker states don't reset boxEdge.color, so a faded edge stays faded until
				// STATE_UNANSWERED sets it white again.
				boxEdge.gameObject.SetActive(false);
				correctSelection.SetActive(true);
				incorrectSelection.SetActive(false);
				correctNotSelected.SetActive(false);
				
				answerText.color = COLOR_ACTIVE;
				break;
			case STATE_ANSWERED_INCORRECT:
				boxEdge.gameObject.SetActive(false);
				correctSelection.SetActive(false);
				incorrectSelection.SetActive(true);
				correctNotSelected.SetActive(false);
				
				answerText.color = COLOR_ACTIVE;
				break;
			case STATE_ANSWERED_CORRECT_NOT_SELECTED:
				boxEdge.gameObject.SetActive(false);
				correctSelection.SetActive(false);
				incorrectSelection.SetActive(false);
				correctNotSelected.SetActive(true);
				
				answerText.color = COLOR_ACTIVE;
				break;
		}
	}
}
