/*
 * Defines each overlay and row prefab once, as a static readonly field built by
 * GameObject.CreatePrefab from a builder method passed by delegate. Every builder makes a root,
 * adds the interface component, creates children through the Ui helpers and stores them in that
 * component's fields or wires its methods as button and toggle callbacks. Some prefabs store other
 * prefabs in their fields: Settings keeps Prompt and AdjustScores, and RoundSummary keeps
 * RoundInfo, Settings and Rating. Controls that share a spot on screen, such as Play and Share or
 * Play Again and Continue, start with only one of them active.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The overlay and row prefabs the screens instantiate, built as their prefab files would be.
/// Overlays are full screen: the callers place them at settingsTransform and parent them to it.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Each field is the object CreatePrefab returns for its name and builder. Callers reach the
    /// prefabs through these fields and never call the builders directly.
    /// </summary>
    public static readonly GameObject Settings = GameObject.CreatePrefab("Settings", BuildSettings);
    public static readonly GameObject Purchase = GameObject.CreatePrefab("Purchase", BuildPurchase);
    public static readonly GameObject AccessDenied = GameObject.CreatePrefab("AccessDenied", BuildAccessDenied);
    public static readonly GameObject Prompt = GameObject.CreatePrefab("Prompt", BuildPrompt);
    public static readonly GameObject AdjustScores = GameObject.CreatePrefab("AdjustScores", BuildAdjustScores);
    public static readonly GameObject RoundSummary = GameObject.CreatePrefab("RoundSummary", BuildRoundSummary);
    public static readonly GameObject RoundInfo = GameObject.CreatePrefab("RoundInfo", BuildRoundInfo);
    public static readonly GameObject Rating = GameObject.CreatePrefab("Rating", BuildRating);

    /// <summary>
    /// With no sprite given, the image stays blank until the interface it is stored in fills it.
    /// BuildAccessDenied passes the system gradient because it keeps no reference to this image.
    /// </summary>
    private static Image FullBackground(GameObject root, string sprite = null)
    {
        return Ui.Image(root, "Background", sprite, 0, 0, Screen.width, Screen.height);
    }

    // ---------------------------------------------------------------- Settings

    private static GameObject BuildSettings()
    {
        GameObject root = Ui.Overlay("Settings");
        SettingsInterface settings = root.AddComponent<SettingsInterface>();
        settings.backgroundImage = FullBackground(root);
        Ui.Text(root, "Title", "Settings", 0, 340, 400, 50);

        // The current game's part, hidden by the code until a game has started.
        GameObject header = Ui.Panel(root, "CurrentGame", 0, 275, 900, 60);
        settings.currentGameHeader = header;
        Ui.Text(header, "Title", "Current game", -250, 0, 300, 40);
        // Exit sits inside the header, so hiding the header hides it too. Adjust Scores and
        // Restart sit on the root and get their own fields so each can be hidden separately.
        Ui.Button(header, "Exit", "Exit Game", 250, 0, settings.OnExitGamePressed, 220, 50);
        settings.adjustScoresButton = Ui.Button(root, "AdjustScores", "Adjust Scores", -130, 210, settings.OnAdjustScoresPressed, 240, 50);
        settings.resetGameButton = Ui.Button(root, "Restart", "Restart Game", 130, 210, settings.OnRestartGamePressed, 240, 50);

        Ui.Text(root, "SoundTitle", "Sound", 0, 150, 300, 40);
        settings.effectsButton = VolumeToggle(root, "Effects", "Effects", -130, 100);
        settings.commentaryButton = VolumeToggle(root, "Commentary", "Commentary", 130, 100);

        Ui.Text(root, "GamesTitle", "Game types", 0, 40, 300, 40);
        // Each index sets the toggle's grid spot, and each icon string must match a sprite file
        // name exactly. "TANAGRAM" is the name this code loads.
        settings.categoryPicker = GameType(root, "CategoryPicker", "Category Picker", "CATEGORY_PICKER", 0);
        settings.charades = GameType(root, "Charades", "Charades", "CHARADES", 1);
        settings.clueGiver = GameType(root, "ClueGiver", "Clue Giver", "CLUE_GIVER", 2);
        settings.drawing = GameType(root, "Drawing", "Drawing", "DRAWING", 3);
        settings.memory = GameType(root, "Memory", "Memory", "MEMORY", 4);
        settings.order = GameType(root, "Order", "Order", "ORDER", 5);
        settings.reverseCharades = GameType(root, "ReverseCharades", "Reverse Charades", "REVERSE_CHARADES", 6);
        settings.tangram = GameType(root, "Tangram", "Tangram", "TANAGRAM", 7);
        settings.trivia = GameType(root, "Trivia", "Trivia", "TRIVIA", 8);

        // Hidden by the code in the standalone build.
        GameObject social = Ui.Panel(root, "Social", 0, -230, 900, 70);
        settings.socialItems = social;
        settings.appStoreImage = Ui.Image(social, "AppStore", "Sprites/Icons/UI_icons/SOLID_STAR", -400, 0, 50, 50);
        Ui.Button(social, "Review", "Review", -250, 0, settings.OnReviewPressed, 200, 50);
        Ui.Button(social, "Tweet", "Tweet", 0, 0, settings.OnTweetPressed, 200, 50);
        Ui.Button(social, "Facebook", "Facebook", 250, 0, settings.OnFacebookPressed, 200, 50);

        // Cancel is wired to OnNoPresseed, a different handler from OnDonePressed, which Done
        // uses.
        Ui.Button(root, "Cancel", "Cancel", -380, -330, settings.OnNoPresseed, 200, 60);
        Ui.Button(root, "Contact", "Contact Us", 0, -330, settings.OnContactPressed, 220, 60);
        Ui.Button(root, "Done", "Done", 380, -330, settings.OnDonePressed, 200, 60);

        // The Settings prefab opens these two overlays itself, so it holds references to them.
        settings.promptPrefab = Prompt;
        settings.adjustScoresPrefab = AdjustScores;
        return root;
    }

    private static Toggle VolumeToggle(GameObject parent, string name, string label, float x, float y)
    {
        VolumeToggleControl control = null;
        // No toggle group is given, so the two volume toggles switch on and off independently. The
        // lambda reads control after the next line sets it.
        Toggle toggle = Ui.Toggle(parent, name, label, x, y, on => control.OnValueChange(), null, 220, 60);
        control = toggle.gameObject.AddComponent<VolumeToggleControl>();
        control.backgroundImage = MenuScreens.BackgroundOf(toggle);
        return toggle;
    }

    /// <summary>One of the nine game-type toggles, three to a row, with the game's icon.</summary>
    private static Toggle GameType(GameObject parent, string name, string label, string icon, int index)
    {
        // Lays the toggles out three to a row, 300 apart, with 60 between rows; integer division
        // picks the row. For index 7: x = (7 % 3 - 1) * 300 = 0 and y = -10 - (7 / 3) * 60 = -10 -
        // 2 * 60 = -130. For index 0: x = -300 and y = -10.
        float x = (index % 3 - 1) * 300;
        float y = -10 - index / 3 * 60;
        // No change callback is passed, so a change here runs no code.
        Toggle toggle = Ui.Toggle(parent, name, label, x, y, null, null, 280, 50);
        // The icon sits at -115 inside a 280-wide toggle. Its 40 px width keeps it within the
        // toggle's left edge at -140, since -115 - 20 = -135.
        Ui.Image(toggle.gameObject, "Icon", "Sprites/Icons/Game_icons/" + icon, -115, 0, 40, 40);
        return toggle;
    }

    // ---------------------------------------------------------------- Purchase

    private static GameObject BuildPurchase()
    {
        GameObject root = Ui.Overlay("Purchase");
        PurchaseInterface purchase = root.AddComponent<PurchaseInterface>();
        purchase.backgroundImage = FullBackground(root);
        purchase.promptTitle = Ui.Text(root, "Title", string.Empty, 0, 260, 700, 60);
        purchase.promptBody = Ui.Text(root, "Body", string.Empty, 0, 160, 700, 120);

        // The Buy button's label is kept in purchaseText, so the interface can rewrite it after
        // the prefab is built.
        Button buy = Ui.Button(root, "Buy", "Buy", 0, 30, purchase.PurchaseFullGame, 360, 70);
        purchase.purchaseFull = buy.gameObject;
        purchase.purchaseText = MenuScreens.LabelOf(buy);

        // Shown by the code on Apple platforms only.
        Button restore = Ui.Button(root, "Restore", "Restore Purchases", 0, -50, purchase.RestorePurchases, 360, 60);
        restore.gameObject.SetActive(false);
        purchase.restorePurchases = restore.gameObject;

        // Play and Share both sit at (0, -140). Share starts inactive, so only one of them is
        // visible at first.
        Button play = Ui.Button(root, "Play", "Play now", 0, -140, purchase.RequestClose, 360, 70);
        purchase.waitButton = play.gameObject;
        purchase.waitText = MenuScreens.LabelOf(play);

        // Offered instead of waiting, when a like or share can unlock play.
        Button social = Ui.Button(root, "Social", "Share to play now", 0, -140, purchase.SocialDialog, 360, 90);
        purchase.socialButton = social.gameObject;
        purchase.socialText = MenuScreens.LabelOf(social);
        // The main label moves up 15 px and is cut to 40 px high. That makes room for WaitLabel at
        // -22, whose 30 px spans -37 to -7, all inside the 90-px button.
        purchase.socialText.transform.localPosition = new Vector3(0, 15, 0);
        Ui.Rect(purchase.socialText.gameObject).sizeDelta = new Vector2(360, 40);
        purchase.socialWaitText = Ui.Text(social.gameObject, "WaitLabel", string.Empty, 0, -22, 360, 30);
        social.gameObject.SetActive(false);

        Ui.Button(root, "Contact", "Contact Us", 0, -300, purchase.OnContactPressed, 220, 50);

        // The three dialog panels are added after the main buttons, so Unity draws them on top of
        // those buttons.
        GameObject thanks = Ui.Panel(root, "ThankYou", 0, 0, 700, 400, false);
        purchase.thankYouPanel = thanks;
        Ui.Image(thanks, "Background", GradientHelper.SystemGradient, 0, 0, 700, 400);
        Ui.Text(thanks, "Message", "Thank you! The full game is yours: play as much as you like.", 0, 60, 600, 120);
        Ui.Button(thanks, "ThanksOK", "OK", 0, -120, purchase.CloseDialog, 200, 60);

        GameObject error = Ui.Panel(root, "Error", 0, 0, 700, 400, false);
        purchase.errorPanel = error;
        Ui.Image(error, "Background", GradientHelper.SystemGradient, 0, 0, 700, 400);
        Ui.Text(error, "Title", "Error", 0, 140, 400, 50);
        purchase.errorText = Ui.Text(error, "Message", string.Empty, 0, 40, 600, 120);
        Ui.Button(error, "ErrorOK", "OK", 0, -120, purchase.CloseError, 200, 60);

        GameObject socialPanel = Ui.Panel(root, "SocialPanel", 0, 0, 700, 460, false);
        purchase.socialPanel = socialPanel;
        Ui.Image(socialPanel, "Background", GradientHelper.SystemGradient, 0, 0, 700, 460);
        Ui.Text(socialPanel, "Title", "Play now for free", 0, 180, 500, 50);
        // All three buttons share one handler, and each passes its own network name to
        // SocialAction.
        Ui.Button(socialPanel, "Facebook", "Facebook", 0, 90, () => purchase.SocialAction("facebook"), 300, 60);
        Ui.Button(socialPanel, "Twitter", "Twitter", 0, 10, () => purchase.SocialAction("twitter"), 300, 60);
        Ui.Button(socialPanel, "Instagram", "Instagram", 0, -70, () => purchase.SocialAction("instagram"), 300, 60);
        Ui.Button(socialPanel, "Close", "Close", 0, -170, purchase.CloseSocialDialog, 200, 60);
        return root;
    }

    // ---------------------------------------------------------------- Access denied

    private static GameObject BuildAccessDenied()
    {
        GameObject root = Ui.Overlay("AccessDenied");
        AccessDeniedInterface denied = root.AddComponent<AccessDeniedInterface>();
        // The background reference is not stored, so the system gradient has to be set here.
        FullBackground(root, GradientHelper.SystemGradient);
        Ui.Text(root, "Title", "Access Denied", 0, 150, 600, 60);
        Ui.Text(root, "Message", "This copy of the game could not be verified. Check your connection and try again.", 0, 40, 700, 120);
        Ui.Button(root, "Retry", "Retry", 0, -120, denied.OnRetryPressed, 240, 70);
        return root;
    }

    // ---------------------------------------------------------------- Prompt

    private static GameObject BuildPrompt()
    {
        GameObject root = Ui.Overlay("Prompt");
        PromptInterface prompt = root.AddComponent<PromptInterface>();
        prompt.backgroundImage = FullBackground(root);
        prompt.promptImage = Ui.Image(root, "Icon", null, 0, 190, 120, 120);
        prompt.promptTitle = Ui.Text(root, "Title", string.Empty, 0, 95, 600, 50);
        prompt.promptText = Ui.Text(root, "Message", string.Empty, 0, 0, 700, 120);
        // The code hides the No button (noText's parent) when it is given no "no" label.
        prompt.noText = MenuScreens.LabelOf(Ui.Button(root, "No", "No", -150, -150, prompt.OnNoPresseed, 220, 70));
        // Only the label Text objects are stored for Yes and No; the buttons are reached through
        // them.
        prompt.yesText = MenuScreens.LabelOf(Ui.Button(root, "Yes", "Yes", 150, -150, prompt.OnYesPressed, 220, 70));
        return root;
    }

    // ---------------------------------------------------------------- Adjust scores

    private static GameObject BuildAdjustScores()
    {
        GameObject root = Ui.Overlay("AdjustScores");
        AdjustScoreInterface adjust = root.AddComponent<AdjustScoreInterface>();
        adjust.backgroundImage = FullBackground(root);
        Ui.Text(root, "Title", "Adjust Scores", 0, 280, 500, 60);
        adjust.teamIcon1 = Ui.Image(root, "Team1Icon", null, -200, 150, 100, 100);
        adjust.teamName1 = Ui.Text(root, "Team1Name", string.Empty, -200, 60, 300, 40);
        // Both score inputs are created with no change callback, so typing runs no code by itself.
        adjust.teamScore1 = Ui.Input(root, "Score1", -200, -20, null, 200, 60);
        adjust.teamIcon2 = Ui.Image(root, "Team2Icon", null, 200, 150, 100, 100);
        adjust.teamName2 = Ui.Text(root, "Team2Name", string.Empty, 200, 60, 300, 40);
        adjust.teamScore2 = Ui.Input(root, "Score2", 200, -20, null, 200, 60);
        Ui.Button(root, "ScoresCancel", "Cancel", -150, -200, adjust.OnNoPresseed, 220, 70);
        Ui.Button(root, "ScoresOK", "OK", 150, -200, adjust.OnYesPressed, 220, 70);
        return root;
    }

    // ---------------------------------------------------------------- Round summary

    /// <summary>Columns of a round row and of the summary's round header.</summary>
    private const float ColumnRound = -250, ColumnType = -80, ColumnTeam1 = 120, ColumnTeam2 = 250;

    private static GameObject BuildRoundSummary()
    {
        GameObject root = Ui.Overlay("RoundSummary");
        RoundSummaryController summary = root.AddComponent<RoundSummaryController>();
        summary.backgroundImage = FullBackground(root);

        summary.headerTeam1Symbol = Ui.Image(root, "HeaderTeam1Symbol", null, -460, 330, 50, 50);
        summary.headerTeam1Name = Ui.Text(root, "HeaderTeam1Name", string.Empty, -310, 330, 220, 40);
        summary.roundInfo = Ui.Text(root, "RoundInfo", string.Empty, 0, 330, 220, 40);
        summary.headerTeam2Name = Ui.Text(root, "HeaderTeam2Name", string.Empty, 310, 330, 220, 40);
        summary.headerTeam2Symbol = Ui.Image(root, "HeaderTeam2Symbol", null, 460, 330, 50, 50);

        summary.bannerTrophy = Ui.Image(root, "BannerTrophy", "Sprites/Icons/UI_icons/SOLID_STAR", -230, 250, 70, 70);
        summary.bannerText = Ui.Text(root, "BannerText", string.Empty, 0, 250, 380, 50);
        summary.bannerTeamSymbol = Ui.Image(root, "BannerSymbol", null, 230, 250, 70, 70);

        // Rows go at local y 161, 118, ... (nine rounds reach -183): the panel is centred so they
        // stay between the round header and the buttons.
        const float tableY = -10;
        // The header y is derived from tableY: -10 + 204 = 194. Changing tableY moves the header
        // and the Rounds panel together.
        GameObject header = Ui.Panel(root, "RoundHeader", 0, tableY + 204, 600, 40);
        Ui.Text(header, "Round", "Round", ColumnRound, 0, 80, 40);
        Ui.Text(header, "Game", "Game", ColumnType, 0, 240, 40);
        summary.roundHeaderTeam1Name = Ui.Text(header, "Team1Name", string.Empty, ColumnTeam1, 0, 120, 40);
        summary.roundHeaderTeam2Name = Ui.Text(header, "Team2Name", string.Empty, ColumnTeam2, 0, 120, 40);
        summary.roundInfoParent = Ui.Rect(Ui.Panel(root, "Rounds", 0, tableY, 600, 430));

        Ui.Button(root, "SummaryExit", "Exit", -400, -330, summary.OnExitPressed, 180, 60);
        // Play Again and Continue both sit at (150, -330). Continue starts inactive, so only one
        // of them shows at first.
        summary.backButton = Ui.Button(root, "SummaryBack", "Back", -150, -330, summary.OnBackPressed, 200, 60).gameObject;
        summary.playAgain = Ui.Button(root, "PlayAgain", "Play Again", 150, -330, summary.OnReplayPressed, 220, 60).gameObject;
        // Shown by the code mid-game; like Back it closes the summary.
        summary.continueButton = Ui.Button(root, "SummaryContinue", "Continue", 150, -330, summary.OnBackPressed, 220, 60).gameObject;
        summary.continueButton.SetActive(false);
        Ui.Button(root, "SummarySettings", "Settings", 400, -330, summary.OnSettingsPressed, 180, 60);

        summary.roundPrefab = RoundInfo;
        summary.settingsPrefab = Settings;
        summary.ratingPrefab = Rating;
        // The overlay panel comes last, so a Settings overlay placed there draws above the whole
        // summary.
        summary.settingsTransform = Ui.Rect(Ui.Panel(root, "Overlay", 0, 0, Screen.width, Screen.height));
        return root;
    }

    private static GameObject BuildRoundInfo()
    {
        // The row is built with no parent. It is 600 wide like the round header, so the shared
        // column values line up with the header's cells.
        GameObject row = Ui.Panel(null, "RoundInfo", 0, 0, 600, 40);
        RoundInfoInterface info = row.AddComponent<RoundInfoInterface>();
        info.roundNumber = Ui.Text(row, "Number", string.Empty, ColumnRound, 0, 80, 40);
        info.type = Ui.Text(row, "Type", string.Empty, ColumnType, 0, 240, 40);
        info.team1Score = Ui.Text(row, "Team1Score", string.Empty, ColumnTeam1, 0, 120, 40);
        info.team2Score = Ui.Text(row, "Team2Score", string.Empty, ColumnTeam2, 0, 120, 40);
        return row;
    }

    // ---------------------------------------------------------------- Rating

    private static GameObject BuildRating()
    {
        GameObject root = Ui.Overlay("Rating");
        RatePromptInterface rate = root.AddComponent<RatePromptInterface>();
        // First, so the dialog sits above it: a touch outside the dialog defers the rating.
        Button outside = Ui.Button(root, "Outside", string.Empty, 0, 0, rate.OnOutSidePressed, Screen.width, Screen.height);
        // The full-screen button is fully transparent. A Unity Image with alpha 0 still receives
        // raycasts, so a touch anywhere outside the dialog reaches OnOutSidePressed.
        outside.GetComponent<Image>().color = new Color(0, 0, 0, 0);

        GameObject dialog = Ui.Panel(root, "Dialog", 0, 0, 640, 380);
        Ui.Image(dialog, "Background", GradientHelper.SystemGradient, 0, 0, 640, 380);
        rate.bodyText = Ui.Text(dialog, "Body", string.Empty, 0, 100, 560, 110);
        rate.noText = MenuScreens.LabelOf(Ui.Button(dialog, "RateNo", "No", -150, -30, rate.OnNoPressed, 240, 70));
        rate.yesText = MenuScreens.LabelOf(Ui.Button(dialog, "RateYes", "Yes", 150, -30, rate.OnYesPressed, 240, 70));
        // Never ask again calls its own handler, RateNever, separate from the Yes and No handlers.
        Ui.Button(dialog, "Never", "Never ask again", 0, -130, rate.RateNever, 280, 60);
        return root;
    }
}
