// Stand-in for UnityEngine's Application, Debug and the platform enums (Unity engine), plain: the
// host sets the app's identity; logs go to the console and to Application.logMessageReceived;
// OpenURL records the url; Quit sends OnApplicationQuit once. AndroidJava* exist for the Android-only
// branch of the scripts and are never used off Android.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the host-set application identity, console logging and the platform enums. Each Debug
    /// call prints a prefixed line, then passes the same text to Application.RaiseLog. RaiseLog
    /// calls the logMessageReceived handlers and prints any exception they throw instead of passing
    /// it on.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static bool quitSent;

        /// <summary>
        /// Here productName, version, identifier and platform can be set and start from fixed
        /// defaults; in Unity they are read-only and come from the build.
        /// </summary>
        public static string productName { get; set; } = "Game";

        public static string version { get; set; } = "1.0";

        public static string identifier { get; set; } = "com.example.game";

        /// <summary>Unity's old name for identifier.</summary>
        public static string bundleIdentifier { get { return identifier; } set { identifier = value; } }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// Always true here; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>Stand-in extra: every url OpenURL was given, oldest first.</summary>
        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>
        /// Only records the url; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour, once; the host decides when to stop.</summary>
        public static void Quit()
        {
            if (!quitSent)
            {
                quitSent = true;
                EngineLoop.SendMessageToAll("OnApplicationQuit");
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null)
            {
                return;
            }
            try
            {
                handlers(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("[Error] logMessageReceived handler failed: " + e);
            }
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message)
        {
            Write(LogType.Log, message, string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new NotSupportedException("AndroidJavaObject is only available on Android.");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new NotSupportedException("AndroidJavaObject is only available on Android.");
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new NotSupportedException("AndroidJavaObject is only available on Android.");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
