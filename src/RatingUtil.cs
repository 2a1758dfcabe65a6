/*
 * Decides when to ask the player to rate the app and records the answer in PlayerPrefs. The prompt
 * is suppressed on standalone builds, after rating, or after choosing never. Otherwise it shows on
 * first use or once the stored next-prompt time has passed. RateLater stores that time as a tick
 * count, and RateApp opens the store page on Android.
 */
using System;
using UnityEngine;

public static class RatingUtil
{
    public const string RATING_NEXT_PROMPT_DATE = "rating_next_prompt_date";
    public const string HAS_RATED = "has_rated";

    private static AndroidJavaObject javaContext;
    private static AndroidJavaClass androidUtil;

    public static bool ShouldShowPrompt()
    {
        if (FaceOffEnvironment.IsStandalone)
            return false;

        if (UnityEngine.PlayerPrefs.GetInt(HAS_RATED, 0) == 1)
            return false;

        // Holds DateTime ticks as text, the word never, or nothing when the player has not been
        // asked yet.
        string nextPromptString = UnityEngine.PlayerPrefs.GetString(RATING_NEXT_PROMPT_DATE, string.Empty);

        if (nextPromptString == "never")
            return false;

        if (nextPromptString == string.Empty)
            return true;

        DateTime nextPrompt;
        try
        {
            nextPrompt = new DateTime(long.Parse(nextPromptString));
        }
        catch (FormatException e)
        {
            Debug.Log("Error parsing nextPromptDate: " + e.Message);
            // Unparseable text becomes the earliest possible date, so the prompt is shown.
            nextPrompt = new DateTime(0);
        }
        return DateTime.Now > nextPrompt;
    }


    public static void RateApp()
    {
        Debug.Log("Attempting to rate to: " + FaceOffEnvironment.AppStoreLink);

        Debug.Log("Android");
        if (Application.platform == RuntimePlatform.Android)
        {
            // The activity and the Java helper class are looked up once and cached in static
            // fields.
            if (androidUtil == null)
            {
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    javaContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
                androidUtil = new AndroidJavaClass("com.cyredor.unityinterface.AndroidUtil");
            }

            if (androidUtil != null)
            {
                Debug.Log("RateApp: making call to java object");
                androidUtil.CallStatic("openInGooglePlay", new object[] { javaContext, FaceOffEnvironment.AppStoreLink });
            }
        }

        // Set on every platform, even where no store page was opened, so ShouldShowPrompt returns
        // false from now on.
        UnityEngine.PlayerPrefs.SetInt(HAS_RATED, 1);
    }

    public static void RateLater()
    {
        // Example: a call at noon stores the ticks for noon the next day, 864,000,000,000 ticks
        // later, and ShouldShowPrompt returns true once that moment passes.
        DateTime nextPromptDate = DateTime.Now.AddDays(1);
        UnityEngine.PlayerPrefs.SetString(RATING_NEXT_PROMPT_DATE, nextPromptDate.Ticks.ToString());
    }

    public static void RateNever()
    {
        UnityEngine.PlayerPrefs.SetString(RATING_NEXT_PROMPT_DATE, "never");
    }
}
