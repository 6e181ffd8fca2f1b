// Stand-in for the Unity engine's Social API (not the real engine): sign-in is refused, nothing is authenticated.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string id { get { return "0"; } }
            public void Authenticate(Action<bool> callback)
            {
                Engine.output.WriteLine("Sign-in refused");
                if (callback != null) callback(false);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        /// <summary>
        /// Every report fails at once through its callback in this stub; in Unity, Social passes
        /// the report on to the active social platform.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ShowAchievementsUI() { Engine.output.WriteLine("Achievements not shown: not signed in"); }
        public static void ShowLeaderboardUI() { Engine.output.WriteLine("Leaderboards not shown: not signed in"); }
    }
}
