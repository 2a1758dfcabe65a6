// Stand-in for the Crashlytics crash-report service (Fabric). Each call is recorded with
// Player.Report("crashlytics", ...) instead of being sent.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            string text = string.Format("exception name={0} reason={1}", name, reason);
            if (!string.IsNullOrEmpty(stackTrace))
            {
                text += " stack=" + stackTrace;
            }
            Player.Report("crashlytics", text);
        }

        public static void Log(string message)
        {
            Player.Report("crashlytics", "log " + message);
        }

        public static void SetKeyValue(string key, string value)
        {
            Player.Report("crashlytics", string.Format("key {0}={1}", key, value));
        }
    }
}
