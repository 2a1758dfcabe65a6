/*
 * Score-editing prompt for the first two FaceOffGame teams: Start fills in names, icons and
 * current scores, the yes button writes back any edits that parse, and both buttons report the
 * choice to the PromptResponseInterface given in Setup before destroying the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustScoreInterface : MonoBehaviour
{
	public	Image	backgroundImage;
	public	Image	teamIcon1;
	public	Image	teamIcon2;
	public	Text	teamName1;
	public	Text	teamName2;
	public	InputField	teamScore1;
	public	InputField	teamScore2;
	
	private	PromptResponseInterface	responseInterface;
	
	private	FaceOffTeam	team1;
	private	FaceOffTeam	team2;
	
	void	Start()
	{
		team1 = FaceOffGame.Instance.Teams[0];
		team2 = FaceOffGame.Instance.Teams[1];
		
		teamName1.text = team1.Name;
		teamName2.text = team2.Name;
		
		teamIcon1.sprite = team1.GetIcon();
		teamIcon2.sprite = team2.GetIcon();
		
		teamScore1.text = team1.Score.ToString();
		teamScore2.text = team2.Score.ToString();
	}
	
	public void Setup(PromptResponseInterface response, Sprite backgroundSprite)
	{
		responseInterface = response;
		backgroundImage.sprite = backgroundSprite;
	}
	
	public void OnYesPressed()
	{
		int	newScore1;
		// Text that isn't a whole number, such as "12a" or an empty field, leaves that team's
		// score unchanged instead of failing.
		if (int.TryParse(teamScore1.text, out newScore1))
		{
			team1.Score = newScore1;
		}
		int	newScore2;
		if (int.TryParse(teamScore2.text, out newScore2))
		{
			team2.Score = newScore2;
		}
		
		responseInterface.PromptResponse(true);
		Destroy(gameObject);
	}
	
	public void OnNoPresseed()
	{
		responseInterface.PromptResponse(false);
		Destroy(gameObject);
	}
}
