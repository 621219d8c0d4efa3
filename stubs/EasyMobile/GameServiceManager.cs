// Stand-in for EasyMobile's GameServiceManager (headless, for this project): Init signs in a local
// user (Social.localUser) on the next frame; achievement progress is recorded and printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EasyMobile
{
    public static class GameServiceManager
    {
        public static event Action UserLoginSucceeded;
        public static event Action UserLoginFailed;

        static bool s_signedIn;
        static readonly Dictionary<string, double> s_achievements = new Dictionary<string, double>();

        static GameServiceManager()
        {
            Engine.Resetting += () => { UserLoginSucceeded = UserLoginFailed = null; s_signedIn = false; s_achievements.Clear(); };
        }

        public static bool IsInitialized() { return s_signedIn; }

        public static void Init()
        {
            Engine.Print("GameServices: sign in local user");
            NextFrame.Run(() => Social.localUser.Authenticate(p_success =>
            {
                s_signedIn = p_success;
                (p_success ? UserLoginSucceeded : UserLoginFailed)?.Invoke();
            }));
        }

        public static void SignOut()
        {
            Engine.Print("GameServices: sign out");
            s_signedIn = false;
        }

        public static void ReportAchievementProgress(string achievementName, double progress, Action<bool> callback = null)
        {
            if (s_signedIn) s_achievements[achievementName] = progress;
            Engine.Print("GameServices: achievement " + achievementName + " " + progress + "%" + (s_signedIn ? "" : " not reported, not signed in"));
            callback?.Invoke(s_signedIn);
        }

        /// <summary>
        /// Opens no screen in this stub and only prints the progress recorded in this run, whereas
        /// EasyMobile shows the platform's achievements UI.
        /// </summary>
        public static void ShowAchievementsUI()
        {
            Engine.Print("GameServices: achievements: " + (s_achievements.Count == 0 ? "none" :
                string.Join(", ", s_achievements.Select(a => a.Key + " " + a.Value + "%"))));
        }
    }
}
