/*
 * Fills one row of round information: the round number, the card type and both team scores.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundInfoInterface : MonoBehaviour {
	public Text roundNumber;
	public Text type;
	public Text team1Score;
	public Text team2Score;
    private FaceOffGame.Round round;

    public void SetRound(FaceOffGame.Round newRound)
    {
        round = newRound;

        // Without a card type it logs an error and leaves the texts as they were, though the round
        // is already stored.
        if(round.cardType == null)
        {
            Debug.LogError("SetRound: cardType is null");
            return;
        }

        roundNumber.text = round.roundNumber.ToString();
		// A round not yet started hides the card type as "? ? ?".
		type.text = round.state == FaceOffGame.ROUND_STATE_NOT_STARTED ? "? ? ?" : StringUtil.Instance.GetString("card_" + round.cardType + "_title");
        // A score of -1 shows as "--".
        team1Score.text = round.team1Score == -1 ? "--" : round.team1Score.ToString();
        team2Score.text = round.team2Score == -1 ? "--" : round.team2Score.ToString();
    }
}
