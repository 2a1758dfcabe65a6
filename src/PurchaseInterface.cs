/*
 * Drives the purchase prompt that blocks play. It offers the full-version purchase, a wait, or a
 * social like or share that lifts the wait. Start fills the texts, requests the price, and picks
 * which option to show from the game's play and social state, logging which variant appeared.
 * Purchase calls disable the IAP buttons, and both purchase and restore route their results to
 * PurchaseResponse. Closing runs through CloseDialog, which tells the response interface given to
 * Setup and destroys the dialog, so Setup must run before any close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseInterface : MonoBehaviour {
    public Image backgroundImage;
    public Text promptTitle;
    public Text promptBody;
	public Text purchaseText;
	public Text waitText;
    public Text socialWaitText;
    public Text socialText;
    public Text errorText;
	public GameObject purchaseFull;
    public GameObject restorePurchases;
	public GameObject waitButton;
    public GameObject socialButton;
	public GameObject thankYouPanel;
    public GameObject errorPanel;
    public GameObject socialPanel;

	private PromptResponseInterface responseInterface;

	// Use this for initialization
	void Start () 
	{
        promptTitle.text = StringUtil.Instance.GetString("purchase_prompt_title");
        promptBody.text = FaceOffGame.Instance.IsFirstPlay() ? StringUtil.Instance.GetString("purchase_prompt_body_initial") : StringUtil.Instance.GetString("purchase_prompt_body");

        // The price arrives through the SetPurchasePrice callback, which formats it into the buy
        // button text.
        FaceOffGame.Instance.inAppPurchaseUtil.GetFullVersionPrice(SetPurchasePrice);
        
        if(FaceOffGame.Instance.IsAbleToPlay())
        {
            AnalyticsUtil.TrackShowPurchaseDialog(AnalyticsUtil.VALUE_DIALOG_TYPE_PLAY_AVAILABLE, FaceOffGame.Instance.HasPlayedSession);
            waitText.text = StringUtil.Instance.GetString("purchase_prompt_wait_text_now");
        }
        else
        {
            DateTime nextPlayTime = FaceOffGame.Instance.GetNextPlay();
            // Whole hours are shown when at least one hour remains, otherwise minutes. With 1 h 30
            // m left the hours string is formatted with 1, while with 40 m left the minutes string
            // is formatted with 40.
            TimeSpan difference = nextPlayTime - System.DateTime.Now;
            
            string timeString;
            
            if(difference.Hours > 0)
            {
                timeString = string.Format(StringUtil.Instance.GetString("hours"), difference.Hours);
            }
            else
            {
                timeString = string.Format(StringUtil.Instance.GetString("minutes"), difference.Minutes);
            }

            // A pending like takes precedence over a share. Either one hides the wait button,
            // shows the social button and puts the remaining time on it.
            if(FaceOffGame.Instance.IsAbleToSocialLike())
            {
                waitButton.SetActive(false);
                socialButton.SetActive(true);
                AnalyticsUtil.TrackShowPurchaseDialog(AnalyticsUtil.VALUE_DIALOG_TYPE_SOCIAL_LIKE_AVAILABLE, FaceOffGame.Instance.HasPlayedSession);
                socialWaitText.text = string.Format(StringUtil.Instance.GetString("social_wait_text_later"), timeString);
                socialText.text = StringUtil.Instance.GetString("purchase_social_like");
            }
            else if(FaceOffGame.Instance.IsAbleToSocialShare())
            {
                waitButton.SetActive(false);
                socialButton.SetActive(true);
                AnalyticsUtil.TrackShowPurchaseDialog(AnalyticsUtil.VALUE_DIALOG_TYPE_SOCIAL_AVAILABLE, FaceOffGame.Instance.HasPlayedSession);
                socialWaitText.text = string.Format(StringUtil.Instance.GetString("social_wait_text_later"), timeString);
                socialText.text = StringUtil.Instance.GetString("purchase_social_share");
            }
            else
            {
                waitButton.SetActive(true);
                socialButton.SetActive(false);
                AnalyticsUtil.TrackShowPurchaseDialog(AnalyticsUtil.VALUE_DIALOG_TYPE_MUST_WAIT, FaceOffGame.Instance.HasPlayedSession);
                waitText.text = string.Format(StringUtil.Instance.GetString("purchase_prompt_wait_text_later"), timeString);
            }
        }

        // The restore button is shown only on iOS and macOS players, and SetIAPButtonsEnabled
        // checks the same platforms before touching it.
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            restorePurchases.SetActive(true);
        }
	}

    public void SetPurchasePrice(string price)
    {
        purchaseText.text = string.Format(StringUtil.Instance.GetString("purchase_prompt_buy_text"), price);
    }

    public void PurchaseFullGame()
    {
        Debug.Log("PurchaseFullGame");
        // The buttons stay disabled until PurchaseResponse re-enables them, so the buy button
        // cannot be pressed again while a purchase is pending.
        SetIAPButtonsEnabled(false);
        FaceOffGame.Instance.inAppPurchaseUtil.BuyFullVersion(PurchaseResponse);
    }

    public void RestorePurchases()
    {
        Debug.Log("RestorePurchases");
        FaceOffGame.Instance.inAppPurchaseUtil.RestorePurchases(PurchaseResponse);
    }

	public void CloseDialog()
	{
		// Reports true to the caller set in Setup before the dialog removes itself.
		responseInterface.PromptResponse(true);
		Destroy(gameObject);
	}

    public void RequestClose()
    {
        // When play is still locked, the press is only tracked and the dialog stays open.
        if(FaceOffGame.Instance.IsAbleToPlay())
        {
            AnalyticsUtil.TrackPurchasePlay();
            CloseDialog();
        }
        else
        {
            AnalyticsUtil.TrackPurchaseWait();
        }
    }

    public void SocialDialog()
    {
        socialPanel.SetActive(true);
    }

    public void CloseSocialDialog()
    {
        socialPanel.SetActive(false);
    }

    public void SocialAction(string platform)
    {
        // With a like still available, the action counts as a like. Otherwise it counts as a
        // share, where any platform other than Facebook or Twitter means following on Instagram.
        // Either way the matching flag is set, the last-played time is cleared and the dialog
        // closes.
        if(FaceOffGame.Instance.IsAbleToSocialLike())
        {
            AnalyticsUtil.TrackPurchaseSocialLike(platform);
            if(platform == "facebook")
            {
                FacebookUtil.Instance.Like();
            }
            else if(platform == "twitter")
            {
                TwitterUtil.PostTweet(StringUtil.Instance.GetString("twitter_tweet_body"));
            }
    
            FaceOffGame.Instance.SetSocialLiked(true);
            FaceOffGame.Instance.ClearLastPlayed();
            CloseDialog();
        }
        else
        {
            if(platform == "facebook")
            {
                FacebookUtil.Instance.PostToFeed(StringUtil.Instance.GetString("facebook_post_body"), FaceOffEnvironment.SocialLinkUrl);
            }
            else if(platform == "twitter")
            {
                TwitterUtil.PostTweet(StringUtil.Instance.GetString("twitter_tweet_body"));
            }
            else
            {
                InstagramUtil.Follow();
            }


            FaceOffGame.Instance.SetSocialShared(true);
            FaceOffGame.Instance.ClearLastPlayed();
            CloseDialog();
        }
    }

	public void Setup(PromptResponseInterface response, Sprite backgroundSprite)
	{
		responseInterface = response;
        // Setup still works when no background image is assigned.
        if(backgroundImage != null)
        {
		    backgroundImage.sprite = backgroundSprite;
        }
	}

    public void OnContactPressed()
    {
        AnalyticsUtil.TrackContactUs();
        string emailAddress = FaceOffEnvironment.SupportEmailAddress;
        // EscapeURL turns spaces into '+', which mail clients keep literally in mailto links, so
        // the '+' signs are replaced with %20.
        string subject = WWW.EscapeURL(StringUtil.Instance.GetString("support_email_subject")).Replace("+","%20");
        string body = WWW.EscapeURL(StringUtil.Instance.GetString("support_email_body")).Replace("+","%20");

        Application.OpenURL(String.Format("mailto:{0}?subject={1}&body={2}", emailAddress, subject, body));
    }

    public void SetIAPButtonsEnabled(bool isEnabled)
    {
        purchaseFull.GetComponent<Button>().interactable = isEnabled;
        purchaseFull.GetComponent<ButtonAnimation>().SetEnabledColors(isEnabled);
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            restorePurchases.GetComponent<Button>().interactable = isEnabled;
            restorePurchases.GetComponent<ButtonAnimation>().SetEnabledColors(isEnabled);
        }
    }

    public void PurchaseResponse(bool success, string productId, string errorDescription)
    {
        // The buttons are re-enabled on every result. A failure with an empty description shows no
        // panel.
        SetIAPButtonsEnabled(true);

        if(success)
        {
            thankYouPanel.SetActive(true);
        }
        else if(errorDescription != String.Empty)
        {
            errorPanel.SetActive(true);
            errorText.text = errorDescription;
        }
    }

    public void CloseError()
    {
        errorPanel.SetActive(false);
    }
}
