/*
 * Keeps localized text as key-value pairs read from a per-language JSON resource and serves it
 * through one persistent instance. A copy placed in a scene claims the instance in Awake, later
 * copies destroy themselves, and Instance creates a hidden one if none exists. LoadStrings must
 * run before GetString.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class StringUtil : MonoBehaviour {

	private static StringUtil instance;
	
	public static StringUtil Instance
	{
		get
		{
			if(instance == null)
			{
				instance = GameObject.FindObjectOfType<StringUtil>();
				
				if(instance == null)
				{
					GameObject stringObject = new GameObject();
					stringObject.hideFlags = HideFlags.HideAndDontSave;
					instance = stringObject.AddComponent<StringUtil>();
				}
			}
			
			return instance;
		}
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		if(instance == null)
		{
			instance = this;
		}
		else if(instance != this)
		{
			Destroy(gameObject);
		}
	}
	
	private string localizationCode;
	private Dictionary<string, string> stringDictionary = new Dictionary<string, string>();
	
	public string GetString(string key){
		// Throws if the key was not loaded for the current language.
		return stringDictionary[key];
	}

	public void AddString(string key, string value){
		 stringDictionary.Add(key, value);
	}

	public void LoadStrings(string languageCode){

		stringDictionary.Clear();

		// For code "en" this loads the resource strings_en, expected to hold
		// {"strings":[{"key":...,"value":...}]}.
		TextAsset stringData = (TextAsset)Resources.Load("strings_" + languageCode , typeof(TextAsset));
		
		JSONNode jsonNode = JSON.Parse(stringData.text);
		
		JSONArray jsonStrings = jsonNode["strings"].AsArray;
		for(int i = 0;i < jsonStrings.Count; i++) 
		{
			JSONNode node = jsonStrings[i];
			string key = node["key"];
			string val = node["value"];
			// A key repeated in the file throws here, leaving the entries before it loaded.
			AddString(key, val);
		}
	}
}
