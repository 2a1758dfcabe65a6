/*
 * Drives the game end to end through xUnit facts, each starting from a folder set up by Bought, or
 * by Game.Fresh and Game.Home, and moving on only through Game.Do commands, Player waits and a few
 * direct calls. The private helpers are meant to run in a fixed order: Bought, ToCreateGame, then
 * StartGame (which waits in NextTurn), then ToTask or WaitForTask, and at last Expire to reach a
 * turn's results. Most assertions read the text dump from Game.Screen through Shown, and some read
 * FaceOffGame.Instance and the turn controllers directly. Most facts finish with Game.NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs of the plan, played as a person would through the screens the start builds: clicks,
/// typing, presses and touches, reading what `screen` shows. A turn ends through the debug Expire
/// button's handler (ExpireTime) or the game's own early end, never by waiting out its timer.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The scene that each of Job04's three card types opens in; indexing it with any other type
    /// throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, string> SceneOf = new Dictionary<string, string>
    {
        { "act-it", "Charades" }, { "know-it", "Trivia" }, { "order-it", "Order" },
    };

    // ---- helpers

    /// <summary>A fresh folder with the full version bought and only these mini-games allowed.</summary>
    private static void Bought(params string[] types)
    {
        Game.HomeBought();
        // With no types given, the allowed list that Game.HomeBought leaves is kept; otherwise
        // that list is replaced in memory.
        if (types.Length > 0)
        {
            FaceOffGame.Instance.settings.AllowedCardTypes = types.ToList();
        }
    }

    /// <summary>New Game, both teams as proposed, to CreateGame.</summary>
    private static void ToCreateGame()
    {
        // NewGame opens team 1's setup, and each Continue accepts one team's proposed name, symbol
        // and gradient, as Job03 walks through step by step; the scene check fails at once if the
        // clicks end anywhere but CreateGame.
        Game.Do("click NewGame");
        Game.Do("click Continue");
        Game.Do("click Continue");
        Assert.Equal("CreateGame", Player.ActiveScene);
    }

    /// <summary>CreateGame's Start, then the first turn's screen once it has started.</summary>
    private static T StartGame<T>() where T : BaseTurnController
    {
        Game.Do("click Start");
        // Passing null as the previous turn lets any controller of type T count, which is what the
        // first turn of a game needs.
        return NextTurn<T>(null);
    }

    /// <summary>Waits for a turn screen other than the one given and lets it start.</summary>
    private static T NextTurn<T>(T previous) where T : BaseTurnController
    {
        // The ReferenceEquals test keeps the controller of the turn just ended from being taken as
        // the next one, so after Results/Done the wait lasts until a different controller of type
        // T is found.
        Game.Until(() => Game.Find<T>() != null && !ReferenceEquals(Game.Find<T>(), previous));
        Game.Frames(3);
        return Game.Find<T>();
    }

    /// <summary>The first time's instructions Done, the intro's Continue, then the countdown.</summary>
    private static void ToTask(BaseTurnController turn)
    {
        // The panel shows only on a type's first turn (Job05 reads its Instructions header there),
        // so it is tested rather than clicked blindly; on the other team's turn the intro comes
        // first, as in PlayOneRoundGame.
        if (turn.instructionsPanel.activeInHierarchy)
        {
            Game.Do("click Instructions/Done");
        }
        Game.Do("click Intro/Continue");
        WaitForTask(turn);
    }

    private static void WaitForTask(BaseTurnController turn)
    {
        // Intro's Continue starts a countdown (Job05 reads its team name), so the task panel is
        // awaited with a limit of 8 rather than checked at once.
        Game.Until(() => turn.taskPanel.activeInHierarchy, 8);
        Game.Frames(3);
    }

    /// <summary>The debug Expire button's handler, then the frames that show the results.</summary>
    private static void Expire(BaseTurnController turn)
    {
        turn.ExpireTime();
        Game.Frames(3);
        // The results panel must be active three frames later. A turn that ends some other way,
        // such as Job08's nine picks, does not use this helper.
        Assert.True(turn.resultsPanel.activeInHierarchy);
    }

    /// <summary>The text `screen` shows for the one active text whose path ends with NAME, or null.</summary>
    private static string Shown(string name)
    {
        List<string> found = new List<string>();
        foreach (string line in Game.Screen().Split('\n'))
        {
            // Each line must be two spaces, text or input, two or more spaces, a path, a space,
            // and then the quoted text up to the line's last quote. For example, `  text
            // Charades/Task/Score "2"` gives the path Charades/Task/Score and the text 2.
            Match m = Regex.Match(line, "^  (?:text|input)  +(.+?) \"(.*)\"");
            // The path must equal the name or end with a slash and the name, so Summary matches
            // Results/Summary but not Results/MissedSummary.
            if (m.Success && (m.Groups[1].Value == name || m.Groups[1].Value.EndsWith("/" + name)))
            {
                found.Add(m.Groups[2].Value);
            }
        }
        // Two or more matches fail as ambiguous; none gives null, which Job08 and Job11 check for.
        Assert.True(found.Count <= 1, "ambiguous: " + name);
        return found.FirstOrDefault();
    }

    /// <summary>
    /// int.Parse throws on a missing Task/Timer text (null) or on any text that is not a number, so
    /// this is only called while the task panel is showing.
    /// </summary>
    private static int Timer() => int.Parse(Shown("Task/Timer"));

    private static void Touch(float x, float y, string phase) =>
        Game.Do(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0} {2}", x, y, phase));

    /// <summary>A text as `screen` prints it, new lines as \n.</summary>
    private static string Escaped(string text) => text.Replace("\n", "\\n");

    /// <summary>A 1-round game of Charades played to its end; team 1 gets one word if asked.</summary>
    private static void PlayOneRoundGame(bool team1Scores)
    {
        // Bought starts every call over with only act-it allowed, so Job13 and Job17 can play
        // several whole games within one fact.
        Bought("act-it");
        ToCreateGame();
        // Setting one round after CreateGame has built its rounds makes the game end after two
        // turns: team 1's, then team 2's.
        FaceOffGame.Instance.SetupGame(FaceOffGame.GAME_TYPE_ROUNDS, 1);
        WordTurnController turn = StartGame<WordTurnController>();
        ToTask(turn);
        // With a word for team 1, team 1 wins (Job13 sees 2 to 0); without it no one scores and
        // the game is tied, which Job17 needs.
        if (team1Scores)
        {
            Player.Wait(1.1f);
            Game.Do("click GotIt");
        }
        Expire(turn);
        Game.Do("click Results/Done");
        turn = NextTurn(turn);
        ToTask(turn);
        Expire(turn);
        Game.Do("click Results/Done");
        Assert.Equal(FaceOffGame.GAME_STATE_FINISHED, FaceOffGame.Instance.State);
    }

    // ---- 1. Home

    [Fact]
    public void Job01_HomeShowsVersionPurchaseSettingsAndContinue()
    {
        Game.Fresh();
        // Game.Fresh before Game.Home gives a start without the full version, unlike Bought. Home
        // therefore offers the purchase and, with no save file, shows no Continue.
        Game.Home();
        string home = Game.Screen();
        Assert.Equal("Version: " + CurrentBundleVersion.bundleVersion, Shown("Home/Version"));
        Assert.DoesNotContain("Home/Continue", home);
        Assert.Contains("Get the Full Game", home);
        // In this fresh start Play opens no Purchase screen; the offer is checked only as text on
        // Home.
        Game.Do("click Play");
        Assert.DoesNotContain("Purchase(Clone)", Game.Screen());

        Game.Do("click Settings");
        Assert.Equal("Settings", Shown("Settings(Clone)/Title"));
        Game.Do("click Settings(Clone)/Done");
        Assert.DoesNotContain("Settings(Clone)", Game.Screen());

        // Bought, and a game saved on entering its first turn: the next start offers Continue.
        FaceOffGame.Instance.SetFullVersionPurchased(true);
        Player.Start("Home");
        Game.Frames(3);
        ToCreateGame();
        StartGame<BaseTurnController>();
        Game.Until(FaceOffGame.IsAvailableSaveFile);
        // Player.Reset followed by Game.Home plays the next start over the same folder, as Job15
        // does.
        Player.Reset();
        Game.Home();
        string again = Game.Screen();
        // The C# text \\n is the two characters backslash and n, which is how Screen prints the
        // break between the two lines of Home/Version.
        Assert.Equal("FULL VERSION\\nVersion: " + CurrentBundleVersion.bundleVersion, Shown("Home/Version"));
        Assert.DoesNotContain("Purchase(Clone)", again);
        Assert.Contains("button Home/Continue \"Continue\"", again);
        Game.NoErrors();
    }

    // ---- 3. New game

    [Fact]
    public void Job03_NewGameSetsUpBothTeams()
    {
        Bought();
        Game.Do("click NewGame");
        List<FaceOffTeam> teams = FaceOffGame.Instance.Teams;
        // Both proposed names must come from a single entry of the names list in the team_names
        // resource: name1 for team 1 and name2 for team 2.
        JSONNode names = JSON.Parse(Resources.Load<TextAsset>("team_names").text)["names"];
        Assert.Contains(Enumerable.Range(0, names.Count).Select(i => names[i]),
            pair => (string)pair["name1"] == teams[0].Name && (string)pair["name2"] == teams[1].Name);

        Assert.Equal("Team 1", Shown("TeamPrompt"));
        Assert.Equal(teams[0].Name, Shown("TeamName"));
        Game.Do("type TeamName Owls");
        Game.Do("click Symbol3");
        Game.Do("click Gradient2");
        Game.Do("click Continue");

        // Team 2: its own proposed name, and team 1's symbol and gradient cannot be taken.
        string second = Game.Screen();
        Assert.Equal("Team 2", Shown("TeamPrompt"));
        Assert.Equal(teams[1].Name, Shown("TeamName"));
        // In the screen dump a toggle shows [ ] or [x], its label and its sprite, and (disabled)
        // when it cannot be used.
        Assert.Contains("Symbols/Symbol3 [ ] \"\" OWL (disabled)", second);
        Assert.Contains("Gradients/Gradient2 [ ] \"\" gradient_purple (disabled)", second);
        // Player.Execute is used rather than Game.Do so that the refused click can be checked: its
        // answer begins with ignored.
        Assert.StartsWith("ignored", Player.Execute("click Symbol3"));
        // An emptied name falls back to the prompt label, as the Team 2 shown later on CreateGame
        // proves.
        Game.Do("type TeamName");

        // Back to team 1 and on again.
        Game.Do("click Back");
        Assert.Equal("Team 1", Shown("TeamPrompt"));
        // Back keeps what team 1 typed and ticked.
        Assert.Equal("Owls", Shown("TeamName"));
        Assert.Contains("Symbols/Symbol3 [x]", Game.Screen());
        Game.Do("click Continue");
        Game.Do("type TeamName");
        Game.Do("click Continue");

        Assert.Equal("CreateGame", Player.ActiveScene);
        Assert.Equal("Owls", Shown("Team1Name"));
        Assert.Equal("Team 2", Shown("Team2Name"));
        Assert.Contains("Teams/Team1Icon OWL", Game.Screen());
        // Gradient2 is stored as GradientIndex 2.
        Assert.Equal(2, teams[0].GradientIndex);
        Game.NoErrors();
    }

    // ---- 4. Create game

    [Fact]
    public void Job04_CreateGameChoosesRoundsAndStarts()
    {
        string[] types = { "act-it", "know-it", "order-it" };
        Bought(types);
        ToCreateGame();
        // Rounds3 builds the three rounds at once, each with a type taken from the allowed list.
        Game.Do("click Rounds3");
        FaceOffGame game = FaceOffGame.Instance;
        Assert.Equal(3, game.NumberOfRounds);
        Assert.Equal(3, game.Rounds.Count);
        Assert.All(game.Rounds, r => Assert.Contains(r.cardType, types));

        // Back from CreateGame reaches team 2's screen, and Continue returns to CreateGame with
        // Rounds3 still ticked.
        Game.Do("click Back");
        Assert.Equal("Team 2", Shown("TeamPrompt"));
        Game.Do("click Continue");
        Assert.Contains("Rounds/Rounds3 [x]", Game.Screen());
        // This is read before Start because the first round's type decides which scene must open.
        string first = game.Rounds[0].cardType;

        Game.Do("click Start");
        Game.Until(() => Player.ActiveScene != "CreateGame");
        Game.Frames(3);
        Assert.Equal(SceneOf[first], Player.ActiveScene);
        Assert.Equal(3, game.Rounds.Count);
        Assert.Equal(FaceOffGame.GAME_STATE_RUNNING, game.State);
        Game.NoErrors();

        // A first round whose deck draws no card moves to another allowed type, and that game opens.
        Bought("act-it", "guess-it");
        ToCreateGame();
        game = FaceOffGame.Instance;
        // The private decks field is reached through reflection. act-it is made to draw from a
        // deck of a type with no cards, so Start must pass the round to the other allowed type,
        // guess-it, whose scene is ClueGiver.
        Dictionary<string, FaceOffDeck> decks = (Dictionary<string, FaceOffDeck>)typeof(FaceOffGame).GetField("decks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        decks["act-it"] = new FaceOffDeck("no-such-type");
        // The round is copied, changed and stored back, so the change holds even if Round is a
        // value type; this forces act-it onto round 1 whatever type was drawn.
        FaceOffGame.Round round = game.Rounds[0];
        round.cardType = "act-it";
        game.Rounds[0] = round;
        Game.Do("click Start");
        Game.Until(() => Player.ActiveScene == "ClueGiver");
        Assert.Equal("guess-it", game.CurrentRound.cardType);
        Assert.Equal(FaceOffGame.ROUND_STATE_TEAM_1, game.CurrentRound.state);
    }

    // ---- 5. Turn flow

    [Fact]
    public void Job05_TurnGoesFromInstructionsToResultsAndTheOtherTeam()
    {
        Bought("act-it");
        ToCreateGame();
        WordTurnController turn = StartGame<WordTurnController>();
        // The save file must appear within a limit of 2 once the first turn has started.
        Game.Until(FaceOffGame.IsAvailableSaveFile, 2);
        FaceOffTeam team1 = FaceOffGame.Instance.Teams[0];
        FaceOffTeam team2 = FaceOffGame.Instance.Teams[1];

        Assert.Equal("Instructions", Shown("Instructions/Header"));
        Game.Do("click Instructions/Done");
        Assert.Equal(team1.Name + ", you're up!", Shown("Intro/TeamName"));
        Game.Do("click Intro/Continue");
        Assert.Equal(team1.Name + " get ready!", Shown("Countdown/CountdownAnimation/TeamName"));
        WaitForTask(turn);
        // The timer must fall below its first reading within a limit of 3, which shows the clock
        // is running before Pause is clicked.
        int started = Timer();
        Game.Until(() => Timer() < started, 3);

        Game.Do("click Pause");
        Assert.Equal("Paused", Shown("Instructions/Header"));
        Assert.Contains("button Charades/Instructions/Done \"Resume\"", Game.Screen());
        // Settings opened over the pause screen (the Android menu key) leave the turn paused.
        Application.platform = RuntimePlatform.Android;
        Game.Do("key Menu");
        Game.Do("click Settings(Clone)/Done");
        Application.platform = RuntimePlatform.LinuxPlayer;
        // The timer text is read straight from the controller because the pause panel covers the
        // task; it must not change over 1.3 seconds.
        string paused = turn.timer.text;
        Player.Wait(1.3f);
        Assert.Equal(paused, turn.timer.text);
        Assert.Equal("Paused", Shown("Instructions/Header"));
        Game.Do("click Instructions/Done");
        Assert.True(turn.taskPanel.activeInHierarchy);

        // Settings mid-turn stop the timer; Done closes them and the timer runs again.
        Game.Do("click GameSettings");
        Assert.Equal("Settings", Shown("Settings(Clone)/Title"));
        // The same check is made with Settings open mid-turn: no change over 1.3 seconds, then a
        // drop within a limit of 3 after Done.
        int stopped = Timer();
        Player.Wait(1.3f);
        Assert.Equal(stopped, Timer());
        Game.Do("click Settings(Clone)/Done");
        Assert.DoesNotContain("Settings(Clone)", Game.Screen());
        Game.Until(() => Timer() < stopped, 3);

        Expire(turn);
        Assert.Equal("You got 0 words right!", Shown("Results/Summary"));
        Assert.Equal(team1.Name + " your time is up!", Shown("InGameHeader/TeamName"));
        Game.Do("click Results/Done");

        // Results/Done hands the round to team 2: the action team and the round state both switch.
        turn = NextTurn(turn);
        Assert.Same(team2, FaceOffGame.Instance.ActionTeam);
        Assert.Equal(FaceOffGame.ROUND_STATE_TEAM_2, FaceOffGame.Instance.CurrentRound.state);
        Assert.Equal(team2.Name + ", you're up!", Shown("Intro/TeamName"));
        Game.NoErrors();
    }

    // ---- 6. Word games

    [Fact]
    public void Job06_GotItAndSkipScoreAndListTheWords()
    {
        Bought("guess-it");
        ToCreateGame();
        WordTurnController turn = StartGame<WordTurnController>();
        // guess-it opens the ClueGiver scene.
        Assert.Equal("ClueGiver", Player.ActiveScene);
        ToTask(turn);
        // Each button click waits a tenth of a second past
        // BaseTurnController.DELAY_BETWEEN_BUTTONS after the last event.
        Player.Wait(BaseTurnController.DELAY_BETWEEN_BUTTONS + 0.1f);
        string first = Shown("Task/Word");
        Game.Do("click GotIt");
        // GotIt adds 2 and Skip takes 1 away, so the turn ends on 1, which Results labels Point!.
        Assert.Equal("2", Shown("Task/Score"));
        string second = Shown("Task/Word");
        Assert.NotEqual(first, second);

        Player.Wait(BaseTurnController.DELAY_BETWEEN_BUTTONS + 0.1f);
        Game.Do("click Skip");
        Assert.Equal("1", Shown("Task/Score"));
        Assert.NotEqual(second, Shown("Task/Word"));

        Expire(turn);
        Assert.Equal("1", Shown("Results/Score"));
        Assert.Equal("Point!", Shown("Results/ScoreLabel"));
        // Got1 lists the word that was got and Missed1 the one that was skipped, each followed by
        // a line break and escaped as Screen prints it.
        Assert.Equal(Escaped(first + "\n"), Shown("Results/Got1"));
        Assert.Equal(Escaped(second + "\n"), Shown("Results/Missed1"));
        Game.NoErrors();
    }

    // ---- 7. Trivia

    /// <summary>Clicks the right or a wrong answer of the card shown; returns the right one's name.</summary>
    private static string Answer(bool right, out string clicked)
    {
        FaceOffCard card = FaceOffGame.Instance.CurrentTurn.CurrentCard;
        string correct;
        // True/False cards name their buttons True and False, so the wrong pick is simply the
        // other one.
        if (card is FaceOffCardKnowItBoolean boolean)
        {
            correct = boolean.AnswerBoolean ? "True" : "False";
            clicked = right ? correct : (boolean.AnswerBoolean ? "False" : "True");
        }
        else
        {
            // Multiple-choice buttons are named Answer plus CorrectIndex. The wrong pick is index
            // % 4 + 1: an index of 4 gives Answer1 and an index of 2 gives Answer3. For any index
            // from 0 up, this never equals the right one.
            int index = ((FaceOffCardKnowItMultiple)card).CorrectIndex;
            correct = "Answer" + index;
            clicked = right ? correct : "Answer" + (index % 4 + 1);
        }
        Game.Do("click Task/" + clicked);
        return correct;
    }

    [Fact]
    public void Job07_TriviaMarksAnswersAndCountsThem()
    {
        Bought("know-it");
        ToCreateGame();
        TriviaTurnController turn = StartGame<TriviaTurnController>();
        ToTask(turn);

        // A right answer stars its button at once and adds DEFAULT_CARD_SUCCESS_POINTS to the
        // score.
        string correct = Answer(true, out string clicked);
        Assert.Matches("button Trivia/Task/" + correct + " \"[^\"]*\" SOLID_STAR", Game.Screen());
        Assert.Equal(FaceOffCard.DEFAULT_CARD_SUCCESS_POINTS.ToString(), Shown("Task/Score"));
        // CurrentCard has already moved on while the marks are still shown. After 1.1 seconds the
        // screen shows that card's question, and no star is left.
        FaceOffCard next = FaceOffGame.Instance.CurrentTurn.CurrentCard;
        Player.Wait(1.1f);
        Assert.Equal(Escaped(next.Question), Shown("Task/Question"));
        Assert.DoesNotContain("SOLID_STAR", Game.Screen());

        correct = Answer(false, out clicked);
        string screen = Game.Screen();
        // A wrong answer marks the clicked button with cancel and still stars the right one.
        Assert.Matches("button Trivia/Task/" + clicked + " \"[^\"]*\" cancel", screen);
        Assert.Matches("button Trivia/Task/" + correct + " \"[^\"]*\" SOLID_STAR", screen);
        Player.Wait(1.1f);

        Expire(turn);
        Assert.Equal("Correctly answered 1 question", Shown("Results/Summary"));
        Assert.Equal("Incorrectly answered 1 question", Shown("Results/MissedSummary"));
        Game.NoErrors();
    }

    // ---- 8. Category picker

    [Fact]
    public void Job08_CategoryPickerTicksItemsAndEndsWhenAllNineAre()
    {
        Bought("list-it");
        ToCreateGame();
        CategoryPickerTurnController turn = StartGame<CategoryPickerTurnController>();
        // list-it opens the CategoryPicker scene; team 2 moderates team 1's turn, so the prompt
        // names Teams[1].
        Game.Do("click Instructions/Done");
        Game.Do("click Intro/Continue");
        FaceOffCardListIt card = (FaceOffCardListIt)FaceOffGame.Instance.CurrentTurn.CurrentCard;
        string moderators = FaceOffGame.Instance.Teams[1].Name;
        Assert.Equal("Hand the device to " + moderators + ".\\nThey will moderate this challenge.", Shown("Prompt/Text"));
        Assert.Equal("Category: " + card.PickCategory, Shown("Prompt/Category"));
        Game.Do("click Prompt/Start");
        WaitForTask(turn);

        // A second click on the same item unticks it, so the score goes to 1 and then back to 0.
        Game.Do("click Item(Clone)[0]");
        Assert.Equal("1", Shown("Task/Score"));
        Game.Do("click Item(Clone)[0]");
        Assert.Equal("0", Shown("Task/Score"));
        // Ticking all nine ends the turn by itself, with no Expire, and the results show at once
        // with 9 points.
        for (int i = 0; i < 9; i++)
        {
            Game.Do("click Item(Clone)[" + i + "]");
        }
        Assert.True(turn.resultsPanel.activeInHierarchy);
        Assert.Equal("9", Shown("Results/Score"));
        // Got1 holds only the first five picks, each ending in a line break, and no Missed1 text
        // is shown at all.
        Assert.Equal(Escaped(string.Concat(card.Picks.Take(5).Select(p => p + "\n"))), Shown("Results/Got1"));
        Assert.Null(Shown("Results/Missed1"));
        Game.NoErrors();
    }

    // ---- 9. Memory

    /// <summary>A tile's face: the "Tile Back" sprite, what DoesSpriteMatch compares by name.</summary>
    private static string Face(MemoryTileController tile) => tile.transform.Find("Tile Back").GetComponent<Image>().sprite.name;

    private static void ClickTile(MemoryTileController tile) => Game.Do("click " + Player.PathOf(tile.gameObject));

    [Fact]
    public void Job09_MemoryMatchesAPairAndFlipsAMismatchBack()
    {
        Bought("match-it");
        ToCreateGame();
        MemoryTurnController turn = StartGame<MemoryTurnController>();
        ToTask(turn);
        List<MemoryTileController> tiles = turn.tileParent.GetComponentsInChildren<MemoryTileController>().ToList();
        // There are 24 tiles. Expecting the first face group to hold two tiles relies on each face
        // being dealt exactly twice.
        Assert.Equal(24, tiles.Count);
        List<MemoryTileController> pair = tiles.GroupBy(Face).First().ToList();
        Assert.Equal(2, pair.Count);

        ClickTile(pair[0]);
        // A flipped tile shows in Screen as its path, an empty text and the name of its face
        // sprite.
        Assert.Contains(Player.PathOf(pair[0].gameObject) + " \"\" " + Face(pair[0]), Game.Screen());
        ClickTile(pair[1]);
        // Half a second after the second tile, the match scores 1. The further 1.2 seconds pass
        // before the next clicks, and by the end only the matched pair has been taken away.
        Player.Wait(0.5f);
        Assert.Equal("1", Shown("Task/Score"));
        Player.Wait(1.2f);

        List<MemoryTileController> rest = tiles.Except(pair).ToList();
        MemoryTileController a = rest[0];
        // b is any tile with a different face from a, so the two cannot match.
        MemoryTileController b = rest.First(t => Face(t) != Face(a));
        ClickTile(a);
        ClickTile(b);
        Assert.Contains(Player.PathOf(b.gameObject) + " \"\" " + Face(b), Game.Screen());
        // A mismatch flips both tiles back within a limit of 2, hides their faces and leaves the
        // score at 1; 22 of the 24 tiles remain.
        Game.Until(() => !a.IsFlipped && !b.IsFlipped, 2);
        Game.Frames(3);
        string screen = Game.Screen();
        Assert.DoesNotContain(Player.PathOf(a.gameObject) + " \"\" " + Face(a), screen);
        Assert.DoesNotContain(Player.PathOf(b.gameObject) + " \"\" " + Face(b), screen);
        Assert.Equal("1", Shown("Task/Score"));
        Assert.Equal(22, turn.tileParent.GetComponentsInChildren<MemoryTileController>().Length);
        Game.NoErrors();
    }

    // ---- 10. Order

    /// <summary>The four items from left to right as they stand.</summary>
    private static List<OrderItem> Row(OrderTurnController turn) =>
        new[] { turn.answer1, turn.answer2, turn.answer3, turn.answer4 }.OrderBy(i => i.transform.position.x).ToList();

    /// <summary>Drags an item with one finger to the slot of the item now at toIndex.</summary>
    private static void Drag(OrderTurnController turn, OrderItem item, int toIndex)
    {
        Vector3 from = item.transform.position;
        float target = Row(turn)[toIndex].transform.position.x;
        float direction = Math.Sign(target - from.x);
        // The drag overshoots the target by 10 units in its direction and moves in steps of at
        // most 100. From x 200 to a slot at 560, the moves go to 300, 400, 500 and 570. When the
        // target equals from.x, the direction is 0, no move is sent and the drag is a tap.
        float end = target + direction * 10;
        Touch(from.x, from.y, "began");
        float x = from.x;
        while (Math.Abs(end - x) > 0.5f)
        {
            x += direction * Math.Min(100, Math.Abs(end - x));
            Touch(x, from.y, "moved");
        }
        Touch(x, from.y, "ended");
        // Waits 0.35 seconds after the finger lifts, before the next Row call reads positions
        // again.
        Player.Wait(0.35f);
    }

    /// <summary>
    /// In order means the InitialIndex values read 1, 2, 3, 4 from left to right; on such a row
    /// Check answers Correct order!.
    /// </summary>
    private static bool InOrder(OrderTurnController turn) => Row(turn).Select(i => i.InitialIndex).SequenceEqual(new[] { 1, 2, 3, 4 });

    [Fact]
    public void Job10_OrderDragsItemsIntoPlaceAndGivesUp()
    {
        Bought("order-it");
        ToCreateGame();
        OrderTurnController turn = StartGame<OrderTurnController>();
        ToTask(turn);
        // A deal that is already in order is first scrambled by dragging the leftmost item one
        // slot right, so there is always something to sort.
        if (InOrder(turn))
        {
            Drag(turn, Row(turn)[0], 1);
        }
        Assert.False(InOrder(turn));
        // Each slot in turn gets the item whose InitialIndex is slot + 1, dragged from wherever it
        // stands. Row is read again each time because a drag shifts the other items.
        for (int slot = 0; slot < 4; slot++)
        {
            OrderItem wanted = Row(turn).First(i => i.InitialIndex == slot + 1);
            if (Row(turn).IndexOf(wanted) != slot)
            {
                Drag(turn, wanted, slot);
            }
        }
        Assert.True(InOrder(turn));
        string question = Shown("Task/Question");

        // Check on a correct row scores 2 and deals a new question.
        Game.Do("click Check");
        Assert.Equal("2", Shown("Task/Score"));
        Assert.Equal("Correct order!", Shown("Result/Text"));
        Assert.NotEqual(question, Shown("Task/Question"));

        // GiveUp sorts the row itself; 1.1 seconds later the score has fallen from 2 to 1.
        Game.Do("click GiveUp");
        Assert.True(InOrder(turn));
        Assert.Equal("Skipped. Here is the right order.", Shown("Result/Text"));
        Player.Wait(1.1f);
        Assert.Equal("1", Shown("Task/Score"));
        Game.NoErrors();
    }

    // ---- 11. Drawing

    [Fact]
    public void Job11_DrawingShowsTheWordToTheArtistAndTimesTheGuess()
    {
        Bought("draw-it");
        ToCreateGame();
        // draw-it opens the Drawing scene; the prompt names team 1 as the team choosing an artist.
        TimedTurnController turn = StartGame<TimedTurnController>();
        Game.Do("click Instructions/Done");
        Game.Do("click Intro/Continue");
        string actors = FaceOffGame.Instance.Teams[0].Name;
        Assert.Equal(actors + " select an artist.\\nOnly the artist should view the screen.", Shown("Prompt/Text"));
        Game.Do("click ArtistReady");
        // Start stays disabled until the word has been viewed, and the time offered is 60.
        Assert.Contains("button Drawing/WordPanel/Start \"Start\" (disabled)", Game.Screen());
        Assert.Equal("60", Shown("WordPanel/Time"));

        // The word shows only while ViewWord is held. On release the cover label returns and Start
        // is enabled.
        Game.Do("press ViewWord");
        Assert.Equal(Escaped(FaceOffGame.Instance.CurrentTurn.CurrentCard.Answer), Shown("ViewWord/Word"));
        Game.Do("release ViewWord");
        Assert.Null(Shown("ViewWord/Word"));
        Assert.Equal("HOLD TO VIEW", Shown("ViewWord/Cover/Label"));
        Assert.Contains("button Drawing/WordPanel/Start \"Start\" at", Game.Screen());

        string word = FaceOffGame.Instance.CurrentTurn.CurrentCard.Answer;
        // NewWord draws another word and costs 10 seconds, taking the time from 60 down to 50.
        Game.Do("click NewWord");
        Assert.Equal("50", Shown("WordPanel/Time"));
        Assert.NotEqual(word, FaceOffGame.Instance.CurrentTurn.CurrentCard.Answer);
        Game.Do("press ViewWord");
        Game.Do("release ViewWord");
        Game.Do("click WordPanel/Start");
        WaitForTask(turn);
        Assert.True(Timer() <= 50);

        Touch(300, 300, "began");
        Touch(400, 350, "moved");
        Touch(500, 300, "ended");
        // A stroke of three touches shows in Screen as a line of 3 points that starts at the first
        // touch.
        Assert.Contains("line   3 points from (300", Game.Screen());

        Game.Do("click GotIt");
        // The seconds are counted from the 60 first offered. Because the clock started at 50 or
        // less, at least 10 are shown, and at most 20 are accepted.
        Match summary = Regex.Match(Shown("Results/Summary"), "^THEY GOT THE WORD IN (\\d+) SECONDS!$");
        Assert.True(summary.Success);
        Assert.InRange(int.Parse(summary.Groups[1].Value), 10, 20);
        Assert.Contains("Results/Picture picture", Game.Screen());
        Game.NoErrors();
    }

    // ---- 12. Tangram

    [Fact]
    public void Job12_TangramBuildsFromThreeShapes()
    {
        Bought("build-it");
        ToCreateGame();
        // build-it opens the Tangram scene; the artist views the word as in Drawing and then picks
        // shapes.
        ShapeTurnController turn = StartGame<ShapeTurnController>();
        Game.Do("click Instructions/Done");
        Game.Do("click Intro/Continue");
        Game.Do("click ArtistReady");
        Game.Do("press ViewWord");
        Game.Do("release ViewWord");
        Game.Do("click WordPanel/Continue");

        // Continue stays disabled until three shapes are chosen. After the third, the rest, such
        // as Pie, are disabled and refuse clicks.
        Assert.Contains("button Tangram/SelectShapes/Continue \"Continue\" (disabled)", Game.Screen());
        Game.Do("click Trapezoid");
        Game.Do("click Circle");
        Game.Do("click Star");
        string shapes = Game.Screen();
        Assert.Contains("toggle Tangram/SelectShapes/Pie [ ] \"pie\" pie (disabled)", shapes);
        Assert.StartsWith("ignored", Player.Execute("click Pie"));
        Game.Do("click SelectShapes/Continue");
        WaitForTask(turn);

        // Tool 0 (the white trapezoid) rests above its slot; dragged below the toolbox it becomes
        // a piece on the pad.
        Vector3 tool = turn.toolboxShape0.transform.position + new Vector3(0, 16, 0);
        // The tool's position is printed rounded in the invariant culture, the same way Touch
        // formats its coordinates.
        Assert.Contains(string.Format(CultureInfo.InvariantCulture, "ToolBox/Trapezoid(Clone)[0] trapezoid white at ({0:0},{1:0})", tool.x, tool.y), Game.Screen());
        Assert.DoesNotContain("ShapePad/", Game.Screen());
        // A one-finger drag 250 units down puts a copy of the trapezoid onto the ShapePad, and
        // exactly one such piece must appear there.
        Touch(tool.x, tool.y, "began");
        Touch(tool.x, tool.y - 100, "moved");
        Touch(tool.x, tool.y - 250, "moved");
        Touch(tool.x, tool.y - 250, "ended");
        Assert.Single(Regex.Matches(Game.Screen(), "shape  Tangram/Task/ShapePad/Trapezoid\\(Clone\\) trapezoid white"));

        // Two fingers land beside the piece and one slides onto it: the pinch is measured from
        // there, so the piece keeps its size.
        Transform piece = turn.shapePadController.transform.Find("Trapezoid(Clone)");
        Vector3 size = piece.localScale;
        Vector3 at = piece.position;
        Game.Do(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0} began {2:0} {1:0} began", at.x + 150, at.y, at.x + 300));
        Game.Do(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0} moved {2:0} {1:0} moved", at.x, at.y, at.x + 300));
        Game.Do(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0} ended {2:0} {1:0} ended", at.x, at.y, at.x + 300));
        Assert.Equal(size, piece.localScale);

        Game.Do("click GotIt");
        Match summary = Regex.Match(Shown("Results/Summary"), "^THEY GOT THE WORD IN (\\d+) SECONDS!$");
        Assert.True(summary.Success);
        // The score is the number of whole SecRemainingPerPoint spans in the seconds left, plus 1.
        // Taking 12 seconds leaves 48, and a SecRemainingPerPoint of 10 would give 48 / 10 + 1 = 5
        // with integer division.
        int remaining = 60 - int.Parse(summary.Groups[1].Value);
        Assert.Equal((remaining / FaceOffGame.Instance.CurrentTurn.SecRemainingPerPoint + 1).ToString(), Shown("Results/Score"));
        Game.NoErrors();
    }

    // ---- 13. Round summary

    [Fact]
    public void Job13_RoundSummaryMidGameAndAtGameOver()
    {
        Bought("act-it", "guess-it", "perform-it");
        ToCreateGame();
        Game.Do("click Rounds3");
        // With three mini-games allowed, the first turn may be any of them, hence
        // BaseTurnController.
        BaseTurnController turn = StartGame<BaseTurnController>();
        Game.Do("click Instructions/Done");
        Game.Do("click Header/Summary");
        string summary = Game.Screen();
        Assert.Equal("Round Summary", Shown("BannerText"));
        // Mid-game the summary names only round 1 of 3 and shows the rounds not yet played as ? ?
        // ?. Unplayed scores show as --, and there is no PlayAgain button.
        Assert.Equal("1 of 3", Shown("RoundSummary(Clone)/RoundInfo"));
        string title = StringUtil.Instance.GetString("card_" + FaceOffGame.Instance.Rounds[0].cardType + "_title");
        Assert.Equal(title, Shown("RoundInfo(Clone)[0]/Type"));
        Assert.Equal("? ? ?", Shown("RoundInfo(Clone)[1]/Type"));
        Assert.Equal("? ? ?", Shown("RoundInfo(Clone)[2]/Type"));
        Assert.Equal("--", Shown("RoundInfo(Clone)[0]/Team1Score"));
        Assert.DoesNotContain("PlayAgain", summary);
        Game.Do("click SummaryContinue");
        Assert.DoesNotContain("RoundSummary(Clone)", Game.Screen());
        // SummaryContinue closes the summary and returns to the turn's initial panel.
        Assert.True(turn.initialPanel.activeInHierarchy);

        // A new one-round game replaces this one. Team 1 wins 2 to 0, and the save file is gone
        // once the game is over.
        PlayOneRoundGame(true);
        FaceOffTeam winner = FaceOffGame.Instance.Teams[0];
        Assert.Equal("Game Over", Shown("RoundSummary(Clone)/RoundInfo"));
        Assert.Equal(winner.Name + " Win!", Shown("BannerText"));
        Assert.Equal("2", Shown("RoundInfo(Clone)/Team1Score"));
        Assert.Equal("0", Shown("RoundInfo(Clone)/Team2Score"));
        Assert.False(FaceOffGame.IsAvailableSaveFile());
        // PlayAgain leads back to Home with NewGame offered.
        Game.Do("click PlayAgain");
        Game.Until(() => Player.ActiveScene == "Home");
        Game.Frames(3);
        Assert.Contains("button Home/NewGame", Game.Screen());
        Game.NoErrors();
    }

    // ---- 14. Settings

    [Fact]
    public void Job14_SettingsSaveGameTypesAdjustScoresAndRestart()
    {
        Bought("act-it", "guess-it", "perform-it");
        ToCreateGame();
        Game.Do("click Rounds3");
        StartGame<BaseTurnController>();
        Game.Do("click Instructions/Done");
        string first = FaceOffGame.Instance.Rounds[0].cardType;

        Game.Do("click Header/Settings");
        // Clicking the three allowed types unticks them, leaving all nine unticked. Done then
        // refuses with a prompt, and Yes returns to the Settings screen, still open.
        foreach (string type in new[] { "Charades", "ClueGiver", "ReverseCharades" })
        {
            Game.Do("click Settings(Clone)/" + type);
        }
        string off = Game.Screen();
        Assert.All(new[] { "CategoryPicker", "Charades", "ClueGiver", "Drawing", "Memory", "Order", "ReverseCharades", "Tangram", "Trivia" },
            type => Assert.Contains("Settings(Clone)/" + type + " [ ]", off));
        Game.Do("click Settings(Clone)/Done");
        Assert.Equal("You must enable at least one game type", Shown("Prompt(Clone)/Message"));
        Game.Do("click Prompt(Clone)/Yes");
        Assert.DoesNotContain("Prompt(Clone)", Game.Screen());
        Assert.Contains("Settings(Clone)", Game.Screen());

        // With Order as the only type, Done saves order-it to disk for rounds games. Rounds 2 and
        // 3 are retyped to it, while round 1, already under way, keeps its type.
        Game.Do("click Settings(Clone)/Order");
        Game.Do("click Settings(Clone)/Done");
        Assert.DoesNotContain("Settings(Clone)", Game.Screen());
        Assert.Equal(new List<string> { "order-it" }, FaceOffSettings.LoadFromDisk(FaceOffGame.GAME_TYPE_ROUNDS).AllowedCardTypes);
        List<FaceOffGame.Round> rounds = FaceOffGame.Instance.Rounds;
        Assert.Equal(first, rounds[0].cardType);
        Assert.Equal(new[] { "order-it", "order-it" }, rounds.Skip(1).Select(r => r.cardType));

        FaceOffTeam team1 = FaceOffGame.Instance.Teams[0];
        Game.Do("click Header/Settings");
        // AdjustScores sets team 1's score from the typed 7 once ScoresOK and Done are clicked,
        // and the header shows the new score.
        Game.Do("click Settings(Clone)/AdjustScores");
        Assert.Equal("0", Shown("Score1"));
        Game.Do("type Score1 7");
        Game.Do("click ScoresOK");
        Game.Do("click Settings(Clone)/Done");
        Assert.Equal(7f, team1.Score);
        Assert.Equal(team1.Name + ": 7", Shown("Header/Team1Name"));

        Game.Do("click Header/Settings");
        // Restart asks first; Yes goes to Home and removes the save file.
        Game.Do("click Settings(Clone)/Restart");
        Assert.Equal("Restart Game", Shown("Prompt(Clone)/Title"));
        Game.Do("click Prompt(Clone)/Yes");
        Game.Until(() => Player.ActiveScene == "Home");
        Game.Frames(3);
        Assert.False(FaceOffGame.IsAvailableSaveFile());
        Game.NoErrors();
    }

    // ---- 15. Save and continue

    [Fact]
    public void Job15_ContinueResumesTheSavedGame()
    {
        Bought("act-it");
        ToCreateGame();
        WordTurnController turn = StartGame<WordTurnController>();
        ToTask(turn);
        Player.Wait(BaseTurnController.DELAY_BETWEEN_BUTTONS + 0.1f);
        // GotIt gives team 1 its 2 points before the turn is ended.
        Game.Do("click GotIt");
        Expire(turn);
        Game.Do("click Results/Done");
        NextTurn(turn);
        string team1 = FaceOffGame.Instance.Teams[0].Name;
        string team2 = FaceOffGame.Instance.Teams[1].Name;
        Game.Frames(3);

        // The program starts again over the same folder.
        Player.Reset();
        Game.Home();
        // Continue reopens round 1 on team 2's turn, with the names, scores and header as they
        // were before the restart.
        Game.Do("click Continue");
        turn = NextTurn<WordTurnController>(null);
        FaceOffGame game = FaceOffGame.Instance;
        Assert.Equal(new[] { team1, team2 }, game.Teams.Select(t => t.Name));
        Assert.Equal(2f, game.Teams[0].Score);
        Assert.Equal(1, game.CurrentRound.roundNumber);
        Assert.Equal(FaceOffGame.ROUND_STATE_TEAM_2, game.CurrentRound.state);
        Assert.Equal(2, game.Rounds[0].team1Score);
        Assert.Equal(team2, game.ActionTeam.Name);
        Assert.Equal(team2 + ", you're up!", Shown("Intro/TeamName"));
        Assert.Equal(team1 + ": 2", Shown("Header/Team1Name"));
        Game.NoErrors();
    }

    // ---- 17. Rating prompt

    [Fact]
    public void Job17_RatingPromptAtTheEndOfAGame()
    {
        // Enjoying it: rate now.
        PlayOneRoundGame(false);
        Assert.Equal("The Game was tied!", Shown("BannerText"));
        Assert.Equal(StringUtil.Instance.GetString("rating_initial_prompt"), Shown("Rating(Clone)/Dialog/Body"));
        // Answering Yes twice (enjoying it, then rate now) closes the dialog and sets HAS_RATED to
        // 1.
        Game.Do("click RateYes");
        Assert.Equal(StringUtil.Instance.GetString("rating_love_prompt"), Shown("Rating(Clone)/Dialog/Body"));
        Game.Do("click RateYes");
        Assert.DoesNotContain("Rating(Clone)", Game.Screen());
        Assert.Equal(1, PlayerPrefs.GetInt(RatingUtil.HAS_RATED, 0));
        Game.NoErrors();

        // Not enjoying it: later.
        PlayOneRoundGame(false);
        Game.Do("click RateNo");
        Assert.Equal(StringUtil.Instance.GetString("rating_sad_prompt"), Shown("Rating(Clone)/Dialog/Body"));
        Game.Do("click RateNo");
        Assert.DoesNotContain("Rating(Clone)", Game.Screen());
        // The default of 0 ticks falls in year 1, so a missing date fails this check.
        Assert.True(new DateTime(long.Parse(PlayerPrefs.GetString(RatingUtil.RATING_NEXT_PROMPT_DATE, "0"))) > DateTime.Now);
        Assert.Equal(0, PlayerPrefs.GetInt(RatingUtil.HAS_RATED, 0));
        Game.NoErrors();

        // Never.
        PlayOneRoundGame(false);
        // Never closes the dialog and stores never in place of a date.
        Game.Do("click Never");
        Assert.DoesNotContain("Rating(Clone)", Game.Screen());
        Assert.Equal("never", PlayerPrefs.GetString(RatingUtil.RATING_NEXT_PROMPT_DATE, string.Empty));
        Game.NoErrors();
    }
}
