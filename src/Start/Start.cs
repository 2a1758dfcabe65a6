/*
 * Parses the command line, sets Application fields from it and chooses where log output goes. Then
 * it registers every scene builder and the one prefab builder with Player, and hands control to
 * Player.Run on the Home scene, which reads commands from standard input and writes to standard
 * output. The order matters: --data must be parsed before the log file is opened inside that
 * folder, and everything must be registered before Run loads a scene.
 */
using System;
using System.IO;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's start: registers its screens and prefabs with the engine's player and opens Home.
/// Usage: FaceOff [--data FOLDER] [--log] [--platform NAME]. Commands are read from standard input (see `help`).
/// </summary>
public static class GameStart
{
    public static void Main(string[] args)
    {
        bool log = false;
        // Unknown arguments are skipped. A flag that comes last with no value, for example a
        // trailing "--data", is skipped as well because of the i + 1 check.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                // args[++i] consumes the value, so the loop does not read it again as a flag.
                Application.persistentDataPath = Path.GetFullPath(args[++i]);
            }
            else if (args[i] == "--log")
            {
                log = true;
            }
            else if (args[i] == "--platform" && i + 1 < args.Length)
            {
                // Case is ignored, so "android" and "Android" both parse. An unknown name throws
                // ArgumentException and ends Main before anything is registered.
                Application.platform = Enum.Parse<RuntimePlatform>(args[++i], true);
            }
        }
        // Without --log, output goes to player.log in the data folder, which is overwritten on
        // each run. StreamWriter throws if that folder does not exist.
        Debug.LogOut = log ? Console.Error : new StreamWriter(Path.Combine(Application.persistentDataPath, "player.log"), false);
        Register();
        Player.Run("Home", Console.In, Console.Out);
    }

    /// <summary>Every screen the game loads by name, and the prefab it loads by path.</summary>
    public static void Register()
    {
        Player.RegisterScene("Home", BuildHome);
        MenuScreens.Register();
        TurnScreens.Register();
        // The database manager is registered as a prefab under this path, not as a scene.
        Player.RegisterPrefab("Prefabs/Cards_db_manager", BuildCardsDbManager);
    }

    private static GameObject BuildCardsDbManager()
    {
        GameObject manager = new GameObject("Cards_db_manager");
        manager.AddComponent<SimpleSQLManager>().databaseFile = Resources.Load<TextAsset>("cards");
        return manager;
    }

    private static GameObject BuildHome()
    {
        GameObject canvas = Ui.Canvas("Home");
        canvas.AddComponent<AudioSource>();
        GameInterface home = canvas.AddComponent<GameInterface>();
        home.gradient = Ui.Image(canvas, "Background", GradientHelper.SystemGradient, 0, 0, Screen.width, Screen.height);
        Ui.Text(canvas, "Title", "FACE OFF", 0, 250, 600, 80);

        GameObject lightning = Ui.Image(canvas, "Lightning", null, 0, 150, 400, 100).gameObject;
        lightning.AddComponent<Animator>();
        lightning.AddComponent<lightningController>().gameInterface = home;

        // These buttons are created without a size, so Ui.Button's defaults apply. The Crash and
        // Settings buttons get explicit sizes.
        home.newGameButton = Ui.Button(canvas, "NewGame", "New Game", -150, -50, home.CreateGame).gameObject;
        home.continueGameButton = Ui.Button(canvas, "Continue", "Continue", 150, -50, home.LoadGame).gameObject;
        home.crashButton = Ui.Button(canvas, "Crash", "Crash", 0, -300, home.TestCrash, 120, 40).gameObject;
        Ui.Button(canvas, "Settings", "Settings", 440, 330, home.OnSettingsPressed, 120, 60);
        home.versionNumber = Ui.Text(canvas, "Version", string.Empty, 0, -350, 400, 50);

        home.settingsPrefab = Prefabs.Settings;
        home.purchasePrefab = Prefabs.Purchase;
        home.accessDeniedPrefab = Prefabs.AccessDenied;
        home.settingsTransform = Ui.Rect(Ui.Panel(canvas, "Overlay", 0, 0, Screen.width, Screen.height));

        // The link goes both ways: the interface stores its CheckLvlUtil, and the util stores the
        // interface.
        home.checkLvlUtil = canvas.AddComponent<CheckLvlUtil>();
        home.checkLvlUtil.gameInterface = home;
        canvas.AddComponent<SNSUtil>();
        return canvas;
    }
}
