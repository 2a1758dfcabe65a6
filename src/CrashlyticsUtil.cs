using UnityEngine.SceneManagement;
using Fabric.Crashlytics;

public class CrashlyticsUtil
{
    /// <summary>
    /// Tells the crash-report service which screen is open, so a crash report names it.
    /// </summary>
    public static void SetScene()
    {
        Crashlytics.SetKeyValue("scene", SceneManager.GetActiveScene().name);
    }
}
