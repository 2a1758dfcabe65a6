/*
 * Passes text to outside sharing. PostTweet opens the tweet intent page in the browser with the
 * message in the query string. ShareText and ShareImage call a Java helper class on Android and do
 * nothing on other platforms. Both Android methods share the cached activity and helper class, and
 * whichever runs first sets them up.
 */
using System;
using UnityEngine;

public class TwitterUtil : MonoBehaviour {

	private const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
	private const string TWEET_LANGUAGE = "en";

	public static void PostTweet(string message) {

		Debug.Log("PostTweet");

		// EscapeURL turns spaces into '+', so "hi there" becomes "hi+there" and then "hi%20there";
		// a literal '+' was already escaped to %2B and is left alone.
		message = WWW.EscapeURL(message).Replace("+", "%20");
		Application.OpenURL(TWITTER_ADDRESS + "?text=" + message + "&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
	}

	private static AndroidJavaObject javaContext;
	private static AndroidJavaClass androidUtil;

	public static void ShareText(string message) 
	{
		Debug.Log("ShareText");
		Debug.Log("Android");
		
		if( Application.platform == RuntimePlatform.Android )
		{
			// The first Android call caches the current activity, which becomes the context passed
			// to every later Java call.
			if(androidUtil == null) {
				using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){

					javaContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				}

				androidUtil = new AndroidJavaClass("com.cyredor.unityinterface.AndroidUtil");
			}

			if(androidUtil != null)
			{
				Debug.Log("ShareText: making call to java object");
				androidUtil.CallStatic("shareText", javaContext, message, "Share text to..");
			}
		}
	}

	public static void ShareImage(string path, string message) 
	{
		Debug.Log("ShareImage");
		Debug.Log("Android");
		
		if( Application.platform == RuntimePlatform.Android )
		{
			if(androidUtil == null) {
				using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
					
					javaContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				}
				
				androidUtil = new AndroidJavaClass("com.cyredor.unityinterface.AndroidUtil");
			}
			
			if(androidUtil != null)
			{
				Debug.Log("ShareImage: making call to java object");
				androidUtil.CallStatic("shareImage", javaContext, path, message, "Share image to..");
			}
		}
	}
}
