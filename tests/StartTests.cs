/*
 * Checks that a new guest player lands on the main menu and, after one second of run time, sees
 * the server's starting gold and gems, has the intro flag set, and the session records no errors.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class StartTests
{
    readonly GameSession _game;

    public StartTests(GameSession game)
    {
        _game = game;
    }

    [Fact]
    public void NewPlayerReachesTheMainMenuWithTheServersMoney()
    {
        Assert.IsType<MainMenuSceneScript>(G.ActiveSceneObject);
        Assert.True(G.Auth.IsLogined(AuthType.Guest));
        _game.Run(1f);
        var top = Object.FindObjectOfType<TopMenuScript>();
        // Follows the named top-menu field to its child "Text", then reads that
        // NumberTextChanger's outputText.
        string Value(string field) => GameSession.Field<Text>(GameSession.Field<GameObject>(top, field).transform.Find("Text").GetComponent<NumberTextChanger>(), "outputText").text;
        Assert.Equal(GameServer.Config.StartGold.ToString(), Value("GoldValueObject"));
        Assert.Equal(GameServer.Config.StartGem.ToString(), Value("JewelValueObject"));
        // The -1 default keeps a missing key from passing as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("haveSeenIntro", -1));
        Assert.Empty(_game.Errors());
    }
}
