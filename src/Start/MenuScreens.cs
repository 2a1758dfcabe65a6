/*
 * Builds the TeamSettings and CreateGame screens in code. Register hands each builder to Player
 * under its scene name. Each builder makes a canvas, adds the screen's interface component,
 * creates children through the Ui helpers and stores them in that component's public fields or
 * passes its methods as callbacks, then returns the canvas. Each toggle's controller gets a
 * reference back to the interface, which it calls when the toggle changes. Both screens end with a
 * full-screen Overlay panel stored as settingsTransform, where the Settings prefab is placed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu scenes a game goes through before its first round: each team's setup (TeamSettings)
/// and the choice of the number of rounds (CreateGame). Built as their scene files would be.
/// </summary>
public static class MenuScreens
{
    /// <summary>The width of one symbol or gradient slot (SetupTeamInterface.ClearUnavailableOptions).</summary>
    private const float Slot = 86;

    /// <summary>
    /// Must run before Player loads either scene by name. GameStart.Register calls it while it
    /// registers the Home screen.
    /// </summary>
    public static void Register()
    {
        Player.RegisterScene("TeamSettings", BuildTeamSettings);
        Player.RegisterScene("CreateGame", BuildCreateGame);
    }

    /// <summary>The text child a Ui.Button or Ui.Toggle shows as its label.</summary>
    internal static Text LabelOf(Component control)
    {
        // Needs a direct child named exactly "Label". Transform.Find returns null when there is
        // none, and GetComponent on that null then throws a NullReferenceException.
        return control.transform.Find("Label").GetComponent<Text>();
    }

    /// <summary>The image child a Ui.Toggle draws as its background.</summary>
    internal static Image BackgroundOf(Component control)
    {
        return control.transform.Find("Background").GetComponent<Image>();
    }

    private static GameObject BuildTeamSettings()
    {
        GameObject canvas = Ui.Canvas("TeamSettings");
        canvas.AddComponent<AudioSource>();
        SetupTeamInterface setup = canvas.AddComponent<SetupTeamInterface>();
        // The background is sized from Screen.width and Screen.height as they are when the scene
        // is built.
        setup.backgroundGradient = Ui.Image(canvas, "Background", GradientHelper.SystemGradient, 0, 0, Screen.width, Screen.height);

        setup.teamNumberDisplay = Ui.Text(canvas, "TeamNumber", string.Empty, -420, 320, 100, 100);
        setup.teamNamePrompt = Ui.Text(canvas, "TeamPrompt", string.Empty, 0, 330, 400, 50);
        Ui.Text(canvas, "NameTitle", "Team name", -330, 265, 160, 40);
        // The change callback throws away the new text and calls SetName every time. The lambda
        // captures setup, which is already assigned when the input is created.
        setup.teamName = Ui.Input(canvas, "TeamName", 0, 265, value => setup.SetName(), 500, 60);

        // Two rows of six symbols, one slot (86 px) apart, in one group.
        GameObject symbols = Ui.Panel(canvas, "Symbols", 0, 90, 6 * Slot, 220);
        ToggleGroup symbolGroup = symbols.AddComponent<ToggleGroup>();
        Ui.Text(symbols, "Title", "Pick a symbol", 0, 95, 300, 30);
        Toggle[] symbolToggles = new Toggle[12];
        for (int i = 0; i < 12; i++)
        {
            // Centres six 86 px slots on x = 0. For i = 0 this gives (0 - 2.5) * 86 = -215, and
            // for i = 5 it gives 215. At i = 6, i % 6 wraps back to -215, which starts the lower
            // row at y = -55.
            float x = (i % 6 - 2.5f) * Slot;
            float y = i < 6 ? 35 : -55;
            // The controller variable is declared before the toggle so the change lambda can
            // capture it. The lambda reads the variable when it runs, after the assignment on the
            // next lines.
            TeamSymbolController controller = null;
            Toggle toggle = Ui.Toggle(symbols, "Symbol" + i, string.Empty, x, y, on => controller.OnValueChanged(), symbolGroup, 80, 80);
            controller = toggle.gameObject.AddComponent<TeamSymbolController>();
            Image icon = BackgroundOf(toggle);
            // The sprite comes from a throwaway FaceOffTeam with SymbolIndex i, so each slot shows
            // the same icon a team with that index would show.
            icon.sprite = new FaceOffTeam { SymbolIndex = i }.GetIcon();
            controller.symbolImage = icon;
            controller.symbolIndex = i;
            controller.teamInterface = setup;
            symbolToggles[i] = toggle;
        }
        // The interface exposes twelve separate fields, so each is set by hand. Slot n must go to
        // symboln, because each controller carries symbolIndex n.
        setup.symbol0 = symbolToggles[0];
        setup.symbol1 = symbolToggles[1];
        setup.symbol2 = symbolToggles[2];
        setup.symbol3 = symbolToggles[3];
        setup.symbol4 = symbolToggles[4];
        setup.symbol5 = symbolToggles[5];
        setup.symbol6 = symbolToggles[6];
        setup.symbol7 = symbolToggles[7];
        setup.symbol8 = symbolToggles[8];
        setup.symbol9 = symbolToggles[9];
        setup.symbol10 = symbolToggles[10];
        setup.symbol11 = symbolToggles[11];

        // One row of six gradients in another group; the first child image shows the gradient
        // (the code dims it when the other team holds it).
        GameObject gradients = Ui.Panel(canvas, "Gradients", 0, -110, 6 * Slot, 130);
        ToggleGroup gradientGroup = gradients.AddComponent<ToggleGroup>();
        Ui.Text(gradients, "Title", "Pick a colour", 0, 50, 300, 30);
        Toggle[] gradientToggles = new Toggle[6];
        for (int i = 0; i < 6; i++)
        {
            // A separate copy per pass is needed because the C# for-loop variable i is shared by
            // every iteration. Lambdas capturing i would all see its final value, 6, instead of 0
            // to 5.
            int index = i;
            Toggle toggle = Ui.Toggle(gradients, "Gradient" + i, string.Empty, (i - 2.5f) * Slot, -10, on =>
            {
                // Only the toggle that turns on calls SetGradient. The toggle group then switches
                // the old choice off, which fires with on false and is ignored here.
                if (on)
                {
                    setup.SetGradient(index);
                }
            }, gradientGroup, 80, 80);
            BackgroundOf(toggle).sprite = GradientHelper.GetGradient(i);
            gradientToggles[i] = toggle;
        }
        setup.gradient0 = gradientToggles[0];
        setup.gradient1 = gradientToggles[1];
        setup.gradient2 = gradientToggles[2];
        setup.gradient3 = gradientToggles[3];
        setup.gradient4 = gradientToggles[4];
        setup.gradient5 = gradientToggles[5];

        // A row for the other team's picks (declared by the code, never filled by it).
        GameObject otherTeam = Ui.Panel(canvas, "OtherTeam", 0, -215, 6 * Slot, 50);
        Image[] otherIcons = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            otherIcons[i] = Ui.Image(otherTeam, "OtherTeamIcon" + i, null, (i - 2.5f) * Slot, 0, 40, 40);
        }
        setup.otherTeamIcon0 = otherIcons[0];
        setup.otherTeamIcon1 = otherIcons[1];
        setup.otherTeamIcon2 = otherIcons[2];
        setup.otherTeamIcon3 = otherIcons[3];
        setup.otherTeamIcon4 = otherIcons[4];
        setup.otherTeamIcon5 = otherIcons[5];

        Ui.Button(canvas, "Back", "Back", -380, -320, setup.OnBackPressed, 200, 70);
        Ui.Button(canvas, "Continue", "Continue", 380, -320, setup.Continue, 200, 70);
        Ui.Button(canvas, "Settings", "Settings", 440, 330, setup.OnSettingsPressed, 120, 60);

        setup.settingsPrefab = Prefabs.Settings;
        // The overlay panel is added last, so Unity UI draws it above every other child of the
        // canvas.
        setup.settingsTransform = Ui.Rect(Ui.Panel(canvas, "Overlay", 0, 0, Screen.width, Screen.height));
        return canvas;
    }

    private static GameObject BuildCreateGame()
    {
        GameObject canvas = Ui.Canvas("CreateGame");
        canvas.AddComponent<AudioSource>();
        CreateGameInterface create = canvas.AddComponent<CreateGameInterface>();
        create.backgroundGradient = Ui.Image(canvas, "Background", GradientHelper.SystemGradient, 0, 0, Screen.width, Screen.height);
        Ui.Text(canvas, "Title", "Create Game", 0, 330, 400, 50);

        GameObject teams = Ui.Panel(canvas, "Teams", 0, 160, 800, 220);
        create.teamIcon1 = Ui.Image(teams, "Team1Icon", null, -250, 30, 120, 120);
        create.teamName1 = Ui.Text(teams, "Team1Name", string.Empty, -250, -70, 300, 40);
        Ui.Text(teams, "Versus", "VS", 0, 30, 100, 60);
        create.teamIcon2 = Ui.Image(teams, "Team2Icon", null, 250, 30, 120, 120);
        create.teamName2 = Ui.Text(teams, "Team2Name", string.Empty, 250, -70, 300, 40);

        GameObject rounds = Ui.Panel(canvas, "Rounds", 0, -50, 600, 160);
        // numberOfRoundsControl is the whole Rounds panel, including the title and all four
        // toggles.
        create.numberOfRoundsControl = rounds;
        ToggleGroup group = rounds.AddComponent<ToggleGroup>();
        Ui.Text(rounds, "Title", "Number of rounds", 0, 55, 400, 40);
        // Each count becomes one toggle. x = (i - 1.5) * 130 places them at -195, -65, 65 and 195.
        int[] counts = { 3, 5, 7, 9 };
        Toggle[] toggles = new Toggle[counts.Length];
        for (int i = 0; i < counts.Length; i++)
        {
            RoundSelectionController controller = null;
            // The toggle's label text is the count itself, and the controller's roundText picks
            // that label up through LabelOf.
            Toggle toggle = Ui.Toggle(rounds, "Rounds" + counts[i], counts[i].ToString(), (i - 1.5f) * 130, -20, on => controller.OnValueChanged(), group, 100, 80);
            controller = toggle.gameObject.AddComponent<RoundSelectionController>();
            controller.roundText = LabelOf(toggle);
            controller.numberOfRounds = counts[i];
            controller.createGameInterface = create;
            toggles[i] = toggle;
        }
        // These assignments follow the order of counts, so toggles[0] is the 3-round toggle and
        // toggles[3] is the 9-round one.
        create.rounds3 = toggles[0];
        create.rounds5 = toggles[1];
        create.rounds7 = toggles[2];
        create.rounds9 = toggles[3];

        Ui.Button(canvas, "Start", "Start", 0, -230, create.StartGame, 260, 80);
        Ui.Button(canvas, "Back", "Back", -380, -320, create.OnBackPressed, 200, 70);
        Ui.Button(canvas, "Settings", "Settings", 440, 330, create.OnSettingsPressed, 120, 60);

        create.settingsPrefab = Prefabs.Settings;
        create.settingsTransform = Ui.Rect(Ui.Panel(canvas, "Overlay", 0, 0, Screen.width, Screen.height));

        // Covers the screen with the first team's gradient while the first game loads.
        GameObject fadeIn = Ui.Image(canvas, "FadeIn", null, 0, 0, Screen.width, Screen.height).gameObject;
        // The Animator is added with no controller assigned.
        fadeIn.AddComponent<Animator>();
        // The object starts inactive, so it does not cover the screen until the interface it is
        // stored in activates it.
        fadeIn.SetActive(false);
        create.fadeIn = fadeIn;
        return canvas;
    }
}
