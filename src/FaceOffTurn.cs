/*
 * Tracks one turn between a selecting team and an acting team: the card in play, the turn state
 * and the score. SetInitialCard must come first; it copies the point values from the card, and
 * later cards are drawn from the game singleton using the initial card's type. During play the
 * outcome methods add to rawScore and record cards, then CompleteTask or CompleteTimedTask fixes
 * the final score, moves to the result state and merges statistics into the game's collector.
 * GetTeamHoldingDevice uses state and card type to say which team has the device.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FaceOffTurn
{
	public const string CARD_STATUS_SUCCESSFUL = "success";
	public const string CARD_STATUS_SKIPPED = "skipped";
	public const string CARD_STATUS_INCOMPLETE = "incomplete";
	private FaceOffTeam selectTeam;
	private FaceOffTeam actionTeam;
	private int scoreMultiplier = 1;
	/// <summary>
	/// Holds a TURN_STATE_ constant; here only ShowWord, Pause, StartTask and the two completion
	/// methods change it.
	/// </summary>
	private int state = TURN_STATE_SELECT_CATEGORY;
	private int successPts;
	private int failPts;
	private int incompletePts;
	protected int secRemainingPerPoint;
	private int successfulParts;
	private int failedParts;
	private int totalTaskTime;
	private FaceOffCard initialCard;
	private FaceOffCard currentCard;
	private List<TaskCard> attemptedCards = new List<TaskCard> ();
	private int rawScore;
	private int totalScore;
	/// <summary>
	/// One flag per pick on a list-it card, filled by SetInitialCard and flipped by
	/// TogglePickSelected.
	/// </summary>
	private List<bool> pickStates = new List<bool> ();


	public const int TURN_STATE_SELECT_CATEGORY = 0;
	public const int TURN_STATE_INITIAL_INSTRUCTIONS = 1;
	public const int TURN_STATE_RUNNING = 2;
	public const int TURN_STATE_PAUSED = 3;
	public const int TURN_STATE_RESULT = 4;
	public const int TURN_STATE_COMPLETE = 5;
	public const int TURN_STATE_SHOW_WORD = 6;

	public FaceOffTurn (FaceOffTeam selectTeam, FaceOffTeam actionTeam)
	{
		this.selectTeam = selectTeam;
		this.actionTeam = actionTeam;
		this.state = TURN_STATE_SELECT_CATEGORY;
	}

	public FaceOffTeam SelectTeam {
		get {
			return this.selectTeam;
		}
	}

	public FaceOffTeam ActionTeam {
		get {
			return this.actionTeam;
		}
	}

	public int State {
		get {
			return state;
		}
	}

	public int SuccessPts {
		get {
			return successPts;
		}
	}

	public int FailPts {
		get {
			return failPts;
		}
	}

	public int IncompletePts {
		get {
			return incompletePts;
		}
	}

	public int SecRemainingPerPoint {
		get {
			return secRemainingPerPoint;
		}
	}

	public int ScoreMultiplier {
		get {
			return this.scoreMultiplier;
		}
	}

	public List<TaskCard> AttemptedCards {
		get {
			return attemptedCards;
		}
	}

	public int SuccessfulParts {
		get {
			return successfulParts;
		}
	}

	public int FailedParts {
		get {
			return failedParts;
		}
		set {
			failedParts = value;
		}
	}

	public int TotalTaskTime {
		get {
			return totalTaskTime;
		}
	}

	public FaceOffCard InitialCard {
		get {
			return initialCard;
		}
	}

	public FaceOffCard CurrentCard {
		get {
			return currentCard;
		}
	}

	public int RawScore {
		get {
			return rawScore;
		}
	}

	public int TotalScore {
		get {
			return totalScore;
		}
	}

	public void SetInitialCard (FaceOffCard card)
	{
		this.initialCard = card;

		this.currentCard = card;

		// Task time comes from the game default, not from the card.
		totalTaskTime = FaceOffGame.Instance.GetDefaultTaskTime ();
		successPts = card.SuccessPts;
		failPts = card.FailPts;
		incompletePts = card.IncompletePoints;
		secRemainingPerPoint = card.SecRemainingPerPoint;
		scoreMultiplier = 1;

		// Only list-it cards need per-pick flags; other types add nothing here.
		switch (initialCard.Type) {
		case "list-it":
			FaceOffCardListIt listIt = (FaceOffCardListIt)initialCard;
			for (int i = 0; i < listIt.Picks.Count; ++i) {
				pickStates.Add (false);
			}
			break;
		}
	}
		

	public void DrawCard ()
	{
		// Asks the game for a replacement card of the initial card's type.
		currentCard = FaceOffGame.Instance.DrawCard (initialCard.Type);
	}

	public void ShowWord()
	{
		state = TURN_STATE_SHOW_WORD;
	}

	public void Pause ()
	{
		state = TURN_STATE_PAUSED;
	}

	public void StartTask ()
	{
		state = TURN_STATE_RUNNING;
	}

	public void CardSuccess ()
	{
		// Each success adds successPts and records the card before a new one is drawn, so
		// attemptedCards stays in play order.
		rawScore += successPts;
		successfulParts++;

		// keep track of how each card was handled
		TaskCard card = new TaskCard ();
		card.card = currentCard;
		card.cardStatus = CARD_STATUS_SUCCESSFUL;
		attemptedCards.Add (card);

		DrawCard ();
	}

	public void CardSkip ()
	{
		rawScore += failPts;
		failedParts++;

		// keep track of how each card was handled
		TaskCard card = new TaskCard ();
		card.card = currentCard;
		card.cardStatus = CARD_STATUS_SKIPPED;
		attemptedCards.Add (card);

		DrawCard ();
	}

	public void CompleteTask ()
	{
		// The card still showing adds incompletePts; the sum is clamped at zero before the
		// multiplier, so raw -2 gives 0, while raw 3 at multiplier 1 gives 3.
		rawScore += incompletePts;
		rawScore = rawScore < 0 ? 0 : rawScore;
		totalScore = rawScore * scoreMultiplier;

		state = TURN_STATE_RESULT;

		// keep track of how the task ended, so cards currently drawn are incomplete
		TaskCard card = new TaskCard ();
		card.card = currentCard;
		card.cardStatus = CARD_STATUS_INCOMPLETE;
		attemptedCards.Add (card);

		// capture type level, non-timed stats
		FaceOffStatistics.TypeStats typeStats = new FaceOffStatistics.TypeStats (initialCard.Type, 1, successfulParts, failedParts, 0, rawScore);
		FaceOffGame.Instance.statistics.MergeTypeStats (typeStats);

		// capture individual card stats
		foreach (var attempt in attemptedCards) {
			// skip the last card drawn
			if (attempt.cardStatus == CARD_STATUS_INCOMPLETE) {
				continue;
			}
			FaceOffCard attemptedCard = attempt.card;
			// Each success or skip becomes its own one-attempt card record, scored with the turn's
			// success or fail points.
			FaceOffStatistics.CardStats cardStats = new FaceOffStatistics.CardStats (attemptedCard.CardId, attemptedCard.Type, 1, (attempt.cardStatus == CARD_STATUS_SUCCESSFUL ? 1 : 0), 0, attempt.cardStatus == CARD_STATUS_SUCCESSFUL ? SuccessPts : FailPts);
			FaceOffGame.Instance.statistics.MergeCardStats (cardStats);
		}
	}

	public void CompleteTimedTask (int remainingTime)
	{
		// Integer division: with secRemainingPerPoint 10, 25 seconds left gives 25 / 10 + 1 = 3,
		// and 0 seconds gives 1.
		rawScore = remainingTime / secRemainingPerPoint + 1; //at least one point awarded
		totalScore = rawScore * scoreMultiplier;

		state = TURN_STATE_RESULT;

		// capture type level, timed stats
		FaceOffStatistics.TypeStats typeStats = new FaceOffStatistics.TypeStats (initialCard.Type, 1, remainingTime > 0 ? 1 : 0, remainingTime > 0 ? 0 : 1, remainingTime, rawScore);
		FaceOffGame.Instance.statistics.MergeTypeStats (typeStats);

		// capture card level, timed stats
		FaceOffStatistics.CardStats cardStats = new FaceOffStatistics.CardStats (currentCard.CardId, currentCard.Type, 1, remainingTime > 0 ? 1 : 0, remainingTime, rawScore);
		FaceOffGame.Instance.statistics.MergeCardStats (cardStats);
	}

	public int GetCurrentTimedScore (int remainingTime)
	{
		// Same formula as CompleteTimedTask, for showing a live score without changing state.
		return remainingTime / secRemainingPerPoint + 1; //at least one point awarded
	}

	public bool TogglePickSelected (int index)
	{
		// Selecting a pick adds successPts and deselecting takes it off, so toggling twice leaves
		// rawScore unchanged.
		pickStates [index] = !pickStates [index];
		if (pickStates [index]) {
			rawScore += successPts;
		} else {
			rawScore -= successPts;
		}

		return pickStates [index];
	}

	public void PartSuccess ()
	{
		successfulParts++;
		rawScore += successPts;
	}

	public void UndoPartSuccess ()
	{
		successfulParts--;
		rawScore -= successPts;
	}

	public void PartFail ()
	{
		failedParts++;
		rawScore += failPts;
	}
		
	public FaceOffTeam GetTeamHoldingDevice ()
	{
		// In rounds mode the select team holds the device only while a list-it card is running;
		// other modes use the per-state table below, which also gives the select team the category
		// choice and initial instructions.
		if (FaceOffGame.Instance.Type == "rounds") {
			// in round mode, only the action team is handling the device during the game, unless they are drawing a
			// "list-it" card, which means they're giving instructions to the select team
			if (state == TURN_STATE_RUNNING && currentCard.Type == "list-it") {
				return this.selectTeam;
			} else {
				return this.actionTeam;
			}
		} else {
			// in classic mode, certain times the select team holds the device
			if (state == TURN_STATE_SELECT_CATEGORY) {
				return this.selectTeam;
			} else if (state == TURN_STATE_INITIAL_INSTRUCTIONS) {
				return this.selectTeam;
			} else if (state == TURN_STATE_RUNNING) {
				if (currentCard.Type == "list-it") {
					return selectTeam;
				} else {
					return actionTeam;
				}
			} else if (state == TURN_STATE_PAUSED) {
				return actionTeam;
			} else if (state == TURN_STATE_RESULT) {
				return actionTeam;
			} else if (state == TURN_STATE_COMPLETE) {
				return actionTeam;
			} else if (state == TURN_STATE_SHOW_WORD) {
				return actionTeam;
			}
		}
		// Reached only in non-rounds mode when state is not one of the TURN_STATE_ values.
		return null;
	}

	public Sprite GetGameIcon ()
	{
		string imagePath;
		// Chosen by the current card's type; any unlisted type gets the trivia icon.
		switch (currentCard.Type) {
		case "list-it":
			imagePath = "Sprites/Icons/Game_icons/CATEGORY_PICKER";
			break;
		case "act-it":
			imagePath = "Sprites/Icons/Game_icons/CHARADES";
			break;
		case "guess-it":
			imagePath = "Sprites/Icons/Game_icons/CLUE_GIVER";
			break;
		case "draw-it":
			imagePath = "Sprites/Icons/Game_icons/DRAWING";
			break;
		case "match-it":
			imagePath = "Sprites/Icons/Game_icons/MEMORY";
			break;
		case "order-it":
			imagePath = "Sprites/Icons/Game_icons/ORDER";
			break;
		case "perform-it":
			imagePath = "Sprites/Icons/Game_icons/REVERSE_CHARADES";
			break;
		case "build-it":
			imagePath = "Sprites/Icons/Game_icons/TANAGRAM";
			break;
		default:
			imagePath = "Sprites/Icons/Game_icons/TRIVIA";
			break;
		}
 
		return Resources.Load<Sprite> (imagePath);
	}

	/// <summary>
	/// Pairs a card with how it ended, one of the CARD_STATUS_ strings.
	/// </summary>
	[System.Serializable]
	public struct TaskCard
	{
		public FaceOffCard card;
		public string cardStatus;
	}
}
