/*
 * Holds the player's options and account flags, saved whole with BinaryFormatter to settings.sav
 * and read back by LoadFromDisk, which falls back to defaults when no file exists. Only the
 * LastPlayedTicks setter saves by itself; the other setters change memory until SaveToDisk runs.
 * Per-card-type played flags live in PlayerPrefs instead and are cached in a dictionary that
 * serialization skips.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class FaceOffSettings {
    public const float DEFAULT_SOUND_VOLUME = 1f;
    public const float DEFAULT_COMMENTARY_VOLUME = 1f;
    public const float DEFAULT_COMMENTARY_PERCENT = 1f;

    public const string PLAYER_PREF_PLAYED_PREFIX = "has_played_";
    private float soundVolume;
    private float commentaryVolume;
    private float commentaryPercent;
    private List<string> allowedCardTypes;
    private bool fullVersionPurchased;
    private long lastPlayedTicks;
    private bool socialLiked;
    private bool socialShared;
    private bool hasPlayed = false;
    /// <summary>
    /// Not serialized, so it is null after deserialization until LoadFromDisk recreates it;
    /// HasPlayedType and SetHasPlayedType both need it set.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, bool> hasPlayedType;

    public FaceOffSettings (float sound, float commentary, float commentaryPercent,
        List<string> cardTypes) {
        this.soundVolume = sound;
        this.commentaryVolume = commentary;
        this.commentaryPercent = commentaryPercent;
        this.allowedCardTypes = cardTypes;
        this.hasPlayedType = new Dictionary<string, bool>();
    }

    public float SoundVolume {
        get { return soundVolume; }
        set { soundVolume = value; }
    }

    public float CommentaryVolume {
        get { return commentaryVolume; }
        set { commentaryVolume = value; }
    }

    public float CommentaryPercent {
        get { return commentaryPercent; }
        set { commentaryPercent = value; }
    }

    public List<string> AllowedCardTypes {
        get { return allowedCardTypes; }
        set { allowedCardTypes = value; }
    }

    public bool FullVersionPurchased {
        get { return fullVersionPurchased; }
        set { fullVersionPurchased = value; }
    }

    public long LastPlayedTicks {
        get { return lastPlayedTicks; }
        // Every assignment writes the whole settings file, so any other field changed so far is
        // saved with it.
        set { lastPlayedTicks = value; SaveToDisk (); }
    }

    public bool SocialLiked {
        get { return socialLiked; }
        set { socialLiked = value; }
    }

    public bool SocialShared {
        get { return socialShared; }
        set { socialShared = value; }
    }

    public bool HasPlayed {
        get { return hasPlayed; }
        set { hasPlayed = value; }
    }

    public static FaceOffSettings CreateDefaultSettings (string gameType) {
        return new FaceOffSettings (DEFAULT_SOUND_VOLUME,
                                       DEFAULT_COMMENTARY_VOLUME,
                                       DEFAULT_COMMENTARY_PERCENT,
                                       GetDefaultAllowedCardTypes (gameType));
    }

    public void ResetAllowedCardTypes (string gameType) {
        allowedCardTypes = GetDefaultAllowedCardTypes (gameType);
    }

    /// <summary>
    /// The default list depends on whether the device is a tablet or a phone.
    /// </summary>
    public static List<string> GetDefaultAllowedCardTypes (string gameType) {
        List<string> cardTypes;
        if (DisplayUtil.IsTablet ()) {
            cardTypes = FaceOffCard.GetDefaultTabletTypes (gameType);
        } else {
            cardTypes = FaceOffCard.GetDefaultPhoneTypes (gameType);
        }
        return cardTypes;
    }

    public void SaveToDisk () {
        BinaryFormatter bf = new BinaryFormatter ();
        FileStream file = File.Create (Application.persistentDataPath + "/settings.sav");
        // Serializes every field except the played-type cache; File.Create replaces any earlier
        // file.
        bf.Serialize (file, this);
        file.Close ();
    }

    /// <summary>
    /// gameType only picks the default card types when no file exists; a loaded file keeps its own
    /// list.
    /// </summary>
    public static FaceOffSettings LoadFromDisk (string gameType) {
        if (File.Exists (Application.persistentDataPath + "/settings.sav")) {
            Debug.Log ("Found settings.  Loading from file.");
            BinaryFormatter bf = new BinaryFormatter ();
            FileStream file = File.Open (Application.persistentDataPath + "/settings.sav", FileMode.Open);
            FaceOffSettings settings = (FaceOffSettings) bf.Deserialize (file);
            settings.hasPlayedType = new Dictionary<string, bool>();
            file.Close ();
            return settings;
        } else {
            Debug.Log ("Did not find settings loading default");
            return CreateDefaultSettings (gameType);
        }
    }

    /// <summary>
    /// Reads PlayerPrefs once per card type and then answers from the cache. A stored 1 means
    /// played; any other value or a missing key means not played.
    /// </summary>
    public bool HasPlayedType (string cardType) {
        if (hasPlayedType.ContainsKey (cardType)) {
            return hasPlayedType[cardType];
        } else {
            bool hasPlayed = PlayerPrefs.GetInt (PLAYER_PREF_PLAYED_PREFIX + cardType, 0) == 1;
            hasPlayedType[cardType] = hasPlayed;
            return hasPlayed;
        }
    }

    /// <summary>
    /// Updates the cache and PlayerPrefs together, storing 1 or 0 under the prefixed key.
    /// </summary>
    public void SetHasPlayedType (string cardType, bool hasPlayed) {
        hasPlayedType[cardType] = hasPlayed;
        PlayerPrefs.SetInt (PLAYER_PREF_PLAYED_PREFIX + cardType, hasPlayed ? 1 : 0);
    }
}
