using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu's economy: shops, coupon, characters and episodes, treasures, free boxes and gifts,
/// boosters. Each test taps the game's handlers from the main menu and reads what the player sees and
/// what the server stand-in holds.
/// </summary>
[Collection("Game")]
public class EconomyTests
{
    readonly GameSession _game;

    public EconomyTests(GameSession game)
    {
        _game = game;
        // In the main menu, its start done, with no popup open.
        _game.RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript && !SceneLoadingObj.GetLoadingObj().IsShowing);
        _game.Run(3f);
        _game.CloseAllPopups();
    }

    int ServerValue(string name)
    {
        return int.Parse(_game.Server.Value(G.PlayerDataInfo.LoginId, name));
    }

    /// <summary>The top menu's gold, jewels or eggs as shown.</summary>
    string TopMenu(string valueObject)
    {
        var top = Object.FindObjectOfType<TopMenuScript>();
        var changer = GameSession.Field<GameObject>(top, valueObject).transform.Find("Text").GetComponent<NumberTextChanger>();
        return GameSession.Field<Text>(changer, "outputText").text;
    }

    /// <summary>The script of the last open popup, or null (without growing one on a placeholder).</summary>
    static T Popup<T>() where T : Component
    {
        var popup = G.ActivePopupManager.GetLastOpenPopup();
        return popup == null ? null : popup.GetComponents<T>().FirstOrDefault();
    }

    /// <summary>Buys the largest jewel pack in the main menu's shop with the billing stand-in set paid.</summary>
    void BuyJewels()
    {
        GoogleIAB.TestSetPaid(true);
        _game.Tap("OnBuy#6");
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_SuccBuy), _game.Answer(0));
        GoogleIAB.TestSetPaid(false);
    }

    /// <summary>Buys jewels, then gold for jewels in the main menu's shop, until the player has that much.</summary>
    void HaveMoney(int gold, int jewels)
    {
        while (ServerValue("gem") < jewels + (ServerValue("gold") < gold ? 200 : 0))
            BuyJewels();
        while (ServerValue("gold") < gold)
        {
            _game.Tap("OnBuy#11");
            _game.Answer(1);
            _game.Answer(0);
        }
    }

    [Fact]
    public void ShopSellsJewelsOnlyWhenPaidAndGoldAndEggsForJewels()
    {
        int jewels = ServerValue("gem");

        // The store answers unpaid: the purchase fails and no jewels arrive.
        _game.Tap("OnBuy#2");
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_FailBuy), _game.Answer(0));
        Assert.Equal(jewels, ServerValue("gem"));

        // Paid, the 55000 pack brings its 4000 + 1000 jewels.
        BuyJewels();
        jewels += 5000;
        Assert.Equal(jewels, ServerValue("gem"));
        _game.Run(2f);
        Assert.Equal(jewels.ToString(), TopMenu("JewelValueObject"));

        // 1000 gold for 10 jewels, 3 eggs for 30 jewels.
        int gold = ServerValue("gold"), hearts = ServerValue("heart");
        _game.Tap("OnBuy#8");
        Assert.Equal("Buy 1000 gold for 10 jewels?", _game.Answer(1));
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_SuccBuy), _game.Answer(0));
        _game.Tap("OnBuy#15");
        _game.Answer(1);
        _game.Answer(0);
        Assert.Equal(gold + 1000, ServerValue("gold"));
        Assert.Equal(hearts + 3, ServerValue("heart"));
        Assert.Equal(jewels - 40, ServerValue("gem"));
        _game.Run(2f);
        Assert.Equal((gold + 1000).ToString(), TopMenu("GoldValueObject"));

        // A rewarded video for 500 gold: the ad stand-in reports it watched.
        _game.Tap("OnBuy#7");
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_VideoRewardSent), _game.Answer(0));
        Assert.Equal(gold + 1500, ServerValue("gold"));
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void CouponAnswersAreShown()
    {
        _game.Tap("OpenSettings");
        _game.Run(1f);
        _game.Tap("OnButtonClicked 11");
        _game.Run(1f);
        Assert.NotNull(Popup<CouponPopup>());

        // An empty field is refused before anything is sent.
        _game.Tap("OnOkButtonClick");
        Assert.Equal("Enter the coupon code.", _game.Answer(0));
        _game.Tap("type NOSUCHCODE");
        _game.Tap("OnOkButtonClick");
        Assert.Equal("Wrong coupon number.", _game.Answer(0));
        _game.Tap("type WELCOME");
        _game.Tap("OnOkButtonClick");
        Assert.Equal("Coupon used. Check your mailbox.", _game.Answer(0));
        Assert.Null(Popup<CouponPopup>());

        // The server keeps the code as used by this account.
        _game.Tap("OnButtonClicked 11");
        _game.Run(1f);
        _game.Tap("type WELCOME");
        _game.Tap("OnOkButtonClick");
        Assert.Equal("This coupon was already used.", _game.Answer(0));
        _game.CloseAllPopups();
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void CharactersAndEpisodesAreBoughtUpgradedAndSelected()
    {
        HaveMoney(1000 + 7000, 150 + 60 + 70 + 80);
        int gold = ServerValue("gold"), jewels = ServerValue("gem");

        // The first character, upgraded from level 1 to 2 for the table's 1000 gold.
        _game.Tap("OnCharClicked 1");
        _game.Run(1f);
        var info = Popup<CharInfoPopup>();
        Assert.Equal("Lv. 1", GameSession.Field<Text>(info, "charLevel").text);
        Assert.Equal("1,000", GameSession.Field<Text>(info, "levelUpGold").text);
        _game.Tap("OnButtonDown 0");
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_AskLevelUp), _game.Answer(1));
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_LevelUpSucc), _game.Answer(0));
        Assert.Equal("Lv. 2", GameSession.Field<Text>(info, "charLevel").text);
        Assert.Equal("105", GameSession.Field<Text>(info, "charHPText").text);
        Assert.Equal(gold - 1000, ServerValue("gold"));
        Assert.StartsWith("2,", _game.Server.Value(G.PlayerDataInfo.LoginId, "ch_01"));
        _game.CloseAllPopups();

        // The first episode card's second portrait shows its character.
        _game.Tap("OpenEpisodePopup");
        _game.Run(1f);
        _game.Tap("OnPointerClick checkChar 1");
        _game.Run(1f);
        Assert.Equal(Character.Table[EpisodeData.Table[1].CharacterId[1]].Name, GameSession.Field<Text>(Popup<CharInfoPopup>(), "charName").text);
        _game.Tap("Escape");
        _game.Run(1f);

        // Episode 2 bought with jewels.
        _game.Tap("EpisodeOpenButtonClicked#2");
        Assert.Equal("Buy episode 2?", _game.Answer(1));
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_SuccBuy), _game.Answer(0));
        _game.Answer(0);
        Assert.Equal(jewels - 150, ServerValue("gem"));
        _game.CloseAllPopups();

        // The other characters of episode 1 bought with jewels.
        for (int id = 2; id <= 4; id++)
        {
            _game.Tap("OnCharClicked " + id);
            _game.Run(1f);
            _game.Tap("OnButtonDown 1");
            _game.Answer(1);
            _game.Run(1f);
            _game.CloseAllPopups();
            Assert.StartsWith("1,", _game.Server.Value(G.PlayerDataInfo.LoginId, "ch_0" + id));
        }
        Assert.Equal(jewels - 150 - 60 - 70 - 80, ServerValue("gem"));

        // Episode 2 open and every episode-1 character owned: the fifth character opens for gold.
        _game.RunUntil(() => _game.Server.Value(G.PlayerDataInfo.LoginId, "ch_05").StartsWith("0,"));
        _game.Run(2f);
        _game.CloseAllPopups();
        gold = ServerValue("gold");
        _game.Tap("OnCharClicked 5");
        _game.Run(1f);
        _game.Tap("OnButtonDown 2");
        _game.Answer(1);
        _game.Run(1f);
        Assert.Equal(gold - 7000, ServerValue("gold"));
        Assert.StartsWith("1,", _game.Server.Value(G.PlayerDataInfo.LoginId, "ch_05"));

        // Selected: the server keeps the choice.
        _game.Tap("OnButtonDown 3");
        _game.Run(1f);
        Assert.Equal("5", _game.Server.Value(G.PlayerDataInfo.LoginId, "sel_char_id"));
        _game.CloseAllPopups();
        _game.Tap("OpenEpisodePopup");
        _game.Run(1f);
        _game.Tap("EpisodeSelectButtonClicked#2");
        _game.Run(1f);
        Assert.Equal("1", _game.Server.Value(G.PlayerDataInfo.LoginId, "ep_index"));
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void TreasuresAreDrawnShownAndEquipped()
    {
        var screen = Object.FindObjectOfType<TreasureScreenScript>();
        var ticket = Object.FindObjectOfType<FreeGachaTicketController>();
        string loginId = G.PlayerDataInfo.LoginId;

        // A new account's treasure ticket opens one box without jewels.
        Assert.Equal(1, _game.Server.ItemCount(loginId, 8));
        Assert.True(GameSession.Field<Button>(ticket, "ticketButton").gameObject.activeSelf);
        int jewels = ServerValue("gem");
        _game.Tap("OnGachaPopupOn 0");
        _game.Run(3f);
        _game.Tap("Close");
        _game.Run(1f);
        Assert.Equal(0, _game.Server.ItemCount(loginId, 8));
        Assert.Equal(jewels, ServerValue("gem"));
        Assert.False(GameSession.Field<Button>(ticket, "ticketButton").gameObject.activeSelf);

        HaveMoney(0, 130);
        jewels = ServerValue("gem");

        // Five boxes for 130 jewels, opened one after another.
        UnityEngine.Random.InitState(7);
        _game.Tap("OnGachaPopupOn 1");
        Assert.Equal("Open the box for 130 jewels?", _game.Answer(1));
        var box = Object.FindObjectOfType<OpenGachaObject>();
        for (int i = 0; i < 4; i++)
        {
            _game.Run(3f);
            _game.Tap("NextGacha");
        }
        _game.Run(3f);
        Assert.Equal("×0", GameSession.Field<Text>(box, "treasureCounter").text);
        _game.Tap("Close");
        _game.Run(1f);
        Assert.Equal(jewels - 130, ServerValue("gem"));
        var levels = _game.Server.Value(G.PlayerDataInfo.LoginId, "treasures").Split(',');
        int owned = levels.Count(l => l != "-1");
        Assert.Equal(string.Format("({0:D2}/30)", owned), GameSession.Field<Text>(screen, "treasureListTitleText").text);

        // One of them: its information, then equipped in the second slot.
        int id = GameSession.Field<D_Int32[]>(box, "treasureIds").Select(t => (int)t).First(TreasureData.IsCanEquip);
        _game.Tap("OnTreasureItemClicked " + id);
        _game.Tap("SelectObjectButtonClicked 0");
        _game.Run(1f);
        var info = Popup<TreasureInfoPopup>();
        Assert.Equal(TreasureData.Table[id].Name, GameSession.Field<Text>(info, "title").text);
        Assert.Equal(TreasureData.Table[id].FullExplainString(true, -1), GameSession.Field<Text>(info, "explain").text);
        _game.CloseAllPopups();
        _game.Tap("OnTreasureItemClicked " + id);
        _game.Tap("SelectObjectButtonClicked 1");
        _game.Run(1f);
        _game.Tap("OnEquipSlotClicked 1");
        _game.Run(2f);
        Assert.Equal(id.ToString(), _game.Server.Value(G.PlayerDataInfo.LoginId, "sel_treasures").Split(',')[1]);
        Assert.Null(G.ActivePopupManager.GetLastOpenPopup());
        Assert.Empty(_game.Errors());
    }

    /// <summary>The number a result-screen label counted up to.</summary>
    static string Counted(Text label)
    {
        return GameSession.Field<Text>(label.GetComponent<NumberTextChanger>(), "outputText").text;
    }

    [Fact]
    public void FreeBoxBoostersAndBoughtBoostersWorkInARunThatEndsWithTheRoulette()
    {
        string loginId = G.PlayerDataInfo.LoginId;
        var freeBox = Object.FindObjectOfType<FreeRandomBoxController>();
        var box = GameSession.Field<RandomBox>(freeBox, "randomBoxObj");
        Assert.True(freeBox.IsCanOpenBox);

        // The free box holds five rewards; with this seed: gold x2 and EXP x2 for 60 minutes, 5 jewels,
        // 1000 and 500 gold. Each is sent to the server when the player touches it.
        int gold = ServerValue("gold"), jewels = ServerValue("gem");
        int shown = _game.Logs.Count(l => l.StartsWith("RandomBox Item : "));
        UnityEngine.Random.InitState(4);
        _game.Tap("OpenBox");
        var items = new System.Collections.Generic.List<int>();
        for (int i = 1; i <= 5; i++)
        {
            _game.RunUntil(() => _game.Logs.Count(l => l.StartsWith("RandomBox Item : ")) >= shown + i);
            int item = GameSession.Field<int>(box, "lastItemID"), reward = GameSession.Field<int>(box, "lastCalcReward");
            items.Add(item);
            if (item <= 2) gold += reward;
            if (item == 3) jewels += reward;
            _game.Tap("blockObjTouched");
            _game.Run(1f);
        }
        Assert.Equal(new[] { 6, 8, 3, 2, 1 }, items);
        Assert.Equal(gold, ServerValue("gold"));
        Assert.Equal(jewels, ServerValue("gem"));
        _game.Run(1f);
        Assert.False(freeBox.IsCanOpenBox);
        Assert.StartsWith("9:59:", GameSession.Field<Text>(freeBox, "countText").text);

        // The boosters run from now for an hour, kept on the server as start and end; the buff box shows them.
        foreach (var booster in new[] { "used_item_01", "used_item_02" })
        {
            var times = _game.Server.Value(loginId, booster).Split(',').Select(t => System.DateTime.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(System.TimeSpan.FromHours(1), times[1] - times[0]);
        }
        _game.Tap("ItemClicked 0");
        _game.Run(1f);
        var info = Popup<TimeItemInfoPopup>();
        Assert.Equal(string.Format(TimeItemData.Table[4].Name, 59), GameSession.Field<Text>(info, "title").text);
        Assert.StartsWith(string.Format(TimeItemData.Table[4].Explain, 59) + "\n\n0:59:", GameSession.Field<Text>(info, "explain").text);
        _game.CloseAllPopups();

        // Three eggs for a restart; HP booster, fast start and continue bought before a run.
        HaveMoney(500 + 1000 + 1500, 30);
        _game.Tap("OnBuy#15");
        _game.Answer(1);
        _game.Answer(0);
        gold = ServerValue("gold");
        _game.Tap("OnGameStartButtonClick 1");
        _game.Run(1f);
        for (int i = 0; i < 3; i++)
        {
            _game.Tap("OnBoostItemClicked " + i);
            _game.Tap("OnBuyButtonClicked");
            _game.Run(1f);
            Assert.Equal(1, _game.Server.ItemCount(loginId, 11 + i));
        }
        Assert.Equal(gold - 3000, ServerValue("gold"));

        // The roulette gauge filled by earlier runs.
        G.PlayerDataInfo.JackpotValue = 100;
        int starts = _game.Logs.Count(l => l.StartsWith("GameInit:: Start Game"));
        _game.Tap("GameStart 1");
        _game.RunUntil(() => _game.Logs.Count(l => l.StartsWith("GameInit:: Start Game")) > starts);
        var run = (GameScene)G.ActiveSceneObject;
        var player = run.Controller.Player;

        // The HP booster is used at the start; the fast start is offered, and turned down the offer
        // closes at once (it would wait five seconds) and the booster is kept.
        Assert.Equal(0, _game.Server.ItemCount(loginId, 11));
        Assert.Equal(GameRule.Data.GameHpItemBonus, GameSession.Field<float>(player, "_additionalHp"));
        _game.RunUntil(() => run.GameAdvantageDialog.gameObject.activeInHierarchy);
        _game.Tap("OnExitButtonClick");
        _game.RunUntil(() => !run.GameAdvantageDialog.gameObject.activeInHierarchy, 1f);
        _game.RunUntil(() => run.Controller.IsPlayingGame);

        // Restarted from the pause menu, the run offers it again, and it is taken.
        _game.Tap("OnPauseButtonClick");
        _game.Tap("OnRestartButtonClick");
        _game.RunUntil(() => G.ActiveSceneObject is GameScene scene && scene != run && scene.GameAdvantageDialog.gameObject.activeInHierarchy);
        Assert.Equal(1, _game.Server.ItemCount(loginId, 12));
        run = (GameScene)G.ActiveSceneObject;
        player = run.Controller.Player;
        _game.Tap("OnContinueButtonClick");
        _game.RunUntil(() => player.Distance >= G.GameStartInfo.Character.FastStartPoint, 30f);

        // At the end the continue is offered and taken: the run goes on.
        _game.RunUntil(() => run.GameEndDialog.gameObject.activeInHierarchy, 200f);
        _game.Tap("OnContinueButtonClick");
        _game.RunUntil(() => player.Hp > 0 && !run.Controller.IsGameEnd);
        _game.RunUntilTheRanking();
        Assert.Equal(0, _game.Server.ItemCount(loginId, 12));
        Assert.Equal(0, _game.Server.ItemCount(loginId, 13));

        // The result, after the ranking and any level-up: the gold booster doubles the run's gold.
        _game.Tap("Escape");
        _game.Run(1f);
        var result = Object.FindObjectOfType<GameEndSceneScript>();
        var levelUp = GameSession.Field<GameObject>(result, "LevelUpPopupObject");
        while (Popup<NewSomethingPopup>() == null)
        {
            _game.RunUntil(() => levelUp.activeSelf || Popup<NewSomethingPopup>() != null);
            if (levelUp.activeSelf)
            {
                _game.Tap("Close");
                _game.Run(1f);
            }
        }
        int runGold = 2 * G.GameEndDataInfo.Gold;
        Assert.True(GameSession.Field<Image>(result, "goldBonusObj").gameObject.activeSelf);
        _game.RunUntil(() => Counted(GameSession.Field<Text>(result, "goldText")) == runGold.ToString("N0"), 2f);
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_RouletteGaugeIsFull_SpinIt), _game.Answer(0));

        // The roulette multiplies the run's gold by one of the table's rewards.
        gold = ServerValue("gold");
        _game.Tap("OpenJackpotPopup");
        _game.Run(1f);
        var roulette = Popup<RoulettePopupScript>();
        _game.Tap("TurnRouletteButton");
        _game.Run(8f);
        int multiplier = int.Parse(GameSession.Field<Text>(roulette, "TargetGold").text);
        Assert.Contains(multiplier, new[] { 1, 2, 3, 4, 5, 10 });
        Assert.Equal((runGold * multiplier).ToString(), GameSession.Field<Text>(roulette, "ResultGold").text);
        Assert.Equal(gold + runGold * (multiplier - 1), ServerValue("gold"));
        Assert.Equal("0", _game.Server.Value(loginId, "jackpot_value"));

        _game.CloseAllPopups();
        _game.Tap("GotoMainScene");
        _game.RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript && Object.FindObjectOfType<GameEndSceneScript>() == null);
        _game.Run(3f);
        _game.CloseAllPopups();
        Assert.Empty(_game.Errors());
    }

    [Fact]
    public void FatherGiftMailsABooster()
    {
        var menu = Object.FindObjectOfType<MainMenuSceneScript>();
        var giftButton = GameSession.Field<GameObject>(menu, "papaObj");

        // Fifteen runs today: the menu's check shows the gift.
        G.todayGameCount = 15;
        menu.CheckShowPapaPopup();
        Assert.True(giftButton.activeSelf);
        _game.Tap("OnFatherGiftOpen");
        _game.Run(1f);
        Assert.Equal(string.Format(TimeItemData.Table[4].Name, 60), GameSession.Field<Text>(Popup<FatherGiftPopup>(), "itemName").text);

        // The video is watched: a 60-minute gold booster goes to the mailbox.
        int mails = G.PostList.Count(p => p.Item != null && p.Item.SubType == (int)ItemSubType.GoldBooster2X60);
        _game.Tap("SeeMovie");
        Assert.Equal(GameStringManager.GetString(GameStringEnum.str_VideoRewardSent), _game.Answer(0));
        Assert.Equal(mails + 1, G.PostList.Count(p => p.Item != null && p.Item.SubType == (int)ItemSubType.GoldBooster2X60));
        var mailCount = GameSession.Field<GameObject>(Object.FindObjectOfType<TopMenuScript>(), "MailNotice").transform.GetChild(0).GetComponent<Text>();
        Assert.Equal(G.PostList.Count.ToString(), mailCount.text);
        Assert.Equal(0, G.todayGameCount);
        Assert.False(giftButton.activeSelf);
        Assert.Null(G.ActivePopupManager.GetLastOpenPopup());

        // In the mailbox its row names the booster with its minutes.
        _game.Tap("OpenMailBox");
        _game.RunUntil(() => Popup<ETCPopup>() != null);
        _game.Run(1f);
        Assert.Contains("Gold x2 (60 min) x1", Popup<ETCPopup>().GetComponentsInChildren<ETCPopupItem>().Select(row => GameSession.Field<Text>(row, "mainText").text));
        _game.CloseAllPopups();

        // A mailbox longer than one page is listed whole: with one post a page, every post still shows.
        int posts = G.PostList.Count;
        Assert.True(posts > 1);
        int postsPerPage = GameRule.Data.PostSplitCount;
        GameRule.Data.PostSplitCount = 1;
        try
        {
            _game.Tap("OpenMailBox");
            _game.RunUntil(() => Popup<ETCPopup>() != null);
        }
        finally
        {
            GameRule.Data.PostSplitCount = postsPerPage;
        }
        Assert.Equal(posts, G.PostList.Count);
        _game.CloseAllPopups();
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
            _game.JumpToNextBlock(game);
        Assert.Equal(1, (int)G.GamePlayData.RandomBox);

        _game.Tap("OnPauseButtonClick");
        _game.Run(0.5f);
        _game.Tap("OnExitButtonClick");
        _game.RunUntil(GameSession.RandomBoxWaits);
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
