/*
 * Runs the title screen. Awake initialises the game; Start sets the version label, the continue,
 * new-game and debug crash buttons, the license check and the idle timer. If the full version
 * isn't bought, Start also shows the purchase overlay. Settings, purchase and access-denied
 * overlays are all built the same way under settingsTransform. The settings and purchase overlays
 * report back through PromptResponse, which restarts the idle timer, refreshes the version label
 * and clears both overlay references. CreateGame and LoadGame leave this screen by handing a scene
 * load to FaceOffGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class GameInterface : MonoBehaviour, PromptResponseInterface, CountdownTimer.TimerInterface
{
	public Text versionNumber;
	public Image gradient;
	
	public GameObject crashButton;
	public GameObject newGameButton;
	public GameObject continueGameButton;
	public GameObject settingsPrefab;
	public GameObject purchasePrefab;
	public GameObject accessDeniedPrefab;
	public RectTransform settingsTransform;

	public CheckLvlUtil checkLvlUtil;
	
	private AudioSource audioSource;
	private CountdownTimer countdownTimer;
	private bool shouldPlayIdle = false;
	
	private SettingsInterface settingsInterface;
	private PurchaseInterface purchaseInterface;

	int sizzleCount = 15;
	
	void Awake()
	{
		CrashlyticsUtil.SetScene();
		
		// InitGame runs in Awake, before Start asks the game for its debug, license and purchase
		// state.
		FaceOffGame.Instance.InitGame();
	}
	
	void Start ()
	{
		audioSource = GetComponent<AudioSource>();
	
        SetVersionNumber ();

		// Should disable the continue button if no save file is available
		if(!FaceOffGame.IsAvailableSaveFile())
		{
			RemoveContinueButton();
		}

		crashButton.SetActive (FaceOffGame.Instance.IsDebug ());
		
		// While the license is unvalidated both buttons are non-interactive and drawn with
		// disabled colors; EnableStart restores them.
		if (!FaceOffGame.Instance.IsLicenseValidated ()) {
			continueGameButton.GetComponent<Button>().interactable = false;
			continueGameButton.GetComponent<ButtonAnimation>().SetEnabledColors (false);
			newGameButton.GetComponent<Button>().interactable = false;
			newGameButton.GetComponent<ButtonAnimation>().SetEnabledColors (false);
			checkLvlUtil.CheckLicense ();
		}		

		countdownTimer = new CountdownTimer(this, 30, 1, "idle_timer");
		countdownTimer.StartTimer();
		
		// The purchase overlay stops the timer just started; it runs again once the overlay
		// reports through PromptResponse.
		if (!FaceOffGame.Instance.IsFullVersionPurchased () ) {
			ShowPuchasePrompt();
		}
	}

    private void SetVersionNumber() {
        
        // Standalone wins over purchase state; a purchased, debug, non-standalone build shows
        // "FULL VERSION", a line break, then "Version: ", the bundle version and " DEBUG".
        String purchaseState;
        if (FaceOffEnvironment.IsStandalone) {
            purchaseState = "Playaway LaunchPad\n";
        }
        else if( FaceOffGame.Instance.IsFullVersionPurchased () ) {
        	
            purchaseState = "FULL VERSION\n";
        }
        else
        {
           purchaseState = "";
        }
		String debugString = "Version: " + CurrentBundleVersion.bundleVersion;
        if(FaceOffGame.Instance.IsDebug()) {
            debugString += " DEBUG";
        }
        
		versionNumber.text = purchaseState + debugString;
    }
    
    private void RemoveContinueButton() {
        continueGameButton.SetActive(false);
        
        var continueTransform = continueGameButton.GetComponent<RectTransform>();
        float continueX = continueTransform.position.x;
        
        var newGameTransform = newGameButton.GetComponent<RectTransform>();
        float newGameX = newGameTransform.position.x;
        
        // The new-game button moves to the horizontal midpoint in world space, e.g. continue at x
        // 100 and new game at x 300 gives 200; the hidden continue button is still read, so
        // another call moves it halfway again.
        newGameTransform.position = new Vector3((continueX + newGameX) / 2, newGameTransform.position.y, newGameTransform.position.z);
    }
	
	void OnDestroy()
	{
		if(countdownTimer != null)
		{
			countdownTimer.EndTimer();
		}
	}
	
	public void TestCrash()
	{
        countdownTimer.EndTimer();
	}
	
	public void CreateGame()
	{
		if(countdownTimer != null)
		{
			countdownTimer.EndTimer();
		}

		// The state is set before the team names are generated and the TeamSettings scene loads.
		FaceOffGame.Instance.State = FaceOffGame.GAME_STATE_SETUP_TEAM_1;
		// The names are read by the keys "name1" and "name2" and become the two teams in that
		// order before TeamSettings loads with this scene pushed on the stack.
		JSONNode teamNames = TeamNamesUtil.GetTeamNames ();
		FaceOffGame.Instance.CreateTeams (new List<string> {teamNames["name1"], teamNames["name2"]});
		FaceOffGame.Instance.LoadScene ("TeamSettings", FaceOffGame.STACK_ADD_CURRENT_SCENE);
	}

	public void LoadGame()
	{
		// The continue is tracked before loading, so failed loads are counted too; on failure the
		// continue button is removed as when no save file exists.
		AnalyticsUtil.TrackContinueGame ();
		if(FaceOffGame.LoadFromFile())
		{
			FaceOffGame.Instance.LoadNextGame(FaceOffGame.STACK_CLEAR);
		}
		else
		{
			Debug.Log("Failed to load game");
			RemoveContinueButton();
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
		if( Application.platform == RuntimePlatform.Android )
		{
			// A standalone build always quits on back; otherwise back closes an open settings
			// overlay, or quits when none is open.
			if (Input.GetKeyUp (KeyCode.Escape))
			{
				if (FaceOffEnvironment.IsStandalone)
				{
					Application.Quit();
				}
				else
				{
					// Back button pressed
					if(settingsInterface != null)
					{
						settingsInterface.OnDonePressed();
					}
					else
					{
						Application.Quit();
					}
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
		
		// The timer callback only raises shouldPlayIdle; here the random commentary plays and the
		// timer restarts from the beginning.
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
        // Same overlay placement as the other overlays: parented to settingsTransform, given its
        // offsets, scale reset, with the gradient sprite as background.
        GameObject gameObject = (GameObject)Instantiate(settingsPrefab, settingsTransform.position, rotation);
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		transform.SetParent(settingsTransform);
		
		transform.offsetMin = settingsTransform.offsetMin;
		transform.offsetMax = settingsTransform.offsetMax;
		transform.localScale = Vector3.one;

		Sprite backgroundSprite = gradient.sprite;

		settingsInterface = gameObject.GetComponent<SettingsInterface>();
		settingsInterface.Setup(this, backgroundSprite);
	}
	
	public void ShowPuchasePrompt()
	{
		countdownTimer.StopTimer();
		
		Quaternion rotation = Quaternion.identity;
		GameObject gameObject = (GameObject)Instantiate(purchasePrefab, settingsTransform.position, rotation);
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		transform.SetParent(settingsTransform);
		
		transform.offsetMin = settingsTransform.offsetMin;
		transform.offsetMax = settingsTransform.offsetMax;
		transform.localScale = Vector3.one;

		Sprite backgroundSprite = gradient.sprite;

		purchaseInterface = gameObject.GetComponent<PurchaseInterface>();
		purchaseInterface.Setup(this, backgroundSprite);
	}
	
	public void PromptResponse(bool response)
	{
		countdownTimer.ResetTimer();
		countdownTimer.StartTimer();
        // Rebuilt because a purchase made in the overlay changes the label SetVersionNumber
        // writes.
        SetVersionNumber ();
		settingsInterface = null;
		purchaseInterface = null;
	}
	
	public void PlaySizzle()
	{
		// Integer Range excludes the maximum, so x is 1 to 19. At the starting count of 15, x from
		// 1 to 14 plays, 14 of 19. After a sizzle the count is 0, so the next two calls can't
		// play. From a count of 20 every call plays.
		int x = UnityEngine.Random.Range (1, 20);
		if (x < sizzleCount) {
			SoundUtil.Instance.PlaySound (audioSource, "sizzle", 0.5f);
			sizzleCount = 0;
		} else {
			sizzleCount++;
		}
	}
	
	public void EnableStart()
	{	
		Debug.Log ("EnableStart");
		continueGameButton.GetComponent<Button>().interactable = true;
		continueGameButton.GetComponent<ButtonAnimation>().SetEnabledColors (true);
		newGameButton.GetComponent<Button>().interactable = true;
		newGameButton.GetComponent<ButtonAnimation>().SetEnabledColors (true);
	}
	
	public void DenyAccess()
	{	
		Debug.Log ("DenyAccess");
		countdownTimer.StopTimer();
		
		Quaternion rotation = Quaternion.identity;
        GameObject gameObject = (GameObject)Instantiate(accessDeniedPrefab, settingsTransform.position, rotation);
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		transform.SetParent(settingsTransform);
		
		transform.offsetMin = settingsTransform.offsetMin;
		transform.offsetMax = settingsTransform.offsetMax;
		transform.localScale = Vector3.one;
		
		AccessDeniedInterface accessDenied = gameObject.GetComponent<AccessDeniedInterface>();
		// Setup receives this component; no background sprite is passed to this overlay.
		accessDenied.Setup(this);
	}
	
	public void RetryLicenseValidation()
	{
		// Restarts the license check with InitCheck, where Start used CheckLicense.
		checkLvlUtil.InitCheck ();
	}
}
