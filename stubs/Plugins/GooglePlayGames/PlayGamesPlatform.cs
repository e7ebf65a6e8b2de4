// Stand-in for Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi). Not the
// real plug-in: a plain .NET replacement written from the game's calls. Nothing goes to Google.
// Authenticate signs in the one local player (see LocalPlayer); achievements and scores reported
// while signed in are kept in memory, readable through ReportedAchievements and ReportedScores.
// Callbacks come on the next frame of the engine loop; the UIs show nothing.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityStubs.Plugins;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform s_Instance;
        static readonly Dictionary<string, double> s_Achievements = new Dictionary<string, double>();
        static readonly List<KeyValuePair<string, long>> s_Scores = new List<KeyValuePair<string, long>>();

        bool m_Authenticated;

        PlayGamesPlatform() { }

        static PlayGamesPlatform()
        {
            Engine.OnReset += () =>
            {
                s_Instance = null;
                ClearReported();
            };
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { if (s_Instance == null) s_Instance = new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate() { return Instance; }

        /// <summary>Stand-in only (for tests): the achievements reported, by id, with their progress in percent.</summary>
        public static IReadOnlyDictionary<string, double> ReportedAchievements { get { return s_Achievements; } }

        /// <summary>Stand-in only (for tests): the scores reported, in order, as (leaderboard id, score).</summary>
        public static IReadOnlyList<KeyValuePair<string, long>> ReportedScores { get { return s_Scores; } }

        /// <summary>Stand-in only (for tests): forgets the reported achievements and scores.</summary>
        public static void ClearReported()
        {
            s_Achievements.Clear();
            s_Scores.Clear();
        }

        public void Authenticate(Action<bool> callback)
        {
            m_Authenticated = true;
            if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: signed in as " + GetUserId());
            PluginLoop.NextFrame(() => callback?.Invoke(true));
        }

        public bool IsAuthenticated() { return m_Authenticated; }

        public void SignOut() { m_Authenticated = false; }

        /// <summary>The player id while signed in ("g" and digits, as Play Games ids are), else "0".</summary>
        public string GetUserId() { return m_Authenticated ? "g" + LocalPlayer.Id : "0"; }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = m_Authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok) s_Achievements[achievementID] = Math.Max(progress, s_Achievements.TryGetValue(achievementID, out var was) ? was : 0.0);
            PluginLoop.NextFrame(() => callback?.Invoke(ok));
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = m_Authenticated && !string.IsNullOrEmpty(board);
            if (ok) s_Scores.Add(new KeyValuePair<string, long>(board, score));
            PluginLoop.NextFrame(() => callback?.Invoke(ok));
        }

        public void ShowAchievementsUI() { Debug.Log("PlayGamesPlatform.ShowAchievementsUI"); }

        public void ShowLeaderboardUI(string leaderboardId) { Debug.Log("PlayGamesPlatform.ShowLeaderboardUI " + leaderboardId); }
    }
}
