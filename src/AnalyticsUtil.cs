/*
 * Static helpers that report gameplay, sharing and purchase events to Unity Analytics. Each Track
 * method builds a parameter dictionary keyed by the private label constants and passes it, with
 * one of the private event names, to Analytics.CustomEvent. Most of them also write a line to the
 * Unity console first. The fields are fixed strings, so calls can come in any order and carry no
 * state between them. GetHour supplies the shifted clock hour that the start and finish events
 * attach.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System;

public class AnalyticsUtil : MonoBehaviour {

	//event types
	private static string EVENT_START_GAME = "start_game";
	/// <summary>
	/// Event names given as the first argument to Analytics.CustomEvent; they are private, so other
	/// code can send them only through the Track methods.
	/// </summary>
	private static string EVENT_CONTINUE_GAME = "continue_game";
	private static string EVENT_START_LEVEL = "start_level";
	private static string EVENT_FINISH_GAME = "finish_game";
	private static string EVENT_RESTART_GAME = "restart_game";
	private static string EVENT_SOCIAL_SHARE = "social_share";
	private static string EVENT_SOCIAL_SCREENSHOT = "social_screenshot";
	private static string EVENT_CONTACT_US = "contact_us";
	private static string EVENT_SHOW_PURCHASE_DIALOG = "show_purchase_dialog";
	private static string EVENT_PURCHASE_INIT_FAILED = "purchase_init_failed";
	private static string EVENT_PURCHASE_PLAY = "purchase_play";
	private static string EVENT_PURCHASE_SOCIAL_LIKE = "purchase_social_like";
	private static string EVENT_PURCHASE_SOCIAL_SHARE = "purchase_social_share";
	private static string EVENT_PURCHASE_WAIT = "purchase_wait";
	private static string EVENT_INIT_FULL_PURCHASE = "init_full_purchase";
	private static string EVENT_COMPLETE_FULL_PURCHASE = "complete_full_purchase";
	private static string EVENT_FAIL_FULL_PURCHASE = "fail_full_purchase";
	
	//data labels
	private static string DATA_NAME_ROUNDS = "rounds";
	/// <summary>
	/// Keys for the parameter dictionaries; the same key can appear in more than one event, as hour
	/// does in both start_game and finish_game.
	/// </summary>
	private static string DATA_NAME_HOUR = "hour";
	private static string DATA_NAME_TYPE = "type";
	private static string DATA_NAME_WINNING_SCORE = "winning_score";
	private static string DATA_NAME_LOSING_SCORE = "losing_score";
	private static string DATA_NAME_PLATFORM = "platform";
	private static string DATA_NAME_CAN_PLAY = "can_play";
	private static string DATA_NAME_JUST_PLAYED = "just_played";
	
	//data values for DATA_NAME_TYPE
	public static string VALUE_DIALOG_TYPE_PLAY_AVAILABLE = "play_available";
	/// <summary>
	/// Public so callers can pass them as the type argument of TrackShowPurchaseDialog, which
	/// stores that argument under DATA_NAME_TYPE.
	/// </summary>
	public static string VALUE_DIALOG_TYPE_SOCIAL_LIKE_AVAILABLE = "social_like_available";
	public static string VALUE_DIALOG_TYPE_SOCIAL_AVAILABLE = "social_available";
	public static string VALUE_DIALOG_TYPE_MUST_WAIT = "must_wait";
	
	/// <summary>
	/// Both values are sent as prefixed strings, not numbers: with 5 rounds at shifted hour 14, the
	/// event carries rounds "rounds:5" and hour "hour:14".
	/// </summary>
	public static void TrackStartGame (int numRounds)
	{
		int hour = AnalyticsUtil.GetHour();
		
		Debug.Log(string.Format("TrackStartGame - rounds: {0} hour: {1}", numRounds, hour));
		
		Analytics.CustomEvent(
			AnalyticsUtil.EVENT_START_GAME,
			new Dictionary<string, object>()
			{
				{ DATA_NAME_ROUNDS, ("rounds:" + numRounds) },
				{ DATA_NAME_HOUR, ("hour:" + hour) }
			}
		);
	}

	/// <summary>
	/// Overload with no parameters; it sends finish_game with an empty dictionary, while the
	/// two-score overload below uses the same event name with parameters.
	/// </summary>
	public static void TrackFinishGame ()
	{
		Debug.Log("TrackFinishGame");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_FINISH_GAME, new Dictionary<string, object>());
	}
	
	public static void TrackContinueGame ()
	{
		Debug.Log("TrackContinueGame");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_CONTINUE_GAME, new Dictionary<string, object>());
	}

	public static void TrackStartLevel (string type)
	{
		Debug.Log(string.Format("TrackStartLevel: {0}", type));

		Analytics.CustomEvent(
			AnalyticsUtil.EVENT_START_LEVEL,
			new Dictionary<string, object>()
			{
				{ DATA_NAME_TYPE, type }
			}
		);
	}
	
	/// <summary>
	/// The scores go in as raw floats, but the hour is still the prefixed string used by
	/// TrackStartGame, so the same hour label has one format across both events.
	/// </summary>
	public static void TrackFinishGame (float winningScore, float losingScore)
	{
		Debug.Log(string.Format("TrackFinishGame - winning_score: {0} losing_score: {1}", winningScore, losingScore));
		
		Analytics.CustomEvent(
			AnalyticsUtil.EVENT_FINISH_GAME,
			new Dictionary<string, object>()
			{
				{ DATA_NAME_WINNING_SCORE, winningScore },
				{ DATA_NAME_LOSING_SCORE, losingScore },
				{ DATA_NAME_HOUR, ("hour:" + GetHour()) }
			}
		);
	}
	
	public static void TrackRestartGame ()
	{
		Debug.Log("TrackRestartGame");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_RESTART_GAME, new Dictionary<string, object>());
	}

	/// <summary>
	/// Unlike most Track methods this writes nothing to the console; the platform string is passed
	/// through unchanged.
	/// </summary>
	public static void TrackSocialShare (string platform)
	{
		Analytics.CustomEvent(
				AnalyticsUtil.EVENT_SOCIAL_SHARE,
			new Dictionary<string, object>()
				{
						{ DATA_NAME_PLATFORM, platform }
				}
		);
	}

	public static void TrackSocialScreenshot (string platform)
	{
		Analytics.CustomEvent(
				AnalyticsUtil.EVENT_SOCIAL_SCREENSHOT,
		   new Dictionary<string, object>()
				{
						{ DATA_NAME_PLATFORM, platform }
				}
		);
	}

	public static void TrackContactUs ()
	{
		Debug.Log("TrackContactUs");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_CONTACT_US, new Dictionary<string, object>());
	}

	/// <summary>
	/// justPlayed is stored as a bool value, while type is the string given by the caller, usually
	/// one of the VALUE_DIALOG_TYPE constants.
	/// </summary>
	public static void TrackShowPurchaseDialog(string type, bool justPlayed)
	{
		Debug.Log("TrackShowPurchaseDialog type: " + type);
		
		Analytics.CustomEvent(
				AnalyticsUtil.EVENT_SHOW_PURCHASE_DIALOG,
			new Dictionary<string, object>()
				{
						{ DATA_NAME_TYPE, type },
						{ DATA_NAME_JUST_PLAYED, justPlayed }
				}
		);
	}

	public static void TrackPurchaseInitFailed()
	{
		Debug.Log("TrackPurchaseInitFailed");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_PURCHASE_INIT_FAILED, new Dictionary<string, object>());
	}

	public static void TrackPurchasePlay()
	{
		Debug.Log("TrackPurchasePlay");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_PURCHASE_PLAY, new Dictionary<string, object>());
	}

	public static void TrackPurchaseSocialLike(string platform)
	{
		Debug.Log("TrackPurchaseSocialLike");
		Analytics.CustomEvent(
				AnalyticsUtil.EVENT_PURCHASE_SOCIAL_LIKE,
		   new Dictionary<string, object>()
				{
						{ DATA_NAME_PLATFORM, platform }
				}
		);
	}

	public static void TrackPurchaseSocialShare(string platform)
	{
		Debug.Log("TrackPurchaseSocialShare");
		Analytics.CustomEvent(
				AnalyticsUtil.EVENT_PURCHASE_SOCIAL_SHARE,
		   new Dictionary<string, object>()
				{
						{ DATA_NAME_PLATFORM, platform }
				});
	}

	public static void TrackPurchaseWait()
	{
		Debug.Log("TrackPurchaseWait");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_PURCHASE_WAIT, new Dictionary<string, object>());
	}			

	public static void TrackInitFullPurchase()
	{
		Debug.Log("TrackInitFullPurchase");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_INIT_FULL_PURCHASE, new Dictionary<string, object>());
	}

	public static void TrackCompleteFullPurchase()
	{
		Debug.Log("TrackCmpleteFullPurchase");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_COMPLETE_FULL_PURCHASE, new Dictionary<string, object>());
	}

	public static void TrackFailFullPurchase()
	{
		Debug.Log("TrackFailFullPurchase");
		Analytics.CustomEvent(AnalyticsUtil.EVENT_FAIL_FULL_PURCHASE, new Dictionary<string, object>());
	}
	
	/// <summary>
	/// Returns the UTC hour moved back a fixed 8 hours and wrapped into 0 to 23, with no
	/// daylight-saving change: UTC 20 gives 12 and UTC 3 gives 3 + 16 = 19.
	/// </summary>
	private static int GetHour()
	{
		try
		{
			int utcHour = DateTime.UtcNow.Hour;
			
			return (utcHour >= 8) ? (utcHour - 8) : (utcHour + 16);
		}
		catch (TimeZoneNotFoundException)
		{
			Debug.Log("Error getting pacific time zone");
			return 0;
		}
		catch (InvalidTimeZoneException)
		{
			Debug.Log("Error getting pacific hour");
			return 0;
		}
	}
	
}
