using UnityEngine;
using Licensing;

/// <summary>
/// Asks the Google Play licence service whether this install may be played. The answer arrives on
/// the service's thread, so it is kept here and acted on in Update, on the main thread.
/// </summary>
public class CheckLvlUtil : MonoBehaviour, ILicenseCheckerCallback
{
    private const string PACKAGE_NAME = "com.cyredor.faceoff";

    private const int RESPONSE_NONE = 0;
    private const int RESPONSE_ALLOWED = 1;
    private const int RESPONSE_DENIED = 2;

    /// <summary>
    /// The app's licensing public key from the store console, set with the build.
    /// </summary>
    public string publicKey = string.Empty;
    public GameInterface gameInterface;

    private LicenseChecker licenseChecker;
    private volatile int response = RESPONSE_NONE;

    public void CheckLicense()
    {
        InitCheck();
    }

    /// <summary>
    /// Sends one request; Retry on the access denied screen calls this again.
    /// </summary>
    public void InitCheck()
    {
        if (licenseChecker == null)
        {
            licenseChecker = new LicenseChecker(PACKAGE_NAME, publicKey);
        }
        Debug.Log("CheckLvlUtil: checking licence");
        response = RESPONSE_NONE;
        licenseChecker.CheckAccess(this);
    }

    public void Allow(int reason)
    {
        response = RESPONSE_ALLOWED;
    }

    public void DontAllow(int reason)
    {
        Debug.Log("CheckLvlUtil: not allowed, reason: " + reason);
        response = RESPONSE_DENIED;
    }

    public void ApplicationError(int errorCode)
    {
        Debug.Log("CheckLvlUtil: application error: " + errorCode);
        response = RESPONSE_DENIED;
    }

    void Update()
    {
        if (response == RESPONSE_ALLOWED)
        {
            response = RESPONSE_NONE;
            FaceOffGame.Instance.SetLicenseValidated(true);
            gameInterface.EnableStart();
        }
        else if (response == RESPONSE_DENIED)
        {
            response = RESPONSE_NONE;
            gameInterface.DenyAccess();
        }
    }
}
