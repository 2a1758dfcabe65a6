/*
 * Singleton component that stores one pending Facebook action (feed post, like, screenshot upload
 * or app activation) and runs it only once the SDK is initialized and the player is logged in. The
 * public request methods write the action and its data into shared fields, then call
 * ResolvePendingAction. That method either starts FB.Init, whose callback SetInit continues the
 * flow, or starts FB.Login, whose callback LoginCallback re-enters it on success, or dispatches
 * the stored action. Only one action is held at a time, so a new request overwrites an earlier
 * unresolved one.
 */
using UnityEngine;
using Facebook;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class FacebookUtil : MonoBehaviour {
    public const int PENDING_ACTION_NONE      = 0;
    public const int PENDING_ACTION_POST      = 1;
    public const int PENDING_ACTION_SCREENSHOT= 2;
    public const int PENDING_ACTION_ACTIVATE  = 3;
    public const int PENDING_ACTION_LIKE      = 4;

    public const string LOGO_URL = "http://studio.example/cache/img/mockup_1445582145.png";
    public const string FB_URL = "http://studio.example/";

    private string pendingMessage = string.Empty;
    private string pendingUrl     = string.Empty;

    protected string   lastResponse = string.Empty;
    private   bool     isInitialized;
    private   int      pendingAction;
    private   byte[]   pendingScreenshot;
    
    /// <summary>
    /// Created lazily by the Instance getter on a fresh GameObject, and Awake uses it to spot
    /// duplicate components.
    /// </summary>
    private static   FacebookUtil instance = null;
    private static   GameObject   go       = null;

    public static FacebookUtil Instance {
        get {
            if(instance == null) {
                go = new GameObject();
                go.name  = "FacebookUtil";
                instance = go.AddComponent<FacebookUtil>();
            }

            return instance;
        }
    }

    void Awake() {
        // Only a component other than the stored instance is destroyed; while instance is still
        // null, nothing is removed.
        if(instance != null && instance != this) {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start() {
       
    }
	
    // Update is called once per frame
    void Update() {
	
    }

    public void ActivateApp() {
        if(FaceOffEnvironment.IsStandalone) {
            return;
        }

        // Before initialization, activation is recorded so SetInit performs FB.ActivateApp instead
        // of starting a login.
        if(!isInitialized) {
            pendingAction = PENDING_ACTION_ACTIVATE;
            FB.Init(SetInit, OnHideUnity, null );           
        } else {
            FB.ActivateApp();
        }
    }


    public void Like() {
        Debug.Log ("Like");
        pendingAction = PENDING_ACTION_LIKE;
        ResolvePendingAction();
    }

    public void PostToFeed(string message, string url) {
        Debug.Log ("PostToFeed");
        pendingMessage = message;
        pendingAction = PENDING_ACTION_POST;
        pendingUrl = url;
        ResolvePendingAction();
    }

    public void PostScreenshot(byte[] screenshot, string caption) {
        Debug.Log ("PostScreenshot");
        pendingScreenshot = screenshot;
        pendingMessage    = caption;
        pendingAction     = PENDING_ACTION_SCREENSHOT;
        ResolvePendingAction();
    }

    private void FeedAction() {
        Debug.Log (string.Format("FeedAction: pendingMessage: {0} pendingUrl: {1}", pendingMessage, pendingUrl));
        var linkText = StringUtil.Instance.GetString("facebook_link_text");
        // The url and message come from the fields set by PostToFeed, and the link text comes from
        // a localized string.
        FB.Feed(string.Empty, pendingUrl, linkText, pendingMessage);
        ClearPendingAction();
    }

    private void SetInit() {
        isInitialized = true;
        Debug.Log ("SetInit");
        if(pendingAction == PENDING_ACTION_ACTIVATE) {
            FB.ActivateApp();
        } else if(FB.IsLoggedIn) {
            Debug.Log("Already logged in");
            ResolvePendingAction();
        } else {
            Debug.Log("Initialized, but not logged in");
            // A successful login re-enters ResolvePendingAction through LoginCallback, so the
            // stored action then runs.
            FB.Login("email,publish_actions", LoginCallback);
        }
    }

    /// <summary>
    /// Called from the request methods, SetInit and LoginCallback, so one request can pass through
    /// here several times. For example, PostToFeed on a fresh start goes Init, SetInit, Login,
    /// LoginCallback, back here, then FeedAction.
    /// </summary>
    private void ResolvePendingAction() {
        if(!isInitialized) {
            FB.Init(SetInit, OnHideUnity, null );
        } else if(!FB.IsLoggedIn) {
            Debug.Log("PostToFeed: Initialized but not logged in");
            FB.Login("email", LoginCallback);
        } else {
            switch(pendingAction) {
                case PENDING_ACTION_POST:
                    FeedAction();
                    break;
                case PENDING_ACTION_LIKE:
                    LikeAction();
                    break;
                case PENDING_ACTION_SCREENSHOT:
                    StartCoroutine(ScreenshotAction());
                    break;
            }
            // The screenshot coroutine still runs after this reset, because it reads
            // pendingScreenshot and pendingMessage, and this line does not clear them.
            pendingAction = PENDING_ACTION_NONE;
        }
    }
 
    void OnHideUnity(bool isGameShown) {
        Debug.Log ("OnHideUnity: isGameShown: " + isGameShown);
    }

    void LoginCallback(FBResult result) {
        // On an error or a cancelled login, the action is not run and lastResponse records the
        // reason.
        if (result.Error != null)
            lastResponse = "Error Response:\n" + result.Error;
        else if (!FB.IsLoggedIn)
        {
            lastResponse = "Login cancelled by Player";
        }
        else
        {
            lastResponse = "Login was successful!";
            ResolvePendingAction();
        }
        Debug.Log ("LoginCallback: " + lastResponse);
    }

    void OnLoggedIn() {
        Debug.Log ("Logged in. ID: " + FB.UserId);

        ResolvePendingAction();
    }
        
    private void LikeAction() {
        Debug.Log("LikeAction AppId: " + FB.AppId);

        // Posts to the likes edge of the app's own id, for example "/123/likes" when AppId is 123.
        FB.API(string.Format("/{0}/likes", FB.AppId), Facebook.HttpMethod.POST, APICallback);
        ClearPendingAction();
    }
        
    void APICallback(FBResult result) {
        Debug.Log ("APICallback");
        if (result.Error != null)
        {
            Debug.LogError(result.Error);

            return;
        }

        Debug.Log("Success!");
    }

    void MyPictureCallback(Texture texture)
    {
        Debug.Log ("MyPictureCallback");
        if(texture == null) {
            return;
        }
    }

    IEnumerator ScreenshotAction() {
        // Waiting for the end of the frame lets ReadPixels capture the fully rendered screen.
        yield return new WaitForEndOfFrame();
    
        byte[] screenshot;
    
        // A caller-supplied image is uploaded unchanged; otherwise the whole screen is captured,
        // for example 1920x1080 pixels.
        if (pendingScreenshot != null)
        {
            screenshot = pendingScreenshot;
        } 
        else
        {
            int width = Screen.width;
            int height = Screen.height;
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
    
            screenshot = tex.EncodeToPNG();
            // Only the PNG bytes are needed, so the texture is destroyed right after encoding.
            Destroy(tex);
        }

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "Brainstorm.png");
        wwwForm.AddField("caption", pendingMessage);
    
        FB.API("me/photos", Facebook.HttpMethod.POST, APICallback, wwwForm);
        ClearPendingAction();
    }

    /// <summary>
    /// The message becomes null rather than empty, and pendingUrl is left as it was.
    /// </summary>
    public void ClearPendingAction() {
        pendingScreenshot = null;
        pendingMessage = null;
        pendingAction = PENDING_ACTION_NONE;
    }
}
