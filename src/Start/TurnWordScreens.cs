using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Charades, ReverseCharades and ClueGiver: a word to act, perform or describe, Got It and Skip,
/// and the got and missed words on the results.
/// </summary>
public static class TurnWordScreens
{
    public static GameObject BuildWordGame(string sceneName)
    {
        WordTurnController turn = TurnScreens.BuildFrame<WordTurnController>(sceneName);

        GameObject task = turn.taskPanel;
        turn.word = Ui.Text(task, "Word", string.Empty, 0, 60, 860, 160);
        turn.skip = Ui.Button(task, "Skip", "Skip", -230, -220, turn.CardSkip, 300, 110).gameObject;
        turn.success = Ui.Button(task, "GotIt", "Got It", 230, -220, turn.CardSuccess, 300, 110).gameObject;

        TurnScreens.WordColumns(turn.resultsPanel, "Got It", "Skipped",
            out turn.resultsSuccessWords_col1, out turn.resultsSuccessWords_col2,
            out turn.resultsFailedWords_col1, out turn.resultsFailedWords_col2);

        return TurnScreens.FinishFrame(turn);
    }
}
