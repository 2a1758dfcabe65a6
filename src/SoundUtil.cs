/*
 * Plays randomly chosen audio clips by named category, with sound and commentary volumes taken
 * from the game's settings. LoadClips must run first: it reads the sounds text resource into a map
 * from category name to a JSON array of clip paths. Each play picks one path at random and loads
 * it from Resources under Audio. A single persistent instance is kept, found in the scene or
 * created hidden on demand.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class SoundUtil : MonoBehaviour {

    /// <summary>
    /// Filled only by LoadClips; looking up a category before that, or one the JSON lacks, throws
    /// KeyNotFoundException from the indexer.
    /// </summary>
    Dictionary<string, JSONArray> soundDictionary = new Dictionary<string, JSONArray>(); 

    static SoundUtil instance;

    public static SoundUtil Instance
    {
        get
        {
            // If instance hasn't been set yet, we grab it from the scene!
            // This will only happen the first time this reference is used.
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<SoundUtil>();

                if (instance == null)
                {
                    GameObject soundObject = new GameObject();
                    // A created instance is hidden and not saved with the scene.
                    soundObject.hideFlags = HideFlags.HideAndDontSave;
                    instance = soundObject.AddComponent<SoundUtil>();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        // Survives scene loads; a second copy arriving with a new scene destroys its own
        // GameObject, so the first copy stays the singleton.
        DontDestroyOnLoad(gameObject);

        // If another SoundUtil exists and it's not this one destroy it...
        // (this enforces our singleton pattern so there can only be one instance of SoundUtil)
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);
    }

    public void PlaySoundFile(AudioSource source, string soundCategory, float volume, float percentage)
    {
        // percentage is the chance to play: with 0.25, any roll above 0.25 skips, so about a
        // quarter of calls play; 1.0 always plays.
        if(UnityEngine.Random.Range(0f, 1f) > percentage)
        {
            return;
        }

        AudioClip clip = GetSoundClip(soundCategory);

        if (clip != null)
        {
            source.PlayOneShot(clip, volume);
        }
        else
        {
            UnityEngine.Debug.Log("sound == null");
        }
    }

    public void PlaySound(AudioSource source, string soundCategory, float volumeMod = 1)
    {
        // Example: a volume setting of 0.8 with volumeMod 0.5 plays at 0.4; a zero setting skips
        // playback.
        float volume = FaceOffGame.Instance.settings.SoundVolume * volumeMod;
        if (volume > 0f)
        {
            PlaySoundFile(source, soundCategory, volume, 1.0f);
        }
    }
    public void PlayCommentary(AudioSource source, string soundCategory)
    {
        float volume = FaceOffGame.Instance.settings.CommentaryVolume;
        float percentage = FaceOffGame.Instance.settings.CommentaryPercent;

        // Commentary needs both a non-zero volume and a non-zero chance.
        if (volume > 0f && percentage > 0)
        {
            PlaySoundFile(source, soundCategory, volume, percentage);
        }
    }

    public AudioClip GetSoundClip(string soundCategory)
    {
        JSONArray category = soundDictionary[soundCategory];
       
        if(category.Count == 0)
        {
            return null;
        }

        // The int overload excludes its maximum, so with three paths the index is 0, 1 or 2.
        string path = category[UnityEngine.Random.Range(0, category.Count)];
        path = "Audio/" + path;

        // Loaded from Resources on every call; null if no AudioClip exists at the path, which
        // PlaySoundFile logs.
        return UnityEngine.Resources.Load(path) as AudioClip;
    }

    public void LoadClips()
    {
        // Cleared first so reloading replaces the map; a category name repeated in the JSON makes
        // Add throw.
        soundDictionary.Clear();

        TextAsset txtAsset = UnityEngine.Resources.Load("sounds", typeof(TextAsset)) as TextAsset;

        JSONNode root = JSON.Parse(txtAsset.text);
        JSONArray categories = root["soundCategories"].AsArray;

        for (int i = 0; i < categories.Count; i++)
        {
            JSONNode category = categories[i];
            string catName = category["name"];
            JSONArray sounds = category["items"].AsArray;

            soundDictionary.Add(catName, sounds);
        }
    }
}
