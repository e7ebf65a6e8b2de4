/*
 * Drives the main menu scene. A static initializer fetches the player's server data; StartScene
 * then sets up the paged scroll view, starts the notification and episode-unlock polling loops,
 * and shows the start-up popups in sequence. SceneInitialize is guarded by the static
 * isInitialized and can run on another MonoBehaviour before this scene exists; StartScene calls it
 * only if it has not run yet. Update keeps the bottom buttons in step with the scroll page, routes
 * the Escape key through the popup stack and restarts background music when none is playing. The
 * public methods are button handlers that open popups or jump to pages.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuSceneScript : SceneObject
{
    #region PublicSceneStaticData
    public int NowPageIndex { get { return nowPage; } }
    /// <summary>
    /// Bit flags for the parts of initialization that failed; several can be set at once, and
    /// Success (0) means none. A check such as (InitializeValues &amp; NoticeLoadFailed) !=
    /// NoticeLoadFailed is true when that bit is clear, so with 0x03 set, notices are skipped but
    /// attendance still runs.
    /// </summary>
    [Flags]
    public enum FailureValues
    {
        Success = 0x00,

        NoticeLoadFailed = 0x01,
        PostsLoadFailed = 0x02,
        ItemDBLoadFailed = 0x04,
        InvenInfoLoadFailed = 0x08,
        AttendInfoLoadFailed = 0x10,
        CheckFacebookInviteFailed = 0x20,
        AdsStatesLoadFailed = 0x40,
    }
    public static FailureValues InitializeValues;
    static bool ifDayFirstLoaded = false;
    /// <summary>
    /// Compares the stored "IsFirstLoad" string with the server's current date formatted as
    /// yyyyMMdd, so it stays true on each new server day until CheckDayFirstLoad stores that day's
    /// string.
    /// </summary>
    public static bool IsDayFirstLoad
    {
        get
        {
            return PlayerPrefs.GetString("IsFirstLoad") != ServerClock.Now.ToString("yyyyMMdd");
        }
    }

    private static void CheckDayFirstLoad()
    {
        PlayerPrefs.SetString("IsFirstLoad", ServerClock.Now.ToString("yyyyMMdd"));
    }
    /// <summary>
    /// Attendance counts kept across scene loads; firstLoad_AttendStackRewardCount is passed to the
    /// attendance popup in ProcessInitPopups.
    /// </summary>
    public static int firstLoad_AttendStackCount = 0;
    public static int firstLoad_AttendStackRewardCount = 0;
    #endregion


    #region PublicSceneMemberData
    [SerializeField]
    BottomButtonsControllerScript bottomController;

    [SerializeField]
    ScrollSnapRect mainPageScrollRect;

    [SerializeField]
    CharacterScreenScript charPageScript;

    [SerializeField]
    ShopPageScript shopPageScript;

    [SerializeField]
    QuestNotiScript QuestNoti;

    [SerializeField]
    GameObject AchiNoti;

    [SerializeField]
    GameObject CharNoti;

    [SerializeField]
    GameObject HomeNoti;

    [SerializeField]
    GameObject EpiNoti;

    [SerializeField]
    GameObject FreeBoxNoti;

    [SerializeField]
    GameObject freeChargingButton;

    [SerializeField]
    FreeRandomBoxController freeOpenBoxController;

    [SerializeField]
    Text hardStartButtonText;

    [SerializeField]
    Text papaShopCountText;

    [SerializeField]
    Text papaObjText;

    [SerializeField]
    GameObject papaObj;

    [SerializeField]
    UsingItemBox buffShowBox;
    #endregion

    int nowPage;
    /// <summary>
    /// These are static so they survive a scene reload: isInitialized keeps SceneInitialize from
    /// running twice, and _isFirstLoad limits the notice popups to the first StartScene of the
    /// process.
    /// </summary>
    static bool isInitialized = false;
    static bool _isFirstLoad = true;

    /// <summary>
    /// Listeners are registered on enable and removed together on disable, so a disabled scene
    /// object receives no language or invite events.
    /// </summary>
    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<OnLanguageChanged>(OnLanguageChanged);
        G.EventSystem.RegisterListener<OnFacebookInviteChanged>(OnFacebookInviteChanged);
        base.OnEnable();
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    private void OnLanguageChanged(OnLanguageChanged e)
    {
        // A language change reloads the notice list through a fresh reply that nothing waits on.
        NetReply reply = new NetReply();
        StartCoroutine(G.Net.ProcessLoadNotices(reply));
    }

    private void OnFacebookInviteChanged()
    {
        FindObjectOfType<FriendInviteBox>().InitBox();
    }

    void Start()
    {
        StartCoroutine(StartScene());
    }

    /// <summary>
    /// Static so any MonoBehaviour can run it; every coroutine starts on content, so they run only
    /// while that object stays active. The flag is set on entry, so a second caller skips
    /// initialization even while this run is still going.
    /// </summary>
    public static IEnumerator SceneInitialize(MonoBehaviour content)
    {
        isInitialized = true;
        InitializeValues = MainMenuSceneScript.FailureValues.Success;

        if (G.IsOfflineMode)
        {
            // Offline, every character in the table is forced to level 1 and nothing is loaded
            // from the server.
            List<Character> charList = Character.Table.Values.ToList();

            for (int i = 0; i < charList.Count; i++)
            {
                charList[i].SetCharLevel(1); //offline모드시 강종캐릭 레벨 강제조정
            }

        }
        else
        {
            Debug.Log("SceneInitialize : 1");
            G.TapjoyManager.Check();
            Debug.Log("SceneInitialize : 2");

            Debug.Log("Login:: MainScene Start ProcessLoadNotices: " + Time.realtimeSinceStartup);
            // Requests added to replyList run in parallel and are awaited together further down.
            // The combo, stack and main-scene-info requests are instead awaited one after another,
            // so the attendance checks below run only after them.
            List<NetReply> replyList = new List<NetReply>();

            NetReply reply = new NetReply();
            replyList.Add(reply);
            reply.SetNoLoading();
            content.StartCoroutine(G.Net.ProcessLoadNotices(reply));

            Debug.Log("Login:: MainScene Start ProcessLoadAdsStates: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            replyList.Add(reply);
            reply.SetNoLoading();
            content.StartCoroutine(G.Net.ProcessLoadAdsStates(reply));

            Debug.Log("Login:: MainScene Start ProcessGetAllPosts: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            replyList.Add(reply);
            reply.SetNoLoading();
            content.StartCoroutine(G.Net.ProcessGetAllPosts(reply));

            Debug.Log("Login:: MainScene Start ProcessGetItemDb: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            replyList.Add(reply);
            reply.SetNoLoading();
            content.StartCoroutine(G.Net.ProcessGetItemDb(reply));

            Debug.Log("Login:: MainScene Start ProcessGetInvenNow: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            replyList.Add(reply);
            reply.SetNoLoading();
            content.StartCoroutine(G.Net.ProcessGetInvenNow(reply));

            reply = new NetReply();
            replyList.Add(reply);
            reply.SetNoLoading();
            content.StartCoroutine(G.Net.ProcessGetServerTime(reply));

            Debug.Log("Login:: MainScene Start ProcessCheckFacebookInviteInfo: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            replyList.Add(reply);
            reply.SetNoLoading();
            content.StartCoroutine(G.Net.ProcessCheckFacebookInviteInfo(reply, new string[0]));

            Debug.Log("Login:: MainScene Start ProcessGetLoginComboItems: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            reply.SetNoLoading();

            yield return content.StartCoroutine(G.Net.ProcessGetLoginComboItems(reply));

            Debug.Log("Login:: MainScene Start ProcessGetLoginStackItems: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            reply.SetNoLoading();
            yield return content.StartCoroutine(G.Net.ProcessGetLoginStackItems(reply));

            Debug.Log("Login:: MainScene Start ProcessLoadMainSceneInfoPrivate: " + Time.realtimeSinceStartup);
            reply = new NetReply();
            reply.SetNoLoading();
            yield return content.StartCoroutine(G.Net.ProcessLoadMainSceneInfoPrivate(reply));

            Debug.Log("Login:: MainScene Start ProcessSendAttendComboReward: " + Time.realtimeSinceStartup);
            // A combo reward is sent when the recorded reward day differs from the stack count.
            // Its reply is not in replyList, so for this reward only
            // AttendancePopup.CheckAttendReward is waited on.
            if (G.PlayerDataInfo.LoginComboRewardDay != G.PlayerDataInfo.LoginStackCount) //연속 완료 보상 받은날짜
            {
                reply = new NetReply();
                reply.SetNoLoading();
                content.StartCoroutine(G.Net.ProcessSendAttendComboReward(reply,
                    G.PlayerDataInfo.LoginComboCount + 1,
                    G.PlayerDataInfo.LoginStackCount,
                    G.LoginComboItems));

                yield return AttendancePopup.CheckAttendReward();
            }

            Debug.Log("Login:: MainScene Start ProcessSendAttendStackReward: " + Time.realtimeSinceStartup);
            // A stack reward is sent while fewer rewards are recorded than stack days, passing the
            // stack count minus one; with 4 days and 2 rewards it sends 3.
            if (G.PlayerDataInfo.LoginStackRewardCount < G.PlayerDataInfo.LoginStackCount) //표시 완료 체크
            {
                reply = new NetReply();
                replyList.Add(reply);
                reply.SetNoLoading();
                content.StartCoroutine(G.Net.ProcessSendAttendStackReward(reply, G.PlayerDataInfo.LoginStackCount - 1, null));
            }

            Debug.Log("Login:: MainScene Start AchivementSetValue: " + Time.realtimeSinceStartup);

            // When the stored off-time text equals the current server date, the saved
            // comma-separated list replaces IgnoreNoticeList, and ProcessInitPopups skips notices
            // whose image URL is in it.
            if (ServerClock.Now.ToString("yyyyMMdd") == Net_ST.I.LOADTEXT("Big_Banner_offTime", "0"))
            {
                G.IgnoreNoticeList = new List<string>(Net_ST.I.LOADTEXT("Big_Banner_offList", string.Empty).Split(','));
            }

            // Waits frame by frame until every parallel request, including any stack reward sent
            // above, reports complete.
            while (replyList.Any(p => !p.IsComplete))
            {
                yield return null;
            }

            // Each update finishes before the next starts.
            yield return content.StartCoroutine(AchievementData.AchivementSetValue((int)G.PlayerDataInfo.Gold, (int)Achievement.AchivementId.HoldGold, null));
            yield return content.StartCoroutine(AchievementData.AchivementSetValue((int)G.PlayerDataInfo.Jewel, (int)Achievement.AchivementId.HoldJewel, null));
            yield return content.StartCoroutine(AchievementData.AchivementSetValue(QuestManager.AllQuestClearCount(), (int)Achievement.AchivementId.CompleteQuest, null));
            // Counts are taken from the local tables: characters above level 0, characters at
            // level 10 or more, treasures at user level 0 or more, and treasures at 9 or more.
            yield return content.StartCoroutine(AchievementData.AchivementSetValue(Character.Table.Values.Count(x => (int)x.GetCharLevel() > 0), (int)Achievement.AchivementId.UnlockAllCharacter, null));
            yield return content.StartCoroutine(AchievementData.AchivementSetValue(Character.Table.Values.Count(x => (int)x.GetCharLevel() >= 10), (int)Achievement.AchivementId.UpgradeAllCharacter, null));
            yield return content.StartCoroutine(AchievementData.AchivementSetValue(TreasureData.Table.Values.Count(x => (int)x.UserLevel >= 0), (int)Achievement.AchivementId.UnlockAllTreasure, null));
            yield return content.StartCoroutine(AchievementData.AchivementSetValue(TreasureData.Table.Values.Count(x => (int)x.UserLevel >= 9), (int)Achievement.AchivementId.UpgradeAllTreasure, null));

            Debug.Log("Login:: MainScene Initialize Complete0: " + Time.realtimeSinceStartup);
        }
    }

    IEnumerator StartScene()
    {
        // Any intro music still playing is stopped before the main scene runs.
        if (SoundManager.IsSoundPlaying(SoundList.sound_BGM_Intro))
        {
            SoundManager.StopBGM(SoundList.sound_BGM_Intro);
        }

        if (!isInitialized)
        {
            yield return StartCoroutine(SceneInitialize(this));
        }

        // The scroll view must be initialized before SetPageIndex lerps it to its starting page.
        mainPageScrollRect.Init();
        SetPageIndex(mainPageScrollRect.startingPage);
        QuestManager.LoadCurrentQuestInfo(false);

        if (!G.IsOfflineMode)
        {
            FindObjectOfType<TopMenuScript>().SetMailNotiCount(G.PostList.Count);
            StartCoroutine(CheckNoti());
            StartCoroutine(CheckEpisodeOpen());
            FindObjectOfType<FriendInviteBox>().InitBox();
            buffShowBox.Initialize(this);

            CheckShowPapaPopup();
        }

        // The loading overlay is hidden only after the scene data is ready, so the popups below
        // appear over the finished menu.
        if (SceneLoadingObj.GetLoadingObj().IsShowing)
        {
            SceneLoadingObj.GetLoadingObj().DisappearObject();
        }

        Debug.Log("Login:: MainScene StartScene: " + Time.realtimeSinceStartup);

        if (!G.IsOfflineMode)
        {

            yield return StartCoroutine(ProcessInitPopups());

            if (G.PlayerDataInfo.TutorialState == TutorialType.Start)
            {
                G.LoadTutorial();
                G.Tutorial.StartTutorial(TutorialType.None);
            }
        }

        // Cleared after the first StartScene, so later visits skip the notice popups and may show
        // the quest-complete prompt instead.
        if (_isFirstLoad)
        {
            _isFirstLoad = false;
        }

        // When stored game-end data is found, a popup offers to resend it, and its callback moves
        // to the game end scene.
        if (!G.IsOfflineMode && G.LoadGameEndData())
        {
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_Retry_Send_Result_1) + "\n\n" +
                GameStringManager.GetString(GameStringEnum.str_Retry_Send_Result_2), () =>
                {
                    StartCoroutine(ProcessMoveGameEndScene());
                }, false);
        }
    }

    private IEnumerator ProcessMoveGameEndScene()
    {
        // The scene loads in the background with activation held back, so
        // GameEndSceneScript.SceneInitialize can finish on this object before the switch. While
        // activation is held, isDone stays false, so the wait below ends only after activation is
        // allowed.
        AsyncOperation async = SceneManager.LoadSceneAsync("02_GameEndScene");
        async.allowSceneActivation = false;

        yield return StartCoroutine(GameEndSceneScript.SceneInitialize(this));

        async.allowSceneActivation = true;

        while (!async.isDone)
        {
            yield return null;
        }
    }

    IEnumerator ProcessInitPopups()
    {
        // The day flag is read before CheckDayFirstLoad stores today's date; read afterwards it
        // would always be false here.
        bool isDayFirstLoad = IsDayFirstLoad;
        CheckDayFirstLoad();

        if (_isFirstLoad)
        {
            if ((InitializeValues & MainMenuSceneScript.FailureValues.NoticeLoadFailed) != MainMenuSceneScript.FailureValues.NoticeLoadFailed)
            {
                // Notices are shown one at a time: each popup opens with its list index, and the
                // loop waits until no popup is open before the next one.
                for (int i = 0; i < G.NoticeList.Count; i++)
                {
                    if (G.IgnoreNoticeList.Contains(G.NoticeList[i].ImageUrl))
                    {
                        continue;
                    }

                    PopupManager popupManager = G.ActivePopupManager;
                    popupManager.OpenPopup(PopupListEnum.Popup_FullScreenNotice).GetComponent<FullScreenNoticePopup>().Init(i, null);

                    while (popupManager.NowOpendPopupCount > 0)
                    {
                        yield return null;
                    }
                }
            }
        }

        if (isDayFirstLoad)
        {
            if (!ifDayFirstLoaded)
            {
                ifDayFirstLoaded = true;
            }

            if ((InitializeValues & MainMenuSceneScript.FailureValues.AttendInfoLoadFailed) != MainMenuSceneScript.FailureValues.AttendInfoLoadFailed)
            {
                var guiManager = G.ActivePopupManager;
                // The attendance popup gets the count saved at first load and the current recorded
                // reward count; the reward popups follow only after every open popup has closed.
                yield return guiManager.OpenPopup(PopupListEnum.Popup_Attend).GetComponent<AttendancePopup>().InitAttendPopup(firstLoad_AttendStackRewardCount, G.PlayerDataInfo.LoginStackRewardCount);

                while (guiManager.NowOpendPopupCount > 0)   //먼데이 체크인 종료까지 대기
                {
                    yield return null;
                }

                yield return StartCoroutine(AttendancePopup.OpenAttendRewardPopup());
            }
        }

        // On a return to the menu with a cleared quest, a prompt asks whether to open the quest
        // popup, and a yes answer opens it.
        if (!_isFirstLoad && QuestManager.IsQuestCleared)
        {
            PopupManager popupManager = G.ActivePopupManager;
            popupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_QuestCompleteSayAskText), (result) =>
            {
                if (result)
                {
                    OpenQuestPopup();
                }
            }, false);

            while (popupManager.NowOpendPopupCount > 0)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs for the scene's lifetime and refreshes one indicator per frame; with seven yields per
    /// pass, each indicator updates every seventh frame. HomeNoti is computed last from the others.
    /// </summary>
    IEnumerator CheckNoti()
    {
        if (G.IsOfflineMode)
        {
            yield break;
        }

        while (true)
        {
            AchiNoti.SetActive(AchievementData.Table.Values.Any(x => x.IsCleared(false)));
            yield return null;

            QuestNoti.SetNotiStatus(QuestManager.IsQuestCleared);
            yield return null;

            // Opens the new-character popup on page 0 when an unlocked character is pending and
            // the character screen does not already have that popup open.
            if (nowPage == 0 && CheckUnlockManager.CheckedOpenCharID != -1 && !charPageScript.IsNewCharNotiPopupOpened)
            {
                charPageScript.OpenNewCharNotiPopup();
            }
            yield return null;

            // EpiNoti is switched only when its state has to change, so SetActive is not called on
            // every pass.
            if (!EpiNoti.activeSelf && CheckUnlockManager.CheckedOpenEpisodeID != -1)
            {
                EpiNoti.SetActive(true);
            }
            else if (EpiNoti.activeSelf && CheckUnlockManager.CheckedOpenEpisodeID == -1)
            {
                EpiNoti.SetActive(false);
            }
            yield return null;

            CharNoti.SetActive(
                CheckUnlockManager.CheckedOpenCharID != -1 ||
                Character.Table.Values.Any(x =>
                {
                    // A character counts when gold covers its next step: the purchase price at
                    // Lv0, or the upgrade price below max level. Invalid and max-level characters
                    // never count. With 600 gold, a Lv0 character priced at 500 counts.
                    if (x.GetCharLevel() == CharacterExtension.CharLevel.Invalid)
                        return false;
                    else if (x.GetCharLevel() == CharacterExtension.CharLevel.Lv0)
                        return x.PriceG <= (int)G.PlayerDataInfo.Gold;
                    else if (x.GetCharLevel() >= (CharacterExtension.CharLevel)x.MaxLevel)
                        return false;
                    else
                        return x.CalcCurrentUpgradePrice <= (int)G.PlayerDataInfo.Gold;
                })
                );

            yield return null;

            FreeBoxNoti.SetActive(freeOpenBoxController.IsCanOpenBox);
            yield return null;

            // Reads the indicators already set in this pass, so HomeNoti is never a pass behind
            // them.
            HomeNoti.SetActive(EpiNoti.activeSelf || AchiNoti.activeSelf || QuestNoti.IsNotiActive || FreeBoxNoti.activeSelf);

            yield return null;
        }
    }

    /// <summary>
    /// Asks CheckUnlockManager to check unlocks each frame while any episode is locked, and stops
    /// once none are; a null table just waits another frame.
    /// </summary>
    IEnumerator CheckEpisodeOpen()
    {
        while (true)
        {
            if (EpisodeData.Table != null)
            {
                if (EpisodeData.Table.Values.Count(x => x != null && x.IsLocked) > 0)
                {
                    CheckUnlockManager.CheckEpisodeUnlock();
                }
                else
                {
                    yield break;
                }
            }
            yield return null;
        }
    }

    void Update()
    {
        //MainPageIndex Change Event
        if (nowPage != mainPageScrollRect.CurrentPage)
        {
            // Page changes made by swiping are picked up here, so the bottom buttons follow the
            // scroll view as well as SetPageIndex.
            nowPage = mainPageScrollRect.CurrentPage;
            bottomController.ButtonChange(nowPage);
        }

        // While the gift object is shown, only its label is set. Otherwise, when online with no
        // active buff, a countdown shows the games left before the gift: 12 games played gives
        // D-3, using the same 15 as CheckShowPapaPopup.
        if (papaObj.activeSelf)
        {
            papaObjText.text = GameStringManager.GetString(GameStringEnum.str_Papa_s_Gift) + "(AD)";
        }
        else if (!G.IsOfflineMode && !buffShowBox.CheckHasBuff())
        {
            if (!papaShopCountText.gameObject.activeSelf)
            {
                papaShopCountText.gameObject.SetActive(true);
            }

            StringBuilder countText = new StringBuilder(GameStringManager.GetString(GameStringEnum.str_Papa_s_Gift));
            countText.AppendLine("(AD)");
            countText.Append(string.Format("D-{0} To Play", 15 - G.todayGameCount));

            papaShopCountText.text = countText.ToString();
        }

        if (G.IsOfflineMode)
        {
            hardStartButtonText.text = GameStringManager.GetString(GameStringEnum.str_HardGame) + " (" + GameStringManager.GetString(GameStringEnum.str_ScorePlus30Per) + ")";
        }

        // Escape is ignored during the tutorial, while the network block object is enabled, or
        // while the top popup is a GameStartPopup that is starting a game. Otherwise it closes the
        // last popup, and when nothing closes it offers to quit the app.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (G.TutorialState == TutorialType.None &&
            !G.Net.BlockObject.IsEnabled)
            {
                if (G.ActivePopupManager.NowOpendPopupCount > 0 && G.ActivePopupManager.GetLastOpenPopup().GetComponent<PopupBase>() is GameStartPopup && G.ActivePopupManager.GetLastOpenPopup().GetComponent<GameStartPopup>().IsStartingGame)
                {
                    return;
                }

                // 팝업을 닫고
                if (!G.ActivePopupManager.CloseLastPopup())
                {
                    // 끄려고 해보고
                    G.ActivePopupManager.OpenAppQuitPopup();
                }
            }
        }

        // When no main-scene track is playing, the loading overlay is hidden and no intro replay
        // is running, a track is chosen: Random.Range(0, 2) on ints returns 0 or 1, so 1 or 2 is
        // cast to SoundList.
        if (!SoundManager.IsSoundPlaying(SoundList.Sound_BGM_MainScene_01) &&
           !SoundManager.IsSoundPlaying(SoundList.Sound_BGM_MainScene_02) &&
           !SceneLoadingObj.GetLoadingObj().IsShowing &&
           !G.IntroReplayManager.IsReplaying)
        {
            SoundList bgm = (SoundList)(1 + UnityEngine.Random.Range(0, 2));
            SoundManager.PlayBGM(bgm, true);
        }
    }

    /// <summary>
    /// Updates the cached page and the buttons at once, then animates the scroll view to the page.
    /// </summary>
    public void SetPageIndex(int idx)
    {
        nowPage = idx;
        bottomController.ButtonChange(idx);
        mainPageScrollRect.LerpToPage(idx);
    }

    /// <summary>
    /// Selects the shop tab first, then moves to page 3.
    /// </summary>
    public void SetShopIndex(int idx)
    {
        shopPageScript.SetShopPageIndex(idx);
        SetPageIndex(3);
    }

    public void MoveToCharShop()
    {
        SetPageIndex(0);
    }

    /// <summary>
    /// The gift object appears once 15 games have been played today. Below that, the count text
    /// shows only while no buff is active, and offline both are hidden.
    /// </summary>
    public void CheckShowPapaPopup()
    {
        if (G.IsOfflineMode)
        {
            papaObj.SetActive(false);
            papaShopCountText.gameObject.SetActive(false);
        }
        else
        {
            papaObj.SetActive(G.todayGameCount >= 15);
            papaShopCountText.gameObject.SetActive(G.todayGameCount < 15 && !buffShowBox.CheckHasBuff());
        }
    }

    public void ShowAchievementPopup()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Achievement).GetComponent<AchievementPopup>().Init();
    }

    public void OpenEpisodePopup()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_EpisodeSelect).GetComponent<EpisodeSelectPopup>().InitEpisodePopup();
    }

    public void OpenQuestPopup()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Quest).GetComponent<QuestPopup>().InitQuestPopup();
    }

    public void OpenUserInfo()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_UserInfo).GetComponent<UserInfoPopup>().InitUserPopup();
    }

    public void OpenSettings()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Settings).GetComponent<SettingsPopup>().InitializeSettingsPopup();
    }

    public void OpenMailBox()
    {
        StartCoroutine(ProcessOpenMailBox());
    }

    /// <summary>
    /// Posts are fetched again and the popup opens only after that request ends, showing tab 1.
    /// </summary>
    IEnumerator ProcessOpenMailBox()
    {
        NetReply reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessGetAllPosts(reply));

        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_NoticeAndMail).GetComponent<ETCPopup>().OpenWithTab(1);
    }

    public void OnGameStartButtonClick(int gameMode)
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_GameStart).GetComponent<GameStartPopup>().InitGameStartPopup();
    }

    public void OnFatherGiftOpen()
    {
        // A true result hides the gift object and shows the count text again, unless it is already
        // visible or a buff is active.
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_FatherGift).GetComponent<FatherGiftPopup>().InitPopup(res =>
        {
            if (res)
            {
                papaObj.SetActive(false);
                if (!papaShopCountText.gameObject.activeSelf)
                {
                    papaShopCountText.gameObject.SetActive(!buffShowBox.CheckHasBuff());
                }
            }
        });
    }

    public void LoginFacebook()
    {
        G.Auth.StartSocialAuthWithPopup(AuthType.Facebook, null, null);
    }

    public void OpenRankingPopup()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Ranking).GetComponent<RankPopup>().InitRankPopup(0, null);
    }

    public void OpenFreeTreasureBox()
    {
    }

    public void OnFreeChargingButtonClick()
    {
        StartCoroutine(G.TapjoyManager.ShowPlacement());
    }

}
