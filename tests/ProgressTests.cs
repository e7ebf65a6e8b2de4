using System;
using System.Linq;
using GooglePlayGames;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The progress and social jobs of the main menu, played in the shared game.</summary>
[Collection("Game")]
public class ProgressTests
{
    readonly GameSession _game;

    public ProgressTests(GameSession game)
    {
        _game = game;
    }

    string LoginId { get { return G.PlayerDataInfo.LoginId; } }

    int ServerGems()
    {
        return int.Parse(_game.Server.Value(LoginId, "gem"));
    }

    static string Text(object script, string field)
    {
        return GameSession.Field<Text>(script, field).text;
    }

    static bool Active(object script, string field)
    {
        return GameSession.Field<GameObject>(script, field).activeSelf;
    }

    /// <summary>Whether the last open popup is that one (asking a blank popup for another script would grow one).</summary>
    static bool LastPopupIs(PopupListEnum popup)
    {
        var last = G.ActivePopupManager == null ? null : G.ActivePopupManager.GetLastOpenPopup();
        return last != null && last.name == popup.ToString();
    }

    /// <summary>A run from the main menu: the player jumps to the next safe block until the condition holds, then
    /// runs out of HP. Returns the server's achievements as they are once the result scene has stored the run's play
    /// logs (before a random box or anything else sends them).</summary>
    string PlayRun(Func<GameScene, bool> until)
    {
        _game.Tap("OnGameStartButtonClick 1");
        _game.Run(1f);
        _game.Tap("GameStart 1");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene s && s.Controller.IsInitialized && s.Controller.IsPlayingGame);
        string playLogs = _game.Server.Value(LoginId, "play_logs");
        var scene = (GameScene)G.ActiveSceneObject;
        while (!until(scene))
            _game.JumpToNextBlock(scene);
        _game.RunUntil(() => _game.Server.Value(LoginId, "play_logs") != playLogs, 200f);
        return _game.Server.Value(LoginId, "achivements");
    }

    /// <summary>The lines logged since the given count of log lines.</summary>
    string[] LogSince(int logCount)
    {
        lock (_game.Logs) return _game.Logs.Skip(logCount).ToArray();
    }

    /// <summary>The errors and exceptions logged since the given count of log lines.</summary>
    string[] ErrorsSince(int logCount)
    {
        return LogSince(logCount).Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray();
    }

    [Fact]
    public void ARunClearsTheQuestAndShowsInTheRankingsAndTheProfile()
    {
        int logCount = _game.Logs.Count;
        _game.CloseAllPopups();
        _game.Tap("OpenQuestPopup");
        var quest = _game.OpenPopup<QuestPopup>();
        Assert.Equal(QuestManager.QuestType.RecordGoal, QuestManager.CurrentQuestType);
        Assert.Equal("Run 4000 m in one game.", Text(quest, "explain"));
        Assert.False(Active(quest, "getRewardButton_On"));
        _game.CloseAllPopups();

        // The run's quest panel fills up; the result scene shows the accumulated ranking, then the quest box full.
        var achievements = PlayRun(scene => scene.GameQuest.Count >= 4000);
        // The run's achievements are stored with its record: achievement 16 counts the best run, up to its first goal.
        Assert.Equal(1000, JsonConvert.DeserializeObject<UserAchievements>(achievements).GetCount(16));
        _game.RunUntilTheRanking();
        int record = G.PlayerDataInfo.BestRecords[0];
        Assert.True(record >= 4000);
        var rankMine = GameSession.Field<RankPopupItem>(_game.OpenPopup<RankPopup>(), "myInfo");
        _game.RunUntil(() => Text(rankMine, "rankNumber") == "1");
        Assert.Equal(int.Parse(_game.Server.Value(LoginId, "accum_score_01")).ToString("N0"), Text(rankMine, "userPoint"));
        _game.CloseAllPopups();
        var questBox = GameSession.Field<QuestBox>(UnityEngine.Object.FindObjectOfType<GameEndSceneScript>(), "questObj");
        Assert.Equal("4000/4000", questBox.CountText.text);

        // Back in the menu the quest badge is on and the game offers the cleared quest's reward, once.
        _game.Tap("GotoMainScene");
        _game.RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript && LastPopupIs(PopupListEnum.Popup_IsOpenedNewSomething));
        _game.Run(0.5f);
        Assert.True(GameSession.Field<QuestNotiScript>(G.ActiveSceneObject, "QuestNoti").IsNotiActive);
        _game.Answer(1, 10f);
        quest = _game.OpenPopup<QuestPopup>();
        Assert.True(Active(quest, "getRewardButton_On"));
        int gems = ServerGems();
        _game.Tap("GetReward");
        _game.RunUntil(() => Text(quest, "questNumber") == "Quest - Ari (02/3)");
        // The quest's reward, doubled by chance with treasure 20.
        int reward = ServerGems() - gems;
        Assert.True(reward == 500 || (reward == 1000 && TreasureData.Table[20].CheckTreasureEquiped()));
        Assert.EndsWith(",2,0", _game.Server.Value(LoginId, "ch_01"));
        Assert.False(Active(quest, "getRewardButton_On"));
        _game.CloseAllPopups();

        // The other ranking tabs: world best records, friends (a login button without Facebook).
        _game.Tap("OpenRankingPopup");
        var ranking = _game.OpenPopup<RankPopup>();
        _game.Run(1f);
        _game.Tap("SetTabIndex 1");
        var mine = GameSession.Field<RankPopupItem>(ranking, "myInfo");
        _game.RunUntil(() => Text(mine, "userPoint") == record.ToString("N0"));
        Assert.Equal("1", Text(mine, "rankNumber"));
        _game.Tap("SetTabIndex 2");
        _game.Run(1f);
        Assert.True(Active(ranking, "fbLoginObj"));

        // The leaderboard button signs in to Google Play, which gets the best record.
        _game.Tap("OnGoogleLeaderboardButtonClick");
        _game.Answer(0, 10f);
        Assert.Contains(PlayGamesPlatform.ReportedScores, s => s.Key == GameRule.Data.ScoreLeaderboardIdGoogle && s.Value == record);
        Assert.Contains(LogSince(logCount), l => l.StartsWith("PlayGamesPlatform.ShowLeaderboardUI"));
        _game.CloseAllPopups();

        // The profile: the records of the play logs and a bar per game that shows its value when touched.
        _game.Tap("OpenUserInfo");
        var item = _game.OpenPopup<UserInfoPopup>().GetComponentInChildren<UserInfoItem>();
        _game.RunUntil(() => Text(item, "worldRankText") == "1");
        Assert.Equal(record.ToString("N0"), Text(item, "bestRecordText"));
        Assert.Equal("1", Text(_game.OpenPopup<UserInfoPopup>(), "questClearCount"));
        _game.Tap("OnPointerEnter UserInfoGraphTouch 9");
        Assert.Contains(item.GetComponentsInChildren<Text>(), t => t.text == record.ToString());
        _game.CloseAllPopups();

        SignOutInTheSettings(7, AuthType.Google);
        Assert.Empty(ErrorsSince(logCount));
    }

    /// <summary>Signs out of Google Play (button 7) or Facebook (button 6) from the settings, as it was before the test.</summary>
    void SignOutInTheSettings(int button, AuthType type)
    {
        _game.Tap("OpenSettings");
        _game.Tap("OnButtonClicked " + button);
        _game.Answer(1, 10f);
        _game.Answer(0, 10f);
        Assert.False(G.Auth.IsLogined(type));
        _game.CloseAllPopups();
    }

    [Fact]
    public void TheSocialLoginAchievementIsRewardedOnceAndReportedToGooglePlay()
    {
        int logCount = _game.Logs.Count;
        _game.CloseAllPopups();
        // Google Play is linked from the settings (button 7): a social login counts for achievement 1.
        _game.Tap("OpenSettings");
        _game.Tap("OnButtonClicked 7");
        _game.Answer(0, 10f);
        Assert.True(G.Auth.IsLogined(AuthType.Google));
        Assert.Contains("google:g", _game.Server.Value(LoginId, "social_list"));
        _game.CloseAllPopups();

        _game.Tap("ShowAchievementPopup");
        _game.Tap("OnGoogleAchievementButtonClick");
        Assert.Contains("PlayGamesPlatform.ShowAchievementsUI", LogSince(logCount));
        var item = _game.OpenPopup<AchievementPopup>().GetComponentInChildren<AchievementPopupItem>();
        Assert.Equal("1/1", Text(item, "gagueText"));
        Assert.Equal("50", Text(item, "rewardText"));

        int gems = ServerGems();
        _game.Tap("GetReward");
        // Taken: the item shows it complete, without its reward button.
        _game.RunUntil(() => Active(item, "completeText"));
        Assert.False(Active(item, "rewardButton"));
        Assert.Equal(gems + 50, ServerGems());
        Assert.Equal(100.0, PlayGamesPlatform.ReportedAchievements["achievement_01"]);
        _game.CloseAllPopups();

        SignOutInTheSettings(7, AuthType.Google);
        Assert.Empty(ErrorsSince(logCount));
    }

    [Fact]
    public void InvitingFacebookFriendsIsRewardedByMail()
    {
        int logCount = _game.Logs.Count;
        _game.CloseAllPopups();
        _game.Tap("OnButtonClicked");
        var popup = _game.OpenPopup<FriendInvitePopup>();
        Assert.False(GameSession.Field<Button>(popup, "inviteButton").gameObject.activeSelf);

        // The popup's Facebook login links Facebook to the guest's account on the server.
        _game.Tap("OnFacebookLoginButtonClicked");
        _game.Answer(0, 10f);
        Assert.True(GameSession.Field<Button>(popup, "inviteButton").gameObject.activeSelf);
        Assert.Contains("facebook:", _game.Server.Value(LoginId, "social_list"));

        // The ten friends who do not play yet reach the first goal (GameRule.FacebookFriendInviteCounts[0]).
        _game.Tap("OnInviteButtonClicked");
        _game.RunUntil(() => Text(popup, "inviteCount") == GameStringManager.GetString(GameStringEnum.str_InvitedFriends_Colon, "10"));
        Assert.True(GameSession.Field<Image[]>(popup, "checkMarks")[0].gameObject.activeSelf);
        string invites = _game.Server.Value(LoginId, "fb_invites");
        Assert.StartsWith("1,10,", invites);
        // Inviting again finds no one left to invite.
        _game.Tap("OnInviteButtonClicked");
        _game.Run(3f);
        Assert.Equal(invites, _game.Server.Value(LoginId, "fb_invites"));
        _game.CloseAllPopups();

        // The reward (GameRule.FacebookFriendInviteRewards[0]) is taken from the mailbox.
        _game.Tap("OpenMailBox");
        _game.RunUntil(() => LastPopupIs(PopupListEnum.Popup_NoticeAndMail));
        int row = G.PostList.FindIndex(p => p.Item.Type == ItemType.Gold && p.Item.Value == 10000);
        Assert.True(row >= 0);
        int gold = int.Parse(_game.Server.Value(LoginId, "gold"));
        _game.Tap("OnPointerClick ETCPopupItem " + row);
        _game.RunUntil(() => LastPopupIs(PopupListEnum.Popup_IsOpenedNewSomething));
        Assert.Equal(gold + 10000, int.Parse(_game.Server.Value(LoginId, "gold")));
        _game.CloseAllPopups();

        SignOutInTheSettings(6, AuthType.Facebook);
        Assert.Equal(string.Empty, _game.Server.Value(LoginId, "fb_id"));
        Assert.Empty(ErrorsSince(logCount));
    }
}
