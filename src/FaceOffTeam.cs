/*
 * Holds one team's name, running score, colour and appearance choices. The score grows by each
 * resolved turn's total, and the icon and background are looked up by index, the icon from a fixed
 * list of Resources sprite paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FaceOffTeam
{
	/// <summary>
	/// SymbolIndex indexes this list, so valid values run 0 to 11; Resources.Load takes paths
	/// relative to a Resources folder, without extension.
	/// </summary>
	private static List<string> availableIcons = new List<string> {
		"Sprites/Icons/Team_icons/ROCKET",
		"Sprites/Icons/Team_icons/ROBOT",
		"Sprites/Icons/Team_icons/SKULL",
		"Sprites/Icons/Team_icons/OWL",
		"Sprites/Icons/Team_icons/Helmet",
		"Sprites/Icons/Team_icons/BBALL",
		"Sprites/Icons/Team_icons/girl",
		"Sprites/Icons/Team_icons/boy",
		"Sprites/Icons/Team_icons/old_man",
		"Sprites/Icons/Team_icons/FISH",
		"Sprites/Icons/Team_icons/CHESS",
		"Sprites/Icons/Team_icons/ying_yang"
	};

	private string name;
	private float score;
	private string colorString;
	private string colorHexValue;
	private int symbolIndex;
	private int gradientIndex;
	private bool hasSelected;


	public string Name {
		get {
			return this.name;
		}
		set {
			this.name = value;
		}
	}

	public float Score {
		get {
			return this.score;
		}

		set {
			this.score = value;
		}
	}

	public string ColorString {
		get {
			return colorString;
		}

		set {
			colorString = value;
		}
	}

	public string ColorHexValue {
		get {
			return colorHexValue;
		}

		set {
			colorHexValue = value;
		}
	}

	public int SymbolIndex {
		get {
			return symbolIndex;
		}
		set {
			symbolIndex = value;
		}
	}

	public int GradientIndex {
		get {
			return gradientIndex;
		}
		set {
			gradientIndex = value;
		}
	}

	public bool HasSelected {
		get {
			return hasSelected;
		}
		set {
			hasSelected = value;
		}
	}


	public void ResolveTask (FaceOffTurn turn)
	{
		// TotalScore already includes the multiplier and is set by the turn's completion methods,
		// so call this after one of them.
		score += turn.TotalScore;
	}

	public Sprite GetGradient ()
	{
		return GradientHelper.GetGradient (gradientIndex);
	}

	public Sprite GetIcon ()
	{
		string imagePath = availableIcons [symbolIndex];
		return Resources.Load<Sprite> (imagePath);
	}
}
