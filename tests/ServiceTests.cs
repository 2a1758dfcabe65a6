/*
 * Runs the game end to end against its outside services and checks what reaches them. Each test
 * drives the game through Game and Player commands such as clicks, key presses and frame waits. It
 * then reads the outcome from the screen dump, the per-source event lists, the captured debug log,
 * or the JSON lines and files the web service process writes into its data folder. xUnit creates
 * one WebService fixture for the whole class, and tests call Up or Down on it to cover both
 * working and failing requests. The constructor sends Debug output into a private writer; Dispose
 * restores it, resets the store and puts the platform back to Linux, so every test starts from the
 * same state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Amazon.SimpleNotificationService;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Debug = UnityEngine.Debug;

/// <summary>
/// The game's outside services as a player reaches them: the web service (statistics, shares,
/// card reports), the store, the licence check, social posts, the gallery, push registration,
/// analytics, crash reports and the Android keys.
/// </summary>
public class ServiceTests : IClassFixture<ServiceTests.WebService>, IDisposable
{
    /// <summary>
    /// Shared by every test in the class, so its process and data folder carry over between tests;
    /// a test that needs the service in a given state calls Up or Down itself.
    /// </summary>
    private readonly WebService service;
    /// <summary>
    /// Collects everything written through Debug during one test; Log reads it to wait for or check
    /// messages such as Error downloading.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The writer Debug used before this test, put back in Dispose.
    /// </summary>
    private readonly TextWriter oldLog;

    public ServiceTests(WebService service)
    {
        this.service = service;
        oldLog = Debug.LogOut;
        Debug.LogOut = log;
    }

    public void Dispose()
    {
        Debug.LogOut = oldLog;
        // Clears approvals given with StandInStore.Approve, so in a later test a Buy without an
        // approval fails.
        StandInStore.Reset();
        // Tests that switch to IPhonePlayer or Android leave the platform changed; this makes the
        // next test start on Linux.
        Application.platform = RuntimePlatform.LinuxPlayer;
    }

    /// <summary>The web service stand-in on the environment's host, with its own data folder.</summary>
    public sealed class WebService : IDisposable
    {
        /// <summary>
        /// A new folder under the temp path, made unique by a GUID and passed to the process with
        /// --data; Lines and the share test read what the service writes here, and Dispose deletes
        /// it.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "faceoff-service-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The running service, or null before Up and after Down.
        /// </summary>
        private Process process;

        /// <summary>
        /// Returns only once the process has printed a line starting with listening on; otherwise
        /// it kills the attempt, retries, and finally fails the test through Assert.
        /// </summary>
        public void Up()
        {
            // Calling Up while the process is still running does nothing, so tests may call it
            // freely.
            if (process != null && !process.HasExited)
            {
                return;
            }
            // Walks up from the test binaries' folder to the first directory holding
            // src/Resources/environment.json; that directory locates both the service binary and
            // its environment file.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "src", "Resources", "environment.json")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                // Path.GetDirectoryName returns null above the filesystem root, and this stops the
                // loop there with a message.
                Assert.True(root != null, "no repository root above " + AppContext.BaseDirectory);
            }
            // A deadline for all attempts together, checked only after a failed attempt: the first
            // failure comes at about 20 s, a second at about 40 s is past it, so Up gives up after
            // at most two attempts.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (true)
            {
                ProcessStartInfo info = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                info.ArgumentList.Add(Path.Combine(root, "stubs", "WebService", "bin", "Debug", "net10.0", "WebService.dll"));
                info.ArgumentList.Add("--environment");
                info.ArgumentList.Add(Path.Combine(root, "src", "Resources", "environment.json"));
                info.ArgumentList.Add("--data");
                info.ArgumentList.Add(Data);
                // Set to true when the listening line arrives, and to false when standard output
                // closes first (Data is null), so an early exit ends the wait at once.
                TaskCompletionSource<bool> listening = new TaskCompletionSource<bool>();
                // Standard-error text joined without separators, reported in the failure message.
                string errors = string.Empty;
                process = Process.Start(info);
                process.OutputDataReceived += (s, e) =>
                {
                    if (e.Data == null || e.Data.StartsWith("listening on"))
                    {
                        listening.TrySetResult(e.Data != null);
                    }
                };
                process.ErrorDataReceived += (s, e) => errors += e.Data;
                // Asynchronous reading starts only here, after both handlers are attached, so no
                // early line is missed.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Wait returns false after 20000 ms, and Result is false when output ended without
                // the listening line; in both cases this attempt is killed below.
                if (listening.Task.Wait(20000) && listening.Task.Result)
                {
                    return;
                }
                Down();
                // Another program may hold the port for a moment: try again, then give up.
                Assert.True(DateTime.Now < end, "the web service did not start: " + errors);
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Kills the process if it is still running, waits for it to exit and releases it; with no
        /// process held it does nothing, so Dispose can call it after a test already stopped the
        /// service.
        /// </summary>
        public void Down()
        {
            if (process != null)
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit();
                }
                process.Dispose();
                process = null;
            }
        }

        /// <summary>
        /// Returns an empty array while the service has not yet written the file, so polling with
        /// Game.Until can start before the file exists.
        /// </summary>
        public string[] Lines(string name)
        {
            string path = Path.Combine(Data, name);
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        public void Dispose()
        {
            Down();
            // An IOException while deleting the data folder is swallowed, so fixture teardown does
            // not fail the run.
            try
            {
                Directory.Delete(Data, true);
            }
            catch (IOException)
            {
            }
        }
    }

    // ------------------------------------------------------------------ helpers

    private static void Click(string name)
    {
        // Game.Do answers with text; the click counts only if that text starts with clicked or
        // toggled, and otherwise the text becomes the failure message.
        string answer = Game.Do("click " + name);
        Assert.True(answer.StartsWith("clicked") || answer.StartsWith("toggled"), answer);
    }

    private string Log()
    {
        lock (log)
        {
            return log.ToString();
        }
    }

    private static string Event(string source, string start)
    {
        // Returns the first event whose text after the source: prefix starts with start, or null;
        // the gallery test passes an empty start to take that source's first event.
        return Game.Events(source).FirstOrDefault(e => e.StartsWith(source + ": " + start));
    }

    /// <summary>The next start of the program, on the same save folder.</summary>
    private static void Restart(string folder)
    {
        // Game.Fresh returns a new save folder, which is then replaced by the given one so saved
        // data carries over.
        Game.Fresh();
        Application.persistentDataPath = folder;
    }

    /// <summary>A bought game from Home to the first turn of the one allowed card type, past the instructions.</summary>
    private static BaseTurnController NewGame(string cardType)
    {
        Game.HomeBought();
        // Set before NewGame is clicked, so the game that is created draws only this card type.
        FaceOffGame.Instance.settings.AllowedCardTypes = new List<string> { cardType };
        Click("NewGame");
        Click("Continue");
        Click("Continue");
        Click("Start");
        // The turn controller exists only once the turn scene has loaded; two more frames pass
        // before the instructions' Done is clicked.
        Game.Until(() => Game.Find<BaseTurnController>() != null);
        Game.Frames(2);
        Click("Instructions/Done");
        return Game.Find<BaseTurnController>();
    }

    /// <summary>From the intro through the countdown to the task.</summary>
    private static void Play(BaseTurnController turn)
    {
        Click("Intro/Continue");
        // Only timed turns have the artist-ready and word-viewing steps; for either kind, Play
        // ends when the task panel is active.
        if (turn is TimedTurnController)
        {
            Click("ArtistReady");
            Game.Do("press ViewWord");
            Game.Do("release ViewWord");
            Click("WordPanel/Start");
        }
        Game.Until(() => turn.taskPanel.activeInHierarchy);
    }

    // ------------------------------------------------------------------ 1. statistics

    [Fact]
    public void TurnStatisticsAreKeptUntilTheServiceTakesThem()
    {
        // The service is down, so the first turn's upload fails and its statistics stay queued.
        service.Down();
        BaseTurnController turn = NewGame("act-it");
        Play(turn);
        Player.Wait(1.1f);
        Click("GotIt");
        // Ends the turn at once instead of waiting for its timer.
        turn.ExpireTime();
        Game.Frames(3);
        Click("Results/Done");
        // The failed upload appears in the log; the statistics then stay pending, and Single
        // requires exactly one card in them, whose id is checked in the later upload.
        Game.Until(() => Log().Contains("Error downloading"));
        FaceOffStatistics stats = FaceOffGame.Instance.statistics;
        Assert.True(stats.IsStatisticToSend());
        int cardId = stats.cardStatistics.Keys.Single();

        // The other team's turn, with the service up: both turns' statistics go and are cleared.
        service.Up();
        // Waits until the first turn's controller reads as null and a new one exists, that is,
        // until the other team's turn has begun.
        Game.Until(() => turn == null && Game.Find<BaseTurnController>() != null);
        turn = Game.Find<BaseTurnController>();
        Game.Frames(2);
        Play(turn);
        turn.ExpireTime();
        Game.Frames(3);
        Click("Results/Done");
        // Waits until a line has arrived and the pending statistics are cleared, so the last line
        // is the upload that carried the queued turn.
        Game.Until(() => service.Lines("stats.jsonl").Length > 0 && !stats.IsStatisticToSend());
        JsonElement sent = JsonDocument.Parse(service.Lines("stats.jsonl").Last()).RootElement.GetProperty("statdata");
        Assert.Contains(sent.GetProperty("cardStats").EnumerateArray(), c => c.GetProperty("cardId").GetString() == cardId.ToString());
        JsonElement type = sent.GetProperty("typeStats").EnumerateArray().Single();
        Assert.Equal("act-it", type.GetProperty("cardType").GetString());
        // One act-it entry with two attempts, one per turn, shows that the held turn's data was
        // merged into this upload.
        Assert.Equal("2", type.GetProperty("numAttempts").GetString());
        Game.NoErrors();
    }

    // ------------------------------------------------------------------ 2. share

    [Fact]
    public void DrawingResultsShareThroughTheService()
    {
        // Read before sharing, because a login event is expected only if the player was not logged
        // in at the start.
        bool loggedIn = FB.IsLoggedIn;
        TimedTurnController turn = (TimedTurnController)NewGame("draw-it");
        Play(turn);
        Click("GotIt");
        Assert.Contains("Results/Picture picture 1024x768", Game.Screen());

        // Service down: the hourglass shows, then hides again and nothing is posted.
        service.Down();
        Assert.StartsWith("clicked", Player.Execute("click ShareFacebook"));
        Assert.Contains("Hourglass \"Sharing...\"", Game.Screen());
        // With the service down the hourglass hides again once the request has failed, and no feed
        // event exists.
        Game.Until(() => !turn.hourglass.activeSelf);
        Assert.Null(Event("facebook", "feed"));

        service.Up();
        Click("ShareFacebook");
        Game.Until(() => Event("facebook", "feed") != null);
        // The shared link is taken from the feed event's link= field.
        string url = Regex.Match(Event("facebook", "feed"), "link=(\\S+)").Groups[1].Value;
        Assert.StartsWith("http://127.0.0.1:8765/v1/site/shared/", url);
        // The last segment of the link names the file the service saved in its shared folder; its
        // first four bytes are compared with a fixed header.
        string png = Path.Combine(service.Data, "shared", url.Substring(url.LastIndexOf('/') + 1));
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(png).Take(4));
        Assert.Contains("caption=Team " + FaceOffGame.Instance.ActionTeam.Name + " just scored", Event("facebook", "feed"));
        Assert.NotNull(Event("facebook", "init"));
        if (!loggedIn)
        {
            Assert.NotNull(Event("facebook", "login"));
        }
        Assert.False(turn.hourglass.activeSelf);

        Click("ShareTwitter");
        Game.Until(() => Event("open", "http://twitter.com/intent/tweet?text=") != null);
        // Twitter sharing uploads again: the highest-numbered png is taken as that upload, its URL
        // is built on the first link's prefix, and it must differ from the first and appear
        // URL-encoded in the opened tweet link.
        int second = Directory.GetFiles(Path.Combine(service.Data, "shared"), "*.png").Max(f => int.Parse(Path.GetFileNameWithoutExtension(f)));
        string secondUrl = url.Substring(0, url.LastIndexOf('/') + 1) + second + ".png";
        Assert.NotEqual(url, secondUrl);
        Assert.Contains(WebUtility.UrlEncode(secondUrl), Event("open", "http://twitter.com"));
        Game.NoErrors();
    }

    // ------------------------------------------------------------------ 3. report

    [Fact]
    public void ReportingACardReachesTheService()
    {
        service.Up();
        BaseTurnController turn = NewGame("act-it");
        Play(turn);
        // As a beta build shows it.
        turn.reportButton.gameObject.SetActive(true);
        // Read before Report so it can be matched against reports.jsonl.
        int cardId = FaceOffGame.Instance.CurrentTurn.CurrentCard.CardId;
        Click("Task/Report");
        // The button shows as disabled right after the click.
        Assert.Contains("Task/Report \"Report\" (disabled)", Game.Screen());
        // Polls until some report line carries this card's id; the folder is shared across tests,
        // so other lines may be there too.
        Game.Until(() => service.Lines("reports.jsonl").Any(l => JsonDocument.Parse(l).RootElement.GetProperty("cardId").GetInt32() == cardId));

        // Started as a coroutine on the turn; success shows as a cards key in the logged response,
        // with no download error.
        turn.StartCoroutine(WebserviceUtil.GetSiteCards());
        Game.Until(() => Log().Contains("\"cards\":"));
        Assert.DoesNotContain("Error downloading", Log());
        Game.NoErrors();
    }

    // ------------------------------------------------------------------ 4. purchase

    [Fact]
    public void BuyingTheFullVersion()
    {
        StandInStore.Reset();
        // The returned save folder is kept so Restart can start again on it.
        string folder = Game.Fresh();
        Game.Home();
        string screen = Game.Screen();
        Assert.Contains("Purchase(Clone)/Buy \"Buy for $4.99\"", screen);
        Assert.DoesNotContain("Restore", screen);

        Click("Buy");
        Assert.Contains("Error/Message \"Something went wrong with the purchase. Please try again.\"", Game.Screen());
        Click("ErrorOK");

        // With the product approved, the same Buy now thanks the player and removes the purchase
        // panel.
        StandInStore.Approve("full_upgrade");
        Click("Buy");
        Assert.Contains("ThankYou/Message", Game.Screen());
        Click("ThanksOK");
        Assert.DoesNotContain("Purchase(Clone)", Game.Screen());

        // A new start on the same folder shows that the purchase was saved: the version label
        // reads FULL VERSION and there is no purchase panel.
        Restart(folder);
        Game.Home();
        screen = Game.Screen();
        Assert.Contains("Home/Version \"FULL VERSION\\nVersion:", screen);
        Assert.DoesNotContain("Purchase(Clone)", screen);
        Game.NoErrors();
    }

    [Fact]
    public void RestoringAPurchaseOnApple()
    {
        StandInStore.Reset();
        Game.Fresh();
        // Set before Home, so Home is built with the Restore button.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Game.Home();
        Click("Restore");
        // With nothing approved, the restore is requested but grants nothing.
        Assert.NotNull(Event("store", "restore transactions"));
        Assert.DoesNotContain("ThankYou", Game.Screen());
        Assert.False(FaceOffGame.Instance.IsFullVersionPurchased());

        StandInStore.Approve("full_upgrade");
        Click("Restore");
        Assert.Contains("ThankYou/Message", Game.Screen());
        Assert.True(FaceOffGame.Instance.IsFullVersionPurchased());
        Game.NoErrors();
    }

    [Fact]
    public void AfterASessionPlayWaitsUntilTomorrowOrAShare()
    {
        StandInStore.Reset();
        Game.Fresh();
        Game.Home();
        Click("Play");
        // Records a session as played, so the next Home offers waiting or sharing.
        FaceOffGame.Instance.SetLastPlayed();
        Game.Home();
        Assert.Matches(new Regex("Purchase\\(Clone\\)/Social \"Share to play now Or wait \\d+ (hours|minutes)\""), Game.Screen());
        Click("Social");
        Click("SocialPanel/Twitter");
        Assert.NotNull(Event("open", "http://twitter.com/intent/tweet?text="));
        Assert.DoesNotContain("Purchase(Clone)", Game.Screen());

        // Shared once already: the next time only waiting is offered.
        FaceOffGame.Instance.SetLastPlayed();
        Game.Home();
        Assert.DoesNotContain("Purchase(Clone)/Social", Game.Screen());
        Click("Play");
        string screen = Game.Screen();
        Assert.Matches(new Regex("Purchase\\(Clone\\)/Play \"Play again in \\d+ (hours|minutes)\""), screen);
        // Choosing to wait is also reported to analytics as purchase_wait.
        Assert.NotNull(Event("analytics", "purchase_wait"));
        Game.NoErrors();
    }

    // ------------------------------------------------------------------ 5. licence

    [Fact]
    public void AndroidLicenceRefusedDeniesAccessAndRetries()
    {
        // A saved game, then the next start on Android.
        NewGame("act-it");
        // Waits for the save file so the Android start has a game to continue.
        Game.Until(() => FaceOffGame.IsAvailableSaveFile());
        string folder = Application.persistentDataPath;
        Restart(folder);
        // Set after Restart and before Home, so this start is the one that runs the licence check.
        Application.platform = RuntimePlatform.Android;
        Game.Home();
        string screen = Game.Screen();
        // While the check is pending, both buttons are disabled and exactly one licence event has
        // been sent.
        Assert.Contains("Home/NewGame \"New Game\" (disabled)", screen);
        Assert.Contains("Home/Continue \"Continue\" (disabled)", screen);
        Assert.Single(Game.Events("licence"));

        // The refused check brings up AccessDenied; Retry sends a second check, and after that
        // refusal the panel returns and New Game stays disabled.
        Game.Until(() => Game.Screen().Contains("AccessDenied(Clone)/Retry"));
        Click("Retry");
        Assert.DoesNotContain("AccessDenied", Game.Screen());
        Assert.Equal(2, Game.Events("licence").Count);
        Game.Until(() => Game.Screen().Contains("AccessDenied(Clone)/Retry"));
        Assert.Contains("Home/NewGame \"New Game\" (disabled)", Game.Screen());
        Game.NoErrors();
    }

    // ------------------------------------------------------------------ 6. social and device

    [Fact]
    public void SettingsSocialButtons()
    {
        // Read first, because a login event is expected only if the player was not logged in.
        bool loggedIn = FB.IsLoggedIn;
        // Android once the licence is through (it is checked only when the game starts on Android).
        Game.HomeBought();
        Application.platform = RuntimePlatform.Android;
        Click("Settings");
        Assert.Contains("Social/AppStore android", Game.Screen());

        Click("Tweet");
        Assert.NotNull(Event("open", "http://twitter.com/intent/tweet?text=Having%20a%20blast%20with%20this%20party%20game."));
        Click("Settings(Clone)/Social/Facebook");
        Assert.NotNull(Event("facebook", "feed link=http://studio.example/ name=Play with your friends caption=We're having a blast"));
        if (!loggedIn)
        {
            Assert.NotNull(Event("facebook", "login"));
        }
        Click("Review");
        // On Android, Review opens the store page through AndroidUtil and sets has_rated to 1 in
        // PlayerPrefs.
        Assert.Contains(Game.Events("android"), e => e.Contains("AndroidUtil.openInGooglePlay(") && e.Contains("market://details?id=com.example.partygame"));
        Assert.Equal(1, PlayerPrefs.GetInt("has_rated"));
        Click("Contact");
        Assert.NotNull(Event("open", "mailto:support@studio.example?subject="));
        // The earlier Tweet also sent a social_share analytics event.
        Assert.NotNull(Event("analytics", "social_share {platform=twitter"));
        Game.NoErrors();
    }

    [Fact]
    public void ScreenshotOfTheResultsGoesToTheGallery()
    {
        BaseTurnController turn = NewGame("act-it");
        Play(turn);
        turn.ExpireTime();
        Game.Frames(3);
        Click("Results/Screenshot");
        // The gallery event carries the saved path after its gallery: prefix; the file must exist
        // under FaceOff in the save folder, and both log messages must name it.
        string path = Event("gallery", string.Empty).Substring("gallery: ".Length);
        Assert.True(File.Exists(path), path);
        Assert.StartsWith(Path.Combine(Application.persistentDataPath, "FaceOff"), path);
        Assert.Contains("Screenshot has been taken", Log());
        Assert.Contains("Screenshot finished saving to " + path, Log());
        Game.NoErrors();
    }

    [Fact]
    public void PushRegistrationOnHome()
    {
        Game.Fresh();
        Game.Home();
        // On Home the game registers with GCM, creates an endpoint and subscribes its ARN; the ARN
        // is cut from the create event and matched in the others.
        Assert.NotNull(Event("sns", "gcm register senders="));
        string arn = Event("sns", "create endpoint ").Substring("sns: create endpoint ".Length);
        Assert.NotNull(Event("sns", "subscribe application " + arn + " to "));

        // Unregistering deletes that endpoint, which then drops out of the client's live
        // endpoints.
        Game.Find<SNSUtil>().UnregisterDevice();
        Assert.NotNull(Event("sns", "delete endpoint " + arn));
        Assert.DoesNotContain(arn, AmazonSimpleNotificationServiceClient.LiveEndpoints);
        Game.NoErrors();
    }

    /// <summary>Menu opens Settings, a change is made and Escape keeps it, as Done does.</summary>
    private static void MenuAndBack(string scene)
    {
        // The Menu key opens Settings as an overlay on the current scene; Effects changes the
        // volume, and the check expects 1 minus the old value, so 1 becomes 0.
        Game.Do("key Menu");
        Assert.Contains(scene + "/Overlay/Settings(Clone)/Done", Game.Screen());
        float volume = FaceOffGame.Instance.settings.SoundVolume;
        Click("Effects");
        // Escape must keep the change, just as Done does, and close the overlay without leaving
        // the scene.
        Game.Do("key Escape");
        Assert.DoesNotContain("Settings(Clone)", Game.Screen());
        Assert.Equal(1f - volume, FaceOffGame.Instance.settings.SoundVolume);
        Assert.Equal(scene, Player.ActiveScene);
    }

    [Fact]
    public void AndroidKeysOpenAndCloseSettingsEverywhere()
    {
        // Android once the licence is through (it is checked only when the game starts on Android).
        Game.HomeBought();
        Application.platform = RuntimePlatform.Android;
        // Restricts cards to act-it, which the start_level analytics check below expects.
        FaceOffGame.Instance.settings.AllowedCardTypes = new List<string> { "act-it" };
        MenuAndBack("Home");
        Click("NewGame");
        MenuAndBack("TeamSettings");
        Click("Continue");
        Click("Continue");
        MenuAndBack("CreateGame");
        // Picks three rounds, which the start_game analytics check below expects.
        Click("Rounds3");
        Click("Start");
        Game.Until(() => Player.ActiveScene == "Charades");
        Game.Frames(2);
        MenuAndBack("Charades");

        // Analytics and crash reports on the way.
        Assert.NotNull(Event("analytics", "start_game {rounds=rounds:3"));
        Assert.NotNull(Event("analytics", "start_level {type=act-it}"));
        // Every scene passed through must have set its scene key for crash reports.
        foreach (string scene in new[] { "Home", "TeamSettings", "CreateGame", "Charades" })
        {
            Assert.NotNull(Event("crashlytics", "key scene=" + scene));
        }
        Game.NoErrors();
    }
}
