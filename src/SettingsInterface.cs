/*
 * Runs the settings panel: it copies the shared game settings into its toggles when it starts,
 * writes them back when Done is pressed, and opens child prompts for errors, restarting, exiting
 * and adjusting scores. Start reads FaceOffGame.Instance.settings, and SaveSettings writes into
 * that same object before saving it to disk. Setup must run before Done or No is pressed, because
 * both report to the response interface it stores. Each child prompt is laid over this panel and
 * answers through PromptResponse, which uses promptAction to tell which prompt answered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class SettingsInterface : MonoBehaviour, PromptResponseInterface {
    /// <summary>
    /// These codes go into promptAction so that PromptResponse knows which child prompt has
    /// answered.
    /// </summary>
    private static int PROMPT_ACTION_NONE = 0;
    private static int PROMPT_ACTION_RESTART = 1;
    private static int PROMPT_ACTION_EXIT = 2;
    private static int PROMPT_ACTION_ADJUST_SCORES = 3;
    private static int PROMPT_ACTION_ERROR = 4;
    private static string ANDROID_ICON_PATH = "Sprites/Icons/UI_icons/android";

    public Toggle effectsButton;
    public Toggle commentaryButton;

    public Toggle categoryPicker;
    public Toggle charades;
    public Toggle clueGiver;
    public Toggle drawing;
    public Toggle memory;
    public Toggle order;
    public Toggle reverseCharades;
    public Toggle tangram;
    public Toggle trivia;

    public Button adjustScoresButton;
    public Button resetGameButton;

    public Image backgroundImage;
    public Image appStoreImage;

    public GameObject currentGameHeader;

    public GameObject promptPrefab;
    public GameObject adjustScoresPrefab;
    
    public GameObject socialItems;
    
    private FaceOffSettings settings;

    /// <summary>
    /// Holds only the most recently opened prompt, so opening another prompt overwrites it; it
    /// starts at 0, the same value as PROMPT_ACTION_NONE.
    /// </summary>
    private int promptAction;

    /// <summary>
    /// Set in Setup; OnDonePressed sends it true and OnNoPresseed sends it false.
    /// </summary>
    private PromptResponseInterface responseInterface;

    /// <summary>
    /// Keeps the settings object from FaceOffGame.Instance; SaveSettings later writes into this
    /// same reference.
    /// </summary>
    private void Start(){
        settings = FaceOffGame.Instance.settings;
        Debug.Log("Start: effects volume: " + settings.SoundVolume + " commentary volume: " + settings.CommentaryVolume);
        // Any volume other than zero shows as on; for example, 0.5 shows as on and SaveSettings
        // then stores it as 1.0.
        effectsButton.isOn = settings.SoundVolume == 0 ? false : true;
        // The toggle's VolumeToggleControl handler is called by hand after isOn is set, so it runs
        // with the loaded state.
        effectsButton.GetComponent<VolumeToggleControl>().OnValueChange();
        commentaryButton.isOn = settings.CommentaryVolume == 0 ? false : true;
        commentaryButton.GetComponent<VolumeToggleControl>().OnValueChange();
        if(Application.platform == RuntimePlatform.Android){
            appStoreImage.sprite = Resources.Load<Sprite>(ANDROID_ICON_PATH);
        }
        
        if(FaceOffEnvironment.IsStandalone){
            socialItems.SetActive(false);
        }
        
        // Each toggle is paired with one card-type string, and SaveSettings uses the same pairs;
        // the two lists must change together.
        categoryPicker.isOn = settings.AllowedCardTypes.Contains("list-it");
        charades.isOn = settings.AllowedCardTypes.Contains("act-it");
        clueGiver.isOn = settings.AllowedCardTypes.Contains("guess-it");
        drawing.isOn = settings.AllowedCardTypes.Contains("draw-it");
        memory.isOn = settings.AllowedCardTypes.Contains("match-it");
        order.isOn = settings.AllowedCardTypes.Contains("order-it");
        reverseCharades.isOn = settings.AllowedCardTypes.Contains("perform-it");
        tangram.isOn = settings.AllowedCardTypes.Contains("build-it");
        trivia.isOn = settings.AllowedCardTypes.Contains("know-it");
        
        // With no game running, the current-game header and the score and reset buttons are
        // hidden.
        if(!FaceOffGame.Instance.IsStarted()){
            Debug.Log("Game isn't started disabling some buttons");
            currentGameHeader.SetActive(false);
            adjustScoresButton.gameObject.SetActive(false);
            resetGameButton.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Called by whoever opens the panel; the background sprite is also passed on to any child
    /// prompt.
    /// </summary>
    public void Setup(PromptResponseInterface response, Sprite backgroundSprite){
        responseInterface = response;
        backgroundImage.sprite = backgroundSprite;
    }
    
    /// <summary>
    /// Returns false without calling SaveToDisk when no card type is on; the volumes are already
    /// written to the settings object by then.
    /// </summary>
    public bool SaveSettings(){
        settings.SoundVolume = effectsButton.isOn ? 1.0f : 0.0f;
        settings.CommentaryVolume = commentaryButton.isOn ? 1.0f : 0.0f;
    
        Debug.Log("Start: effects volume: " + settings.SoundVolume + " commentary volume: " + settings.CommentaryVolume);
        
        // The list is built in a fixed toggle order, from list-it to know-it.
        List<string> newTypes = new List<string>();
        
        if(categoryPicker.isOn){
            newTypes.Add("list-it");
        }
        if(charades.isOn){
            newTypes.Add("act-it");
        }
        if(clueGiver.isOn){
            newTypes.Add("guess-it");
        }
        if(drawing.isOn){
            newTypes.Add("draw-it");
        }
        if(memory.isOn){
            newTypes.Add("match-it");
        }
        if(order.isOn){
            newTypes.Add("order-it");
        }
        if(reverseCharades.isOn){
            newTypes.Add("perform-it");
        }
        if(tangram.isOn){
            newTypes.Add("build-it");
        }
        if(trivia.isOn){
            newTypes.Add("know-it");
        }
        
        // Shows an error prompt over the panel, and OnDonePressed then keeps the panel open.
        if(newTypes.Count == 0){
            ShowError("You must enable at least one game type");
            return false;
        }
        
        // SequenceEqual is order-sensitive, so a stored list of ["act-it","list-it"] counts as
        // changed against the rebuilt ["list-it","act-it"]; that still replaces the list and
        // replans future rounds.
        if(!settings.AllowedCardTypes.SequenceEqual(newTypes)){
            settings.AllowedCardTypes = newTypes;

            FaceOffGame.Instance.RedoFutureRounds();
        }
        
        // Runs on every successful save, even when nothing changed.
        settings.SaveToDisk();
        
        return true;
    }

    public void OnDonePressed(){
        // A failed save leaves the panel open and sends no response.
        if(!SaveSettings()){ return; }
        
        responseInterface.PromptResponse(true);
        
        Destroy(gameObject);
    }

    /// <summary>
    /// Sends false and closes without writing any toggle state to the settings.
    /// </summary>
    public void OnNoPresseed(){
        responseInterface.PromptResponse(false);
        Destroy(gameObject);
    }
    
    public void OnReviewPressed(){
        // Only forwards the request to RatingUtil.
        RatingUtil.RateApp();
    }
    
    public void OnTweetPressed(){
        // Records the share before the tweet text is looked up and posted.
        AnalyticsUtil.TrackSocialShare("twitter");
        string message = StringUtil.Instance.GetString("twitter_tweet_body");
        TwitterUtil.PostTweet(message);
    }
    
    public void OnFacebookPressed(){
        AnalyticsUtil.TrackSocialShare("facebook");
        string message = StringUtil.Instance.GetString("facebook_post_body");
        FacebookUtil.Instance.PostToFeed(message, FaceOffEnvironment.SocialLinkUrl);
    }
    
    public void OnContactPressed(){
        AnalyticsUtil.TrackContactUs();
        string to = FaceOffEnvironment.SupportEmailAddress;
        // EscapeURL encodes spaces as '+', which mailto does not read as a space, so "Hi there"
        // becomes "Hi+there" and then "Hi%20there".
        string subject = WWW.EscapeURL(StringUtil.Instance.GetString("support_email_subject")).Replace("+","%20");
        string body = WWW.EscapeURL(StringUtil.Instance.GetString("support_email_body")).Replace("+","%20");
        // Builds the mailto link from the support address and the encoded subject and body, then
        // lets the platform open it.
        Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", to , subject, body));
    }
    
    /// <summary>
    /// The adjust-scores panel answers through PromptResponse, which takes no action for it.
    /// </summary>
    public void OnAdjustScoresPressed(){
        promptAction = PROMPT_ACTION_ADJUST_SCORES;
        
        RectTransform containerRect = gameObject.GetComponent<RectTransform>();
        Quaternion spawnRotation = Quaternion.identity;
        GameObject adjustObject = Instantiate(adjustScoresPrefab, containerRect.position, spawnRotation) as GameObject;
        
        RectTransform rectTransform = adjustObject.GetComponent<RectTransform>();
        // SetParent keeps the world transform by default, so the offsets are copied from the
        // container and the scale is set back to one to make the child fill the panel at normal
        // size.
        rectTransform.SetParent(containerRect);
        rectTransform.offsetMin = containerRect.offsetMin;
        rectTransform.offsetMax = containerRect.offsetMax;
        rectTransform.localScale = Vector3.one;

        Sprite backgroundSprite = backgroundImage.sprite;

        AdjustScoreInterface promptInterface = adjustObject.GetComponent<AdjustScoreInterface>();
        promptInterface.Setup(this, backgroundSprite);
    }
    
    /// <summary>
    /// Uses the same overlay layout as the other prompts, with an empty second button label.
    /// </summary>
    public void ShowError(string error){
        promptAction = PROMPT_ACTION_ERROR;
        
        RectTransform containerRect = gameObject.GetComponent<RectTransform>();
        Quaternion spawnRotation = Quaternion.identity;
        GameObject promptObject = Instantiate(promptPrefab, containerRect.position, spawnRotation) as GameObject;
        
        RectTransform rectTransform = promptObject.GetComponent<RectTransform>();
        rectTransform.SetParent(containerRect);
        rectTransform.offsetMin = containerRect.offsetMin;
        rectTransform.offsetMax = containerRect.offsetMax;
        rectTransform.localScale = Vector3.one;
        
        Sprite iconSprite = Resources.Load<Sprite>("Sprites/Icons/UI_icons/error");
        Sprite backgroundSprite = backgroundImage.sprite;
        
        PromptInterface promptInterface = promptObject.GetComponent<PromptInterface>();
        // Setting promptAction to ERROR has no branch in PromptResponse, so pressing OK falls
        // through to the final else.
        promptInterface.Setup(this, backgroundSprite, iconSprite, "Error", error, "OK", string.Empty);
    }
    
    /// <summary>
    /// Only opens a confirmation prompt; the restart happens in PromptResponse when the answer is
    /// yes.
    /// </summary>
    public void OnRestartGamePressed(){
        promptAction = PROMPT_ACTION_RESTART;
        
        RectTransform containerRect = gameObject.GetComponent<RectTransform>();
        Quaternion spawnRotation = Quaternion.identity;
        GameObject promptObject = Instantiate(promptPrefab, containerRect.position, spawnRotation) as GameObject;
        
        RectTransform rectTransform = promptObject.GetComponent<RectTransform>();
        rectTransform.SetParent(containerRect);
        rectTransform.offsetMin = containerRect.offsetMin;
        rectTransform.offsetMax = containerRect.offsetMax;
        rectTransform.localScale = Vector3.one;
        
        Sprite iconSprite = Resources.Load<Sprite>("Sprites/Icons/UI_icons/restart");
        Sprite backgroundSprite = backgroundImage.sprite;

        PromptInterface promptInterface = promptObject.GetComponent<PromptInterface>();
        promptInterface.Setup(this, backgroundSprite, iconSprite, "Restart Game", "Are you certain you want to restart the whole game?", "Yes", "No");
    }
    
    /// <summary>
    /// Only opens a confirmation prompt; on yes, PromptResponse calls the same RestartGame as the
    /// restart prompt.
    /// </summary>
    public void OnExitGamePressed(){
        promptAction = PROMPT_ACTION_EXIT;
        
        RectTransform containerRect = gameObject.GetComponent<RectTransform>();
        Quaternion spawnRotation = Quaternion.identity;
        GameObject promptObject = Instantiate(promptPrefab, containerRect.position, spawnRotation) as GameObject;
        
        RectTransform rectTransform = promptObject.GetComponent<RectTransform>();
        rectTransform.SetParent(containerRect);
        rectTransform.offsetMin = containerRect.offsetMin;
        rectTransform.offsetMax = containerRect.offsetMax;
        rectTransform.localScale = Vector3.one;
        
        Sprite iconSprite = Resources.Load<Sprite>("Sprites/Icons/UI_icons/exit");
        Sprite backgroundSprite = backgroundImage.sprite;
        
        PromptInterface promptInterface = promptObject.GetComponent<PromptInterface>();
        promptInterface.Setup(this, backgroundSprite, iconSprite, "Exit Game", "Are you certain you want to end this game?", "Yes", "No");
    }
    
    /// <summary>
    /// A false answer from any child prompt is ignored, so No or a cancel changes nothing.
    /// </summary>
    public void PromptResponse(bool response){
        if(!response){ return; }
    
        if(promptAction == PROMPT_ACTION_RESTART){
            Debug.Log("Should restart");

            // Restart and exit both end in FaceOffGame.Instance.RestartGame; only the log message
            // differs.
            FaceOffGame.Instance.RestartGame();
        }else if(promptAction == PROMPT_ACTION_EXIT){
            Debug.Log("Should exit");
            FaceOffGame.Instance.RestartGame();
        }else if(promptAction == PROMPT_ACTION_ADJUST_SCORES){
            Debug.Log("Returned from adjust scores no action required");
        }else{
            Debug.Log("Got prompt response but unknown prompt so no action");
        }
    }
    
    /// <summary>
    /// Initializes the Facebook SDK with SetInit as the init callback and OnHideUnity as the hide
    /// callback.
    /// </summary>
    public void PostToFeed(string message){
        Debug.Log("PostToFeed");
        FB.Init(SetInit, OnHideUnity);
    }

    /// <summary>
    /// Only logs whether a user is already logged in after the SDK starts.
    /// </summary>
    private void SetInit(){
        Debug.Log("SetInit");
        if (FB.IsLoggedIn) {
            Debug.Log("Already logged in");
        }else {
            Debug.Log("Initialized, but not logged in");
        }
    }

    /// <summary>
    /// Logs the visibility flag that the SDK passes when it hides or shows the game.
    /// </summary>
    private void OnHideUnity(bool isGameShown) {
        Debug.Log("OnHideUnity: isGameShown: "+isGameShown);
    }
}
