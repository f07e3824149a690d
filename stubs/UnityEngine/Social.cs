// Stand-in for the engine's Social API over the games service: sign-in always succeeds, reported
// achievement progress and scores are kept in memory for one run, and the "UIs" log that list.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement { }
    public interface ILocalUser { void Authenticate(Action<bool> callback); }
}

namespace UnityEngine
{
    public static class Social
    {
        private class User : ILocalUser
        {
            public void Authenticate(Action<bool> callback) { Debug.Log("Social: signed in"); callback(true); }
        }

        private static Dictionary<string, double> _progress = new Dictionary<string, double>();
        private static Dictionary<string, long> _scores = new Dictionary<string, long>();

        public static ILocalUser localUser { get; } = new User();

        internal static void Reset() { _progress.Clear(); _scores.Clear(); }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: progress " + achievementID + " " + progress);
            _progress[achievementID] = Math.Max(progress, _progress.TryGetValue(achievementID, out var p) ? p : 0);
            callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: score " + board + " " + score);
            _scores[board] = Math.Max(score, _scores.TryGetValue(board, out var s) ? s : 0);
            callback(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(_progress.Select(p => new GooglePlayGames.BasicApi.Achievement { Id = p.Key, IsUnlocked = p.Value >= 100 }).ToArray());
        }

        /// <summary>
        /// This stub only writes the reported progress to the log, whereas Unity opens the active
        /// platform's achievements UI.
        /// </summary>
        public static void ShowAchievementsUI()
        {
            Debug.Log("Achievements:" + string.Concat(_progress.Select(p => " " + p.Key + (p.Value >= 100 ? " unlocked" : " " + p.Value))));
        }

        /// <summary>
        /// This stub only logs the best score kept per board, whereas Unity opens the platform's
        /// leaderboard UI.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards:" + string.Concat(_scores.Select(s => " " + s.Key + " " + s.Value)));
        }
    }
}
