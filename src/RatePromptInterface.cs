/*
 * Runs a two-step rating prompt as a small state machine. The first question branches on the
 * answer: yes moves to the love state and no moves to the sad state, and SetStrings swaps all
 * three texts for the new state. In love, yes rates the app now and no defers. In sad, yes opens a
 * support email and no defers. Every ending path goes through a RatingUtil call and then destroys
 * the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RatePromptInterface : MonoBehaviour {
	public Text bodyText;
	public Text noText;
	public Text yesText;
	
	private enum states { initial, love, sad };
	
	private states state;

	// Use this for initialization
	void Start () {
		// Each prompt begins at the first question.
		state = states.initial;
		SetStrings();
	}

	public void SetStrings()
	{
		switch (state)
		{
			case states.initial:
				bodyText.text = StringUtil.Instance.GetString("rating_initial_prompt");
				noText.text = StringUtil.Instance.GetString("rating_initial_no");
				yesText.text = StringUtil.Instance.GetString("rating_initial_yes");
				break;
			case states.love:
				bodyText.text = StringUtil.Instance.GetString("rating_love_prompt");
				noText.text = StringUtil.Instance.GetString("rating_love_no");
				yesText.text = StringUtil.Instance.GetString("rating_love_yes");
				break;
			case states.sad:
				bodyText.text = StringUtil.Instance.GetString("rating_sad_prompt");
				noText.text = StringUtil.Instance.GetString("rating_sad_no");
				yesText.text = StringUtil.Instance.GetString("rating_sad_yes");
				break;
		}
	}

	public void OnYesPressed()
	{
		switch (state) 
		{
			case states.initial:
				state = states.love;
				SetStrings();
				break;
			case states.love:
				RateNow();
				break;
			case states.sad:
				ContactUs();
				break;
		}
	}

	public void OnNoPressed()
	{
		switch (state) 
		{
			case states.initial:
				state = states.sad;
				SetStrings();
				break;
			case states.love:
			case states.sad:
				RateLater();
				break;
		}
	}

	public void OnOutSidePressed()
	{
		// Tapping outside defers the rating in any state.
		RateLater();
	}
	
	public void RateNow()
	{
		Debug.Log("RateNow");
		RatingUtil.RateApp();
		CloseDialog();
	}
	
	public void RateLater()
	{
		Debug.Log("RateLater");
		RatingUtil.RateLater();
		CloseDialog();
	}
	
	public void RateNever()
	{
		Debug.Log("RateNever");
		RatingUtil.RateNever();
		CloseDialog();
	}

	public void CloseDialog()
	{
		Destroy(gameObject);
	}

    public void ContactUs()
    {
		AnalyticsUtil.TrackContactUs();
        string emailAddress = FaceOffEnvironment.SupportEmailAddress;
        string subject = WWW.EscapeURL(StringUtil.Instance.GetString("support_email_subject")).Replace("+","%20");
        string body = WWW.EscapeURL(StringUtil.Instance.GetString("support_email_body")).Replace("+","%20");
        
        Application.OpenURL(String.Format("mailto:{0}?subject={1}&body={2}", emailAddress, subject, body));
        // Opening the email also defers the rating and closes the dialog.
        RateLater();
    }
}
