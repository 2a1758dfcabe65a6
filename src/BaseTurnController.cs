/*
 * Runs one timed turn of a card round in the scene. Start reads the current turn, the teams and
 * the round from the FaceOffGame singleton and fills every panel. It then shows either the initial
 * panel or, the first time a card type is played, the instructions. StartTask plays a countdown,
 * and WaitToStart then shows the task panel and starts both the CountdownTimer and the turn. Timer
 * callbacks update remainingTime and raise sound flags that OnGUI turns into sounds and display
 * text. Once remainingTime hits zero, OnGUI switches to the results panel one time. Settings and
 * round-summary overlays report back through PromptResponse, and subclasses hook in through
 * DisableTask, EnableTask, UpdateCard and UpdateResultsPanel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/* This class controls the behaviour of the core turn in a FaceOff card */
public class BaseTurnController : MonoBehaviour, PromptResponseInterface, CountdownTimer.TimerInterface
{
    /// <summary>
    /// Thresholds that PlayEndCommentary compares with turn.RawScore. Both tests are strict, so raw
    /// scores from 2 to 4 inclusive get the medium commentary.
    /// </summary>
    public const int POOR_SCORE = 2;
    public const int GOOD_SCORE = 4;
    /// <summary>
    /// Seconds that CardSuccess and CardSkip stay locked after a press, measured by
    /// WaitToEnableSelect.
    /// </summary>
    public const float DELAY_BETWEEN_BUTTONS = 1f;
    /// <summary>
    /// Seconds between the results panel appearing and the end commentary playing.
    /// </summary>
    public const float DELAY_BEFORE_COMMENTARY = 2f;

    /// <summary>
    /// Panel ids for SetVisiblePanel. PANEL_SETTINGS has no case there, so passing it falls to the
    /// default and leaves every panel as it was.
    /// </summary>
    public const int PANEL_NONE = 0;
    public const int PANEL_INITIAL = 1;
    public const int PANEL_INSTRUCTIONS = 2;
    public const int PANEL_SETTINGS = 3;
    public const int PANEL_COUNTDOWN = 4;
    public const int PANEL_TASK = 5;
    public const int PANEL_RESULTS = 6;

    public RectTransform settingsTransform;
    public Image gradient;
    /// <summary>
    /// False only while the countdown panel is showing. PauseTurn, OnSettingsPressed and
    /// ShowRoundSummary do nothing while it is false, and every SetVisiblePanel call first resets
    /// it to true.
    /// </summary>
    protected bool isHeaderActive = true;

    public GameObject initialPanel;
    public GameObject instructionsPanel;
    public GameObject countdownPanel;
    public GameObject taskPanel;
    public GameObject resultsPanel;

    public GameObject header;
    public GameObject inGameHeader;
    public GameObject countdown;

    public Image initialTeamSymbol;
    public Image initialGameIcon;
    public Text initialTeamName;
    public Text initialGameName;
    public Button initialContinueButton;

    public Image instructionGameIcon;
    public Text instructionGameName;
    public Text instructionHeaderText;
    public Text instructionText;
    public Text instructionButtonText;

    public Image headerTeam1Symbol;
    public Image headerTeam2Symbol;
    public Text headerTeam1Name;
    public Text headerTeam2Name;
    public Text roundInfo;


    public Image inGameHeaderTeamSymbol;
    public Image inGameHeaderGameIcon;
    public Text inGameHeaderTeamName;
    public GameObject inGameHeaderPauseButton;
    public GameObject inGameHeaderSettingsButton;

    public Image countdownTeamSymbol;
    public Text countdownTeamName;

    public GameObject expireTime;
    public Text timer;
    public Text score;
    public Button reportButton;
    /// <summary>
    /// Only fetched when reportButton is assigned. UpdateCard and OnReportPressed use it whenever
    /// the button exists.
    /// </summary>
    protected ButtonAnimation reportButtonScript;
    public GameObject skip;
    public GameObject success;
    public Text word;
    public Text resultsSummary;
    public Text resultsScore;
    public Text resultsScoreLabel;

    public GameObject settingsPrefab;
    public GameObject roundSummaryPrefab;
    public GameObject fadeIn;

    protected FaceOffTurn turn;
    protected FaceOffCard currentCard;
    protected CountdownTimer countdownTimer;
    protected AudioSource audioSource;
    /// <summary>
    /// Starts at totalTime and is then mirrored from timer ticks, with EndTask forcing it to 0.
    /// Once it is 0 or less, OnGUI shows the results, so a turn whose TotalTaskTime is 0 goes
    /// straight to results.
    /// </summary>
    protected int remainingTime;
    protected int totalTime;
    /// <summary>
    /// Makes sure the results transition in OnGUI runs only once, and stops PauseTurn from
    /// reopening the pause screen afterwards.
    /// </summary>
    protected bool isResultsShown;
    /// <summary>
    /// Set from the timer callbacks and consumed by PlaySounds on the next OnGUI call.
    /// </summary>
    protected bool shouldPlayTimerBeep;
    protected bool shouldPlayTimerExpire;

    /// <summary>
    /// Gates CardSuccess and CardSkip. It turns true DELAY_BETWEEN_BUTTONS after the task starts,
    /// goes false on each accepted press, and turns true again after the same delay.
    /// </summary>
    protected bool isSelectable;
    /// <summary>
    /// Set on the first WaitToStart. After that, StartTask skips the countdown and the instructions
    /// panel acts as a pause screen.
    /// </summary>
    protected bool isStarted;

    protected Animator countdownAnimator;

    /// <summary>
    /// Non-null only while the settings overlay is open. Update routes the back key to it, and
    /// PromptResponse clears it.
    /// </summary>
    protected SettingsInterface settingsInterface;
    /// <summary>
    /// Non-null only while the round summary is open. It is used and cleared in the same way as
    /// settingsInterface.
    /// </summary>
    protected RoundSummaryController roundSummaryController;

    void Awake()
    {
        CrashlyticsUtil.SetScene();
    }

    protected virtual void Start()
    {
        FaceOffGame.Instance.SaveToFile();

        if (countdown != null)
        {
            countdownAnimator = countdown.GetComponent<Animator>();
        }

        if (reportButton != null)
        {
            reportButton.gameObject.SetActive(FaceOffGame.Instance.IsBeta());
            reportButtonScript = reportButton.gameObject.GetComponent<ButtonAnimation>();
        }

        turn = FaceOffGame.Instance.CurrentTurn;
        FaceOffTeam actionTeam = FaceOffGame.Instance.ActionTeam;
        FaceOffTeam selectTeam = FaceOffGame.Instance.SelectTeam;

        totalTime = turn.TotalTaskTime;
        remainingTime = totalTime;
        // The timer is built with the full task time, a one-second interval and the "turn_timer"
        // tag that both callbacks filter on. It is not started until WaitToStart. It must exist
        // before ShowInstructions below, which stops it.
        countdownTimer = new CountdownTimer(this, remainingTime, 1, "turn_timer");
        audioSource = GetComponent<AudioSource>();

        // Must run before the code below reads currentCard for the title and the instructions.
        UpdateCard();

        string roundType = FaceOffGame.Instance.CurrentRound.cardType;

        // On the first play of a card type, the instructions are shown instead of the initial
        // panel, and the type is marked as played so later rounds skip them.
        if (FaceOffGame.Instance.settings.HasPlayedType(roundType))
        {
            SetVisiblePanel(PANEL_INITIAL);
        }
        else
        {
            ShowInstructions();
            FaceOffGame.Instance.settings.SetHasPlayedType(roundType, true);
        }

        Sprite gameIcon = turn.GetGameIcon();
        string gameName = currentCard.GetTitle();
        Sprite teamIcon = actionTeam.GetIcon();
        string teamName = actionTeam.Name;
        Sprite actionGradient = actionTeam.GetGradient();
        Sprite selectGradient = selectTeam.GetGradient();

        gradient.sprite = actionGradient;
        initialTeamSymbol.sprite = teamIcon;
        initialGameIcon.sprite = gameIcon;
        // The localized format string receives the team name as its {0} argument.
        initialTeamName.text = string.Format(StringUtil.Instance.GetString("card_initial_team_name"), teamName);
        initialGameName.text = gameName.ToUpper();
        initialContinueButton.interactable = true;

        string instructions = currentCard.GetInstructions(turn);
        instructionText.text = instructions;
        instructionGameIcon.sprite = gameIcon;
        instructionGameName.text = gameName.ToUpper();

        countdownTeamName.text = string.Format("{0} get ready!", teamName);
        countdownTeamSymbol.sprite = teamIcon;

        // Requires at least two teams. The score header shows only Teams[0] and Teams[1].
        FaceOffTeam team1 = FaceOffGame.Instance.Teams[0];
        FaceOffTeam team2 = FaceOffGame.Instance.Teams[1];

        headerTeam1Symbol.sprite = team1.GetIcon();
        headerTeam2Symbol.sprite = team2.GetIcon();
        headerTeam1Name.text = string.Format("{0}: {1}", team1.Name, team1.Score);
        headerTeam2Name.text = string.Format("{0}: {1}", team2.Name, team2.Score);
        // Reads like "3 of 5": the current round number, then the total number of rounds.
        roundInfo.text = string.Format("{0} of {1}", FaceOffGame.Instance.CurrentRound.roundNumber, FaceOffGame.Instance.NumberOfRounds);

        inGameHeaderTeamSymbol.sprite = teamIcon;
        inGameHeaderTeamName.text = string.Format(StringUtil.Instance.GetString("card_header_team_name"), teamName, gameName);
        inGameHeaderGameIcon.sprite = gameIcon;

        // expireTime stays visible only when IsDebug() is true.
        if (!FaceOffGame.Instance.IsDebug())
        {
            expireTime.SetActive(false);
        }

        // The fade overlay uses the selecting team's gradient. It stays hidden until FadeAndLoad
        // activates it.
        fadeIn.GetComponent<Image>().sprite = selectGradient;

        AnalyticsUtil.TrackStartLevel(currentCard.Type);
    }

    public IEnumerator WaitToEnableSelect()
    {
        yield return new WaitForSeconds(DELAY_BETWEEN_BUTTONS);
        isSelectable = true;
    }

    /// <summary>
    /// Takes whatever card the turn currently reports, so calling it right after turn.CardSuccess
    /// or turn.CardSkip shows the card that follows. It also re-enables the report button, which
    /// OnReportPressed disables, for the new card.
    /// </summary>
    public virtual void UpdateCard()
    {
        currentCard = turn.CurrentCard;
        Debug.Log("UpdateCard: type: " + currentCard.Type);

        if (word != null)
        {
            word.text = currentCard.Answer;
        }

        if (reportButton != null)
        {
            reportButton.interactable = true;
            reportButtonScript.SetEnabledColors(true);
        }
    }

    /// <summary>
    /// Shows exactly one content panel. The team score header appears only on the initial panel.
    /// The in-game header appears on the countdown, task and results panels; its pause button shows
    /// only during the task, and its settings button is hidden only during the countdown.
    /// </summary>
    public void SetVisiblePanel(int panel)
    {
        isHeaderActive = true;

        switch (panel)
        {
            case PANEL_NONE:
                initialPanel.SetActive(false);
                instructionsPanel.SetActive(false);
                countdownPanel.SetActive(false);
                taskPanel.SetActive(false);
                resultsPanel.SetActive(false);
                header.SetActive(false);
                inGameHeader.SetActive(false);
                break;

            case PANEL_INITIAL:
                initialPanel.SetActive(true);
                instructionsPanel.SetActive(false);
                countdownPanel.SetActive(false);
                taskPanel.SetActive(false);
                resultsPanel.SetActive(false);
                header.SetActive(true);
                inGameHeader.SetActive(false);
                break;

            case PANEL_INSTRUCTIONS:
                initialPanel.SetActive(false);
                instructionsPanel.SetActive(true);
                countdownPanel.SetActive(false);
                taskPanel.SetActive(false);
                resultsPanel.SetActive(false);
                header.SetActive(false);
                inGameHeader.SetActive(false);
                break;

            case PANEL_COUNTDOWN:
                initialPanel.SetActive(false);
                instructionsPanel.SetActive(false);
                countdownPanel.SetActive(true);
                taskPanel.SetActive(false);
                resultsPanel.SetActive(false);
                header.SetActive(false);
                inGameHeader.SetActive(true);
                isHeaderActive = false;
                inGameHeaderPauseButton.SetActive(false);
                inGameHeaderSettingsButton.SetActive(false);
                break;

            case PANEL_TASK:
                initialPanel.SetActive(false);
                instructionsPanel.SetActive(false);
                countdownPanel.SetActive(false);
                taskPanel.SetActive(true);
                resultsPanel.SetActive(false);
                header.SetActive(false);
                inGameHeader.SetActive(true);
                inGameHeaderPauseButton.SetActive(true);
                inGameHeaderSettingsButton.SetActive(true);
                break;

            case PANEL_RESULTS:
                initialPanel.SetActive(false);
                instructionsPanel.SetActive(false);
                countdownPanel.SetActive(false);
                taskPanel.SetActive(false);
                resultsPanel.SetActive(true);
                header.SetActive(false);
                inGameHeader.SetActive(true);
                inGameHeaderPauseButton.SetActive(false);
                inGameHeaderSettingsButton.SetActive(true);
                break;

            default:

                break;
        }
    }

    /// <summary>
    /// Refreshes the score header first. The first call plays the countdown and starts the task 4.5
    /// seconds later. Once the task has started, for example on resume from pause, the task panel
    /// comes back right away.
    /// </summary>
    public virtual void StartTask()
    {
        FaceOffTeam team1 = FaceOffGame.Instance.Teams[0];
        FaceOffTeam team2 = FaceOffGame.Instance.Teams[1];
        headerTeam1Name.text = string.Format("{0}: {1}", team1.Name, team1.Score);
        headerTeam2Name.text = string.Format("{0}: {1}", team2.Name, team2.Score);

        if (isStarted)
        {
            StartCoroutine(WaitToStart(0));
        }
        else
        {
            SetVisiblePanel(PANEL_COUNTDOWN);
            DisableTask();
            StartCountdownAnimation();
            StartCoroutine(WaitToStart(4.5f));
        }
    }

    /// <summary>
    /// Also runs on every resume, so turn.StartTask is called again each time. Selection unlocks
    /// only after DELAY_BETWEEN_BUTTONS, even though the timer is already running.
    /// </summary>
    public IEnumerator WaitToStart(float delay)
    {
        yield return new WaitForSeconds(delay);
        isStarted = true;
        SetVisiblePanel(PANEL_TASK);
        countdownTimer.StartTimer();
        turn.StartTask();
        EnableTask();
        StartCoroutine(WaitToEnableSelect());
    }

    public virtual void DisableTask()
    {

    }

    public virtual void EnableTask()
    {

    }

    /// <summary>
    /// Stops the timer and disables the task. Once the task has started, the same panel serves as
    /// the pause screen, and only its labels change.
    /// </summary>
    public void ShowInstructions()
    {
        countdownTimer.StopTimer();
        SetVisiblePanel(PANEL_INSTRUCTIONS);
        DisableTask();
        instructionHeaderText.text = isStarted ? "Paused" : "Instructions";
        instructionButtonText.text = isStarted ? "Resume" : "Done";
    }

    /// <summary>
    /// Ignored during the countdown, when isHeaderActive is false, and once the results are shown.
    /// </summary>
    public virtual void PauseTurn()
    {
        if (!isHeaderActive)
        {
            return;
        }

        if (isResultsShown)
        {
            return;
        }

        ShowInstructions();
    }

    /// <summary>
    /// Ignored while locked. Otherwise it records the success, shows the next card and locks input
    /// for DELAY_BETWEEN_BUTTONS, so a double tap within one second counts only once.
    /// </summary>
    public void CardSuccess()
    {
        if (!isSelectable)
        {
            return;
        }

        turn.CardSuccess();
        SoundUtil.Instance.PlaySound(audioSource, "cling");
        UpdateCard();
        isSelectable = false;
        StartCoroutine(WaitToEnableSelect());
    }

    public void CardSkip()
    {
        if (!isSelectable)
        {
            return;
        }

        turn.CardSkip();
        SoundUtil.Instance.PlaySound(audioSource, "error");
        UpdateCard();
        isSelectable = false;
        StartCoroutine(WaitToEnableSelect());
    }

    /// <summary>
    /// Resolves the task through the game. Unless the game has finished, it fades to the next game.
    /// </summary>
    public void TaskDone()
    {
        FaceOffGame.Instance.ResolveTask();

        // At game over the save file is removed and the summary shown instead of loading the next
        // game.
        if (FaceOffGame.Instance.State != FaceOffGame.GAME_STATE_FINISHED)
        {
            StartCoroutine(FadeAndLoad());
        }
        else
        {
            FaceOffGame.DeleteSaveFile();

            FaceOffTeam team1 = FaceOffGame.Instance.Teams[0];
            FaceOffTeam team2 = FaceOffGame.Instance.Teams[1];
            // When the scores tie, both values are the same; for example, 7 and 7 are tracked as
            // winning 7 and losing 7.
            float winningScore = team1.Score > team2.Score ? team1.Score : team2.Score;
            float losingScore = team1.Score > team2.Score ? team2.Score : team1.Score;
            AnalyticsUtil.TrackFinishGame(winningScore, losingScore);

            ShowRoundSummary();
        }
    }

    /// <summary>
    /// Starts the fade animation and waits 0.25 seconds before loading the next game.
    /// </summary>
    public IEnumerator FadeAndLoad()
    {

        fadeIn.SetActive(true);
        fadeIn.GetComponent<Animator>().SetTrigger("fade in");

        yield return new WaitForSeconds(0.25f);
        FaceOffGame.Instance.LoadNextGame(FaceOffGame.STACK_DO_NOT_ADD);
    }

    /// <summary>
    /// Flags a beep only for 1 to 9 seconds left. A tick of 10 stays silent, and a tick of 0 is
    /// left to the expire sound.
    /// </summary>
    public void OnTimerTick(int secsUntilFinished, string tag)
    {
        if (tag == "turn_timer")
        {
            remainingTime = secsUntilFinished;
            if (remainingTime < 10 && remainingTime > 0)
            {
                shouldPlayTimerBeep = true;
            }
        }
    }

    /// <summary>
    /// EndTask sets remainingTime to 0, and the next OnGUI call switches to the results panel.
    /// </summary>
    public void OnTimerFinish(string tag)
    {
        if (tag == "turn_timer")
        {
            shouldPlayTimerExpire = true;
            EndTask();
        }
    }

    protected void EndTask()
    {
        remainingTime = 0;
        turn.CompleteTask();
    }

    /// <summary>
    /// Waits, then picks the commentary from RawScore: 5 or more plays success, 0 or 1 plays fail,
    /// and 2 to 4 plays medium.
    /// </summary>
    public IEnumerator PlayEndCommentary(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (turn.RawScore > GOOD_SCORE)
        {
            SoundUtil.Instance.PlayCommentary(audioSource, "success");
        }
        else if (turn.RawScore < POOR_SCORE)
        {
            SoundUtil.Instance.PlayCommentary(audioSource, "fail");
        }
        else
        {
            SoundUtil.Instance.PlayCommentary(audioSource, "medium");
        }
    }

    /// <summary>
    /// The expire sound is checked first. PlayTimerExpire clears the beep flag, so when both flags
    /// are set only the expire sound plays.
    /// </summary>
    public void PlaySounds()
    {
        if (shouldPlayTimerExpire)
        {
            PlayTimerExpire();
        }

        if (shouldPlayTimerBeep)
        {
            PlayTimerBeep();
        }
    }

    public void PlayTimerBeep()
    {
        shouldPlayTimerBeep = false;
        SoundUtil.Instance.PlaySound(audioSource, "timer_beep");
    }

    public void PlayTimerExpire()
    {
        shouldPlayTimerBeep = false;
        shouldPlayTimerExpire = false;
        SoundUtil.Instance.PlaySound(audioSource, "timer_expire");
    }

    void OnDestroy()
    {
        if (countdownTimer != null)
        {
            countdownTimer.EndTimer();
        }
    }

    /// <summary>
    /// Ends the timer and the task directly, so OnGUI shows the results on its next call. The
    /// category picker subclass calls this when every item has been picked.
    /// </summary>
    public void ExpireTime()
    {
        countdownTimer.EndTimer();
        EndTask();
    }

    /// <summary>
    /// Android only. The back key is handled in a fixed order: a standalone build quits, otherwise
    /// open settings close, otherwise an open round summary goes back, and otherwise nothing
    /// happens. The menu key opens settings only when none are open.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (FaceOffEnvironment.IsStandalone)
                {
                    Application.Quit();
                    return;
                }
                else if (settingsInterface != null)
                {
                    settingsInterface.OnDonePressed();
                    return;
                }
                else if (roundSummaryController != null)
                {
                    roundSummaryController.OnBackPressed();
                    return;
                }
            }

            if (Input.GetKeyUp(KeyCode.Menu))
            {
                if (settingsInterface == null)
                {
                    OnSettingsPressed();
                }

                return;
            }
        }
    }

    /// <summary>
    /// Unity may call OnGUI several times per frame. isResultsShown keeps the one-time results
    /// setup, and the commentary coroutine, from repeating.
    /// </summary>
    void OnGUI()
    {
        PlaySounds();

        if (remainingTime > 0)
        {
            timer.text = string.Format("{0}", remainingTime);
            score.text = turn.RawScore.ToString();
        }
        else if (!isResultsShown)
        {
            isResultsShown = true;
            StartCoroutine(PlayEndCommentary(DELAY_BEFORE_COMMENTARY));
            UpdateResultsPanel();
            SetVisiblePanel(PANEL_RESULTS);
            DisableTask();
        }
    }

    /// <summary>
    /// The score label is changed only when TotalScore is exactly 1; any other score leaves it as
    /// set in the scene. The game icon is hidden so the header can show the time-up message
    /// instead.
    /// </summary>
    protected virtual void UpdateResultsPanel()
    {
        resultsScore.text = turn.TotalScore.ToString();
        inGameHeaderGameIcon.gameObject.SetActive(false);
        inGameHeaderTeamName.text = string.Format("{0} your time is up!", turn.ActionTeam.Name);

        if (turn.TotalScore == 1)
        {
            resultsScoreLabel.text = "Point!";
        }

        resultsSummary.text = string.Format("You got {0} words right!", turn.SuccessfulParts);
    }

    /// <summary>
    /// countdownAnimator is fetched in Start only when countdown exists, so the same null check
    /// guards both.
    /// </summary>
    public void StartCountdownAnimation()
    {
        if (countdown != null)
        {
            countdownAnimator.SetTrigger("Start Countdown");
            SoundUtil.Instance.PlaySound(audioSource, "startMiniGame");
        }
    }

    /// <summary>
    /// Screenshot event handlers are added here and removed in OnDisable, keeping each subscription
    /// paired.
    /// </summary>
    void OnEnable()
    {
        ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved += ScreenshotSaved;
    }

    void OnDisable()
    {
        ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved -= ScreenshotSaved;
    }

    public void OnVolumePressed()
    {
        Debug.Log("Volume not currently supported here");
    }

    /// <summary>
    /// Ignored during the countdown. It pauses the timer and the task, then creates the settings
    /// overlay. Resuming happens in PromptResponse when the overlay closes.
    /// </summary>
    public virtual void OnSettingsPressed()
    {
        if (!isHeaderActive)
        {
            return;
        }

        countdownTimer.StopTimer();
        DisableTask();

        Quaternion rotation = Quaternion.identity;
        GameObject settingsPanel = (GameObject)Instantiate(settingsPrefab, settingsTransform.position, rotation);
        RectTransform rect = settingsPanel.GetComponent<RectTransform>();
        // After reparenting, the overlay copies the container's offsets so it fills the same rect.
        // Its scale is reset to 1 in case reparenting changed it.
        rect.SetParent(settingsTransform);
        rect.offsetMin = settingsTransform.offsetMin;
        rect.offsetMax = settingsTransform.offsetMax;
        rect.localScale = Vector3.one;

        // The overlay reuses the acting team's gradient as its background.
        Sprite background = gradient.sprite;

        settingsInterface = settingsPanel.GetComponent<SettingsInterface>();
        settingsInterface.Setup(this, background);
    }

    public void OnSaveScreenshotPress()
    {
        ScreenshotManager.SaveScreenshot("MyScreenshot", "FaceOff");
    }

    void ScreenshotTaken(Texture2D image)
    {
        Debug.Log("\nScreenshot has been taken and is now saving...");
    }

    void ScreenshotSaved(string path)
    {
        Debug.Log("\nScreenshot finished saving to " + path);
    }

    /// <summary>
    /// Called when settings or the round summary closes. The timer resumes only if the task began,
    /// time remains and the pause screen is not showing. Whichever reference is set is cleared so
    /// back and menu handling in Update goes back to normal.
    /// </summary>
    public void PromptResponse(bool response)
    {
        // Leaving out the active-instructions case keeps the turn paused when settings are opened
        // and closed from the pause screen.
        if (isStarted && remainingTime > 0 && !instructionsPanel.activeSelf)
        {
            countdownTimer.StartTimer();
            EnableTask();
        }

        FaceOffTeam team1 = FaceOffGame.Instance.Teams[0];
        FaceOffTeam team2 = FaceOffGame.Instance.Teams[1];
        headerTeam1Name.text = string.Format("{0}: {1}", team1.Name, team1.Score);
        headerTeam2Name.text = string.Format("{0}: {1}", team2.Name, team2.Score);

        if (settingsInterface != null)
        {
            settingsInterface = null;
        }
        else
        {
            roundSummaryController = null;
        }
    }

    /// <summary>
    /// Set up the same way as the settings overlay, but with the system gradient. TaskDone calls it
    /// at game end, and it does nothing during the countdown.
    /// </summary>
    public void ShowRoundSummary()
    {
        if (!isHeaderActive)
        {
            return;
        }
        
        countdownTimer.StopTimer();
        DisableTask();
        
        Quaternion rotation = Quaternion.identity;
        GameObject roundSummaryPanel = (GameObject)Instantiate(roundSummaryPrefab, settingsTransform.position, rotation);
        RectTransform rect = roundSummaryPanel.GetComponent<RectTransform>();
        rect.SetParent(settingsTransform);
        rect.offsetMin = settingsTransform.offsetMin;
        rect.offsetMax = settingsTransform.offsetMax;
        rect.localScale = Vector3.one;
        
        Sprite background = GradientHelper.GetSystemGradient();
        
        roundSummaryController = roundSummaryPanel.GetComponent<RoundSummaryController>();
        roundSummaryController.Setup(this, background);
    }

    /// <summary>
    /// Handles the instructions button. Before the task has started it goes back to the initial
    /// panel; after that, it resumes through StartTask without a countdown.
    /// </summary>
    public void ReturnFromInstructions()
    {
        if (isStarted)
        {
            StartTask();
        }
        else
        {
            SetVisiblePanel(PANEL_INITIAL);
        }
    }

    public void OnReportPressed()
    {
        Debug.Log("Report Pressed");
        // Reports the card that is showing now, identified by its CardId.
        StartCoroutine(WebserviceUtil.ReportCard(currentCard.CardId));
        // web request disables the button, this line is just to make it feel more responsive
        reportButton.interactable = false;
        reportButtonScript.SetEnabledColors(false);
    }
}
