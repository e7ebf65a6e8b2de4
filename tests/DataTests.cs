using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Game")]
public class DataTests
{
    readonly GameSession _game;

    public DataTests(GameSession game)
    {
        _game = game;
    }

    [Fact]
    public void EveryLanguagesTablesAndStringsLoad()
    {
        int language = ClientSettings.LanguageCode;
        try
        {
            for (int code = 1; code <= LocaleManager.LocaleCount; code++)
            {
                ClientSettings.LanguageCode = code;
                G.LoadLangDataTables(code, true);
                Assert.Equal(13, Character.Table.Values.Count(c => c.UpgradeHp.Length == c.MaxLevel));
                Assert.Equal(30, TreasureData.Table.Values.Count());
                Assert.Equal(4, EpisodeData.Table.Values.Count());
                Assert.NotEmpty(AchievementData.Table.Values.Concat<object>(InvenItem.Table.Values).Concat(TimeItemData.Table.Values));
                Assert.True(QuestManager.IsQuestExist);
                Assert.False(string.IsNullOrEmpty(GameStringManager.GetString(GameStringEnum.str_Ok)));
                Assert.False(string.IsNullOrEmpty(GameStringManager.GetNativeLanguageName(code)));
            }
        }
        finally
        {
            ClientSettings.LanguageCode = language;
            G.LoadLangDataTables(language, true);
        }
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void EachMapAndModeSetsUpARun()
    {
        _game.CloseAllPopups();
        int episode = G.PlayerDataInfo.SelectedEpisodeIndex;
        try
        {
            for (int map = 0; map < 4; map++)
            {
                for (int mode = 0; mode < 2; mode++)
                {
                    G.PlayerDataInfo.SelectedEpisodeIndex = map;
                    GameStartInfo.Set(mode);
                    SceneManager.LoadScene("GameScene");
                    _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene.Controller.IsInitialized && scene.Controller.IsPlayingGame);
                    var controller = ((GameScene)G.ActiveSceneObject).Controller;
                    Assert.Equal(10001 + map, G.GameStartInfo.MapId);
                    Assert.NotEmpty(controller.Obstacle.GetNextObstacles(controller.Player.RowIndex + 1, false, true));
                }
            }
        }
        finally
        {
            G.PlayerDataInfo.SelectedEpisodeIndex = episode;
            SceneManager.LoadScene("01_MainMenuScene");
            _game.RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript);
            _game.Run(2f);
        }
        Assert.Empty(_game.Errors());
    }
}
