// Stand-in for the Android licence-verification service that the game's CheckLvlUtil asks.
// This stand-in always refuses: there is no licence server here, so every check is answered
// DontAllow(NOT_LICENSED) from a background thread about half a second later, as a server would.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Licensing
{
    public interface ILicenseCheckerCallback
    {
        void Allow(int reason);
        void DontAllow(int reason);
        void ApplicationError(int errorCode);
    }

    public static class LicensePolicy
    {
        public const int LICENSED = 0x0100;
        public const int NOT_LICENSED = 0x0231;
        public const int RETRY = 0x0123;
    }

    public class LicenseChecker
    {
        private readonly string packageName;
        private readonly string publicKey;

        public LicenseChecker(string packageName, string publicKey)
        {
            this.packageName = packageName;
            this.publicKey = publicKey;
        }

        public void CheckAccess(ILicenseCheckerCallback callback)
        {
            Player.Report("licence", string.Format("check package={0} key={1} chars; answer: not licensed",
                packageName, publicKey == null ? 0 : publicKey.Length));
            Task.Delay(500).ContinueWith(task =>
            {
                try
                {
                    callback.DontAllow(LicensePolicy.NOT_LICENSED);
                }
                catch (Exception e)
                {
                    Debug.LogError("LicenseChecker callback failed: " + e);
                }
            });
        }
    }
}
