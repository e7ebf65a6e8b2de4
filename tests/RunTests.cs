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
            _game.JumpToNextBlock(game);
        Assert.Equal(3, game.Controller.Player.RowIndex);
        int distance = game.Controller.Player.Distance;
        Assert.True(distance > 0);

        // A move to a column of the next row that holds no block falls into the lake and costs the
        // map's lake damage; out of it the player is back on the block it left, without the distance of the miss.
        var player = game.Controller.Player;
        var next = game.Controller.Obstacle.GetNextObstacles(player.RowIndex + 1, false);
        Assert.Equal(player.RowIndex + 1, next[0].RowIndex);
        int offset = new[] { -1, 0, 1 }.First(d => next.All(o => o.ColumnIndex != player.ColumnIndex + d));
        int drownings = G.GamePlayData.DrowningCount;
        hp = player.Hp;
        _game.Tap(offset < 0 ? "OnMoveLeftButtonClick" : offset > 0 ? "OnMoveRightButtonClick" : "OnMoveMiddleButtonClick");
        _game.RunUntil(() => G.GamePlayData.DrowningCount == drownings + 1, 5f);
        Assert.True(hp - player.Hp >= game.Controller.Map.LakeDamage);
        Assert.Equal(4, player.RowIndex);
        Assert.False(game.Controller.IsInputEnable);
        _game.RunUntil(() => game.Controller.IsInputEnable, 10f);
        Assert.Equal(3, player.RowIndex);
        Assert.Equal(distance, player.Distance);

        // The back key pauses the run; resumed, it counts down and goes on: the player jumps again.
        _game.Tap("Escape");
        _game.RunUntil(() => game.GamePauseDialog.gameObject.activeSelf, 5f);
        Assert.Equal(0f, Time.timeScale);
        _game.Tap("OnResumeButtonClick");
        Assert.False(game.GamePauseDialog.gameObject.activeSelf);
        _game.RunUntil(() => Time.timeScale == 1f, 10f);
        _game.JumpToNextBlock(game);
        Assert.Equal(4, player.RowIndex);
        distance = player.Distance;

        // Restarted from the pause menu: the run's record is kept and a new run starts for a heart,
        // until no heart is left; then the restart asks to go to the egg shop, and "no" keeps the run paused.
        for (int hearts = heartsBefore - 2; hearts >= 0; hearts--)
        {
            _game.Tap("OnPauseButtonClick");
            _game.Tap("OnRestartButtonClick");
            _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene != game && scene.Controller.IsInitialized && scene.Controller.IsPlayingGame);
            Assert.Equal(hearts, int.Parse(_game.Server.Value(loginId, "heart")));
            game = (GameScene)G.ActiveSceneObject;
            Assert.Equal(0, game.Controller.Player.RowIndex);
        }
        _game.Tap("OnPauseButtonClick");
        _game.Tap("OnRestartButtonClick");
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_NotEnoughEgg_AskGotoShop), _game.Answer(2, 10f));
        Assert.True(game.GamePauseDialog.gameObject.activeSelf);
        _game.Tap("OnResumeButtonClick");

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

        // With no heart left, starting a run asks to go to the egg shop; "yes" opens it, where three eggs cost 30 jewels.
        _game.Run(3f);
        _game.CloseAllPopups();
        int jewels = int.Parse(_game.Server.Value(loginId, "gem"));
        _game.Tap("OnGameStartButtonClick 1");
        _game.Run(1f);
        _game.Tap("GameStart 1");
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_NotEnoughEgg_AskGotoShop), _game.Answer(1, 10f));
        Assert.Equal("Popup_EggShop", G.ActivePopupManager.GetLastOpenPopup().name);
        _game.Tap("OnBuy#3");
        _game.Answer(1, 10f);
        _game.Answer(0, 10f);
        Assert.Equal(3, int.Parse(_game.Server.Value(loginId, "heart")));
        Assert.Equal(jewels - 30, int.Parse(_game.Server.Value(loginId, "gem")));
        _game.CloseAllPopups();
        Assert.Empty(_game.Errors());
    }
}
