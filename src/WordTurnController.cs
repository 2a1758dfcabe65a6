/*
 * Fills the word-turn results panel with the answers of the attempted cards. Those marked success
 * go to one two-column list and those marked skipped to another, and any other status is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordTurnController : BaseTurnController
{
    public Text resultsSuccessWords_col1;
    public Text resultsSuccessWords_col2;

    public Text resultsFailedWords_col1;
    public Text resultsFailedWords_col2;

    protected override void UpdateResultsPanel()
    {
        base.UpdateResultsPanel();

        // Cleared before the null check, so the columns are left empty when there is no turn or no
        // attempted cards.
        resultsFailedWords_col1.text = string.Empty;
        resultsFailedWords_col2.text = string.Empty;

        resultsSuccessWords_col1.text = string.Empty;
        resultsSuccessWords_col2.text = string.Empty;

		int successCount = 0;
		int skippedCount = 0;

		if (turn == null || turn.AttemptedCards == null)
		{
			return;
		}

        foreach (FaceOffTurn.TaskCard taskCard in turn.AttemptedCards)
        {
            switch (taskCard.cardStatus)
            {
                case "success":
                    // The first half, rounded up, goes into column 1: with 5 successful parts,
                    // counts 0, 1 and 2 pass 2 × count < 5, so column 1 gets three words and
                    // column 2 gets two.
                    if (successCount * 2 < turn.SuccessfulParts)
                    {
                        resultsSuccessWords_col1.text += (taskCard.card.Answer + "\n");
                    }
                    else
                    {
                        resultsSuccessWords_col2.text += (taskCard.card.Answer + "\n");
                    }
                    successCount++;
                    break;
                case "skipped":
                    if (skippedCount * 2 < turn.FailedParts)
                    {
                        resultsFailedWords_col1.text += (taskCard.card.Answer + "\n");
                    }
                    else
                    {
                        resultsFailedWords_col2.text += (taskCard.card.Answer + "\n");
                    }
                    skippedCount++;
                    break;
            }
        }
    }
}
