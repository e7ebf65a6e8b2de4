using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The settings popup's switches, texts and mail, the language, the intro replay, the tutorial and the
/// developer scene, each from the main menu as a player reaches it.
/// </summary>
[Collection("Game")]
public class SettingsTests
{
    readonly GameSession _game;

    public SettingsTests(GameSession game)
    {
        _game = game;
    }

    static TextAnchor Knob(SettingsPopup settings, string toggle)
    {
        return GameSession.Field<RectTransform>(settings, toggle).Find("MoveBox").Find("ButtonGroup").GetComponent<GridLayoutGroup>().childAlignment;
    }

    static bool MenuMusicPlaying()
    {
        return SoundManager.IsSoundPlaying(SoundList.Sound_BGM_MainScene_01) || SoundManager.IsSoundPlaying(SoundList.Sound_BGM_MainScene_02);
    }

    [Fact]
    public void SettingsSwitchSoundMusicVibrationAndPushAndShowTermsPrivacyAndSupportMail()
    {
        _game.CloseAllPopups();
        _game.Run(1f);
        Assert.True(MenuMusicPlaying());
        _game.Tap("OpenSettings");
        var settings = _game.OpenPopup<SettingsPopup>();
        string[] toggles = { "effectSound", "backGroundMusic", "vibrate", "pushNotice" };
        Assert.All(toggles, t => Assert.Equal(TextAnchor.MiddleRight, Knob(settings, t)));

        for (int i = 0; i < 4; i++)
            _game.Tap("OnButtonClicked " + i);
        Assert.All(toggles, t => Assert.Equal(TextAnchor.MiddleLeft, Knob(settings, t)));
        Assert.All(new[] { "effectSound", "bgm", "vibrate", "pushNotice" }, key => Assert.Equal(0, PlayerPrefs.GetInt(key, 1)));
        Assert.True(_game.Logged("LiveOps.enableService(False)"));
        _game.Run(1f);
        Assert.False(MenuMusicPlaying());

        // With effect sounds off, opening the terms makes no sound.
        int speakers = Object.FindObjectsOfType<SoundManager.Speaker>().Length;
        _game.Tap("OnButtonClicked 9");
        Assert.Equal(speakers, Object.FindObjectsOfType<SoundManager.Speaker>().Length);
        var terms = _game.OpenPopup<TermsPopup>();
        var page = GameSession.Field<Text>(terms, "pageText");
        Assert.Contains("Terms of Use", GameSession.Field<Text>(terms, "bodyText").text);
        int pages = int.Parse(page.text.Split('/')[1]);
        Assert.True(pages > 1);
        Assert.Equal("1 / " + pages, page.text);
        _game.Tap("GoPrev");
        Assert.Equal("1 / " + pages, page.text);
        for (int i = 0; i < pages; i++)
            _game.Tap("GoNext");
        Assert.Equal(pages + " / " + pages, page.text);
        _game.Tap("GoPrev");
        Assert.Equal(pages - 1 + " / " + pages, page.text);
        _game.CloseAllPopups();

        _game.Tap("OpenSettings");
        _game.Tap("OnButtonClicked 8");
        Assert.Contains("Privacy Policy", GameSession.Field<Text>(_game.OpenPopup<TermsPopup>(), "bodyText").text);
        Input.PressKey(KeyCode.Escape);
        _game.Run(1f);
        _game.Tap("OnButtonClicked 14");
        Assert.True(_game.Logged("Application.OpenURL: mailto:cs@studio.example?subject=CS&body="));

        for (int i = 0; i < 4; i++)
            _game.Tap("OnButtonClicked " + i);
        Assert.True(ClientSettings.EffectSound && ClientSettings.BackGroundMusic && ClientSettings.Vibrate && ClientSettings.PushNotice);
        speakers = Object.FindObjectsOfType<SoundManager.Speaker>().Length;
        _game.Tap("OnButtonClicked 9");
        Assert.Equal(speakers + 1, Object.FindObjectsOfType<SoundManager.Speaker>().Length);
        _game.CloseAllPopups();
        _game.Run(1f);
        Assert.True(MenuMusicPlaying());
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void LanguageChosenInTheSettingsReloadsTheTablesAndTheTexts()
    {
        _game.CloseAllPopups();
        _game.Tap("OpenSettings");
        var settings = _game.OpenPopup<SettingsPopup>();
        var linked = GameSession.Field<Image>(settings, "facebookLogined").transform.GetChild(0).GetComponent<GameStringSetter>().TextObject;
        _game.Run(0.5f);
        Assert.Equal("Not linked", linked.text);

        // Closing the language popup without a choice keeps the language.
        _game.Tap("OnButtonClicked 4");
        Assert.NotNull(_game.OpenPopup<SelectLangPopup>());
        Input.PressKey(KeyCode.Escape);
        _game.Run(1f);
        Assert.Equal(2, ClientSettings.LanguageCode);

        _game.Tap("OnButtonClicked 4");
        _game.Tap("ChangeLang 1");
        _game.Run(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("languageSettings"));
        Assert.Equal("아리", Character.Table[1].Name);
        Assert.Equal("연결 안 됨", linked.text);

        _game.Tap("OnButtonClicked 4");
        _game.Tap("ChangeLang 2");
        _game.Run(0.5f);
        Assert.Equal("Ari", Character.Table[1].Name);
        Assert.Equal("Not linked", linked.text);
        _game.CloseAllPopups();
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void IntroReplayPlaysOverTheMainMenuAndTheBackKeyEndsIt()
    {
        _game.CloseAllPopups();
        var menuPopups = G.ActivePopupManager;
        var menu = G.ActiveSceneObject;
        _game.Tap("OpenSettings");
        _game.Tap("OnButtonClicked 15");
        _game.RunUntil(() => Object.FindObjectOfType<IntroRunning>() != null);
        Assert.True(G.IntroReplayManager.IsReplaying);
        Assert.Equal("01_MainMenuScene", SceneManager.GetActiveScene().name);
        Assert.Equal(2, SceneManager.sceneCount);

        // The back key skips the rest of the intro to the login title, which then returns.
        _game.Run(2f);
        Input.PressKey(KeyCode.Escape);
        _game.RunUntil(() => Object.FindObjectOfType<LoginScene>() != null, 5f);
        Assert.Null(Object.FindObjectOfType<IntroRunning>());
        _game.RunUntil(() => !G.IntroReplayManager.IsReplaying, 10f);
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.Same(menuPopups, G.ActivePopupManager);
        Assert.Same(menu, G.ActiveSceneObject);
        _game.Run(1f);
        Assert.True(MenuMusicPlaying());
        Assert.Equal(0, G.ActivePopupManager.NowOpendPopupCount);
        Assert.Empty(_game.Errors());
    }

    /// <summary>Taps the move button that the tutorial points at, once it shows its guide for the jump.</summary>
    void TapGuidedButton(PlayerController player, int jump)
    {
        const string Guide = "Tutorial: jump with ";
        _game.RunUntil(() => { lock (_game.Logs) return _game.Logs.Count(l => l.StartsWith(Guide)) > jump; }, 5f);
        string guide;
        lock (_game.Logs) guide = _game.Logs.Last(l => l.StartsWith(Guide)).Substring(Guide.Length);
        string handler = guide.EndsWith("(MoveLeftButton)") ? "OnMoveLeftButtonClick"
            : guide.EndsWith("(MoveRightButton)") ? "OnMoveRightButtonClick"
            : guide.EndsWith("(MoveCenterUpButton)") ? "OnMoveMiddleUpButtonClick" : "OnMoveMiddleButtonClick";
        int row = player.RowIndex;
        _game.Tap(handler);
        _game.RunUntil(() => player.RowIndex > row, 5f);
        _game.Run(0.3f);
    }

    [Fact]
    public void NewPlayersTutorialRunIsStoredOnTheServerAndTheSettingsReplayCanBeSkipped()
    {
        string loginId = G.PlayerDataInfo.LoginId;
        Assert.Equal(TutorialType.Start, G.PlayerDataInfo.TutorialState);
        _game.CloseAllPopups();
        _game.RunUntil(() => G.Tutorial != null && G.Tutorial.Finger.gameObject.activeSelf);
        Assert.True(G.Tutorial.Black.gameObject.activeSelf);

        _game.Tap("OnNextButtonClick");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene.Controller.IsInitialized && scene.Controller.IsPlayingGame);
        Assert.Equal(TutorialType.Start, G.TutorialState);
        Assert.Equal(1, G.GameStartInfo.GameMode);
        var player = ((GameScene)G.ActiveSceneObject).Controller.Player;
        int guides;
        lock (_game.Logs) guides = _game.Logs.Count(l => l.StartsWith("Tutorial: jump with "));
        int jumps = G.Tutorial.JumpCount;
        for (int i = 0; i < jumps; i++)
            TapGuidedButton(player, guides + i);
        _game.RunUntil(() => G.Tutorial == null, 5f);
        Assert.Equal(((int)TutorialType.HardReady).ToString(), _game.Server.Value(loginId, "tutorial_state"));

        // After the tutorial the run goes on as a normal one; leaving it shows the result.
        _game.LeaveRunToTheMainMenu();

        // The settings' replay: leaving it from the pause menu skips the tutorial for good.
        _game.Tap("OpenSettings");
        _game.Tap("ShowTutorial 0");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene.Controller.IsInitialized && scene.Controller.IsPlayingGame);
        Assert.Equal(TutorialType.ReplyHard, G.TutorialState);
        _game.Tap("OnPauseButtonClick");
        _game.Tap("OnExitButtonClick");
        _game.RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript);
        Assert.Null(G.Tutorial);
        Assert.Equal(((int)TutorialType.None).ToString(), _game.Server.Value(loginId, "tutorial_state"));
        _game.CloseAllPopups();
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void TestSceneStartsARunWithTheMapModeCharacterTreasureAndQuestChosen()
    {
        // The developer scene is loaded by its name from a run (of mode 0), as the Test build's pause menu does.
        _game.CloseAllPopups();
        _game.Tap("OnGameStartButtonClick 1");
        _game.Run(1f);
        _game.Tap("GameStart 0");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene.Controller.IsInitialized);
        SceneManager.LoadScene("TestScene");
        _game.RunUntil(() => G.ActiveSceneObject is TestScene);
        var test = (TestScene)G.ActiveSceneObject;

        // A map id that is not a number is put back.
        _game.Tap("MapIdText ten");
        Assert.Equal("10001", test.MapIdText.text);
        foreach (var line in new[] { "MapIdText 10002", "OnGameModeChange 1", "CharacterDropdown 2", "CharacerLevelDropdown 1",
            "TreasureDropdowns 0 5", "TresureLevelDropdowns 0 2", "TreasureDropdowns 1 10", "TresureLevelDropdowns 1 2", "QuestDropdown 1", "QuestStartCountText 7" })
            _game.Tap(line);
        _game.Tap("OnStartButtonClick");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene.Controller.IsInitialized && scene.Controller.IsPlayingGame);

        var start = G.GameStartInfo;
        Assert.Equal("1 1 1 3 2", string.Join(" ", start.EpisodeIndex, start.GameMode, G.GameSettings.GameMode, start.CharacterId, start.CharacterLevel));
        Assert.Equal("5:2 10:2", string.Join(" ", start.Treasures.Select(t => t.Id + ":" + t.Level)));
        Assert.Equal(7, start.Quest.Count);
        Assert.Equal(Character.Table[3].GetMaxHp(2), (int)((GameScene)G.ActiveSceneObject).Controller.Player.MaxHp);
        // Treasure 10 at level 2 (random boxes 6% more often) cuts the 35 rows between boxes to 32.
        var items = GameSession.Field<System.Collections.Generic.Dictionary<string, GameItem>>(((GameScene)G.ActiveSceneObject).Controller.Item, "_itemTemplateMap");
        Assert.Equal(32, items["RandomBox"].Data.ShowDistanceMax);

        _game.LeaveRunToTheMainMenu();
    }
}
