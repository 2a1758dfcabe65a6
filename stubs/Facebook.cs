// Stand-in for the Facebook sign-in and sharing SDK used by src/FacebookUtil.cs and
// src/SettingsInterface.cs. Nothing leaves the machine: init and login succeed at once, and every
// post and API call is recorded with Player.Report("facebook", ...) and answered with success.
// FB and FBResult sit in the global namespace, the delegates and HttpMethod in namespace Facebook.
using UnityEngine;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isGameShown);

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}

public class FBResult
{
    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    // Null when the call succeeded.
    public string Error { get; private set; }
    public string Text { get; private set; }
}

public static class FB
{
    private const string NotInitialised = "FB.Init has not been called";
    private static int postCount;

    public static string AppId => "100000000000001";

    // Empty until Login.
    public static string UserId { get; private set; } = string.Empty;
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }

    /// <summary>
    /// Marks the SDK initialised and calls onInitComplete before returning, where the SDK loads
    /// asynchronously and calls back later; onHideUnity and authResponse are ignored.
    /// </summary>
    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        Player.Report("facebook", "init app=" + AppId);
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    /// <summary>
    /// No dialog is shown and no permission is asked for: once initialised, login always succeeds
    /// with a fixed user ID, and the callback runs before Login returns.
    /// </summary>
    public static void Login(string scope, Facebook.FacebookDelegate callback = null)
    {
        FBResult result;
        if (!IsInitialized)
        {
            Player.Report("facebook", "login refused: " + NotInitialised);
            result = new FBResult(string.Empty, NotInitialised);
        }
        else
        {
            IsLoggedIn = true;
            UserId = "100000000000777";
            Player.Report("facebook", string.Format("login scope={0} user={1}", scope, UserId));
            result = new FBResult("{\"user_id\":\"" + UserId + "\",\"is_logged_in\":true}", null);
        }
        if (callback != null)
        {
            callback(result);
        }
    }

    public static void ActivateApp()
    {
        Player.Report("facebook", IsInitialized ? "activate app" : "activate app refused: " + NotInitialised);
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
        string linkDescription = "", string picture = "", Facebook.FacebookDelegate callback = null)
    {
        FBResult result;
        string error = Refusal();
        if (error != null)
        {
            Player.Report("facebook", "feed refused: " + error);
            result = new FBResult(string.Empty, error);
        }
        else
        {
            string text = string.Format("feed link={0} name={1} caption={2}", link, linkName, linkCaption);
            if (!string.IsNullOrEmpty(toId))
            {
                text += " to=" + toId;
            }
            if (!string.IsNullOrEmpty(linkDescription))
            {
                text += " description=" + linkDescription;
            }
            if (!string.IsNullOrEmpty(picture))
            {
                text += " picture=" + picture;
            }
            Player.Report("facebook", text);
            postCount++;
            result = new FBResult("{\"post_id\":\"" + UserId + "_" + postCount + "\"}", null);
        }
        if (callback != null)
        {
            callback(result);
        }
    }

    // Why a post or API call cannot go out, or null when it can.
    private static string Refusal()
    {
        if (!IsInitialized)
        {
            return NotInitialised;
        }
        return IsLoggedIn ? null : "not logged in";
    }

    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback = null, WWWForm formData = null)
    {
        FBResult result;
        string error = Refusal();
        if (error != null)
        {
            Player.Report("facebook", "api refused: " + error);
            result = new FBResult(string.Empty, error);
        }
        else
        {
            string text = string.Format("api {0} {1}", method, query);
            if (formData != null)
            {
                byte[] body = formData.data;
                text += string.Format(" form={0} bytes", body == null ? 0 : body.Length);
            }
            Player.Report("facebook", text);
            result = new FBResult("{\"success\":true}", null);
        }
        if (callback != null)
        {
            callback(result);
        }
    }
}
