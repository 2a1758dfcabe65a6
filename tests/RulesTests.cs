/*
 * Tests the game's core rules by driving the real classes: turn scoring, round planning, deck
 * drawing, card parsing, deck and settings files, statistics merging, environment flags and the
 * countdown timer. Most tests begin with Game.Fresh, directly or through InitGame, so that each
 * starts from reset state. The FaceOffGame singleton is shared, so used card ids, settings and
 * rounds left by one call carry into the next within a test. The timer test depends on real
 * wall-clock sleeps, with margins of a few hundred milliseconds around each one-second tick.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, through the first commit's classes.</summary>
public class RulesTests
{
    /// <summary>
    /// Builds a card straight from a DbCard row without going through a deck, so a test can feed
    /// any JSON it likes.
    /// </summary>
    private static FaceOffCard Card(string type, string json, int id = 1)
    {
        // Both know-it variants are stored under the one deck type "know-it", so any type
        // beginning with that prefix is mapped to it before parsing.
        string deckType = type.StartsWith("know-it") ? "know-it" : type;
        return FaceOffCard.GetCardFromDb(new DbCard { card_id = id, type = deckType, json_data = json }, deckType);
    }

    /// <summary>
    /// The game must be reset before InitGame, so no used ids, settings or rounds from an earlier
    /// test leak in.
    /// </summary>
    private static FaceOffGame InitGame()
    {
        Game.Fresh();
        FaceOffGame.Instance.InitGame();
        return FaceOffGame.Instance;
    }

    [Fact]
    public void TurnScoring()
    {
        InitGame();
        FaceOffTurn turn = new FaceOffTurn(new FaceOffTeam(), new FaceOffTeam());
        turn.SetInitialCard(FaceOffGame.Instance.DrawCard("act-it"));
        turn.CardSuccess();
        for (int i = 0; i < 4; i++)
        {
            turn.CardSkip();
        }
        turn.CompleteTask();
        // 2 - 4 = -2, clamped to 0 before the multiplier.
        Assert.Equal(0, turn.TotalScore);
        // One success and four skips give five cards that are no longer incomplete, so every skip
        // counts as an attempted card.
        Assert.Equal(5, turn.AttemptedCards.Count(c => c.cardStatus != FaceOffTurn.CARD_STATUS_INCOMPLETE));

        FaceOffTurn good = new FaceOffTurn(new FaceOffTeam(), new FaceOffTeam());
        good.SetInitialCard(FaceOffGame.Instance.DrawCard("act-it"));
        good.CardSuccess();
        good.CardSuccess();
        good.CardSuccess();
        good.CardSkip();
        good.CompleteTask();
        // Three successes and one skip are expected to score 5, which shows that successes are
        // worth more than a skip costs.
        Assert.Equal(5, good.TotalScore);

        FaceOffTurn timed = new FaceOffTurn(new FaceOffTeam(), new FaceOffTeam());
        timed.SetInitialCard(FaceOffGame.Instance.DrawCard("draw-it"));
        // On a draw-it card the score depends on the seconds left, and 17 seconds is expected to
        // give 4.
        Assert.Equal(4, timed.GetCurrentTimedScore(17));
        // Finishing with zero seconds left still earns 1, so a timed task that runs out is not
        // scored as nothing.
        timed.CompleteTimedTask(0);
        Assert.Equal(1, timed.TotalScore);

        FaceOffTurn listIt = new FaceOffTurn(new FaceOffTeam(), new FaceOffTeam());
        listIt.SetInitialCard(FaceOffGame.Instance.DrawCard("list-it"));
        Assert.True(listIt.TogglePickSelected(3));
        Assert.True(listIt.TogglePickSelected(5));
        // Picking an index a second time unselects it and returns false. Selecting 3 and 5 and
        // then unselecting 3 leaves one pick, so RawScore is 1.
        Assert.False(listIt.TogglePickSelected(3));
        Assert.Equal(1, listIt.RawScore);
    }

    [Fact]
    public void RoundsUseEveryAllowedTypeBeforeRepeating()
    {
        FaceOffGame game = InitGame();
        List<string> three = new List<string> { "act-it", "draw-it", "know-it" };
        game.settings.AllowedCardTypes = three;
        game.SetupGame(FaceOffGame.GAME_TYPE_ROUNDS, 7);
        List<string> types = game.Rounds.Select(r => r.cardType).ToList();
        Assert.Equal(7, types.Count);
        // Seven rounds over three types: each block of three holds every type once, and only the
        // seventh round starts a new cycle.
        Assert.Equal(3, types.Take(3).Distinct().Count());
        Assert.Equal(3, types.Skip(3).Take(3).Distinct().Count());
        Assert.All(types, t => Assert.Contains(t, three));
        // A fresh setup leaves the current round waiting for team 1.
        Assert.Equal(FaceOffGame.ROUND_STATE_TEAM_1, game.CurrentRound.state);

        // Once started, the current round stays and later rounds are drawn from the new types.
        game.CreateTeams(new List<string> { "A", "B" });
        game.StartGame();
        string first = game.Rounds[0].cardType;
        List<string> two = new List<string> { "list-it", "match-it" };
        game.settings.AllowedCardTypes = two;
        // The game has started, so only the rounds after the current one are planned again from
        // the new list.
        game.RedoFutureRounds();
        Assert.Equal(first, game.Rounds[0].cardType);
        Assert.All(game.Rounds.Skip(1), r => Assert.Contains(r.cardType, two));
        // With two types left, neighbouring future rounds still differ, because each type is used
        // before any repeats.
        Assert.NotEqual(game.Rounds[1].cardType, game.Rounds[2].cardType);

        // Before the start every round is drawn again.
        game.State = FaceOffGame.GAME_STATE_INITIAL;
        game.settings.AllowedCardTypes = new List<string> { "order-it" };
        game.RedoFutureRounds();
        Assert.All(game.Rounds, r => Assert.Equal("order-it", r.cardType));
        Assert.Equal(FaceOffGame.ROUND_STATE_TEAM_1, game.CurrentRound.state);
    }

    [Fact]
    public void DeckDrawingSkipsUsedCardsAndWraps()
    {
        FaceOffGame game = InitGame();
        // Reads the deck's real ids from the card database, so the test follows whatever cards the
        // database holds.
        List<int> ids = game.CardsDbManager.Query<DbCardId>("SELECT card_id FROM card_types WHERE type = ?", "match-it").Select(c => c.card_id).ToList();
        FaceOffDeck deck = new FaceOffDeck("match-it");
        game.ClearUsedCardIds();
        // Marks one id as used before drawing, so the deck has to pass over it.
        game.UseCardId(ids[0]);
        List<int> drawn = new List<int>();
        // Draws one fewer than the deck size, which is exactly the number of unused cards.
        for (int i = 0; i < ids.Count - 1; i++)
        {
            drawn.Add(deck.DrawCard().CardId);
        }
        Assert.DoesNotContain(ids[0], drawn);
        Assert.Equal(ids.Count - 1, drawn.Distinct().Count());

        // Every card used: the used set is cleared and drawing goes on round the deck.
        FaceOffCard again = deck.DrawCard();
        Assert.NotNull(again);
        Assert.True(game.IsCardIdUsed(again.CardId));
        Assert.Equal(1, ids.Count(id => game.IsCardIdUsed(id)));

        // A type with no cards in the database gives null rather than throwing.
        Assert.Null(new FaceOffDeck("no-such-type").DrawCard());

        // A shuffle can give every order, those that leave an item in place included.
        HashSet<string> orders = new HashSet<string>();
        // Four items have 4 × 3 × 2 × 1 = 24 orders. A thousand shuffles are enough for all of
        // them to appear if the shuffle is uniform.
        for (int i = 0; i < 1000; i++)
        {
            List<int> indices = new List<int> { 0, 1, 2, 3 };
            NumberUtility.Shuffle(indices);
            orders.Add(string.Join(",", indices));
        }
        Assert.Equal(24, orders.Count);
    }

    [Fact]
    public void CardsParseEachType()
    {
        Game.Fresh();
        // An answer of "true" or "false" makes a know-it card the boolean variant, and
        // IsAnswerCorrect compares the answer as a bool.
        FaceOffCard boolean = Card("know-it", "{\"question\":\"Q?\",\"answer\":\"false\",\"hint\":\"h\"}");
        Assert.Equal(FaceOffCard.CARD_TYPE_KNOW_IT_BOOLEAN, boolean.Type);
        Assert.True(((FaceOffCardKnowItBoolean)boolean).IsAnswerCorrect(false));
        Assert.False(((FaceOffCardKnowItBoolean)boolean).IsAnswerCorrect(true));

        // A numeric answer together with answerOptions makes the multiple-choice variant. Answer
        // indices start at 1, so 3 selects "c" and option 1 is "a".
        FaceOffCardKnowItMultiple multiple = (FaceOffCardKnowItMultiple)Card("know-it", "{\"question\":\"Q?\",\"answer\":3,\"answerOptions\":[\"a\",\"b\",\"c\",\"d\"]}");
        Assert.Equal(FaceOffCard.CARD_TYPE_KNOW_IT_MULTIPLE, multiple.Type);
        Assert.Equal("c", multiple.Answer);
        Assert.True(multiple.IsIndexCorrect(3));
        Assert.Equal("a", multiple.GetAnswerOption(1));

        // For list-it, the question is read as the category and answerOptions as the list of
        // picks.
        FaceOffCardListIt listIt = (FaceOffCardListIt)Card("list-it", "{\"question\":\"Fruit\",\"answerOptions\":[\"apple\",\"pear\"]}");
        Assert.Equal("Fruit", listIt.PickCategory);
        Assert.Equal(new List<string> { "apple", "pear" }, listIt.Picks);
        Assert.Equal(FaceOffCard.CATEGORY_PICKER_FAIL_POINTS, listIt.FailPts);

        // Order-it options also start at 1. The correct order is the options as listed, 1 to 4.
        FaceOffCardOrderIt order = (FaceOffCardOrderIt)Card("order-it", "{\"question\":\"Small to big\",\"answerOptions\":[\"ant\",\"cat\",\"horse\",\"whale\"]}");
        Assert.Equal("whale", order.GetAnswerOption(4));
        Assert.True(order.IsOrderCorrect(new List<int> { 1, 2, 3, 4 }));
        Assert.False(order.IsOrderCorrect(new List<int> { 2, 1, 3, 4 }));

        // A match-it card needs no JSON fields. Its points are fixed, and failing costs nothing.
        FaceOffCard match = Card("match-it", "{}");
        Assert.Equal(FaceOffCard.MEMORY_CARD_SUCCESS_POINTS, match.SuccessPts);
        Assert.Equal(0, match.FailPts);

        // Word cards such as act-it take answer and hint, and a missing question stays null.
        FaceOffCard word = Card("act-it", "{\"answer\":\"Juggling\",\"hint\":\"balls\"}");
        Assert.Equal("Juggling", word.Answer);
        Assert.Equal("balls", word.Hint);
        Assert.Null(word.Question);
        Assert.Equal(FaceOffCard.DEFAULT_CARD_FAIL_POINTS, word.FailPts);
    }

    [Fact]
    public void DeckFilesRoundTripAndRefuseForeignTypes()
    {
        FaceOffGame game = InitGame();
        // Loads every deck for the rounds mode, saves it and reads it back. Both sets of keys are
        // sorted so the comparison ignores dictionary order.
        Dictionary<string, FaceOffDeck> decks = FaceOffCard.LoadCards(FaceOffGame.GAME_TYPE_ROUNDS, true);
        FaceOffCard.SaveToFile(FaceOffGame.GAME_TYPE_ROUNDS, decks);
        Dictionary<string, FaceOffDeck> loaded = FaceOffCard.LoadFromFile(FaceOffGame.GAME_TYPE_ROUNDS);
        Assert.Equal(decks.Keys.OrderBy(k => k), loaded.Keys.OrderBy(k => k));
        Assert.NotNull(loaded["order-it"].DrawCard());

        // Writes a file at the path where the deck file is expected, but holding a dictionary of
        // single cards instead of decks.
        string path = Path.Combine(Application.persistentDataPath, "decks" + FaceOffGame.GAME_TYPE_ROUNDS + ".sav");
        using (FileStream file = File.Create(path))
        {
            new BinaryFormatter().Serialize(file, new Dictionary<string, FaceOffCard> { { "act-it", game.DrawCard("act-it") } });
        }
        // Loading a file whose content has the wrong dictionary type throws SerializationException
        // rather than returning bad data.
        Assert.Throws<SerializationException>(() => FaceOffCard.LoadFromFile(FaceOffGame.GAME_TYPE_ROUNDS));
        FaceOffCard.DeleteFile(FaceOffGame.GAME_TYPE_ROUNDS);
        // Once the file is deleted, loading gives null, which marks that no saved decks exist.
        Assert.Null(FaceOffCard.LoadFromFile(FaceOffGame.GAME_TYPE_ROUNDS));
    }

    [Fact]
    public void StatisticsMergeByAttemptsAndWriteJson()
    {
        FaceOffStatistics stats = new FaceOffStatistics();
        Assert.False(stats.IsStatisticToSend());
        stats.MergeCardStats(new FaceOffStatistics.CardStats(7, "act-it", 2, 1, 10, 3));
        // Card stats with the same id are merged as averages weighted by attempts. Score: (3·2 +
        // 6·1) / 3 = 4. Time remaining: (10·2 + 40·1) / 3 = 20. Attempts and successes are summed.
        stats.MergeCardStats(new FaceOffStatistics.CardStats(7, "act-it", 1, 1, 40, 6));
        FaceOffStatistics.CardStats merged = stats.cardStatistics[7];
        Assert.Equal(3, merged.numAttempts);
        Assert.Equal(2, merged.numSuccesses);
        Assert.Equal(4f, merged.avgScore);
        Assert.Equal(20f, merged.avgTimeRemaining);
        stats.MergeTypeStats(new FaceOffStatistics.TypeStats("act-it", 1, 3, 1, 0, 5));
        // Both type records carry the same weight, so 3 and 1 average to 2 successful cards, and
        // scores 5 and 1 average to 3.
        stats.MergeTypeStats(new FaceOffStatistics.TypeStats("act-it", 1, 1, 3, 0, 1));
        Assert.Equal(2f, stats.typeStatistics["act-it"].avgSuccessfulCards);

        // The JSON is read back with SimpleJSON, and each value is compared as a string through
        // its cast.
        JSONNode json = JSON.Parse(stats.GetJson());
        Assert.Equal("7", (string)json["cardStats"][0]["cardId"]);
        Assert.Equal("3", (string)json["cardStats"][0]["numAttempts"]);
        Assert.Equal("act-it", (string)json["typeStats"][0]["cardType"]);
        Assert.Equal("3", (string)json["typeStats"][0]["avgScore"]);

        stats.ClearStats();
        Assert.False(stats.IsStatisticToSend());
        // Clearing stats leaves both arrays empty, and there is then nothing to send.
        Assert.Equal("{\"cardStats\":[],\"typeStats\":[]}", stats.GetJson());
    }

    [Fact]
    public void SettingsSaveAndLoad()
    {
        Game.Fresh();
        // If nothing has been saved for the mode, loading gives the default tablet card types.
        Assert.Equal(FaceOffCard.GetDefaultTabletTypes("rounds"), FaceOffSettings.LoadFromDisk("rounds").AllowedCardTypes);
        FaceOffSettings settings = FaceOffSettings.CreateDefaultSettings("rounds");
        settings.SoundVolume = 0f;
        settings.AllowedCardTypes = new List<string> { "order-it", "know-it" };
        settings.FullVersionPurchased = true;
        settings.SetHasPlayedType("order-it", true);
        settings.SaveToDisk();

        FaceOffSettings loaded = FaceOffSettings.LoadFromDisk("rounds");
        Assert.Equal(0f, loaded.SoundVolume);
        // Commentary volume was never set, so its value of 1 after loading comes from the
        // defaults.
        Assert.Equal(1f, loaded.CommentaryVolume);
        Assert.Equal(new List<string> { "order-it", "know-it" }, loaded.AllowedCardTypes);
        Assert.True(loaded.FullVersionPurchased);
        Assert.True(loaded.HasPlayedType("order-it"));
        // A type is only marked as played when SetHasPlayedType has been called for it.
        Assert.False(loaded.HasPlayedType("know-it"));
    }

    [Fact]
    public void EnvironmentKeepsItsChecksOn()
    {
        Game.Fresh();
        // After Game.Fresh the environment points at a loopback host, with license checks on and
        // the standalone, beta and debug flags off.
        Assert.StartsWith("http://127.0.0.1:", FaceOffEnvironment.WebserviceHost);
        Assert.True(FaceOffEnvironment.IsValidateLicense);
        Assert.False(FaceOffEnvironment.IsStandalone);
        Assert.False(FaceOffEnvironment.IsBeta);
        Assert.False(FaceOffEnvironment.IsDebug);
    }

    /// <summary>
    /// Records timer callbacks. A lock and Interlocked are used because the timer may call back on
    /// a thread other than the test's.
    /// </summary>
    private class Listener : CountdownTimer.TimerInterface
    {
        public readonly List<int> Ticks = new List<int>();
        public int Finishes;

        public void OnTimerTick(int secsUntilFinished, string tag)
        {
            lock (Ticks)
            {
                Ticks.Add(secsUntilFinished);
            }
        }

        public void OnTimerFinish(string tag)
        {
            Interlocked.Increment(ref Finishes);
        }
    }

    [Fact]
    public void CountdownTimerTicksPausesAndEnds()
    {
        Listener listener = new Listener();
        // A 3-second countdown that ticks every second.
        CountdownTimer timer = new CountdownTimer(listener, 3, 1, "test");
        timer.StartTimer();
        // 1.3 seconds is just past the first tick, which reports 2 seconds left.
        Thread.Sleep(1300);
        timer.StopTimer();
        Assert.Equal(new List<int> { 2 }, listener.Ticks);
        // While stopped, the timer neither ticks nor loses time, so it resumes from 2.
        Thread.Sleep(1300);
        Assert.Equal(2, timer.RemainingTime);
        Assert.Single(listener.Ticks);

        timer.StartTimer();
        // 2.4 seconds after restarting, one more tick (1) and a single finish are expected. No
        // tick arrives for 0.
        Thread.Sleep(2400);
        Assert.Equal(new List<int> { 2, 1 }, listener.Ticks);
        Assert.Equal(1, listener.Finishes);

        Listener ended = new Listener();
        CountdownTimer endedTimer = new CountdownTimer(ended, 1, 1, "test");
        endedTimer.StartTimer();
        // EndTimer stops the timer for good: starting it again gives neither ticks nor a finish.
        endedTimer.EndTimer();
        endedTimer.StartTimer();
        Thread.Sleep(1400);
        Assert.Equal(0, ended.Finishes);
        Assert.Empty(ended.Ticks);
    }
}
