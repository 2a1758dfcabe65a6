/*
 * Collects per-card and per-card-type play statistics and serialises them to JSON with SimpleJSON.
 * Turns pass in one-attempt records through MergeCardStats and MergeTypeStats, which fold them
 * into running averages keyed by card id or by card type. IsStatisticToSend reports whether
 * anything has been gathered, GetJson builds the payload, and ClearStats empties both tables.
 */
using System.Collections.Generic;
using SimpleJSON;

public class FaceOffStatistics
{
	/// <summary>
	/// Values are structs, so any update must be written back into the dictionary.
	/// </summary>
	public Dictionary<int, CardStats> cardStatistics = new Dictionary<int, CardStats>();
	public Dictionary<string, TypeStats> typeStatistics = new Dictionary<string, TypeStats>();

	public FaceOffStatistics ()
	{
	}

	public void ClearStats ()
	{
		cardStatistics.Clear ();
		typeStatistics.Clear ();
	}

	public void MergeCardStats (CardStats newCardStats)
	{
		int cardId = newCardStats.cardId;
		CardStats existingStats;
		// Averages are weighted by attempt count: an existing avgScore of 4 over 2 attempts merged
		// with 10 over 1 gives (8 + 10) / 3 = 6, and numAttempts becomes 3.
		if (cardStatistics.TryGetValue (cardId, out existingStats)) {
			// average in the new stats for this card
			existingStats.avgTimeRemaining = (existingStats.avgTimeRemaining * existingStats.numAttempts + newCardStats.avgTimeRemaining * newCardStats.numAttempts) / (existingStats.numAttempts + newCardStats.numAttempts);
			existingStats.avgScore = (existingStats.avgScore * existingStats.numAttempts + newCardStats.avgScore * newCardStats.numAttempts) / (existingStats.numAttempts + newCardStats.numAttempts);
			// Counts are summed only after both averages, which still need the old numAttempts as
			// weights.
			existingStats.numAttempts = existingStats.numAttempts + newCardStats.numAttempts;
			existingStats.numSuccesses = existingStats.numSuccesses + newCardStats.numSuccesses;
			// existingStats is a copy of the stored struct, so this write-back is what keeps the
			// update.
			cardStatistics [cardId] = existingStats;
		} else {
			// add a new entry
			cardStatistics.Add (cardId, newCardStats);
		}
	}

	public void MergeTypeStats (TypeStats newTypeStats)
	{
		string cardType = newTypeStats.cardType;
		TypeStats existingStats;
		// Same weighted averaging as MergeCardStats, applied to four averages.
		if (typeStatistics.TryGetValue (cardType, out existingStats)) {
			// average in the new stats for this card type
			existingStats.avgSuccessfulCards = (existingStats.avgSuccessfulCards * existingStats.numAttempts + newTypeStats.avgSuccessfulCards * newTypeStats.numAttempts) / (existingStats.numAttempts + newTypeStats.numAttempts);
			existingStats.avgFailedCards = (existingStats.avgFailedCards * existingStats.numAttempts + newTypeStats.avgFailedCards * newTypeStats.numAttempts) / (existingStats.numAttempts + newTypeStats.numAttempts);
			existingStats.avgTimeRemaining = (existingStats.avgTimeRemaining * existingStats.numAttempts + newTypeStats.avgTimeRemaining * newTypeStats.numAttempts) / (existingStats.numAttempts + newTypeStats.numAttempts);
			existingStats.avgScore = (existingStats.avgScore * existingStats.numAttempts + newTypeStats.avgScore * newTypeStats.numAttempts) / (existingStats.numAttempts + newTypeStats.numAttempts);
			// numAttempts is again summed last; type records keep no success count, only average
			// successful and failed card counts.
			existingStats.numAttempts = existingStats.numAttempts + newTypeStats.numAttempts;
			typeStatistics [cardType] = existingStats;
		} else {
			// add a new entry
			typeStatistics.Add (cardType, newTypeStats);
		}
	}

	public bool IsStatisticToSend ()
	{
		// True when either table holds at least one entry.
		return cardStatistics.Count > 0 || typeStatistics.Count > 0;
	}

	public string GetJson ()
	{
		// The payload is an object with cardStats and typeStats arrays, one object per dictionary
		// entry, with every number written as a string.
		var statsNode = new JSONClass ();
		statsNode ["cardStats"] = new JSONArray ();
		foreach (var pair in cardStatistics) {
			JSONClass node = new JSONClass ();
			node ["cardId"] = pair.Value.cardId.ToString ();
			node ["cardType"] = pair.Value.cardType;
			node ["numAttempts"] = pair.Value.numAttempts.ToString ();
			node ["numSuccesses"] = pair.Value.numSuccesses.ToString ();
			node ["avgTimeRemaining"] = pair.Value.avgTimeRemaining.ToString ();
			node ["avgScore"] = pair.Value.avgScore.ToString ();

			statsNode ["cardStats"].Add (node);
		}

		statsNode ["typeStats"] = new JSONArray ();
		foreach (var pair in typeStatistics) {
			JSONClass node = new JSONClass ();
			node ["cardType"] = pair.Value.cardType;
			node ["numAttempts"] = pair.Value.numAttempts.ToString ();
			node ["avgSuccessfulCards"] = pair.Value.avgSuccessfulCards.ToString ();
			node ["avgFailedCards"] = pair.Value.avgFailedCards.ToString ();
			node ["avgTimeRemaining"] = pair.Value.avgTimeRemaining.ToString ();
			node ["avgScore"] = pair.Value.avgScore.ToString ();

			statsNode ["typeStats"].Add (node);
		}

		return statsNode.ToString ();
	}

	/// <summary>
	/// One card's results; numAttempts is also the weight when averages are merged.
	/// </summary>
	public struct CardStats
	{
		public int cardId;
		public string cardType;
		public int numAttempts;
		public int numSuccesses;
		public float avgTimeRemaining;
		public float avgScore;
		public CardStats (int cardId, string cardType, int numAttempts, int numSuccesses, float avgTimeRemaining, float avgScore)
		{
			this.cardId = cardId;
			this.cardType = cardType;
			this.numAttempts = numAttempts;
			this.numSuccesses = numSuccesses;
			this.avgTimeRemaining = avgTimeRemaining;
			this.avgScore = avgScore;
		}
	}

	/// <summary>
	/// Per-type results averaged per attempt, so a turn with 3 successful cards adds
	/// avgSuccessfulCards 3 at weight 1.
	/// </summary>
	public struct TypeStats
	{
		public string cardType;
		public int numAttempts;
		public float avgSuccessfulCards;
		public float avgFailedCards;
		public float avgTimeRemaining;
		public float avgScore;
		public TypeStats (string cardType, int numAttempts, float avgSuccessfulCards, float avgFailedCards, float avgTimeRemaining, float avgScore)
		{
			this.cardType = cardType;
			this.numAttempts = numAttempts;
			this.avgSuccessfulCards = avgSuccessfulCards;
			this.avgFailedCards = avgFailedCards;
			this.avgTimeRemaining = avgTimeRemaining;
			this.avgScore = avgScore;
		}
	}
}
