/*
 * Talks to the game's web service. Each coroutine builds a URL from the configured host, a path
 * and a query string from GetParameters, sends it with a Basic Authorization header, and yields
 * the WWW request until it finishes, so callers must run it through StartCoroutine. SendStatistics
 * clears stats after success, and ShareCard posts a body and reports through a callback; the other
 * requests only log.
 */
using UnityEngine;
using System.Collections;

using SimpleJSON;
using System.Collections.Generic;
using System.Text;
using System;

public class WebserviceUtil 
{
	public static IEnumerator GetSiteCards() 
	{			
		string serviceUrl = "v1/site/cards";
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		// The dictionary starts empty, but GetParameters adds appKey to it, so the URL ends in
		// ?appKey=...
		string url = FaceOffEnvironment.WebserviceHost + serviceUrl + GetParameters(parameters);
		
		Debug.Log("url: " + FaceOffEnvironment.WebserviceHost + serviceUrl);
		WWW download = new WWW(url, null, GetHeaderValues());
		yield return download;

		if (!string.IsNullOrEmpty(download.error))
		{			
			Debug.Log("Error downloading: " + download.error);
		}
		else
		{
			Debug.Log (download.text);
		}

	}

	public static IEnumerator SendStatistics() 
	{			
		string serviceUrl = "v1/site/sendstats";
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		// Returns before sending any request when nothing is queued.
		if(!FaceOffGame.Instance.statistics.IsStatisticToSend())
		{
			Debug.Log ("No statistics to send");
			yield break;
		}

		// The whole statistics JSON travels escaped in the query string, not in a request body.
		parameters.Add("statdata", FaceOffGame.Instance.statistics.GetJson());

		string url = FaceOffEnvironment.WebserviceHost + serviceUrl + GetParameters(parameters);
		
		Debug.Log("url: " + FaceOffEnvironment.WebserviceHost + serviceUrl);
		WWW download = new WWW(url, null, GetHeaderValues());
		yield return download;
		
		if (!string.IsNullOrEmpty(download.error))
		{			
			Debug.Log("Error downloading: " + download.error);
			Debug.Log("Returned doc: " + download.text);
		}
		else
		{
			Debug.Log (download.text);
			// Stats are cleared only after a successful response, so a failed send keeps the data
			// for a later attempt.
			FaceOffGame.Instance.statistics.ClearStats();
		}
		
	}

	public static IEnumerator ReportCard(int cardId) 
	{			
		string serviceUrl = "v1/site/reportcard";
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		parameters.Add("cardId", cardId.ToString());
		
		string url = FaceOffEnvironment.WebserviceHost + serviceUrl + GetParameters(parameters);
		
		Debug.Log("url: " + FaceOffEnvironment.WebserviceHost + serviceUrl);
		WWW download = new WWW(url, null, GetHeaderValues());
		yield return download;
		
		if (!string.IsNullOrEmpty(download.error))
		{			
			Debug.Log("Error downloading: " + download.error);
			Debug.Log("Returned doc: " + download.text);
		}
		else
		{
			Debug.Log (download.text);
		}
	}

	/// <summary>
	/// Posts the PNG bytes as the multipart field image while the card details go in the query
	/// string. The callback gets (false, null) on a transport error, (false, json) when
	/// results.status is not "success", and (true, json) otherwise.
	/// </summary>
	public static IEnumerator ShareCard(int cardId, string cardType, string teamName, int pts, byte[] image, Action<bool, JSONNode> callback) 
	{			
		string serviceUrl = "v1/site/sharecard";
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		parameters.Add("cardId", cardId.ToString());
		parameters.Add("cardType", cardType);
		parameters.Add("teamName", teamName);
		parameters.Add("pts", pts.ToString());

		string url = FaceOffEnvironment.WebserviceHost + serviceUrl + GetParameters(parameters);

		WWWForm webForm = new WWWForm();
		
		webForm.AddBinaryData ("image", image, "image.png", "image/png");
		
		// Starts from the form's own headers so its multipart content type is kept, then adds the
		// Basic auth header.
		Dictionary<string, string> headers = webForm.headers;
		
		string authString = string.Format("Basic {0}", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(FaceOffEnvironment.WebserviceUser + ":" + FaceOffEnvironment.WebservicePassword)));

		headers.Add ("Authorization", authString);
		
		WWW download = new WWW(url, webForm.data, headers);
		yield return download;
		
		if (!string.IsNullOrEmpty(download.error))
		{			
			Debug.Log("Error downloading: " + download.error);
			Debug.Log("Returned doc: " + download.text);
			callback(false, null);
		}
		else
		{
			JSONNode resultJson = JSON.Parse(download.text);

			string status = resultJson["results"]["status"];

			if(status != "success")
			{
				Debug.Log ("ShareCard api returned but was not successful");
				callback(false, resultJson);
			}
			else 
			{
				Debug.Log(download.text);	
				callback(true, resultJson);
			}

		}
	}

	public static string GetParameters(Dictionary<string, string> parameters)
	{
		// Adds appKey to the caller's own dictionary unless it is already there, so the caller
		// sees the change.
		if(!parameters.ContainsKey("appKey"))
			parameters.Add("appKey", FaceOffEnvironment.WebserviceAppKey);

		if(parameters.Count == 0)
			return string.Empty;

		string queryString = "?";
		bool firstParameter = true;
		
		foreach(KeyValuePair<string, string> entry in parameters) 
		{
			if(!firstParameter)
			{
				queryString += "&";
			}
			
			firstParameter = false;

			// Only values are escaped and keys go in as written. For example, cardId 5 gives
			// ?cardId=5&appKey=<escaped key>, with the pairs in the dictionary's enumeration
			// order.
			queryString += entry.Key + "=" + WWW.EscapeURL(entry.Value);
		}
		
		return queryString;
	}
	
	/// <summary>
	/// Builds a form-encoded body in UTF-8, joining the pairs with '&amp;' and no leading '?'.
	/// Unlike GetParameters it adds no appKey, and an empty dictionary gives an empty array.
	/// </summary>
	public static byte[] GetPostData(Dictionary<string, string> postData)
	{
		string postString = string.Empty;
		bool firstParameter = true;
		
		foreach(KeyValuePair<string, string> entry in postData) 
		{
			if(!firstParameter)
			{
				postString += "&";
			}
			
			firstParameter = false;
			
			postString += entry.Key + "=" + WWW.EscapeURL(entry.Value);
		}
		
		return new System.Text.UTF8Encoding().GetBytes(postString);
	}
	
	public static Dictionary<string, string> GetHeaderValues()
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();

		// The user:password pair is UTF-8 encoded and then Base64 encoded, as HTTP Basic
		// authentication requires.
		string authString = string.Format("Basic {0}", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(FaceOffEnvironment.WebserviceUser + ":" + FaceOffEnvironment.WebservicePassword)));
		
		headers.Add ("Authorization", authString);
		
		return headers;
	}
}
