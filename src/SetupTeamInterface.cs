/*
 * Runs one team's setup screen in a two-team game, where the team picks a name, a symbol (0–11)
 * and a background gradient (0–5). Awake chooses which of the two shared team objects to edit from
 * the game state, and Start fills the controls from it. UI callbacks then write each change
 * straight back to that team object. Once the other team has chosen, its symbol and gradient are
 * blocked for this team, and the current team is moved off them if it clashes. An idle timer and
 * an optional settings overlay run alongside, while Continue and back move the game state forward
 * or back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;


public class SetupTeamInterface : MonoBehaviour, PromptResponseInterface, CountdownTimer.TimerInterface
{
  /// <summary>
  /// Shows the current team's gradient sprite; SetSelectedGradient and SetGradient both refresh it
  /// from currentTeam.GetGradient().
  /// </summary>
  public Image backgroundGradient;

  /// <summary>
  /// Empty text is treated as "no name given": SetName ignores it, and Continue falls back to the
  /// "Team N" prompt text.
  /// </summary>
  public InputField teamName;
  public Text teamNumberDisplay;
  public Text teamNamePrompt;

  /// <summary>
  /// Symbol toggles map to SymbolIndex 0–11 through the switches below; an index outside that range
  /// matches no case and touches no toggle.
  /// </summary>
  public Toggle symbol0;
  public Toggle symbol1;
  public Toggle symbol2;
  public Toggle symbol3;
  public Toggle symbol4;
  public Toggle symbol5;
  public Toggle symbol6;
  public Toggle symbol7;
  public Toggle symbol8;
  public Toggle symbol9;
  public Toggle symbol10;
  public Toggle symbol11;

  /// <summary>
  /// Gradient toggles map to GradientIndex 0–5 in the same way.
  /// </summary>
  public Toggle gradient0;
  public Toggle gradient1;
  public Toggle gradient2;
  public Toggle gradient3;
  public Toggle gradient4;
  public Toggle gradient5;

  public Image otherTeamIcon0;
  public Image otherTeamIcon1;
  public Image otherTeamIcon2;
  public Image otherTeamIcon3;
  public Image otherTeamIcon4;
  public Image otherTeamIcon5;

  public GameObject settingsPrefab;
  public RectTransform settingsTransform;
  /// <summary>
  /// Non-null only while the settings overlay is open: OnSettingsPressed sets it, PromptResponse
  /// clears it, and Update checks it to route Android keys.
  /// </summary>
  private SettingsInterface settingsInterface;

  // Gray out unavailable options
  Color disabledFilter = new Color (1.0f, 1.0f, 1.0f, 0.25f);

  private AudioSource audioSource;
  private CountdownTimer countdownTimer;
  /// <summary>
  /// Set by OnTimerFinish and consumed in Update, which plays the commentary and restarts the
  /// timer.
  /// </summary>
  private bool shouldPlayIdle = false;

  /// <summary>
  /// Both fields hold entries of FaceOffGame.Instance.Teams, so every edit here changes the game's
  /// shared team objects directly.
  /// </summary>
  private FaceOffTeam currentTeam;
  private FaceOffTeam otherTeam;
  private string teamNumber;

  /// <summary>
  /// Runs before Start, so both team references and teamNumber are ready when Start fills the UI.
  /// </summary>
  void Awake ()
  {
    CrashlyticsUtil.SetScene();

    // In the first team's setup state the first team is choosing; any other state is treated as
    // the second team's.
    if (FaceOffGame.Instance.State == FaceOffGame.GAME_STATE_SETUP_TEAM_1)
    {
      currentTeam = FaceOffGame.Instance.Teams[0];
      otherTeam = FaceOffGame.Instance.Teams[1];
      teamNumber = "1";
    }
    else
    {
      currentTeam = FaceOffGame.Instance.Teams[1];
      otherTeam = FaceOffGame.Instance.Teams[0];
      teamNumber = "2";
    }
  }

  /// <summary>
  /// DisableUnavailableOptions must run before the two SetSelected calls, because it can move the
  /// current team's indices off the other team's picks. For example, if both teams hold gradient 0,
  /// the current team becomes 1 and gradient1 is the toggle turned on.
  /// </summary>
  private void Start()
  {
    teamNumberDisplay.text = teamNumber;
    teamName.text = currentTeam.Name;
    teamNamePrompt.text = "Team " + teamNumber;

    DisableUnavailableOptions ();

    SetSelectedGradient ();
    SetSelectedSymbol();

    audioSource = GetComponent<AudioSource>();

    // Tagged "idle_timer", the tag that OnTimerTick and OnTimerFinish filter on.
    countdownTimer = new CountdownTimer(this, 30, 1, "idle_timer");
    countdownTimer.StartTimer();
  }
  
  private void OnDestroy()
  {
    countdownTimer.EndTimer();
  }

  /// <summary>
  /// On Android, Escape closes an open settings overlay, or otherwise goes back; Menu opens
  /// settings only when none is open. Returning after a key skips the idle check for that frame.
  /// </summary>
  void Update()
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      if (Input.GetKeyUp(KeyCode.Escape))
      {
        // In standalone mode Escape always takes the back path, and OnBackPressed then quits.
        if (!FaceOffEnvironment.IsStandalone && settingsInterface != null)
        {
          settingsInterface.OnDonePressed();
        }
        else
        {
          OnBackPressed();
        }
        return;
      }
      else if (Input.GetKeyUp(KeyCode.Menu) && settingsInterface == null)
      {
        OnSettingsPressed();
        return;
      }
    }

    if (shouldPlayIdle)
    {
      SoundUtil.Instance.PlayCommentary(audioSource, "random");

      // Clearing the flag and restarting the timer gives at most one commentary per idle period.
      shouldPlayIdle = false;
      countdownTimer.ResetTimer();
      countdownTimer.StartTimer();
    }
  }

  /// <summary>
  /// Turns on the toggle matching the stored index and always refreshes the background sprite, even
  /// when the index matches no toggle.
  /// </summary>
  public void SetSelectedGradient()
  {
    int selectedGradientIndex = currentTeam.GradientIndex;

    switch (selectedGradientIndex) {
    case 0:
      gradient0.isOn = true;
      break;
    case 1:
      gradient1.isOn = true;
      break;
    case 2:
      gradient2.isOn = true;
      break;
    case 3:
      gradient3.isOn = true;
      break;
    case 4:
      gradient4.isOn = true;
      break;
    case 5:
      gradient5.isOn = true;
      break;
    }

    Debug.Log("Current team's gradient index is: " + selectedGradientIndex);

    backgroundGradient.sprite = currentTeam.GetGradient();
  }

  /// <summary>
  /// After setting isOn, calls OnValueChanged on the toggle's TeamSymbolController directly, so
  /// that controller runs for the preselected symbol too.
  /// </summary>
  public void SetSelectedSymbol()
  {
    int selectedSymbolIndex = currentTeam.SymbolIndex;

    switch (selectedSymbolIndex) {
    case 0:
      symbol0.isOn = true;
      symbol0.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 1:
      symbol1.isOn = true;
      symbol1.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 2:
      symbol2.isOn = true;
      symbol2.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 3:
      symbol3.isOn = true;
      symbol3.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 4:
      symbol4.isOn = true;
      symbol4.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 5:
      symbol5.isOn = true;
      symbol5.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 6:
      symbol6.isOn = true;
      symbol6.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 7:
      symbol7.isOn = true;
      symbol7.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 8:
      symbol8.isOn = true;
      symbol8.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 9:
      symbol9.isOn = true;
      symbol9.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 10:
      symbol10.isOn = true;
      symbol10.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    case 11:
      symbol11.isOn = true;
      symbol11.gameObject.GetComponent<TeamSymbolController>().OnValueChanged();
      break;
    }

    Debug.Log("Current team's symbol index is: " + selectedSymbolIndex);
  }

  /// <summary>
  /// Does nothing until the other team has confirmed a choice. Otherwise it makes the other team's
  /// symbol non-interactable and also tints the gradient toggle's Image with disabledFilter (alpha
  /// 0.25).
  /// </summary>
  public void DisableUnavailableOptions()
  {
    if (!otherTeam.HasSelected)
    {
      return;
    }

    int otherTeamSymbol = otherTeam.SymbolIndex;
    int otherTeamGradient = otherTeam.GradientIndex;

    switch (otherTeamSymbol) {
    case 0:
      symbol0.interactable = false;;
      break;
    case 1:
      symbol1.interactable = false;
      break;
    case 2:
      symbol2.interactable = false;
      break;
    case 3:
      symbol3.interactable = false;
      break;
    case 4:
      symbol4.interactable = false;
      break;
    case 5:
      symbol5.interactable = false;
      break;
    case 6:
      symbol6.interactable = false;
      break;
    case 7:
      symbol7.interactable = false;
      break;
    case 8:
      symbol8.interactable = false;
      break;
    case 9:
      symbol9.interactable = false;
      break;
    case 10:
      symbol10.interactable = false;
      break;
    case 11:
      symbol11.interactable = false;
      break;
    }

    switch (otherTeamGradient)
    {
    case 0:
      gradient0.interactable = false;
      gradient0.GetComponentInChildren<Image>().color = disabledFilter;
      break;
    case 1:
      gradient1.interactable = false;
      gradient1.GetComponentInChildren<Image>().color = disabledFilter;
      break;
    case 2:
      gradient2.interactable = false;
      gradient2.GetComponentInChildren<Image>().color = disabledFilter;
      break;
    case 3:
      gradient3.interactable = false;
      gradient3.GetComponentInChildren<Image>().color = disabledFilter;
      break;
    case 4:
      gradient4.interactable = false;
      gradient4.GetComponentInChildren<Image>().color = disabledFilter;
      break;
    case 5:
      gradient5.interactable = false;
      gradient5.GetComponentInChildren<Image>().color = disabledFilter;
      break;
    }

    // On a clash the current team drops to index 0, or to 1 when the taken index is 0. For
    // example, the other team has 3 and the current team has 3, so the current team gets 0. Only
    // the index changes here; the toggles are set afterwards by SetSelectedGradient and
    // SetSelectedSymbol.
    if (currentTeam.GradientIndex == otherTeamGradient) {
      currentTeam.GradientIndex = otherTeamGradient == 0 ? 1 : 0;
    }

    if (currentTeam.SymbolIndex == otherTeamSymbol) {
      currentTeam.SymbolIndex = otherTeamSymbol == 0 ? 1 : 0;
    }
  }

  /// <summary>
  /// Hides the other team's symbol and gradient instead of graying them. It also shifts each later
  /// toggle in the same group left by 86 units to close the gap. Symbols shift within two groups,
  /// 0–5 and 6–11. For example, taken symbol 8 hides symbol8 and moves 9, 10 and 11, while 0–7 stay
  /// put.
  /// </summary>
  public void ClearUnavailableOptions()
  {
    if (!otherTeam.HasSelected)
    {
      return;
    }

    int otherTeamSymbol = otherTeam.SymbolIndex;
    int otherTeamGradient = otherTeam.GradientIndex;

    Vector3 moveAmount = new Vector3(-86.0f, 0.0f, 0.0f);

    switch (otherTeamSymbol) {
    case 0:
      symbol0.gameObject.SetActive (false);

      MoveObject (symbol1.gameObject, moveAmount);
      MoveObject (symbol2.gameObject, moveAmount);
      MoveObject (symbol3.gameObject, moveAmount);
      MoveObject (symbol4.gameObject, moveAmount);
      MoveObject (symbol5.gameObject, moveAmount);

      break;
    case 1:
      symbol1.gameObject.SetActive (false);

      MoveObject (symbol2.gameObject, moveAmount);
      MoveObject (symbol3.gameObject, moveAmount);
      MoveObject (symbol4.gameObject, moveAmount);
      MoveObject (symbol5.gameObject, moveAmount);

      break;
    case 2:
      symbol2.gameObject.SetActive (false);

      MoveObject (symbol3.gameObject, moveAmount);
      MoveObject (symbol4.gameObject, moveAmount);
      MoveObject (symbol5.gameObject, moveAmount);

      break;
    case 3:
      symbol3.gameObject.SetActive (false);

      MoveObject (symbol4.gameObject, moveAmount);
      MoveObject (symbol5.gameObject, moveAmount);

      break;
    case 4:
      symbol4.gameObject.SetActive (false);

      MoveObject (symbol5.gameObject, moveAmount);

      break;
    case 5:
      symbol5.gameObject.SetActive (false);

      break;
    case 6:
      symbol6.gameObject.SetActive (false);

      MoveObject (symbol7.gameObject, moveAmount);
      MoveObject (symbol8.gameObject, moveAmount);
      MoveObject (symbol9.gameObject, moveAmount);
      MoveObject (symbol10.gameObject, moveAmount);
      MoveObject (symbol11.gameObject, moveAmount);

      break;
    case 7:
      symbol7.gameObject.SetActive (false);

      MoveObject (symbol8.gameObject, moveAmount);
      MoveObject (symbol9.gameObject, moveAmount);
      MoveObject (symbol10.gameObject, moveAmount);
      MoveObject (symbol11.gameObject, moveAmount);

      break;
    case 8:
      symbol8.gameObject.SetActive (false);

      MoveObject (symbol9.gameObject, moveAmount);
      MoveObject (symbol10.gameObject, moveAmount);
      MoveObject (symbol11.gameObject, moveAmount);

      break;
    case 9:
      symbol9.gameObject.SetActive (false);

      MoveObject (symbol10.gameObject, moveAmount);
      MoveObject (symbol11.gameObject, moveAmount);

      break;
    case 10:
      symbol10.gameObject.SetActive (false);

      MoveObject (symbol11.gameObject, moveAmount);

      break;
    case 11:
      symbol11.gameObject.SetActive (false);

      break;
    }

    switch (otherTeamGradient)
    {
    case 0:
      gradient0.gameObject.SetActive (false);

      MoveObject (gradient1.gameObject, moveAmount);
      MoveObject (gradient2.gameObject, moveAmount);
      MoveObject (gradient3.gameObject, moveAmount);
      MoveObject (gradient4.gameObject, moveAmount);
      MoveObject (gradient5.gameObject, moveAmount);

      break;
    case 1:
      gradient1.gameObject.SetActive (false);

      MoveObject (gradient2.gameObject, moveAmount);
      MoveObject (gradient3.gameObject, moveAmount);
      MoveObject (gradient4.gameObject, moveAmount);
      MoveObject (gradient5.gameObject, moveAmount);

      break;
    case 2:
      gradient2.gameObject.SetActive (false);

      MoveObject (gradient3.gameObject, moveAmount);
      MoveObject (gradient4.gameObject, moveAmount);
      MoveObject (gradient5.gameObject, moveAmount);

      break;
    case 3:
      gradient3.gameObject.SetActive (false);

      MoveObject (gradient4.gameObject, moveAmount);
      MoveObject (gradient5.gameObject, moveAmount);

      break;
    case 4:
      gradient4.gameObject.SetActive (false);

      MoveObject (gradient5.gameObject, moveAmount);

      break;
    case 5:
      gradient5.gameObject.SetActive (false);

      break;
    }

    // Same clash fallback as in DisableUnavailableOptions.
    if (currentTeam.GradientIndex == otherTeamGradient) {
      currentTeam.GradientIndex = otherTeamGradient == 0 ? 1 : 0;
    }

    if (currentTeam.SymbolIndex == otherTeamSymbol) {
      currentTeam.SymbolIndex = otherTeamSymbol == 0 ? 1 : 0;
    }
  }

  /// <summary>
  /// Adds the offset to the world-space position, not the anchored position. The local named
  /// transform shadows the component's own transform property.
  /// </summary>
  public void MoveObject(GameObject objectToMove, Vector3 amount)
  {
    RectTransform transform = objectToMove.GetComponent<RectTransform>();
    Vector3 curPosition = transform.position;

    Debug.Log(string.Format ("MoveObject: initial x: {0} move x: {1}", curPosition.x, amount.x));

    transform.position = curPosition + amount;
  }

  /// <summary>
  /// Marking HasSelected lets the next setup pass block this team's symbol and gradient for the
  /// other team.
  /// </summary>
  public void Continue()
  {
    currentTeam.HasSelected = true;

    if (teamName.text == string.Empty)
    {
      currentTeam.Name = teamNamePrompt.text;
    }

    // After the first team, this scene reloads for the second team's setup; after the second
    // team, game creation follows.
    if (FaceOffGame.Instance.State == FaceOffGame.GAME_STATE_SETUP_TEAM_1)
    {
      FaceOffGame.Instance.State = FaceOffGame.GAME_STATE_SETUP_TEAM_2;
      FaceOffGame.Instance.LoadScene("TeamSettings", FaceOffGame.STACK_ADD_CURRENT_SCENE);
    }
    else
    {
      FaceOffGame.Instance.LoadScene("CreateGame", FaceOffGame.STACK_ADD_CURRENT_SCENE);
    }
  }

  /// <summary>
  /// Even when going back, this team is marked as selected. So after backing out of the second
  /// team's setup, the first team's screen grays out the second team's picks.
  /// </summary>
  public void OnBackPressed()
  {
    if (FaceOffEnvironment.IsStandalone)
    {
      Application.Quit();
      return;
    }

    currentTeam.HasSelected = true;
    
    // Steps the state back one stage: the second team's setup returns to the first team's (first
    // team editing again), otherwise to the initial state.
    if (FaceOffGame.Instance.State == FaceOffGame.GAME_STATE_SETUP_TEAM_2)
    {
      FaceOffGame.Instance.State = FaceOffGame.GAME_STATE_SETUP_TEAM_1;
      FaceOffGame.Instance.BackScene();
    }
    else
    {
      FaceOffGame.Instance.State = FaceOffGame.GAME_STATE_INITIAL;
      FaceOffGame.Instance.BackScene();
    }
  }

  /// <summary>
  /// Ticks are ignored; only the finish callback matters.
  /// </summary>
  public void OnTimerTick(int secsUntilFinished, string tag)
  {
    if (tag.Equals("idle_timer"))
    {
    }
  }

  public void OnTimerFinish(string tag)
  {
    if (tag.Equals("idle_timer"))
    {
      shouldPlayIdle = true;
    }
  }

  /// <summary>
  /// An empty field leaves the stored name unchanged.
  /// </summary>
  public void SetName()
  {
    string teamName = this.teamName.text;
    if (teamName != string.Empty)
    {
      Debug.Log("SetName: " + teamName);
      currentTeam.Name = teamName;
    }
  }

  /// <summary>
  /// The index is stored without a range check; SetSelectedSymbol and the clash logic read it as it
  /// is.
  /// </summary>
  public void SetSymbol(int symbolIndex)
  {
    Debug.Log("SetSymbol: " + symbolIndex);
    currentTeam.SymbolIndex = symbolIndex;
  }

  /// <summary>
  /// The background updates at once, so the preview follows the chosen gradient.
  /// </summary>
  public void SetGradient(int gradientIndex)
  {
    Debug.Log("SetGradient: " + gradientIndex);
    currentTeam.GradientIndex = gradientIndex;

    backgroundGradient.sprite = currentTeam.GetGradient();
  }

  /// <summary>
  /// Stops the idle timer while the overlay is open, then builds the overlay under
  /// settingsTransform. It passes this object as the responder and the current background sprite to
  /// Setup.
  /// </summary>
  public void OnSettingsPressed()
  {
    countdownTimer.StopTimer();

    Quaternion rotation = Quaternion.identity;
    GameObject settingsInterfaceGO = Instantiate(settingsPrefab, settingsTransform.position, rotation) as GameObject;
    RectTransform settingsRectTransform = settingsInterfaceGO.GetComponent<RectTransform>();
    // SetParent keeps the world position by default, so offsets and scale are copied onto the new
    // parent afterwards to fill settingsTransform at normal size.
    settingsRectTransform.SetParent(settingsTransform);
    settingsRectTransform.offsetMin = settingsTransform.offsetMin;
    settingsRectTransform.offsetMax = settingsTransform.offsetMax;
    settingsRectTransform.localScale = Vector3.one;

    settingsInterface = settingsInterfaceGO.GetComponent<SettingsInterface>();
    settingsInterface.Setup(this, backgroundGradient.sprite);
  }

  /// <summary>
  /// The response value is ignored. The idle timer restarts from the beginning, and clearing
  /// settingsInterface lets Menu reopen settings and lets Escape go back.
  /// </summary>
  public void PromptResponse(bool response)
  {
    countdownTimer.ResetTimer();
    countdownTimer.StartTimer();
    settingsInterface = null;
  }
}
