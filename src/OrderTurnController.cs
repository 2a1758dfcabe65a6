/*
 * Runs an ordering turn. UpdateCard loads a card's question and four options into the answer
 * items, tagging each with its option number, and has the pad shuffle them. AttemptAnswer checks
 * the order last stored by SetItemOrder against the card, scoring and loading the next card on
 * success. GiveUp shows the correct order, locks drawing and, after timeToShowAnswer, skips the
 * card.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class OrderTurnController : BaseTurnController
{
	public OrderItem answer1;
	public OrderItem answer2;
	public OrderItem answer3;
	public OrderItem answer4;
	public Text question;
	
	public OrderPadController orderPadController;
	public OrderAnswer orderAnswer;
	
	private bool canSelect;
	
	private float timeToShowAnswer = 1.0f;
	
	/// <summary>
	/// Option numbers in displayed order; SetItemOrder stores the caller's list itself, not a copy.
	/// </summary>
	private List<int> currentOrder = new List<int>();

	protected override void Start()
	{
		base.Start ();
		canSelect = true;
		currentOrder.Clear();
		
		// Default order 1,2,3,4 uses the same numbering as the InitialIndex values set in
		// UpdateCard.
		for (int i = 1; i <= 4; i++)
		{
			currentOrder.Add(i);
		}
	}
	
	public override void UpdateCard()
	{
		Debug.Log ("UpdateCard");
		currentCard = turn.CurrentCard;
		// The current card must be a FaceOffCardOrderIt, or this cast throws.
		FaceOffCardOrderIt card = (FaceOffCardOrderIt)currentCard;
		question.text = currentCard.Question;
		answer1.SetItemText( card.GetAnswerOption(1) );
		answer1.InitialIndex = 1;
		
		answer2.SetItemText( card.GetAnswerOption(2) );
		answer2.InitialIndex = 2;
		
		answer3.SetItemText( card.GetAnswerOption(3) );
		answer3.InitialIndex = 3;
		
		answer4.SetItemText( card.GetAnswerOption(4) );
		answer4.InitialIndex = 4;
		
		// Shuffling after assigning texts makes the displayed order differ from the option
		// numbers.
		orderPadController.ShuffleItems();
	}
	
	public void AttemptAnswer()
	{
		if (!canSelect) return;
		
		// The lock holds only for this check; it is lifted at the end either way, so a wrong
		// answer can be retried at once.
		canSelect = false;

		
		string results = "Current order is: ";
		foreach(int i in currentOrder)
		{
			results += i + " ";
		}
		Debug.Log(results);
		
		if ( ( (FaceOffCardOrderIt)currentCard ).IsOrderCorrect(currentOrder) )
		{
			turn.CardSuccess();
			SoundUtil.Instance.PlaySound(audioSource, "cling", 1);
			orderAnswer.ShowCorrectResult();
			UpdateCard();
		}
		else
		{
			SoundUtil.Instance.PlaySound(audioSource, "error", 1);
			orderAnswer.ShowIncorrectResult();
		}
		
		canSelect = true;
	}
	
	public void GiveUp()
	{
		// Drawing stays off while the correct order is shown and is turned back on in ShowAnswer
		// after the delay.
		orderPadController.SetCanDraw(false);
		orderPadController.ShowCorrectOrder( ((FaceOffCardOrderIt)currentCard).CorrectOrder );
		orderAnswer.ShowSkippedResult();
		StartCoroutine( ShowAnswer(timeToShowAnswer) );
	}
	
	public IEnumerator ShowAnswer(float time)
	{
		yield return new WaitForSeconds(time);

		CardSkip();
		orderPadController.SetCanDraw(true);
	}
	
	public IEnumerator WaitToUpdate(float time)
	{
		yield return new WaitForSeconds(time);
		UpdateCard();
		canSelect = true;
	}
	
	protected override void UpdateResultsPanel()
	{
		resultsScore.text = string.Format("{0}", turn.RawScore);
		// FailedParts is labelled as skipped cards here.
		resultsSummary.text = string.Format("{0} Correct Answers\n{1} Skipped", turn.SuccessfulParts, turn.FailedParts);
	}
	
	public void SetItemOrder(List<int> newOrder)
	{
		currentOrder = newOrder;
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
