using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class RunTests
{
    readonly GameSession _game;

    public RunTests(GameSession game)
    {
        _game = game;
    }

    /// <summary>Taps the move button whose input reaches a safe block in the next row.</summary>
    void JumpToNextBlock(GameScene scene)
    {
        var player = scene.Controller.Player;
        var target = scene.Controller.Obstacle.GetNextObstacles(player.RowIndex + 1, false, true).First();
        var input = G.GameSettings.GetNeedInputType(target, player.RowIndex, player.ColumnIndex);
        string handler = input == G.GameSettings.InputLeft ? "OnMoveLeftButtonClick"
            : input == G.GameSettings.InputRight ? "OnMoveRightButtonClick"
            : input == G.GameSettings.InputCenterUp ? "OnMoveMiddleUpButtonClick" : "OnMoveMiddleButtonClick";
        int row = player.RowIndex;
        _game.Tap(handler);
        _game.RunUntil(() => player.RowIndex > row, 5f);
        _game.Run(0.5f);
    }

    [Fact]
    public void RunFromTheMainMenuToTheResultStoresTheRecordOnTheServer()
    {
        _game.CloseAllPopups();
        string loginId = G.PlayerDataInfo.LoginId;
        int goldBefore = int.Parse(_game.Server.Value(loginId, "gold"));
        int heartsBefore = int.Parse(_game.Server.Value(loginId, "heart"));
        int.TryParse(_game.Server.Value(loginId, "best_score_01"), out int bestBefore);

        _game.Tap("OnGameStartButtonClick 1");
        _game.Run(1f);
        _game.Tap("GameStart 1");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene.Controller.IsInitialized && scene.Controller.IsPlayingGame);
        Assert.Equal(heartsBefore - 1, int.Parse(_game.Server.Value(loginId, "heart")));

        var game = (GameScene)G.ActiveSceneObject;
        int hp = game.Controller.Player.Hp;
        for (int i = 0; i < 3; i++)
            JumpToNextBlock(game);
        Assert.Equal(3, game.Controller.Player.RowIndex);
        int distance = game.Controller.Player.Distance;
        Assert.True(distance > 0);

        // Left alone, the player loses HP until the run ends in the result scene.
        _game.RunUntil(() => G.ActiveSceneObject == null || !(G.ActiveSceneObject is GameScene), 150f);
        _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<GameEndSceneScript>() != null);
        Assert.True(hp > 0);
        _game.Run(3f);
        Assert.Equal(Math.Max(bestBefore, distance).ToString(), _game.Server.Value(loginId, "best_score_01"));
        Assert.True(int.Parse(_game.Server.Value(loginId, "gold")) >= goldBefore);

        _game.CloseAllPopups();
        _game.Tap("GotoMainScene");
        _game.RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript && _game.Logged("Login:: MainScene StartScene"));
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void ARandomBoxPickedUpInALongRunIsOpenedAtTheResult()
    {
        _game.CloseAllPopups();
        string loginId = G.PlayerDataInfo.LoginId;
        _game.Tap("OnGameStartButtonClick 1");
        _game.Run(1f);
        _game.Tap("GameStart 1");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene.Controller.IsInitialized && scene.Controller.IsPlayingGame);
        var game = (GameScene)G.ActiveSceneObject;
        // The first box shows up 20 to 35 rows into the run.
        for (int i = 0; i < 40 && (int)G.GamePlayData.RandomBox == 0; i++)
            JumpToNextBlock(game);
        Assert.Equal(1, (int)G.GamePlayData.RandomBox);

        _game.Tap("OnPauseButtonClick");
        _game.Run(0.5f);
        _game.Tap("OnExitButtonClick");
        _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<RandomBox>() != null
            && GameSession.Field<int>(UnityEngine.Object.FindObjectOfType<RandomBox>(), "lastItemID") > 0
            && GameSession.Field<GameObject>(UnityEngine.Object.FindObjectOfType<RandomBox>(), "blockObject").activeSelf);
        var box = UnityEngine.Object.FindObjectOfType<RandomBox>();
        var reward = RandomBoxData.Table[GameSession.Field<int>(box, "lastItemID")];
        // The reward lands on the server: money, or a time booster's start and end.
        string[] values = { "gold", "gem", "heart", "used_item_01", "used_item_02" };
        var before = values.Select(v => _game.Server.Value(loginId, v)).ToArray();
        _game.RunUntilTheRanking();
        var after = values.Select(v => _game.Server.Value(loginId, v)).ToArray();
        int slot = reward.Type == "Gold" ? 0 : reward.Type == "Jewelry" ? 1 : reward.Type == "Egg" ? 2 : reward.Type.StartsWith("Gold") ? 3 : 4;
        if (slot < 3)
            Assert.Equal(int.Parse(before[slot]) + GameSession.Field<int>(box, "lastCalcReward"), int.Parse(after[slot]));
        else
            Assert.NotEqual(before[slot], after[slot]);

        _game.CloseAllPopups();
        _game.Tap("GotoMainScene");
        _game.RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript && _game.Logged("Login:: MainScene StartScene"));
        _game.CloseAllPopups();
        Assert.Empty(_game.Errors());
    }
}
