using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The nine mini-game screens, one per scene name that CardHelper gives. Every screen is the shared
/// turn frame (BuildFrame: headers, intro, instructions, countdown, task and results panels, the
/// fade and the overlay) with the game's own parts added to its task and results panels; the games
/// are built in TurnWordScreens.cs, TurnBoardScreens.cs and TurnDrawingScreens.cs.
/// Coordinates are local to the parent, in screen pixels; every panel fills the 1024x768 screen,
/// so a panel's local coordinates are the canvas's (x -512..512, y -384..384). The headers take the
/// top 80 pixels (y 304..384).
/// </summary>
public static class TurnScreens
{
    public const float W = 1024;
    public const float H = 768;
    /// <summary>Height of the header bars at the top of the screen.</summary>
    public const float HEADER_H = 80;
    /// <summary>Centre y of the header bars.</summary>
    public const float HEADER_Y = 384 - HEADER_H / 2;
    /// <summary>Row of the timer and score texts, just below the in-game header.</summary>
    public const float TIMER_Y = 276;

    private const string ICON_STAR = "Sprites/Icons/UI_icons/SOLID_STAR";

    public static void Register()
    {
        Player.RegisterScene("Trivia", TurnBoardScreens.BuildTrivia);
        Player.RegisterScene("CategoryPicker", TurnBoardScreens.BuildCategoryPicker);
        Player.RegisterScene("Memory", TurnBoardScreens.BuildMemory);
        Player.RegisterScene("Order", TurnBoardScreens.BuildOrder);
        Player.RegisterScene("Charades", () => TurnWordScreens.BuildWordGame("Charades"));
        Player.RegisterScene("ReverseCharades", () => TurnWordScreens.BuildWordGame("ReverseCharades"));
        Player.RegisterScene("ClueGiver", () => TurnWordScreens.BuildWordGame("ClueGiver"));
        Player.RegisterScene("Drawing", TurnDrawingScreens.BuildDrawing);
        Player.RegisterScene("Tangram", TurnDrawingScreens.BuildTangram);
    }

    /// <summary>
    /// The canvas of a turn screen with its controller of type T and everything BaseTurnController
    /// uses: background gradient, the five panels, both headers, the countdown, the task panel's
    /// timer, score, expire and report controls, the results panel's summary, score, Done and
    /// Screenshot, the overlay prefabs, the fade and the overlay parent. The intro's Continue
    /// starts the task; a game that opens a prompt first rewires it. The caller adds the game's
    /// parts and then calls FinishFrame.
    /// </summary>
    public static T BuildFrame<T>(string sceneName) where T : BaseTurnController, new()
    {
        GameObject canvas = Ui.Canvas(sceneName);
        canvas.AddComponent<AudioSource>();
        T turn = canvas.AddComponent<T>();

        turn.gradient = Ui.Image(canvas, "Background", GradientHelper.SystemGradient, 0, 0, W, H);

        // Intro: whose turn it is and which game, shown before the countdown.
        turn.initialPanel = FullPanel(canvas, "Intro", false);
        turn.initialTeamSymbol = Ui.Image(turn.initialPanel, "TeamSymbol", null, -90, 150, 140, 140);
        turn.initialGameIcon = Ui.Image(turn.initialPanel, "GameIcon", null, 90, 150, 140, 140);
        turn.initialTeamName = Ui.Text(turn.initialPanel, "TeamName", string.Empty, 0, 20, 800, 60);
        turn.initialGameName = Ui.Text(turn.initialPanel, "GameName", string.Empty, 0, -50, 800, 60);
        turn.initialContinueButton = Ui.Button(turn.initialPanel, "Continue", "Continue", 0, -220, turn.StartTask, 260, 80);

        // Instructions: the first time a game is played, and the pause screen ("Paused"/"Resume").
        turn.instructionsPanel = FullPanel(canvas, "Instructions", false);
        turn.instructionGameIcon = Ui.Image(turn.instructionsPanel, "GameIcon", null, -380, 300, 100, 100);
        turn.instructionGameName = Ui.Text(turn.instructionsPanel, "GameName", string.Empty, 0, 300, 560, 60);
        turn.instructionHeaderText = Ui.Text(turn.instructionsPanel, "Header", "Instructions", 0, 220, 560, 50);
        turn.instructionText = Ui.Text(turn.instructionsPanel, "Text", string.Empty, 0, 0, 860, 360);
        Button instructionButton = Ui.Button(turn.instructionsPanel, "Done", "Done", 0, -290, turn.ReturnFromInstructions, 260, 80);
        turn.instructionButtonText = instructionButton.transform.Find("Label").GetComponent<Text>();

        // Countdown: its animator plays the "Start Countdown" trigger.
        turn.countdownPanel = FullPanel(canvas, "Countdown", false);
        GameObject countdown = Ui.Panel(turn.countdownPanel, "CountdownAnimation", 0, 0, 600, 400);
        countdown.AddComponent<Animator>();
        turn.countdown = countdown;
        turn.countdownTeamSymbol = Ui.Image(countdown, "TeamSymbol", null, 0, 90, 160, 160);
        turn.countdownTeamName = Ui.Text(countdown, "TeamName", string.Empty, 0, -60, 600, 60);

        // Task: timer and score on the row below the in-game header, debug and report controls at
        // the bottom corners; the game adds its own parts.
        turn.taskPanel = FullPanel(canvas, "Task", false);
        turn.timer = Ui.Text(turn.taskPanel, "Timer", string.Empty, -440, TIMER_Y, 120, 50);
        turn.score = Ui.Text(turn.taskPanel, "Score", string.Empty, 440, TIMER_Y, 120, 50);
        turn.expireTime = Ui.Button(turn.taskPanel, "Expire", "Expire", -450, -360, turn.ExpireTime, 110, 40).gameObject;
        turn.reportButton = Ui.Button(turn.taskPanel, "Report", "Report", 450, -360, turn.OnReportPressed, 110, 40);

        // Results: the summary and score; the game adds its lists.
        turn.resultsPanel = FullPanel(canvas, "Results", false);
        turn.resultsSummary = Ui.Text(turn.resultsPanel, "Summary", string.Empty, 0, 240, 900, 60);
        turn.resultsScore = Ui.Text(turn.resultsPanel, "Score", string.Empty, -70, 160, 120, 80);
        turn.resultsScoreLabel = Ui.Text(turn.resultsPanel, "ScoreLabel", "Points!", 80, 160, 180, 80);
        Ui.Button(turn.resultsPanel, "Screenshot", "Screenshot", -200, -310, turn.OnSaveScreenshotPress, 240, 70);
        Ui.Button(turn.resultsPanel, "Done", "Done", 200, -310, turn.TaskDone, 240, 70);

        // Header of the intro and prompts: both teams' scores, the round and the overlays.
        turn.header = Ui.Panel(canvas, "Header", 0, HEADER_Y, W, HEADER_H, false);
        Ui.Button(turn.header, "Summary", "Summary", -445, 0, turn.ShowRoundSummary, 120, 60);
        turn.headerTeam1Symbol = Ui.Image(turn.header, "Team1Symbol", null, -345, 0, 60, 60);
        turn.headerTeam1Name = Ui.Text(turn.header, "Team1Name", string.Empty, -200, 0, 220, 50);
        turn.roundInfo = Ui.Text(turn.header, "RoundInfo", string.Empty, 0, 0, 160, 50);
        turn.headerTeam2Name = Ui.Text(turn.header, "Team2Name", string.Empty, 200, 0, 220, 50);
        turn.headerTeam2Symbol = Ui.Image(turn.header, "Team2Symbol", null, 345, 0, 60, 60);
        Ui.Button(turn.header, "Settings", "Settings", 445, 0, turn.OnSettingsPressed, 120, 60);

        // Header during the countdown, the task and the results.
        turn.inGameHeader = Ui.Panel(canvas, "InGameHeader", 0, HEADER_Y, W, HEADER_H, false);
        turn.inGameHeaderTeamSymbol = Ui.Image(turn.inGameHeader, "TeamSymbol", null, -470, 0, 60, 60);
        turn.inGameHeaderGameIcon = Ui.Image(turn.inGameHeader, "GameIcon", null, -400, 0, 60, 60);
        turn.inGameHeaderTeamName = Ui.Text(turn.inGameHeader, "TeamName", string.Empty, -90, 0, 540, 50);
        turn.inGameHeaderPauseButton = Ui.Button(turn.inGameHeader, "Pause", "Pause", 315, 0, turn.PauseTurn, 120, 60).gameObject;
        turn.inGameHeaderSettingsButton = Ui.Button(turn.inGameHeader, "GameSettings", "Settings", 445, 0, turn.OnSettingsPressed, 120, 60).gameObject;

        turn.settingsPrefab = Prefabs.Settings;
        turn.roundSummaryPrefab = Prefabs.RoundSummary;

        // Shown, with the next team's gradient, while the next screen loads.
        Image fade = Ui.Image(canvas, "FadeIn", null, 0, 0, W, H);
        fade.gameObject.AddComponent<Animator>();
        fade.gameObject.SetActive(false);
        turn.fadeIn = fade.gameObject;

        // Settings and the round summary are placed here.
        turn.settingsTransform = Ui.Rect(Ui.Panel(canvas, "Overlay", 0, 0, W, H));
        return turn;
    }

    /// <summary>
    /// Puts the fade and then the overlay parent last, above whatever the game added, so the fade
    /// covers the screen and overlays draw on top of everything.
    /// </summary>
    public static GameObject FinishFrame(BaseTurnController turn)
    {
        turn.fadeIn.transform.SetAsLastSibling();
        turn.settingsTransform.SetAsLastSibling();
        return turn.gameObject;
    }

    /// <summary>A panel over the whole screen, as the turn panels are.</summary>
    public static GameObject FullPanel(GameObject parent, string name, bool active = true)
    {
        return Ui.Panel(parent, name, 0, 0, W, H, active);
    }

    /// <summary>The label text Ui.Button gives a button.</summary>
    public static Text LabelOf(Button button)
    {
        return button.transform.Find("Label").GetComponent<Text>();
    }

    /// <summary>
    /// The results panel's four word columns: got (two columns, left) and missed (two, right), each
    /// side under a heading.
    /// </summary>
    public static void WordColumns(GameObject results, string gotHeading, string missedHeading,
        out Text success1, out Text success2, out Text failed1, out Text failed2)
    {
        Ui.Text(results, "GotHeading", gotHeading, -250, 80, 400, 40);
        Ui.Text(results, "MissedHeading", missedHeading, 250, 80, 400, 40);
        success1 = Ui.Text(results, "Got1", string.Empty, -350, -90, 200, 300);
        success2 = Ui.Text(results, "Got2", string.Empty, -150, -90, 200, 300);
        failed1 = Ui.Text(results, "Missed1", string.Empty, 150, -90, 200, 300);
        failed2 = Ui.Text(results, "Missed2", string.Empty, 350, -90, 200, 300);
    }

    /// <summary>
    /// For an animation clip that ends by calling back into the game (an animation event): runs
    /// the action once the clip's time has passed. Start it on the animated object's behaviour.
    /// </summary>
    public static System.Collections.IEnumerator After(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>A star marker image, inactive, for ticks and right answers.</summary>
    public static GameObject Marker(GameObject parent, string name, string sprite, float x, float y, float w, float h)
    {
        GameObject marker = Ui.Image(parent, name, sprite ?? ICON_STAR, x, y, w, h).gameObject;
        marker.SetActive(false);
        return marker;
    }
}
