/*
 * Runs a two-team party game as a singleton that survives scene loads. InitGame loads the card
 * decks, used card ids, strings, sounds and settings, then SetupGame fills the rounds with card
 * types drawn from the allowed types. CreateTeams has to run before any turn logic, because the
 * current turn and both team properties come from it. Each turn goes from LoadNextGame (draw a
 * card, open its scene) to ResolveTask (score it) to StartNextTurn (archive the turn and advance
 * the round state). Progress, decks and used card ids are saved to separate files under the
 * persistent data path, and LoadFromFile and InitGame read them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FaceOffGame : MonoBehaviour {

    /// <summary>
    /// With a rate of 1, ResolveTask sends statistics after every resolved turn; a rate of n would
    /// send on every nth turn.
    /// </summary>
    public const int STAT_SEND_RATE = 1;

    public const int POINTS_TO_START = 0;
    /// <summary>
    /// Only the spinner game type ends on points: ResolveTask finishes it once the action team
    /// reaches this score.
    /// </summary>
    public const int POINTS_TO_WIN = 100;
    private const int TASK_TIME = 60;

    public const string GAME_TYPE_SPINNER = "spinner";
    public const string GAME_TYPE_ROUNDS = "rounds";

    public const string PLAYER_PREF_VERSION_CODE = "current_version_code";

    /// <summary>
    /// Round is a struct, so code that changes a round copies it out of rounds, edits the copy and
    /// writes it back at the same index. Editing CurrentRound directly would change only a
    /// temporary copy.
    /// </summary>
    [Serializable]
    public struct Round {
        public int roundNumber;
        public string cardType;
        public int team1Score;
        public int team2Score;
        public int state;

        public Round(int roundNumber, string cardType) {
            this.roundNumber = roundNumber;
            this.cardType = cardType;
            // A score of -1 marks a team that has not yet finished its turn in this round.
            team1Score = -1;
            team2Score = -1;
            state = ROUND_STATE_NOT_STARTED;
        }
    }

    public const int GAME_STATE_INITIAL = 0;
    public const int GAME_STATE_SETUP_TEAM_1 = 1;
    public const int GAME_STATE_SETUP_TEAM_2 = 2;
    public const int GAME_STATE_RUNNING = 3;
    public const int GAME_STATE_PAUSED = 4;
    public const int GAME_STATE_FINISHED = 5;

    public const int ROUND_STATE_NOT_STARTED = 0;
    public const int ROUND_STATE_TEAM_1 = 1;
    public const int ROUND_STATE_TEAM_2 = 2;
    public const int ROUND_STATE_FINISHED = 3;

    /// <summary>
    /// Options for LoadScene: push the current scene so BackScene can return to it, leave the stack
    /// alone, or empty it.
    /// </summary>
    public const int STACK_ADD_CURRENT_SCENE = 0;
    public const int STACK_DO_NOT_ADD = 1;
    public const int STACK_CLEAR = 2;
    public const int DEFAULT_NUMBER_OF_ROUNDS = 9;

    private bool isForceContinue = false;

    private int turnCounter = 0;
    private int numberOfRounds;
    private int currentRoundIndex;
    private List<Round> rounds;
    private static FaceOffGame instance = null;

    /// <summary>
    /// Card ids marked as used. Only the keys matter, and the set is saved to its own file so it
    /// survives restarts.
    /// </summary>
    private Dictionary<int, bool> usedCardIds = new Dictionary<int, bool>();

    public int NumberOfRounds {
        get { return numberOfRounds; }
    }

    public List<Round> Rounds {
        get { return rounds; }
    }

    public Round CurrentRound {
        // Throws once a rounds game has finished, because StartNextTurn then leaves
        // currentRoundIndex equal to numberOfRounds.
        get { return rounds[currentRoundIndex]; }
    }
    private string type;

    public string Type {
        get { return type; }
        set { type = value; }
    }
    private int state;

    public int State {
        get { return state; }
        set { state = value; }
    }
    private List<FaceOffTeam> teams;

    public List<FaceOffTeam> Teams {
        get { return teams; }
    }
    private FaceOffTurn currentTurn;

    /// <summary>
    /// Both team properties read through currentTurn, so CreateTeams, ResetGame or a loaded save
    /// must have set it first.
    /// </summary>
    public FaceOffTeam SelectTeam {
        get { return currentTurn.SelectTeam; }
    }
    public FaceOffTeam ActionTeam {
        get { return currentTurn.ActionTeam; }
    }
    public FaceOffTurn CurrentTurn {
        get { return currentTurn; }
    }
    private List<FaceOffTurn> completedTurns = new List<FaceOffTurn>();

    public List<FaceOffTurn> CompletedTurns {
        get { return completedTurns; }
    }

    /// <summary>
    /// Returns null until StartNextTurn has archived the first turn.
    /// </summary>
    public FaceOffTurn LastTurn {
        get {
            if (completedTurns.Count < 1) {
                return null;
            }
            return completedTurns[completedTurns.Count - 1];
        }
    }

    public FaceOffStatistics statistics = new FaceOffStatistics();

    public FaceOffSettings settings;
    private Dictionary<string, FaceOffDeck> decks = new Dictionary<string, FaceOffDeck>();
    public InAppPurchaseUtil inAppPurchaseUtil;

    /// <summary>
    /// Indexed by team position in CreateTeams, so at most two teams can be created.
    /// </summary>
    public readonly string[] DEFAULT_TEAM_COLOR_HEX_VALUES = { "C03763FF", "3672A3FF" };
    public readonly string[] DEFAULT_TEAM_COLOR_STRINGS = { "red", "blue" };
    public readonly string COLOR_BLACK = "0000009C";

    /// <summary>
    /// Names of scenes to go back to; LoadScene fills it and BackScene empties it.
    /// </summary>
    private Stack<String> sceneStack = new Stack<string>();

	private bool hasPlayedSession = false;

	public bool HasPlayedSession {
		get {
			return hasPlayedSession;
		}
	}

    private SimpleSQL.SimpleSQLManager cardsDbManager;

    public SimpleSQL.SimpleSQLManager CardsDbManager {
        get { return cardsDbManager; }
    }

    private bool isInitialized = false;
    private bool isLicenseValidated = false;

    /// <summary>
    /// Finds an existing component in the scene, or else creates a hidden container that is neither
    /// shown nor saved with the scene.
    /// </summary>
    public static FaceOffGame Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<FaceOffGame>();
                if (instance == null) {
                    GameObject container = new GameObject();
                    container.hideFlags = HideFlags.HideAndDontSave;
                    instance = container.AddComponent<FaceOffGame>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this never creates an instance and returns null until Awake or Instance has
    /// set the field.
    /// </summary>
    public static FaceOffGame getInstance() {
        return instance;
    }

	/// <summary>
	/// The first component to wake becomes the singleton and survives scene loads; any later
	/// duplicate destroys its own object.
	/// </summary>
	void Awake () {
		DontDestroyOnLoad (gameObject);
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

    /// <summary>
    /// Runs once per instance, and later calls return at once. Settings must load before SetupGame,
    /// which reads the allowed card types from them. On a first run type may still be unset when
    /// settings load; it matters there only when no settings file exists.
    /// </summary>
    public void InitGame () {
        if (isInitialized) {
            Debug.Log ("Already initialized.  Skipping init");
            return;
        }

        CheckVersionUpdate ();
        Debug.Log("newGame: hopefully make singleton");
        GameObject cardDbPrefab = Resources.Load ("Prefabs/Cards_db_manager") as GameObject;
        GameObject newCardManager = Instantiate (cardDbPrefab);
        newCardManager.transform.SetParent (gameObject.transform);
        cardsDbManager = newCardManager.GetComponent<SimpleSQL.SimpleSQLManager>();
        // Decks are always loaded for the rounds game type here, whatever type holds;
        // ForceReloadCards reloads them for the current type.
        decks = FaceOffCard.LoadCards (GAME_TYPE_ROUNDS, false);
        LoadUsedCardIdsFromFile ();

        StringUtil.Instance.LoadStrings ("enUS");
        SoundUtil.Instance.LoadClips ();

        // Load settings
        settings = FaceOffSettings.LoadFromDisk (type);

        // Initialize InAppPurchase
        inAppPurchaseUtil = gameObject.AddComponent<InAppPurchaseUtil>();
        inAppPurchaseUtil.Init (this);

        SetupGame (GAME_TYPE_ROUNDS, DEFAULT_NUMBER_OF_ROUNDS);
        FacebookUtil.Instance.ActivateApp ();

        // The license counts as validated at once unless validation is switched on and the app
        // runs on Android. In that case it stays false until SetLicenseValidated(true) is called.
        if (!FaceOffEnvironment.IsValidateLicense || Application.platform != RuntimePlatform.Android) {
            isLicenseValidated = true;
        }

        isInitialized = true;
    }

    public bool IsLicenseValidated() {
        return isLicenseValidated;
    }

    public void SetLicenseValidated (bool isValidated) {
        isLicenseValidated = isValidated;
    }

    // Should check extensively before changing this
    public bool IsFullVersionPurchased () {
        if (FaceOffEnvironment.IsStandalone) {
            return true;
        }
        // Throws if InitGame has not loaded the settings yet.
        return settings.FullVersionPurchased;
    }

    public void SetFullVersionPurchased (bool isPurchased) {
        // Saved at once, unlike the social and has-played flags, which reach disk only when
        // something else saves the settings.
        settings.FullVersionPurchased = isPurchased;
        settings.SaveToDisk ();
    }

    public void SetLastPlayed () {
        // Setting LastPlayedTicks also writes the settings file, so each call writes to disk.
        settings.LastPlayedTicks = DateTime.Now.Ticks;
        hasPlayedSession = true;
    }

    public void ClearLastPlayed () {
        // GetNextPlay reads zero as never played; the setter saves this value too.
        settings.LastPlayedTicks = 0;
    }

    public bool IsAbleToPlay () {
        DateTime nextPlayDate = GetNextPlay ();
        return nextPlayDate <= DateTime.Now;
    }

    /// <summary>
    /// Returns midnight of the day after the last play, so play opens at the next day boundary. A
    /// play at 23:50 allows the next one at 00:00, ten minutes later, while a play at 00:10 waits
    /// almost 24 hours. With no recorded play the start is the minimum DateTime, so the result is
    /// long past and IsAbleToPlay returns true.
    /// </summary>
    public DateTime GetNextPlay () {
        long lastPlayed = settings.LastPlayedTicks;
        DateTime lastPlayedDate;
        if (lastPlayed == 0) {
            lastPlayedDate = new DateTime (0);
        } else {
            lastPlayedDate = new DateTime (lastPlayed);
        }
        DateTime nextPlayDate = lastPlayedDate.Date.AddDays (1);
        return nextPlayDate;
    }

    public void SetSocialLiked (bool isLiked) {
        settings.SocialLiked = isLiked;
    }

    public void SetSocialShared (bool isShared) {
        settings.SocialShared = isShared;
    }

    public bool IsAbleToSocialLike () {
        return false;
    }

    public bool IsAbleToSocialShare () {
        return !settings.SocialShared;
    }

    public bool IsFirstPlay () {
        return !settings.HasPlayed;
    }

    public void SetHasPlayed (bool hasPlayed) {
        settings.HasPlayed = hasPlayed;
    }

    public void CheckVersionUpdate () {
        // A stored code of 0 means no version was ever recorded, so a first run stores the current
        // code and skips all upgrade steps.
        int lastPlayedVersion = PlayerPrefs.GetInt (PLAYER_PREF_VERSION_CODE, 0);
        int currentVersion = CurrentBundleVersion.bundleVersionCode;
        if (lastPlayedVersion == 0) {
            Debug.Log ("Initial Run");
            PlayerPrefs.SetInt (PLAYER_PREF_VERSION_CODE, currentVersion);
            return;
        }

        // check for version upgrades
        if (lastPlayedVersion < 8) {
            Debug.Log ("Upgrading to version 8");
            PlayerPrefs.SetString ("rating_next_prompt_date", string.Empty);
            lastPlayedVersion = 8;
        }
        // The current code is always stored, so the next launch compares against this build.
        PlayerPrefs.SetInt (PLAYER_PREF_VERSION_CODE, currentVersion);
    }


    /// <summary>
    /// Restarts a game with the same teams. It zeros both scores, forgets past turns, rebuilds the
    /// rounds with fresh random card types, marks the game running and loads the first card's scene
    /// with the scene stack cleared. currentTurn must already be set, since the first two lines
    /// read its teams.
    /// </summary>
    public void ResetGame () {
        ActionTeam.Score = 0;
        SelectTeam.Score = 0;

        completedTurns.Clear ();

        state = GAME_STATE_INITIAL;
        isForceContinue = false;
        currentRoundIndex = 0;
        // The new turn takes teams[1] then teams[0], the same order CreateTeams uses.
        currentTurn = new FaceOffTurn (teams[1], teams[0]);

        // Both these are needed in tablet/phone switching scenario
        SetupGame (type, numberOfRounds);
        StartGame ();
        LoadNextGame (STACK_CLEAR);
    }

    /// <summary>
    /// Unlike ResetGame, this drops the teams and the save file and returns to the Home scene;
    /// teams must be created again before the next game.
    /// </summary>
    public void RestartGame () {
        teams.Clear ();
        completedTurns.Clear ();

        state = GAME_STATE_INITIAL;
        isForceContinue = false;

        DeleteSaveFile ();
		currentRoundIndex = 0;

        // Report restart game analytics here
        AnalyticsUtil.TrackRestartGame ();

        LoadScene ("Home", STACK_CLEAR);
    }

    public void ForceReloadCards () {
        decks = FaceOffCard.LoadCards (type, true);
    }

    /// <summary>
    /// Keeps a game going past its end, so ResolveTask no longer ends a spinner game on points.
    /// </summary>
    public void ForceContinueGame () {
        state = GAME_STATE_RUNNING;
        isForceContinue = true;
        StartNextTurn ();
    }

    /// <summary>
    /// Only the running, paused and finished states, or any unknown value, count as started.
    /// </summary>
    public bool IsStarted () {
        if (state == FaceOffGame.GAME_STATE_INITIAL
            || state == FaceOffGame.GAME_STATE_SETUP_TEAM_1
            || state == FaceOffGame.GAME_STATE_SETUP_TEAM_2) {
            return false;
        }
        return true;
    }

    public List<String> GetGameTypes () {
        List<String> gameTypes = new List<string>();
        gameTypes.Add (GAME_TYPE_ROUNDS);
        gameTypes.Add (GAME_TYPE_SPINNER);
        return gameTypes;
    }

    private void RegisterLogHandler () {
        Debug.Log ("should be registering log handler");
    }

    void OnDisabled () {
    }

    void HandleLog (string logString, string stackTrace, LogType type) {
    }

    /// <summary>
    /// Only the rounds type builds rounds; for any other type the existing rounds, count and index
    /// stay as they were. Card types are drawn so that no type repeats until every allowed type has
    /// been used once, and then the record is cleared. With 3 allowed types and 9 rounds, each
    /// block of 3 rounds holds each type once in random order. If no types are allowed, the
    /// defaults for this game type are restored first.
    /// </summary>
    public void SetupGame (string gameType, int numRounds) {
        type = gameType;
        if (type == GAME_TYPE_ROUNDS) {
            numberOfRounds = numRounds;
            rounds = new List<Round>();
            List<String> typesSoFar = new List<string>();
            int numberOfAvailableTypes = settings.AllowedCardTypes.Count;
            if (numberOfAvailableTypes == 0) {
                settings.ResetAllowedCardTypes (type);
                numberOfAvailableTypes = settings.AllowedCardTypes.Count;
            }
            for (int i = 0; i < numRounds; i++) {
                if (typesSoFar.Count >= numberOfAvailableTypes) {
                    typesSoFar.Clear ();
                }
                string cardType;
                do {
                    cardType = GetCardType ();
                } while (typesSoFar.Contains (cardType));
                typesSoFar.Add (cardType);
                rounds.Add (new Round (i + 1, cardType));
            }
            // Team 1 plays first in round one; the copy is written back because Round is a struct.
            currentRoundIndex = 0;
            Round round1 = CurrentRound;
            round1.state = ROUND_STATE_TEAM_1;
            rounds[currentRoundIndex] = round1;

            foreach (Round round in rounds) {
                Debug.Log (string.Format ("Round {0}: {1}", round.roundNumber, round.cardType));
            }
        }
    }

    /// <summary>
    /// Re-rolls the card types of rounds not yet reached and keeps each round's state. Once the
    /// game has started, rounds up to and including the current one stay; before the start, all are
    /// re-rolled. In a running game with numberOfRounds 9 and currentRoundIndex 2, rounds 0 to 2
    /// keep their types and rounds 3 to 8 get new ones.
    /// </summary>
    public void RedoFutureRounds () {
        Debug.Log(string.Format("RedoFutureRounds: IsStarted: {0} currentRoundIndex: {1}", IsStarted(), currentRoundIndex));
        int startingRound = IsStarted()?(currentRoundIndex+1):0;
        List<String> typesSoFar = new List<string>();
        int numberOfAvailableTypes = settings.AllowedCardTypes.Count;
        if (numberOfAvailableTypes == 0) {
            settings.ResetAllowedCardTypes (type);
            numberOfAvailableTypes = settings.AllowedCardTypes.Count;
        }
        // startingRound equals numberOfRounds when the current round is the last, so the later
        // loop does nothing; only a larger value returns here.
        if (startingRound < 0 || startingRound > numberOfRounds) {
            Debug.Log(string.Format("Unable to RedoFutureRounds.  numberOfAvailableTypes: {0} startingRound: {1} numberOfRounds: {2}",
                numberOfAvailableTypes, startingRound, numberOfRounds));
            return;
        }
        string cardThisRound;
        // Replays the kept rounds through the same no-repeat record, counting only types that are
        // still allowed, so the new rounds continue the cycle instead of repeating types just
        // played.
        for (int i = 0; i < startingRound; i++) {
            cardThisRound = rounds[i].cardType;
            if (settings.AllowedCardTypes.Contains(cardThisRound)) {
                if (!typesSoFar.Contains(cardThisRound)) {
                    typesSoFar.Add(cardThisRound);
                }
            }
            if (typesSoFar.Count >= numberOfAvailableTypes) {
                typesSoFar.Clear ();
            }
        }
        for (int i = startingRound; i < numberOfRounds; i++) {
            do {
                cardThisRound = GetCardType ();
            } while (typesSoFar.Contains (cardThisRound));
            typesSoFar.Add (cardThisRound);
            Round round = new Round (i + 1, cardThisRound);
            // Relies on rounds already holding numberOfRounds entries.
            round.state = rounds[i].state;
            rounds[i] = round;
            if (typesSoFar.Count >= numberOfAvailableTypes) {
                typesSoFar.Clear ();
            }
        }

        foreach (Round round in rounds) {
            Debug.Log (string.Format ("Round {0}: {1}", round.roundNumber, round.cardType));
        }
    }

    /// <summary>
    /// Needs at least two names, since the first turn uses teams[1] and teams[0], and at most two,
    /// since the color arrays have two entries.
    /// </summary>
    public void CreateTeams (List<string> names) {
        teams = new List<FaceOffTeam>();
        int i = 0;
        foreach (string name in names) {
            Debug.Log ("name: " + name);
            FaceOffTeam team = new FaceOffTeam ();
            team.Name = name;
            team.ColorHexValue = DEFAULT_TEAM_COLOR_HEX_VALUES[i];
            team.ColorString = DEFAULT_TEAM_COLOR_STRINGS[i];
            team.Score = 0;
            teams.Add (team);
            i++;
        }
        currentTurn = new FaceOffTurn (teams[1], teams[0]);
    }

    /// <summary>
    /// Also marks the settings as played, which IsFirstPlay reads.
    /// </summary>
    public void StartGame () {
        state = GAME_STATE_RUNNING;
        SetHasPlayed (true);
    }

    public string GetGameHomeSceneName () {
        if (type == GAME_TYPE_SPINNER) {
            return "GameHome";
        }
        return "GameHomeRounds";
    }

    public int GetDefaultTaskTime () {
        return TASK_TIME;
    }

    public string GetCardType () {
        List<string> cardTypes = settings.AllowedCardTypes;
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
        // - 1; an empty list throws.
        return cardTypes[UnityEngine.Random.Range (0, cardTypes.Count)];
    }

    /// <summary>
    /// A missing deck or an empty draw leaves the current turn's card unchanged.
    /// </summary>
    public void DrawTaskCard (string category) {
        FaceOffDeck deck;
        FaceOffCard card;
        if (decks.TryGetValue (category, out deck)) {
            card = deck.DrawCard ();
        } else {
            card = null;
        }
        if (card != null) {
            currentTurn.SetInitialCard (card);
        }
    }

    //return null if run out of cards
    public FaceOffCard DrawCard (string type) {
        // Both know-it variants draw from the single know-it deck.
        if (type == "know-it-boolean" || type == "know-it-multiple") {
            type = "know-it";
        }
        Debug.Log ("drawCard: type = " + type);
        FaceOffDeck deck;
        FaceOffCard faceOffCard;
        if (decks.TryGetValue (type, out deck)) {
            faceOffCard = deck.DrawCard ();
        } else {
            faceOffCard = null;
        }
        return faceOffCard;
    }

    /// <summary>
    /// Scores the current turn for the action team and records the turn total on the current round,
    /// for team 1 or team 2 according to the round state. It then either ends a spinner game or
    /// moves on through StartNextTurn. A rounds game ends inside StartNextTurn after its last
    /// round.
    /// </summary>
    public void ResolveTask () {
        ActionTeam.ResolveTask (currentTurn);
        turnCounter++;
        if (turnCounter % STAT_SEND_RATE == 0) {
            Debug.Log("Should try to send statistics");
            StartCoroutine (WebserviceUtil.SendStatistics ());
        } else {
            Debug.Log("turnCounter: " + turnCounter+ " STAT_SEND_RATE: "+STAT_SEND_RATE);
        }
        if (type == GAME_TYPE_ROUNDS) {
            Round round = CurrentRound;
            if (CurrentRound.state == ROUND_STATE_TEAM_1) {
                round.team1Score = currentTurn.TotalScore;
            } else {
                round.team2Score = currentTurn.TotalScore;
            }
            rounds[currentRoundIndex] = round;
        }
        // check state
        if (type == GAME_TYPE_SPINNER
            && !isForceContinue
            && ActionTeam.Score >= POINTS_TO_WIN) {
            state = GAME_STATE_FINISHED;
        } else {
            StartNextTurn ();
        }
    }

    /// <summary>
    /// Archives the current turn and starts a new one built from the current action team, then the
    /// select team. In a rounds game each round goes team 1, then team 2, then finished. Finishing
    /// a round moves the index on and opens the next round for team 1. With 9 rounds, after team 2
    /// plays round index 8 the index becomes 9 and the game state becomes finished.
    /// </summary>
    public void StartNextTurn () {
        Debug.Log ("StartNextTurn currentRoundIndex: " + currentRoundIndex);
        // Add turn to history.
        FaceOffTeam actionTeam = ActionTeam;
        FaceOffTeam selectTeam = SelectTeam;

        completedTurns.Add (currentTurn);
        currentTurn = new FaceOffTurn (actionTeam, selectTeam);

        if (type == GAME_TYPE_ROUNDS) {
            Round round = CurrentRound;
            if (CurrentRound.state == ROUND_STATE_TEAM_1) {
                round.state = ROUND_STATE_TEAM_2;
                rounds[currentRoundIndex] = round;
            } else {
                round.state = ROUND_STATE_FINISHED;
                rounds[currentRoundIndex] = round;
                currentRoundIndex++;
                if (currentRoundIndex >= numberOfRounds) {
                    state = GAME_STATE_FINISHED;
                } else {
                    round = CurrentRound;
                    round.state = ROUND_STATE_TEAM_1;
                    rounds[currentRoundIndex] = round;
                }
            }
        }
        // From the third round on, every turn stamps the last played time, which blocks further
        // play through IsAbleToPlay until the next day.
        if (currentRoundIndex >= 2) {
            SetLastPlayed ();
        }
    }

    public bool IsDebug () {
        return FaceOffEnvironment.IsDebug;
    }
    public bool IsBeta () {
        return FaceOffEnvironment.IsBeta;
    }

    /// <summary>
    /// Draws a card for the current round's type and loads the scene that matches that card's type.
    /// </summary>
    public void LoadNextGame (int stackOptions) {
        string cardType = CurrentRound.cardType;
        Debug.Log ("LoadNextGame: type: " + cardType);
        FaceOffCard card = DrawCard (cardType);
        if (card != null) {
            currentTurn.SetInitialCard (card);
        } else {
            Debug.LogError ("LoadNextGame: Unable to draw valid card for type: " + cardType);
            // Re-rolls the rounds after the current one before the current round is switched to
            // another type.
            RedoFutureRounds ();
            // The current round moves to the first other allowed type that still draws a card.
            foreach (string otherType in settings.AllowedCardTypes) {
                if (otherType != cardType && DrawCard (otherType) != null) {
                    Round round = CurrentRound;
                    round.cardType = otherType;
                    rounds[currentRoundIndex] = round;
                    // The recursive call draws again, this time from the new type; if no other
                    // type yields a card, no scene is loaded.
                    LoadNextGame (stackOptions);
                    break;
                }
            }
            return;
        }

        string sceneName = CardHelper.GetSceneName (CurrentTurn.InitialCard.Type);
        LoadScene (sceneName, stackOptions);
    }

    /// <summary>
    /// With STACK_DO_NOT_ADD the stack is left as it is, so going back skips the current scene.
    /// </summary>
    public void LoadScene (String sceneName, int stackOptions) {
        if (stackOptions == STACK_ADD_CURRENT_SCENE) {
            sceneStack.Push (SceneManager.GetActiveScene().name);
        } else if (stackOptions == STACK_CLEAR) {
            sceneStack.Clear ();
        }
        SceneManager.LoadScene (sceneName);
    }

    /// <summary>
    /// Does nothing when there is no scene to return to; the popped scene is loaded without being
    /// pushed again.
    /// </summary>
    public void BackScene () {
        if (sceneStack.Count == 0) {
            return;
        }
        string sceneName = sceneStack.Pop ();
        SceneManager.LoadScene (sceneName);
    }

    public bool IsCardIdUsed (int cardId) {
        return usedCardIds.ContainsKey (cardId);
    }

    /// <summary>
    /// Each id can be added only once, because Dictionary.Add throws on a repeat; check
    /// IsCardIdUsed first.
    /// </summary>
    public void UseCardId (int cardId) {
        usedCardIds.Add (cardId, true);
    }

    public void ClearUsedCardIds () {
        usedCardIds.Clear ();
    }

    public static bool IsAvailableSaveFile () {
        return File.Exists (Application.persistentDataPath + "/savedGame.sav");
    }

    public static void DeleteSaveFile () {
        if (File.Exists (Application.persistentDataPath + "/savedGame.sav")) {
            File.Delete (Application.persistentDataPath + "/savedGame.sav");
        }
    }

    public void SaveToFile () {
        StartCoroutine (AsyncSaveToFile ());
    }

    /// <summary>
    /// Waits one frame before writing, so the save captures the state as it is on the next frame.
    /// It writes the game progress, then the decks through FaceOffCard.SaveToFile, then the used
    /// card ids, each to its own file.
    /// </summary>
    IEnumerator AsyncSaveToFile () {
        yield return null;
        BinaryFormatter bf = new BinaryFormatter ();
        // File.Create overwrites any earlier save.
        FileStream file = File.Create (Application.persistentDataPath + "/savedGame.sav");
        bf.Serialize (file, new GameData (this));
        file.Close ();
        FaceOffCard.SaveToFile (type, decks);
        SaveUsedCardIdsToFile ();

        Debug.Log ("Finished saving file at: " + Time.realtimeSinceStartup);
    }

    public void SaveUsedCardIdsToFile () {
        BinaryFormatter bf = new BinaryFormatter ();
        FileStream file = File.Create (Application.persistentDataPath + "/used_card_ids.sav");
        bf.Serialize (file, usedCardIds);
        file.Close ();
    }

    /// <summary>
    /// Replaces the whole set with the saved one, or with an empty set when no file exists.
    /// </summary>
    public void LoadUsedCardIdsFromFile () {
        if (File.Exists (Application.persistentDataPath + "/used_card_ids.sav")) {
            BinaryFormatter bf = new BinaryFormatter ();
            using (FileStream file = File.Open (Application.persistentDataPath + "/used_card_ids.sav", FileMode.Open)) {
                usedCardIds = (Dictionary<int, bool>)bf.Deserialize (file);
            }
        } else {
            usedCardIds = new Dictionary<int, bool>();
        }
    }

    /// <summary>
    /// Returns false without touching any state when no save exists. It goes through Instance, so a
    /// hidden singleton is created if none exists yet. Decks and used card ids are not in this
    /// file; InitGame reads them from their own files.
    /// </summary>
    public static bool LoadFromFile () {
        if (File.Exists (Application.persistentDataPath + "/savedGame.sav")) {
            BinaryFormatter bf = new BinaryFormatter ();
            GameData gameData;
            using (FileStream file = File.Open (Application.persistentDataPath + "/savedGame.sav", FileMode.Open)) {
                gameData = (GameData)bf.Deserialize (file);
            }

            Instance.LoadFromGameData (gameData);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Overwrites every progress field at once; the statistics turn counter and the decks are left
    /// as they are.
    /// </summary>
    private void LoadFromGameData (GameData gameData) {
        isForceContinue = gameData.isForceContinue;
        teams = gameData.teams;
        type = gameData.type;
        state = gameData.state;
        currentTurn = gameData.currentTurn;
        completedTurns = gameData.completedTurns;
        numberOfRounds = gameData.numberOfRounds;
        currentRoundIndex = gameData.currentRoundIndex;
        rounds = gameData.rounds;
    }

    /// <summary>
    /// A snapshot of the progress fields, serialized with BinaryFormatter. Every type it
    /// references, including the teams, turns and Round, must be serializable for Serialize to
    /// succeed.
    /// </summary>
    [Serializable]
    private class GameData {
        public GameData (FaceOffGame game) {
            isForceContinue = game.isForceContinue;
            teams = game.teams;
            type = game.type;
            state = game.state;
            currentTurn = game.currentTurn;
            completedTurns = game.completedTurns;
            numberOfRounds = game.numberOfRounds;
            currentRoundIndex = game.currentRoundIndex;
            rounds = game.rounds;
        }
        public bool isForceContinue;
        public List<FaceOffTeam> teams;
        public string type;
        public int state;
        public FaceOffTurn currentTurn;
        public List<FaceOffTurn> completedTurns;
        public int numberOfRounds;
        public int currentRoundIndex;
        public List<Round> rounds;
    }
}
