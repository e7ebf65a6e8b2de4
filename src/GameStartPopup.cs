/*
 * Fills the pre-game popup for the selected episode and runs the start sequence.
 * InitGameStartPopup sets the episode name, best score and quest panel in the same frame. It then
 * starts two coroutines: one waits for the character spine bundle and builds the equipped
 * character's skeleton, and the other refreshes the inventory, shows the owned count of each of
 * the three boosters and selects the first. Buying a booster and starting a game both go through
 * coroutines that wait on network replies. Starting needs at least one egg; it plays the start
 * animation, sends the mode and the start request, and loads GameScene on success.
 */
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using P31RestKit;

public class GameStartPopup : PopupBase
{
    [SerializeField]
    private Text episodeName;
    [SerializeField]
    private RectTransform pointGroup;
    [SerializeField]
    private Text bestPoint;

    [SerializeField]
    private Text questTitle;
    [SerializeField]
    private Text questBody;
    [SerializeField]
    private Transform questGauge;

    [SerializeField]
    private SkeletonGraphic charSpine;

    [SerializeField]
    private Transform boughtItemsList;

    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Text itemPriceText;
    [SerializeField]
    private Text itemExplain;

    [SerializeField]
    private Text hardStartButtonText;

    [SerializeField]
    private Animator gameStartAnimator;

    [SerializeField]
    private UnityEngine.Transform[] gameButtons;

    /// <summary>
    /// Boosters use consecutive item ids starting at ItemSubType.GameBoosterStartIndex: slot i maps
    /// to id i + that start and to child i of boughtItemsList.
    /// </summary>
    private readonly int ItemCount = 3;

    /// <summary>
    /// Set by StartGame and cleared when ProcessStartGame ends, whether or not the server accepted
    /// the start.
    /// </summary>
    public bool IsStartingGame = false;

    /// <summary>
    /// -1 means no booster is selected, and OnBuyButtonClicked then does nothing. ProcessSetItems
    /// selects slot 0 once the counts are filled.
    /// </summary>
    private int lastItemClicked = -1;

    private void Update()
    {
        // Rebuilt every frame, so the label always reflects the strings GameStringManager
        // currently returns.
        hardStartButtonText.text = GameStringManager.GetString(GameStringEnum.str_HardGame) + " (" + GameStringManager.GetString(GameStringEnum.str_ScorePlus30Per) + ")";
    }

    public void InitGameStartPopup()
    {
        // -1 means no episode was chosen. It is replaced with 0 so the table and record lookups
        // below get a usable index.
        if (G.PlayerDataInfo.SelectedEpisodeIndex == -1)
        {
            Debug.LogError("No Selected Episode!!");
            G.PlayerDataInfo.SelectedEpisodeIndex = 0;
        }

        this.SetEpisodeInfo();
        this.SetBestPoint();
        this.SetQuestInfo();

        this.StartCoroutine(this.SetCharSpine());
        this.StartCoroutine(this.ProcessSetItems());
    }

    public void SetEpisodeInfo()
    {
        // EpisodeData.Table is read one above SelectedEpisodeIndex, so episode index 0 reads table
        // entry 1.
        this.episodeName.text = EpisodeData.Table[G.PlayerDataInfo.SelectedEpisodeIndex + 1].Name;
    }
    public void SetBestPoint()
    {
        this.bestPoint.text = G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex].ToString();
        // Recomputes pointGroup's layout now, so the group fits the new score text in this frame
        // instead of a later layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.pointGroup);
    }
    public void SetQuestInfo()
    {
        if (QuestManager.IsQuestExist)
        {
            // D2 pads the level to two digits, so level 3 shows as 03.
            questTitle.text = GameStringManager.GetString(GameStringEnum.str_Quest) + QuestManager.QuestNowLevel.ToString("D2");
            questBody.text = QuestManager.QuestExplainFormatted;

            // Temporary quests show no progress gauge and give the body 150 units of height; every
            // other count type shows the gauge with a body of 95.5.
            if (QuestManager.CurrentQuestCountType == QuestManager.QuestCountType.Temporary)
            {
                this.questGauge.gameObject.SetActive(false);
                this.questBody.GetComponent<RectTransform>().sizeDelta = new Vector2(this.questBody.GetComponent<RectTransform>().sizeDelta.x, 150);
            }
            else
            {
                this.questGauge.gameObject.SetActive(true);
                this.questBody.GetComponent<RectTransform>().sizeDelta = new Vector2(this.questBody.GetComponent<RectTransform>().sizeDelta.x, 95.5f);
                // The float cast keeps the fraction: 3 of 10 gives a fill of 0.3 rather than
                // integer 0.
                this.questGauge.GetChild(0).GetComponent<Image>().fillAmount = (float)QuestManager.QuestNowCount / QuestManager.QuestCount;
                // The prefab must keep this child order under questGauge: child 0 is the fill
                // Image and child 1 the count Text.
                this.questGauge.GetChild(1).GetComponent<Text>().text = QuestManager.QuestNowCount + "/" + QuestManager.QuestCount;
            }
        }
        else
        {
            questTitle.text = GameStringManager.GetString(GameStringEnum.str_NoQuest);
            questBody.text = GameStringManager.GetString(GameStringEnum.str_NoQuestToDoingNow);
            this.questBody.GetComponent<RectTransform>().sizeDelta = new Vector2(this.questBody.GetComponent<RectTransform>().sizeDelta.x, 150);

            this.questGauge.gameObject.SetActive(false);
        }
    }

    private IEnumerator SetCharSpine()
    {
        // Polls once per frame; nothing below runs until the character spine bundle reports it is
        // loaded.
        while (!AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine))
            yield return null;

        this.charSpine.Clear();
        // The asset name is the equipped character's Filename plus "_SkeletonData"; for example,
        // Filename Cat loads Cat_SkeletonData.
        this.charSpine.skeletonDataAsset = AssetBundleManager.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine).Bundle.LoadAsset<SkeletonDataAsset>(string.Format("{0}_SkeletonData", Character.Table[G.PlayerDataInfo.EquipedCharID].Filename));
        this.charSpine.startingAnimation = "animation";
        // startingAnimation is set before Initialize, so the rebuilt skeleton starts on
        // "animation".
        this.charSpine.Initialize(true);
        this.charSpine.RecalculateClipping();
        this.charSpine.RecalculateMasking();
    }

    public IEnumerator ProcessSetItems()
    {
        NetReply reply = new NetReply();
        // Waits for the inventory request to finish before the slot counts are read; the reply
        // itself is not inspected.
        yield return StartCoroutine(G.Net.ProcessGetInvenNow(reply));

        for (int i = 0; i < this.ItemCount; i++)
        {
            this.SetItem(i);
        }

        // Selects slot 0 so the description panel and the buy button have a target as soon as the
        // items are shown.
        this.OnBoostItemClicked(0);
    }

    private void SetItem(int itemId)
    {
        int count = NetExtension.GetInvenItemCount(Net_ST.I, itemId + (int)ItemSubType.GameBoosterStartIndex);
        // The count label sits at slot i, then child 3, then child 0; the slot prefab must keep
        // that hierarchy.
        this.boughtItemsList.GetChild(itemId).GetChild(3).GetChild(0).GetComponent<Text>().text = count.ToString();
    }

    private void SetDescription(int itemId)
    {
        int id = itemId + (int)ItemSubType.GameBoosterStartIndex;

        this.itemName.text = InvenItem.Table[id].Name;
        this.itemPriceText.text = InvenItem.Table[id].Price.ToString();
        // Only the fast-start booster's Explain is used as a format string, filled with the
        // equipped character's FastStartPoint.
        if(id == (int)ItemSubType.GameFastStart)
        {
            this.itemExplain.text = string.Format(InvenItem.Table[id].Explain, Character.Table[G.PlayerDataInfo.EquipedCharID].FastStartPoint);
        }
        else
        {
            this.itemExplain.text = InvenItem.Table[id].Explain;
        }
    }

    public void OnBoostItemClicked(int itemId)
    {
        // Turns off the highlight on the previously selected slot before the new one is
        // highlighted.
        if (lastItemClicked != -1)
            this.boughtItemsList.GetChild(lastItemClicked).GetComponent<Animator>().SetBool("IsSelected", false);

        this.SetDescription(itemId);
        this.boughtItemsList.GetChild(itemId).GetComponent<Animator>().SetBool("IsSelected", true);

        lastItemClicked = itemId;
    }

    public void OnBuyButtonClicked()
    {
        if (lastItemClicked == -1)
            return;

        StartCoroutine(ProccessBuy(lastItemClicked));
    }

    private IEnumerator ProccessBuy(int itemId)
    {
        int itemUid = itemId + (int)ItemSubType.GameBoosterStartIndex;
        NetReply reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessBuyInvenItem(reply, itemUid, 1));
        // On success, the current gem and gold totals are sent to the hold achievements one after
        // the other, and then the slot's count is redrawn.
        if (reply.IsSuccess)
        {
            yield return StartCoroutine(AchievementData.AchivementSetValue((int)Net_ST.I.INVEN_GEM, (int)Achievement.AchivementId.HoldJewel, null));
            yield return StartCoroutine(AchievementData.AchivementSetValue((int)Net_ST.I.INVEN_GOLD, (int)Achievement.AchivementId.HoldGold, null));
            SetItem(itemId);
        }
        else
        {
            // Any failed purchase reply is shown as not enough gold, with an offer to open the
            // gold shop.
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NotEnoughGold_AskGotoShop),
                delegate (bool res) { if (res) G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_GoldShop).GetComponent<ShopPopupBase>().InitShopPopup(1); });
        }
    } 

    public void GameStart(int startOption)
    {
        // Eggs is cast to int. With zero or fewer eggs the player is asked about the egg shop
        // instead, and IsStartingGame stays false.
        if ((int)G.PlayerDataInfo.Eggs > 0)
        {
            this.StartGame(startOption);
        }
        else
        {
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NotEnoughEgg_AskGotoShop),
                delegate (bool res) { if (res) G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_EggShop).GetComponent<ShopPopupBase>().InitShopPopup(2); });
        }
    }

    private void StartGame(int gameMode)
    {
        this.IsStartingGame = true;
        this.StartCoroutine(this.ProcessStartGame(gameMode));
    }

    private IEnumerator ProcessStartGame(int gameMode)
    {
        this.gameStartAnimator.gameObject.SetActive(true);

        // Mode 0 sets isMoveLeft to false; any other mode sets it to true.
        this.gameStartAnimator.SetBool("isMoveLeft", (gameMode == 0 ? false : true));
        this.gameStartAnimator.SetBool("isStart", true);
        // Three one-second waits, about three seconds in all: two after the animation starts, then
        // one after the loading screen is shown and both main-scene BGM tracks are stopped.
        yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(1f);

        SceneLoadingObj.GetLoadingObj().ShowObject();

        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_01);
        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_02);

        yield return new WaitForSeconds(1f);


        NetReply reply = new NetReply();
        // Both replies use SetNoLoading while the scene loading object is on screen.
        reply.SetNoLoading();

        // The mode is sent first, and the start request is sent only after that call has finished.
        yield return G.Net.StartCoroutine(GameStartInfo.ProcessSet(reply, gameMode));


        NetReply reply2 = new NetReply();
        reply2.SetNoLoading();
        yield return G.Net.StartCoroutine(G.Net.ProcessStartGame(reply2));
        // Only a successful start counts toward todayGameCount and loads GameScene. On failure the
        // popup stays, and IsStartingGame is cleared so that another start can follow.
        if (reply2.IsSuccess)
        {
            G.todayGameCount += 1;
            SceneManager.LoadScene("GameScene");
            GC.Collect();
        }

        this.IsStartingGame = false;
    }
}
