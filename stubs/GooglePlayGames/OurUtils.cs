// Stand-in for the Google Play Games plugin's (0.9.x) OurUtils logger, plain: debug lines go to Debug.Log when enabled.
namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static bool DebugLogEnabled { get; set; }

        public static void d(string message)
        {
            if (DebugLogEnabled)
            {
                UnityEngine.Debug.Log("[Play Games] " + message);
            }
        }
    }
}
