/*
 * Runs the pre-game screen that shows both teams and sets the number of rounds. Awake copies the
 * round count and first two teams from the FaceOffGame singleton, and Start fills the UI from them
 * and starts an idle timer. When the timer finishes it only raises a flag; Update plays the
 * commentary. Opening settings stops the timer, and PromptResponse restarts it when the overlay
 * closes. StartGame ends the timer, fades the screen and lets FaceOffGame load the first game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class CreateGameInterface : MonoBehaviour, PromptResponseInterface, CountdownTimer.TimerInterface
{
	public Image backgroundGradient;
	public Text teamName1, teamName2;
	public Image teamIcon1, teamIcon2;
	public GameObject numberOfRoundsControl;
	public Toggle rounds3, rounds5, rounds7, rounds9;
	public GameObject settingsPrefab;
	public RectTransform settingsTransform;
	public GameObject fadeIn;

	private FaceOffTeam team1, team2;

	private AudioSource audioSource;
	private CountdownTimer countdownTimer;
	private bool shouldPlayIdle = false;

	private SettingsInterface settingsInterface;

	int numberOfRounds;
	public int NumberOfRounds
	{
		get { return numberOfRounds; }
	}

	void Awake()
	{
		CrashlyticsUtil.SetScene();

		// Teams must hold at least two entries or the indexing below throws.
		numberOfRounds = FaceOffGame.Instance.NumberOfRounds;

		team1 = FaceOffGame.Instance.Teams [0];
		team2 = FaceOffGame.Instance.Teams [1];
	}

	void Start ()
	{
		audioSource = GetComponent<AudioSource>();
		SoundUtil.Instance.PlayCommentary(audioSource, "game_start");

		teamName1.text = team1.Name;
		teamName2.text = team2.Name;

		teamIcon1.sprite = team1.GetIcon();
		teamIcon2.sprite = team2.GetIcon();

		fadeIn.GetComponent<Image>().sprite = team1.GetGradient();

		SetSelectedNumberOfRounds ();

		// The tag "idle_timer" must match the one OnTimerTick and OnTimerFinish compare against.
		countdownTimer = new CountdownTimer(this, 30, 1, "idle_timer");
		countdownTimer.StartTimer();
	}

	void OnDestroy()
	{
		if(countdownTimer != null)
		{
			countdownTimer.EndTimer();
		}
	}

	public void SetSelectedNumberOfRounds()
	{
		// Only 3, 5 and 7 have their own case; 9 and any other value, e.g. 4 or 0, select rounds9.
		// OnValueChanged is called directly after isOn so the controller's handling runs for the
		// chosen toggle.
		switch (FaceOffGame.Instance.NumberOfRounds) 
		{
		case 3:
			rounds3.isOn = true;
			rounds3.gameObject.GetComponent<RoundSelectionController> ().OnValueChanged ();
			break;
		case 5:
			rounds5.isOn = true;
			rounds5.gameObject.GetComponent<RoundSelectionController> ().OnValueChanged ();
			break;
		case 7:
			rounds7.isOn = true;
			rounds7.gameObject.GetComponent<RoundSelectionController> ().OnValueChanged ();
			break;
		case 9:
		default:
			rounds9.isOn = true;
			rounds9.gameObject.GetComponent<RoundSelectionController> ().OnValueChanged ();
			break;
		}
	}

	public void SetNumberOfRounds(int newNumberOfRounds)
	{
		// Keeps the local copy, which StartGame sends to analytics, in step with the game setup.
		numberOfRounds = newNumberOfRounds;
		FaceOffGame.Instance.SetupGame("rounds", numberOfRounds);
	}

	public void StartGame()
	{
		countdownTimer.EndTimer();
		FaceOffGame.Instance.StartGame();
		AnalyticsUtil.TrackStartGame(numberOfRounds);
		StartCoroutine(FadeAndLoad());
	}

	public IEnumerator FadeAndLoad()
	{
		fadeIn.SetActive(true);
		fadeIn.GetComponent<Animator> ().SetTrigger ("fade in");
		// The 0.25 s wait gives the "fade in" animation time to play before the next scene loads.
		yield return new WaitForSeconds (0.25f);

		// Go to the first level
		FaceOffGame.Instance.LoadNextGame(FaceOffGame.STACK_ADD_CURRENT_SCENE);
	}

	public void OnBackPressed()
	{
		// If we are standalone, we should just quit the app
		if (FaceOffEnvironment.IsStandalone)
		{
			Application.Quit ();
		}
		else
		{
			// The state is set before BackScene runs, so the screen that comes back reads it.
			FaceOffGame.Instance.State = FaceOffGame.GAME_STATE_SETUP_TEAM_2;
			FaceOffGame.Instance.BackScene ();
		}
	}

	public void OnTimerTick(int secsUntilFinished, string tag)
	{
		if("idle_timer" == tag)
		{
		}
	}

	public void OnTimerFinish(string tag)
	{
		if("idle_timer" == tag)
		{
			shouldPlayIdle = true;
		}
	}

	void Update()
	{
		// On Android, returning after Escape or Menu skips the idle check for that frame; Menu
		// opens settings only when none is open.
		if( Application.platform == RuntimePlatform.Android )
		{
			if (Input.GetKeyUp (KeyCode.Escape))
			{
				// Back button pressed
				if (!FaceOffEnvironment.IsStandalone && settingsInterface != null)
				{
					settingsInterface.OnDonePressed();
				}
				else
				{
					OnBackPressed ();
				}
				return;
			}
			else if (Input.GetKeyUp (KeyCode.Menu) && settingsInterface == null)
			{
				// Menu button pressed
				OnSettingsPressed ();
				return;
			}
		}

		if(shouldPlayIdle)
		{
			SoundUtil.Instance.PlayCommentary(audioSource, "random");
			shouldPlayIdle = false;
			countdownTimer.ResetTimer();
			countdownTimer.StartTimer();
		}
	}

	public void OnSettingsPressed()
	{
		countdownTimer.StopTimer();

		Quaternion rotation = Quaternion.identity;
		// The overlay is parented to settingsTransform and given its offsets so it covers the same
		// rectangle; localScale is reset because SetParent keeps world scale by default.
		GameObject gameObject = (GameObject)Instantiate(settingsPrefab, settingsTransform.position, rotation);
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		transform.SetParent(settingsTransform);

		transform.offsetMin = settingsTransform.offsetMin;
		transform.offsetMax = settingsTransform.offsetMax;
		transform.localScale = Vector3.one;

		Sprite backgroundSprite = backgroundGradient.sprite;

		settingsInterface = gameObject.GetComponent<SettingsInterface>();
		settingsInterface.Setup(this, backgroundSprite);
	}

	public void PromptResponse(bool response)
	{
		// Runs whatever the response: the timer starts over, and clearing settingsInterface routes
		// the back key to OnBackPressed again.
		countdownTimer.ResetTimer();
		countdownTimer.StartTimer();
		settingsInterface = null;
	}

}
