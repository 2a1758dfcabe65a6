/*
 * Loads the names array from the team_names resource once, then returns a random entry on each
 * call.
 */
using UnityEngine;
using SimpleJSON;

public class TeamNamesUtil : MonoBehaviour {

	private static JSONArray teamNames;

	public static JSONNode GetTeamNames()
	{
		if(teamNames == null)
		{
			LoadTeamNames();
		}
		
		// The upper bound is exclusive, so the index runs from 0 to Count-1.
		return teamNames[Random.Range (0, teamNames.Count)];
	}

	private static void LoadTeamNames()
	{
		TextAsset teamsData = (TextAsset)Resources.Load("team_names" , typeof(TextAsset));
		
		JSONNode jsonNode = JSON.Parse(teamsData.text);
		
		teamNames = jsonNode["names"].AsArray;
	}

}
