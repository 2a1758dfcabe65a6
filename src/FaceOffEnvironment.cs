/*
 * Reads app settings from the JSON resource named "environment". The first time any property is
 * read, LoadEnvironment finds the entry in the "environments" array whose "name" equals
 * CURRENT_ENVIRONMENT and caches it in a static field. Every property calls LoadEnvironment before
 * reading one key from that entry. Bool settings are read with SimpleJSON's AsBool, and the rest
 * are returned as strings.
 */
using UnityEngine;
using SimpleJSON;

public class FaceOffEnvironment
{
    public const string CURRENT_ENVIRONMENT = "prod";

    static JSONNode environment;

    static void LoadEnvironment()
    {
        // A found entry is cached, so later property reads skip loading and parsing the resource.
        if (environment != null)
        {
            return;
        }

        TextAsset envAsset = Resources.Load<TextAsset>("environment");

        JSONNode root = JSON.Parse(envAsset.text);

        JSONArray jsonArray = root["environments"].AsArray;

        //Find Current Environment
        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONNode jsonNode = jsonArray[i];

            string name = jsonNode["name"];

            // Entries are tested in array order, and the first whose name matches is kept.
            if (name == CURRENT_ENVIRONMENT)
            {
                environment = jsonNode;
                return;
            }
        }

        // When no entry matches, environment stays null, so each later property read loads and
        // searches the resource again.
        Debug.LogError(string.Format("No environments matched: {0}", CURRENT_ENVIRONMENT));
    }

    /// <summary>
    /// Each property below reads one key from the cached entry, and a property that is never read
    /// does not depend on its key being present.
    /// </summary>
    public static string WebserviceHost
    {
        get
        {
            LoadEnvironment();
            return environment["webservice_host"];
        }
    }

    public static string WebserviceAppKey
    {
        get
        {
            LoadEnvironment();
            return environment["webservice_app_key"];
        }
    }

    public static string WebserviceUser
    {
        get
        {
            LoadEnvironment();
            return environment["webservice_user"];
        }
    }

    public static string WebservicePassword
    {
        get
        {
            LoadEnvironment();
            return environment["webservice_password"];
        }
    }

    public static string SupportEmailAddress
    {
        get
        {
            LoadEnvironment();
            return environment["support_email_address"];
        }
    }

    public static bool IsBeta
    {
        get
        {
            LoadEnvironment();
            return environment["beta"].AsBool;
        }
    }

    public static bool IsDebug
    {
        get
        {
            LoadEnvironment();
            return environment["debug"].AsBool;
        }
    }

    public static string AppStoreLink
    {
        get
        {
            LoadEnvironment();
            return environment["android_app_store"];
        }
    }

    public static bool IsValidateLicense
    {
        get
        {
            LoadEnvironment();
            return environment["validate_license"].AsBool;
        }
    }

    public static string SocialLinkUrl
    {
        get
        {
            LoadEnvironment();
            return environment["social_link_url"];
        }
    }

    public static string SocialStaticImage
    {
        get
        {
            LoadEnvironment();
            return environment["social_static_image"];
        }
    }

    public static bool IsStandalone
    {
        get
        {
            LoadEnvironment();
            return environment["standalone"].AsBool;
        }
    }
}
