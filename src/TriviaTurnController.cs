/*
 * Runs one trivia turn: UpdateCard reads the turn's current card and shows either a true/false
 * pair or four multiple-choice buttons, all reset to unanswered. A player pick goes through one of
 * the Select methods, which close the canSelect gate, record success or skip on the turn, play a
 * sound and mark the buttons. The WaitToUpdate coroutine then waits timeToShowAnswer seconds,
 * loads the next card and reopens the gate. EnableTask and DisableTask set the same gate from
 * outside, and UpdateResultsPanel writes the correct and incorrect counts at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TriviaTurnController : BaseTurnController
{

    public TriviaAnswerController answer1;
    public TriviaAnswerController answer2;
    public TriviaAnswerController answer3;
    public TriviaAnswerController answer4;

    public TriviaAnswerController answerTrue;
    public TriviaAnswerController answerFalse;

    public Text question;

    public Text resultsMissedSummary;

    /// <summary>
    /// Holds the four multiple-choice buttons at indexes 0 to 3 for option numbers 1 to 4; it is
    /// filled in Start, so ShowMultipleChoiceAnswers needs Start to have run.
    /// </summary>
    private List<TriviaAnswerController> answers = new List<TriviaAnswerController>();
    /// <summary>
    /// Starts false; only EnableTask and WaitToUpdate set it to true, so no answer counts until one
    /// of them runs.
    /// </summary>
    private bool canSelect;
    /// <summary>
    /// Seconds the marked answers stay visible before the next card is loaded.
    /// </summary>
    private float timeToShowAnswer = 1f;	

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        answers.Add(answer1);
        answers.Add(answer2);
        answers.Add(answer3);
        answers.Add(answer4);

    }

    public override void UpdateCard()
    {
        currentCard = turn.CurrentCard;

        question.text = currentCard.Question;

        // Only this exact type string selects the true/false layout; every other type is cast to
        // the multiple-choice card class.
        if (currentCard.Type == "know-it-boolean")
        {
            answerTrue.gameObject.SetActive(true);
            answerFalse.gameObject.SetActive(true);
            
            answerTrue.SetState(TriviaAnswerController.STATE_UNANSWERED);
            answerFalse.SetState(TriviaAnswerController.STATE_UNANSWERED);
            
            answer1.gameObject.SetActive(false);
            answer2.gameObject.SetActive(false);
            answer3.gameObject.SetActive(false);
            answer4.gameObject.SetActive(false);
        }
        else
        {
            FaceOffCardKnowItMultiple multipleCard = (FaceOffCardKnowItMultiple)currentCard;

            answerTrue.gameObject.SetActive(false);
            answerFalse.gameObject.SetActive(false);

            answer1.gameObject.SetActive(true);
            answer2.gameObject.SetActive(true);
            answer3.gameObject.SetActive(true);
            answer4.gameObject.SetActive(true);
            
            answer1.SetState(TriviaAnswerController.STATE_UNANSWERED);
            answer2.SetState(TriviaAnswerController.STATE_UNANSWERED);
            answer3.SetState(TriviaAnswerController.STATE_UNANSWERED);
            answer4.SetState(TriviaAnswerController.STATE_UNANSWERED);

            // Answer options are numbered from 1, matching the 1-based indexes that IsIndexCorrect
            // and CorrectIndex use.
            answer1.SetAnswer(multipleCard.GetAnswerOption(1));
            answer2.SetAnswer(multipleCard.GetAnswerOption(2));
            answer3.SetAnswer(multipleCard.GetAnswerOption(3));
            answer4.SetAnswer(multipleCard.GetAnswerOption(4));
        }

    }

	public void SelectBooleanAnswer(bool response)
	{
		if (!canSelect)
		{
			return;
		}
		
		// Closed before scoring so that a second tap during the reveal delay returns early and
		// can't score the same card twice.
		canSelect = false;
		
		if (((FaceOffCardKnowItBoolean)currentCard).IsAnswerCorrect(response))
		{
			turn.CardSuccess();		
			SoundUtil.Instance.PlaySound(audioSource, "cling", 1f);
		}
		else
		{
			// A wrong answer is recorded as a skip, which the results panel later counts through
			// FailedParts.
			turn.CardSkip();
			SoundUtil.Instance.PlaySound(audioSource, "error", 1f);
		}
		
		ShowBooleanAnswers(((FaceOffCardKnowItBoolean)currentCard).AnswerBoolean, response);
		
		StartCoroutine(WaitToUpdate(timeToShowAnswer));
	}
	
	public void SelectMultipleChoiceAnswer(int responseIndex)
	{
		if (!canSelect)
		{
			return;
		}
		
		canSelect = false;
		
		if (((FaceOffCardKnowItMultiple)currentCard).IsIndexCorrect(responseIndex))
		{
			turn.CardSuccess();
			SoundUtil.Instance.PlaySound(audioSource, "cling", 1f);
		}
		else
		{
			turn.CardSkip();
			SoundUtil.Instance.PlaySound(audioSource, "error", 1f);
		}
		
		ShowMultipleChoiceAnswers(((FaceOffCardKnowItMultiple)currentCard).CorrectIndex, responseIndex);
		
		StartCoroutine(WaitToUpdate(timeToShowAnswer));
	}
	
	/// <summary>
	/// Covers all four pairs of correct answer and response: with correct true and response false,
	/// True shows correct-not-selected and False shows incorrect.
	/// </summary>
	public void ShowBooleanAnswers(bool correctAnswer, bool response)
	{

		if (correctAnswer == response)
		{
			if (correctAnswer)
			{
				answerTrue.SetState(TriviaAnswerController.STATE_ANSWERED_CORRECT);
				answerFalse.SetState(TriviaAnswerController.STATE_ANSWERED_UNSELECTED);
			}
			else
			{
				answerTrue.SetState(TriviaAnswerController.STATE_ANSWERED_UNSELECTED);
				answerFalse.SetState(TriviaAnswerController.STATE_ANSWERED_CORRECT);
			}
		}
		else
		{
			if (correctAnswer)
			{
				answerTrue.SetState(TriviaAnswerController.STATE_ANSWERED_CORRECT_NOT_SELECTED);
				answerFalse.SetState(TriviaAnswerController.STATE_ANSWERED_INCORRECT);
			}
			else
			{
				answerTrue.SetState(TriviaAnswerController.STATE_ANSWERED_INCORRECT);
				answerFalse.SetState(TriviaAnswerController.STATE_ANSWERED_CORRECT_NOT_SELECTED);
			}
		}
	}


	public void ShowMultipleChoiceAnswers(int correctIndex, int responseIndex)
	{

		// Loops over option numbers 1 to 4; with correctIndex 2 and responseIndex 3, button 2
		// shows correct-not-selected, button 3 shows incorrect, and buttons 1 and 4 show
		// unselected.
		for (int answerIndex = 1; answerIndex <= 4; answerIndex++)
		{
			TriviaAnswerController answerController = answers[answerIndex - 1];

			if ((answerIndex == correctIndex) && (answerIndex == responseIndex))
			{
				answerController.SetState(TriviaAnswerController.STATE_ANSWERED_CORRECT);
			}
			else if (answerIndex == correctIndex)
			{
				answerController.SetState(TriviaAnswerController.STATE_ANSWERED_CORRECT_NOT_SELECTED);
			}
			else if (answerIndex == responseIndex)
			{
				answerController.SetState(TriviaAnswerController.STATE_ANSWERED_INCORRECT);
			}
			else
			{
				answerController.SetState(TriviaAnswerController.STATE_ANSWERED_UNSELECTED);
			}
		}
	}

	public IEnumerator WaitToUpdate(float time)
	{
		yield return new WaitForSeconds(time); 

		// The next card is shown before selection reopens, so a tap can't land on the card that
		// was just answered.
		UpdateCard();
		canSelect = true;
	}

	protected override void UpdateResultsPanel()
	{

		base.UpdateResultsPanel();

		string result;

		// Only a count of exactly 1 uses the singular word; 0 and larger counts use the plural.
		if (turn.SuccessfulParts == 1)
		{
			result = string.Format("Correctly answered {0} question", turn.SuccessfulParts);
		}
		else
		{
			result = string.Format("Correctly answered {0} questions", turn.SuccessfulParts);
		}

		resultsSummary.text = result;

		string resultMissed;

		if (turn.FailedParts == 1)
		{
			resultMissed = string.Format("Incorrectly answered {0} question", turn.FailedParts);
		}
		else
		{
			resultMissed = string.Format("Incorrectly answered {0} questions", turn.FailedParts);
		}
		
		resultsMissedSummary.text = resultMissed;
	}

    public override void DisableTask()
    {
        canSelect = false;
    }

    public override void EnableTask()
    {
        canSelect = true;
    }



}
