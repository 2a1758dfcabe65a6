/*
 * Builds the round-summary overlay in Start. It adds a row for each round in FaceOffGame.Rounds
 * and team headers with names and scores. A banner names the winner, reports a tie, or marks a
 * round summary. Its caller and background come from Setup; on back it reports false to that
 * caller and destroys itself. Replay and exit both restart the game through FaceOffGame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Summary of the rounds played so far, or the final result once the game is finished.
/// </summary>
public class RoundSummaryController : MonoBehaviour, PromptResponseInterface
{
	public Image backgroundImage;
	
	public Image headerTeam1Symbol, headerTeam2Symbol, bannerTeamSymbol;
	public Image bannerTrophy;

	public Text headerTeam1Name, headerTeam2Name, roundInfo;
	public Text bannerText, roundHeaderTeam1Name, roundHeaderTeam2Name;
	
	public GameObject roundPrefab;
	public GameObject settingsPrefab;
	public GameObject ratingPrefab;
	public RectTransform settingsTransform;
	public RectTransform roundInfoParent;
	
	public GameObject playAgain, backButton, continueButton;
	
	private PromptResponseInterface responseInterface;
	private PromptResponseInterface PromptResponseInterface;
	
	// Use this for initialization
	void Start ()
	{
        SetupRounds();
		
		FaceOffTeam team1 = FaceOffGame.Instance.Teams[0];
		FaceOffTeam team2 = FaceOffGame.Instance.Teams[1];

		headerTeam1Symbol.sprite = team1.GetIcon();
		headerTeam2Symbol.sprite = team2.GetIcon();
		
		headerTeam1Name.text = string.Format("{0}: {1}", team1.Name, team1.Score);
		headerTeam2Name.text = string.Format("{0}: {1}", team2.Name, team2.Score);
		
		roundHeaderTeam1Name.text = team1.Name;
		roundHeaderTeam2Name.text = team2.Name;

		// Once the game is over, back is hidden and replay stays visible, while otherwise
		// continue is shown and replay is hidden.
		if (FaceOffGame.Instance.State == FaceOffGame.GAME_STATE_FINISHED)
		{
			roundInfo.text = "Game Over";

			// Scores are compared strictly, so equal scores reach the tie branch, which hides the
			// team symbol but leaves the trophy shown.
			if( team1.Score > team2.Score)
			{
				bannerTeamSymbol.sprite = team1.GetIcon();
				bannerText.text = string.Format("{0} Win!", team1.Name);
			}
			else if (team2.Score > team1.Score)
			{
				bannerTeamSymbol.sprite = team2.GetIcon();
				bannerText.text = string.Format("{0} Win!", team2.Name);
			}
			else
			{
				bannerTeamSymbol.gameObject.SetActive (false);
				bannerText.text = "The Game was tied!";
			}

			backButton.SetActive (false);
			
			// Only a finished game can offer the rating dialog, and RatingUtil decides whether it
			// appears.
			if (RatingUtil.ShouldShowPrompt ())
			{
				ShowRatingDialog ();
			}
		}
		else
		{
			// Shows e.g. "2 of 5" from the current round's number and the total rounds.
			roundInfo.text = string.Format("{0} of {1}", FaceOffGame.Instance.CurrentRound.roundNumber, FaceOffGame.Instance.NumberOfRounds);
			bannerText.text = "Round Summary";
			bannerTeamSymbol.gameObject.SetActive (false);
			bannerTrophy.gameObject.SetActive (false);
			playAgain.SetActive (false);
			continueButton.SetActive (true);
		}
	}

	public void Setup(PromptResponseInterface response, Sprite backgroundSprite)
	{
		responseInterface = response;
		backgroundImage.sprite = backgroundSprite;
	}
	
	public void SetupRounds()
	{
		// Rows stack downward from y 161 in steps of 43 in roundInfoParent's local space, e.g.
		// three rounds sit at 161, 118 and 75.
		float y = 161;
		float diff = -43;
		foreach(FaceOffGame.Round round in FaceOffGame.Instance.Rounds)
		{
			Vector3 position = new Vector3(0, 0, 0);
			
			Quaternion rotation = Quaternion.identity;
			GameObject gameObject = (GameObject)Instantiate(roundPrefab, position, rotation);
			RectTransform transform = gameObject.GetComponent<RectTransform>();
			transform.SetParent(roundInfoParent);
			transform.localScale = Vector3.one;
			transform.localPosition = new Vector3 (0, y, 0);
			RoundInfoInterface roundInfo = gameObject.GetComponent<RoundInfoInterface>();
			
			// A row whose prefab lacks RoundInfoInterface still takes its slot but stays unfilled.
			if(roundInfo != null)
			{
				roundInfo.SetRound(round);
			}

			y = y + diff;
		}
	}

	public void OnBackPressed()
	{
		// After the game ends back does nothing; otherwise Setup must have set responseInterface,
		// since false is reported to it before destruction.
		if (FaceOffGame.Instance.State == FaceOffGame.GAME_STATE_FINISHED)
		{
			Debug.Log ("Not going back since game is over");
		}
		else
		{
			Debug.Log ("Should go back");
			responseInterface.PromptResponse(false);
			Destroy(gameObject);
		}
	}
	
	public void OnReplayPressed()
	{
		FaceOffGame.Instance.RestartGame();
	}

	public void OnExitPressed()
	{
		// Same as replay: both restart the game.
		FaceOffGame.Instance.RestartGame();
	}
	
	public virtual void OnSettingsPressed()
	{
		Quaternion rotation = Quaternion.identity;
		GameObject gameObject = (GameObject)Instantiate(settingsPrefab, settingsTransform.position, rotation);
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		transform.SetParent(settingsTransform);
		
		transform.offsetMin = settingsTransform.offsetMin;
		transform.offsetMax = settingsTransform.offsetMax;
		transform.localScale = Vector3.one;

		Sprite backgroundSprite = backgroundImage.sprite;
		
		SettingsInterface settingsInterface = gameObject.GetComponent<SettingsInterface>();
		settingsInterface.Setup(this, backgroundSprite);
	}
	
	public virtual void ShowRatingDialog()
	{
		Quaternion rotation = Quaternion.identity;
		// Placed like the settings overlay but given no Setup call, so it receives no caller or
		// background.
		GameObject gameObject = (GameObject)Instantiate(ratingPrefab, settingsTransform.position, rotation);
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		transform.SetParent(settingsTransform);
		
		transform.offsetMin = settingsTransform.offsetMin;
		transform.offsetMax = settingsTransform.offsetMax;
		transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Settings opened here get this component as caller; whatever they report leaves the screen
	/// unchanged.
	/// </summary>
	public void PromptResponse(bool response)
	{
	}
}
