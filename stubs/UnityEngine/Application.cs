// Stand-in for Unity's Application, Screen, Debug and the inspector attributes (headless, for this project).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string s_streamingAssetsPath;

        public static int targetFrameRate = -1;

        /// <summary>Set by Quit; the host ends when it sees it.</summary>
        public static bool QuitRequested;

        /// <summary>From the setting GAME_PLATFORM (a RuntimePlatform name), default Android.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform l_platform;
                string l_setting = Environment.GetEnvironmentVariable("GAME_PLATFORM");
                return Enum.TryParse(l_setting, out l_platform) ? l_platform : RuntimePlatform.Android;
            }
        }

        /// <summary>Host-settable; default "StreamingAssets" next to the program.</summary>
        public static string streamingAssetsPath
        {
            get { return s_streamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
            set { s_streamingAssetsPath = value; }
        }

        /// <summary>
        /// Always a local network in this stub, whereas Unity reports the device's actual
        /// reachability, so a connection check always passes.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void OpenURL(string url) { Engine.Print("OpenURL " + url); }

        public static void Quit()
        {
            // Only prints and sets QuitRequested here; Unity's Quit ends the player.
            Engine.Print("Quit");
            QuitRequested = true;
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            QuitRequested = false;
            s_streamingAssetsPath = null;
        }
    }

    /// <summary>A 16:9 screen.</summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, whereas Unity reports the current screen or window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("Log: " + Text(message)); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Engine.Print("Warning: " + Text(message)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Engine.Print("Error: " + Text(message)); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
