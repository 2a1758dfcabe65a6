/*
 * Runs a timed turn in three stages: prompt, word and optional shape-selection panels before the
 * task, a countdown during it, and a results screen with optional sharing afterwards. OnGUI polls
 * remainingTime each frame to update the timer and score. When remainingTime reaches zero, OnGUI
 * runs the end-of-turn steps once, guarded by isResultsShown: screenshot, results text, results
 * panel. TaskSuccess ends the turn early by recording the score and zeroing the time. A share sets
 * pendingShare and uploads the screenshot as a PNG; SharePageComplete posts the returned URL and
 * clears pendingShare.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using SimpleJSON;

public class TimedTurnController : BaseTurnController
{
	private const string MISSED_ICON_PATH = "Sprites/Icons/UI_Icons/cancel";

	/// <summary>
	/// While pendingShare is not NONE, further share requests are ignored until the upload callback
	/// clears it.
	/// </summary>
	private const int PENDING_SHARE_NONE		= 0;
	private const int PENDING_SHARE_FACEBOOK	= 1;
	private const int PENDING_SHARE_TWITTER		= 2;

	public GameObject promptPanel;
	public GameObject wordPanel;
	public GameObject selectShapesPanel;
	public Text promptText;
	public Text viewWordTimer;
	public Button newWordButton;
	public Button viewWordStart;
	public Image resultsSymbol;
	public RawImage resultsScreenshot;
	public GameObject hourglass;
	public GameObject facebookShare;
	public GameObject twitterShare;

	public DrawLinesTouch drawingPad;
	
	/// <summary>
	/// Seconds from start to success; only TaskSuccess sets it, and it is shown only when the score
	/// is above zero.
	/// </summary>
	protected int timeToGuess;
	protected Texture2D screenshotTexture;
	protected int pendingShare;


	protected override void Start()
	{
		base.Start ();
		viewWordTimer.text = totalTime.ToString();
		viewWordStart.interactable = false;
		
		promptPanel.SetActive(false);
		wordPanel.SetActive(false);
		if (selectShapesPanel != null) selectShapesPanel.SetActive(false);
	}
	
	void OnGUI()
	{
		PlaySounds();
		if (remainingTime > 0)
		{
			timer.text = string.Format("{0}", remainingTime);
			score.text = turn.GetCurrentTimedScore(remainingTime).ToString();
		}
		else
		{
			if (isResultsShown == false)
			{
				isResultsShown = true;
	
				StartCoroutine( PlayEndCommentary(DELAY_BEFORE_COMMENTARY) );
	
				if (drawingPad != null) drawingPad.Enabled = false;
				
				SaveResultScreenshot();
				UpdateResultsPanel();
				SetVisiblePanel(PANEL_RESULTS);
			}
		}
	}
	
	public void SaveResultScreenshot()
	{
		int Width = Screen.width;
		int Height = Screen.height;
		// Screen-sized RGB24 texture without mipmaps; ReadPixels copies the current frame, and
		// Apply uploads it so the RawImage can show it.
		screenshotTexture = new Texture2D(Width, Height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		screenshotTexture.ReadPixels(new Rect(0, 0, Width, Height), 0, 0);
		screenshotTexture.Apply();
		resultsScreenshot.texture = screenshotTexture;
	}

	public override void StartTask()
	{
		promptPanel.SetActive(false);
		wordPanel.SetActive(false);
		viewWordStart.enabled = false;
		if (selectShapesPanel != null) selectShapesPanel.SetActive(false);
		if (drawingPad != null)
			drawingPad.ShowLines();
		base.StartTask ();
	}
	
	public void ShowPromptPanel()
	{
		SetVisiblePanel(PANEL_NONE);
		promptPanel.SetActive(true);
		header.SetActive(true);
		wordPanel.SetActive(false);
		if (selectShapesPanel != null) selectShapesPanel.SetActive(false);
		promptText.text = string.Format("{0} select an artist.\nOnly the artist should view the screen.", FaceOffGame.Instance.ActionTeam.Name);
	}
	
	public void ShowWordPanel()
	{
		SetVisiblePanel(PANEL_NONE);
		promptPanel.SetActive(false);
		header.SetActive(true);
		wordPanel.SetActive(true);
		if (selectShapesPanel != null) selectShapesPanel.SetActive(false);
		word.text = turn.CurrentCard.Answer;
	}
	
	public void ShowSelectShapesPanel()
	{
		SetVisiblePanel(PANEL_NONE);
		promptPanel.SetActive(false);
		header.SetActive(true);
		wordPanel.SetActive(false);
		selectShapesPanel.SetActive(true);
	}
	
	public void GetNewWord()
	{
		turn.DrawCard();
		UpdateCard();
		// Each new word costs 10 s, for example 60 to 50; countdownTimer is synced so the
		// countdown continues from the reduced value.
		remainingTime = remainingTime - 10;
		countdownTimer.RemainingTime = remainingTime;
		viewWordTimer.text = remainingTime.ToString();
		SoundUtil.Instance.PlaySound(audioSource, "card_flip", 1);
		viewWordStart.interactable = false;
		viewWordStart.gameObject.GetComponent<ButtonAnimation>().SetEnabledColors(false);
		
		//remove button when less than 30 seconds are left
		if (remainingTime <= 30) newWordButton.gameObject.SetActive(false);
	}
	
	public void TaskSuccess()
	{
		// Called before remainingTime is zeroed so it receives the time actually left.
		turn.CompleteTimedTask(remainingTime);
		// For example, totalTime 60 and 42 s left give 18 s.
		timeToGuess = totalTime - remainingTime;
		// Zero time makes OnGUI's next pass run the end-of-turn block.
		remainingTime = 0;
		countdownTimer.EndTimer();
	}
	
	protected override void UpdateResultsPanel()
	{
		if (drawingPad != null)
			drawingPad.HideLines();
		resultsScore.text = turn.TotalScore.ToString();
		inGameHeaderGameIcon.gameObject.SetActive(false);
		inGameHeaderTeamName.text = string.Format("{0} your time is up!", turn.ActionTeam.Name);
		
		if (turn.TotalScore == 1) resultsScoreLabel.text = "Point!";
		
		// Any positive score counts as the word being guessed.
		if (turn.TotalScore > 0)
			resultsSummary.text = string.Format("THEY GOT THE WORD IN {0} SECONDS!", timeToGuess);
		else
		{
			resultsSummary.text = "THEY DID NOT GET THE WORD.\nNO POINTS FOR YOU!";
			resultsSymbol.sprite = Resources.Load<Sprite>(MISSED_ICON_PATH);
		}

		// Standalone builds hide both share buttons.
		if (FaceOffEnvironment.IsStandalone)
		{
			facebookShare.SetActive(false);
			twitterShare.SetActive(false);
		}
	}
	
	public override void DisableTask()
	{
		if (drawingPad != null)
		{
			Debug.Log("Disabling drawing pad");
			drawingPad.Enabled = false;
			drawingPad.HideLines();
		}
	}
	
	public override void EnableTask()
	{
		if (drawingPad != null)
		{
			Debug.Log("Enabling drawing pad");
			drawingPad.Enabled = true;
			drawingPad.ShowLines();
		}
	}
	
	public void SetWordViewed()
	{
		Debug.Log("SetWordViewed");
		viewWordStart.interactable = true;
		viewWordStart.gameObject.GetComponent<ButtonAnimation>().SetEnabledColors(true);
	}


	public void OnFacebookScreenshotShare()
	{
		if (pendingShare != PENDING_SHARE_NONE)
			return;
		AnalyticsUtil.TrackSocialScreenshot("facebook");
		pendingShare = PENDING_SHARE_FACEBOOK;
		CreateSharePage();
	}
	
	public void OnTwitterScreenshotShare()
	{
		if (pendingShare != PENDING_SHARE_NONE)
			return;
		AnalyticsUtil.TrackSocialScreenshot("twitter");
		pendingShare = PENDING_SHARE_TWITTER;
		CreateSharePage();
	}
	
	public void CreateSharePage()
	{
		hourglass.SetActive(true);
		// screenshotTexture is only set by SaveResultScreenshot, so sharing needs the end-of-turn
		// screenshot to exist.
		byte[] imageBytes = screenshotTexture.EncodeToPNG();

		FaceOffTeam team = FaceOffGame.Instance.ActionTeam;
		StartCoroutine( WebserviceUtil.ShareCard(currentCard.CardId, currentCard.Type, team.Name, turn.TotalScore, imageBytes, SharePageComplete) );
	}
	
	public void SharePageComplete(bool success, JSONNode resultJson)
	{
        // On failure the pending share is cleared so the player can try again.
        if (!success || resultJson == null) {
            Debug.LogWarning("Unable to ShareCard");
			pendingShare = PENDING_SHARE_NONE;
            hourglass.SetActive(false);
            return;
        }

		// If the pending share was cleared while the upload ran, nothing is posted.
		if (pendingShare == PENDING_SHARE_NONE) {
            hourglass.SetActive(false);
            return;
		}
        
        // SimpleJSON lookup of results.shareUrl in the service reply.
        string shareUrl = resultJson["results"]["shareUrl"];
        Debug.Log("SharePageComplete: url: " + shareUrl);
        
        FaceOffTeam team = FaceOffGame.Instance.ActionTeam;

		if (pendingShare == PENDING_SHARE_FACEBOOK) {
			// The Facebook text takes team name, score and card type; the Twitter text below takes
			// card type and share URL.
			string post = string.Format(StringUtil.Instance.GetString("facebook_screenshot_body"), team.Name, turn.TotalScore, currentCard.Type);
			FacebookUtil.Instance.PostToFeed(post, shareUrl);
		} else if (pendingShare == PENDING_SHARE_TWITTER) {
			string post = string.Format(StringUtil.Instance.GetString("twitter_screenshot_body"), currentCard.Type, shareUrl);
			TwitterUtil.PostTweet(post);
		}
		hourglass.SetActive(false);
		pendingShare = PENDING_SHARE_NONE;
	}
}
