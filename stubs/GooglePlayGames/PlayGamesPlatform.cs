// Stand-in for the Google Play Games plug-in (not the real plug-in): sign-in is refused, so nothing is authenticated.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() { return Instance; }

        public bool IsAuthenticated() { return false; }
        public void ShowLeaderboardUI(string leaderboardId) { Engine.output.WriteLine("Leaderboard " + leaderboardId + " not shown: not signed in"); }
    }
}
