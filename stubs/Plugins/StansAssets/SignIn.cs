// Stand-in for Stan's Assets' sign-in parts: Android Native's GooglePlayConnection / GooglePlayManager
// and IOS Native's GameCenterManager. Not the real plug-in: a plain .NET replacement written from the
// game's calls. Nothing goes to Google or Apple. The Google Play connection is the Play Games
// sign-in of the local player (see PlayGamesPlatform); Game Center signs in the same local player.
// Callbacks come on the next frame of the engine loop.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using SA.Common.Models;
using UnityEngine;
using UnityStubs.Plugins;

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public bool IsConnected { get { return PlayGamesPlatform.Instance.IsAuthenticated(); } }
}

public class GooglePlayResult : Result
{
    public GooglePlayResult(string error) : base(error == null ? null : new Error(1, error)) { Message = error ?? "Success"; }

    public string Message { get; private set; }
}

public class GPAchievement
{
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;

    /// <summary>The achievements the player has made progress in (those reported through Play Games).</summary>
    public List<GPAchievement> Achievements { get; private set; } = new List<GPAchievement>();

    public void LoadAchievements()
    {
        PluginLoop.NextFrame(() =>
        {
            bool connected = PlayGamesPlatform.Instance.IsAuthenticated();
            if (connected) Achievements = PlayGamesPlatform.ReportedAchievements.Select(p => new GPAchievement()).ToList();
            ActionAchievementsLoaded?.Invoke(new GooglePlayResult(connected ? null : "Not connected to Google Play."));
        });
    }
}

public class GK_Player
{
    internal GK_Player(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
}

public class GK_Score
{
}

public class GK_ScoreCollection
{
    public readonly Dictionary<int, GK_Score> AllTimeScores = new Dictionary<int, GK_Score>();
    public readonly Dictionary<int, GK_Score> TodayScores = new Dictionary<int, GK_Score>();
}

public class GK_Leaderboard
{
    public string Id { get; private set; }
    public GK_ScoreCollection SocsialCollection { get; } = new GK_ScoreCollection();
}

public class GK_LeaderboardResult : Result
{
    public GK_Leaderboard Leaderboard { get; private set; }
}

public static class GameCenterManager
{
    static GameCenterManager() { Engine.OnReset += () => Player = null; }

    public static event Action<Result> OnAuthFinished;
    public static event Action<GK_LeaderboardResult> OnLeadrboardInfoLoaded;

    /// <summary>The signed-in player, or null before Init has finished.</summary>
    public static GK_Player Player { get; private set; }

    /// <summary>Signs in the local player; OnAuthFinished follows on the next frame.</summary>
    public static void Init()
    {
        PluginLoop.NextFrame(() =>
        {
            Player = new GK_Player("G:" + LocalPlayer.Id);
            OnAuthFinished?.Invoke(new Result());
        });
    }
}
