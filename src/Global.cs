/*
 * Holds the game's process-wide state and services in one static class, G, and bridges Game Center
 * sign-in to the shared auth and achievement code. G.Init builds every persistent manager once,
 * and the accessor properties just return those stored fields, so they are null until Init runs.
 * Content loading goes from the DataLoader check, to the game rule, to the language tables.
 * Ranking, notice, purchase and unsent game-end data are kept in static fields or PlayerPrefs that
 * scenes read directly. GameCenterWrapper stores a one-shot completion action that
 * GameCenterManager's auth event fires and then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using DG.Tweening;
using Facebook.Unity;
using SA.Common.Pattern;
using GooglePlayGames;
using System.Diagnostics;

public static class G
{
    /// <summary>
    /// Reference layout size in pixels; the drag threshold is given in centimetres, with the
    /// inch-to-centimetre factor alongside for converting from screen DPI.
    /// </summary>
    public static readonly Vector2 g_ScreenSize = new Vector2(960.0f, 1280.0f);
    public static readonly float g_BottomButtonDisableSize = 150.0f;
    public static readonly float g_BottomButtonEnableSize = 270.0f;
    public static readonly float g_InchToCm = 2.54f;
    public static readonly float g_DragThresholdCM = 0.5f;
    public static readonly string g_strDownloadFileDirectory = "Download_Files";

    public static bool IsOfflineMode = false;

    static readonly Il2CppResolver Il2CppResolver = new Il2CppResolver();

    static SceneObject _activeSceneObject;
    static PopupManager _activePopupManager;

    static ResourceManager _resourceManager;
    static NetworkRequest _networkRequest;
    static DataLoader _dataLoader;
    static DeviceManager _deviceManager;
    static TapjoyManager _tapjoyManager;
    static PaymentManager _paymentManager;
    static AuthManager _authManager;
    static AdsManager _adsManager;
    static TutorialManager _tutorialManager;
    static IntroReplayManager _introReplayManager = null;
    static EventSystem _eventSystem;

    static JsonSerializer _jsonSerializer = JsonSerializer.Create(JsonHelper.JsonSerializerSettings);

    public static GamePlayData GamePlayData;
    public static GameEndData GameEndDataInfo = null;
    public static GameStartInfo GameStartInfo = null;
    /// <summary>
    /// These three arrays get their outer size from GameRule.Data.EpisodeCount when G is first
    /// touched. A later LoadGameRule that changes the episode count does not resize them.
    /// </summary>
    public static RankData[][] WorldRankDatas = new RankData[GameRule.Data.EpisodeCount][];
    public static RankData[][] WorldRankNearDatas = new RankData[GameRule.Data.EpisodeCount][];
    public static RankData[][] WorldAccumRankDatas = new RankData[GameRule.Data.EpisodeCount][];
    public static int WorldAccumRankUsersCount = -1;
    public static RankData[] FriendRankDatas = new RankData[0];
    public static RankData LowUserData = null;
    public static List<PostData> PostList = new List<PostData>();
    public static List<NoticeData> NoticeList = null;
    public static List<string> IgnoreNoticeList = new List<string>();
    public static List<Item[]> LoginStackItemsList = new List<Item[]>();
    public static Item[] LoginComboItems;
    public static long ServerTimeDiff;
    /// <summary>
    /// Two ad-related flags, indexed 0 and 1.
    /// </summary>
    public static bool[] AdsStates = new bool[2];
    public static bool IsSendPatternLog = true;
    public static DateTime RankingResetTime = DateTime.Today;

    public static int todayGameCount
    {
        // Stored in PlayerPrefs so the count survives restarts. It reads 0 when the key has never
        // been written.
        get { return PlayerPrefs.GetInt("todayGameCount", 0); }
        set { PlayerPrefs.SetInt("todayGameCount", value); }
    }
    public static int OfflineGamePlayCount
    {
        get { return PlayerPrefs.GetInt("OfflineGamePlayCount", 0); }
        set { PlayerPrefs.SetInt("OfflineGamePlayCount", value); }
    }

    public static bool IsInitialized { get; private set; }

    public static PlayerInfomation PlayerDataInfo = new PlayerInfomation();

    public static readonly string PathOfEpisodeImage = "01_MainMenuScene/EpisodeMap";
    public static readonly string PathOfCutCharImage = "01_MainMenuScene/CharImage_Cut";
    public static readonly string PathOfTreasureImage = "01_MainMenuScene/Treasure";

    public static readonly string[] PurchaseItemsSkus = { "papastone_item_1100", "papastone_item_5500", "papastone_item_11000", "papastone_item_22000", "papastone_item_55000" };
    public static readonly string[] PurchaseItemsAppleSkus = { "com.df.papastone.item.01", "com.df.papastone.item.02", "com.df.papastone.item.03", "com.df.papastone.item.04", "com.df.papastone.item.05" };

    /// <summary>
    /// Runs once, after the static field initializers and before any member of G is used.
    /// </summary>
    static G()
    {
        Il2CppResolver.Init();
    }

    /// <summary>
    /// Switches to offline play by setting the flag and clearing login state through the auth and
    /// network managers. Both must already exist, so Init has to have run first.
    /// </summary>
    public static void SetOffline()
    {
        IsOfflineMode = true;
        Auth.ClearLoginState();
        Net.Logout();
    }

    /// <summary>
    /// Guarded by IsInitialized, which is set before any work, so repeated or re-entrant calls do
    /// nothing. Each manager lives on its own GameObject marked DontDestroyOnLoad, so it survives
    /// scene changes. Auth.Init and Ads.Init run only after their managers are assigned, because
    /// the Auth and Ads properties read those fields.
    /// </summary>
    public static void Init()
    {
        if (IsInitialized)
            return;

        IsInitialized = true;

        IgawHelper.InitPlugin();
        IAPControl.Init();

        // Makes every plain JsonConvert call use the project's settings, including SaveGameEndData
        // and LoadGameEndData below. Before Init, those calls fall back to Newtonsoft's defaults.
        JsonConvert.DefaultSettings = () =>
        {
            return JsonHelper.JsonSerializerSettings;
        };

        GameObject goOfResourceManager = new GameObject("_ResourceManger");
        _resourceManager = goOfResourceManager.AddComponent<ResourceManager>();
        UnityEngine.Object.DontDestroyOnLoad(goOfResourceManager);

        GameObject goOfAuthManager = new GameObject("_AuthManager");
        _authManager = goOfAuthManager.AddComponent<AuthManager>();
        UnityEngine.Object.DontDestroyOnLoad(goOfAuthManager);

        GameObject goOfAdsManager = new GameObject("_AdManager");
        _adsManager = goOfAdsManager.AddComponent<AdsManager>();
        UnityEngine.Object.DontDestroyOnLoad(goOfAdsManager);

        GameObject goOfNetworkRequest = new GameObject("_NetworkRequest");
        _networkRequest = goOfNetworkRequest.AddComponent<NetworkRequest>();
        UnityEngine.Object.DontDestroyOnLoad(goOfNetworkRequest);

        GameObject goOfDataLoader = new GameObject("_DataLoader");
        _dataLoader = goOfDataLoader.AddComponent<DataLoader>();
        UnityEngine.Object.DontDestroyOnLoad(goOfDataLoader);

        GameObject goOfDeviceManager = new GameObject("_DeviceManager");
        _deviceManager = goOfDeviceManager.AddComponent<DeviceManager>();
        UnityEngine.Object.DontDestroyOnLoad(goOfDeviceManager);

        GameObject goOfTapjoyManager = new GameObject("_TapjoyManager");
        _tapjoyManager = goOfTapjoyManager.AddComponent<TapjoyManager>();
        UnityEngine.Object.DontDestroyOnLoad(goOfTapjoyManager);

        // The log overlay is created only in Test builds.
        if (BuildConfig.Build == BuildType.Test)
        {
            GameObject prefabOfLogCanvas = ResourceManager.LoadPrefab("Prefab/99_Global/LogCanvas");
            GameObject goOfLogCanvas = UnityEngine.Object.Instantiate(prefabOfLogCanvas);
            goOfLogCanvas.name = "_LogCanvas";
            UnityEngine.Object.DontDestroyOnLoad(goOfLogCanvas);
        }

        _eventSystem = new EventSystem();

        Auth.Init();
        Ads.Init();

        // Reserves room for 500 tweeners and 125 sequences up front.
        DOTween.SetTweensCapacity(500, 125);
        Application.targetFrameRate = 50;

	// Starts loading each shared asset bundle by key as the last step of initialization.
	AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character);
	AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Trim);
	AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon);
	AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine);
	AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Sound);
	AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_CutImg);
    }

    public static void ClearScene()
    {
        // Only tears down the tutorial when one exists, because EndTutorial expects a live
        // manager.
        if (Tutorial != null) EndTutorial();
    }

    public static SceneObject ActiveSceneObject { get { return _activeSceneObject; } }
    public static void SetActiveSceneObject(SceneObject sceneObject)
    {
        _activeSceneObject = sceneObject;
    }

    public static PopupManager ActivePopupManager { get { return _activePopupManager; } }
    public static void SetActivePopupManager(PopupManager popupManager)
    {
        _activePopupManager = popupManager;
    }

    public static ResourceManager ResourceManager { get { return _resourceManager; } }
    public static NetworkRequest Net { get { return _networkRequest; } }
    public static DataLoader DataLoader { get { return _dataLoader; } }
    public static GameSettings GameSettings { get; private set; }
    public static DeviceManager DeviceManager { get { return _deviceManager; } }
    public static TapjoyManager TapjoyManager { get { return _tapjoyManager; } }
    public static PaymentManager Pay { get { return _paymentManager; } }
    public static AuthManager Auth { get { return _authManager; } }
    public static AdsManager Ads { get { return _adsManager; } }
    public static TutorialManager Tutorial { get { return _tutorialManager; } }
    /// <summary>
    /// Created lazily on first access rather than in Init, and then kept across scene loads like
    /// the other managers.
    /// </summary>
    public static IntroReplayManager IntroReplayManager {
	    get {
		    if (_introReplayManager == null) {
                GameObject goOfIntroReplayManager = new GameObject("_introReplayManager");
                _introReplayManager = goOfIntroReplayManager.AddComponent<IntroReplayManager>();
                UnityEngine.Object.DontDestroyOnLoad(_introReplayManager);
            }
            return _introReplayManager;
        }
    }
    public static EventSystem EventSystem { get { return _eventSystem; } }
    public static JsonSerializer JsonSerializer { get { return _jsonSerializer; } }
    /// <summary>
    /// Reads TutorialType.None whenever no tutorial manager is loaded.
    /// </summary>
    public static TutorialType TutorialState { get { return Tutorial != null ? Tutorial.TutorialState : TutorialType.None; } }
    /// <summary>
    /// Instantiates the tutorial prefab only if none is loaded, so repeated calls reuse the first
    /// instance.
    /// </summary>
    public static void LoadTutorial()
    {
        if (Tutorial == null)
        {
            var prefab = ResourceManager.LoadPrefab("Prefab/99_Global/TutorialManager");
            var go = UnityEngine.Object.Instantiate(prefab);
            go.name = "_TutorialManager";
            _tutorialManager = go.GetComponent<TutorialManager>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
    }

    /// <summary>
    /// Destroys the manager's GameObject at once and clears the field, so Tutorial and
    /// TutorialState report no tutorial right away. Calling this with no tutorial loaded
    /// dereferences null.
    /// </summary>
    public static void EndTutorial()
    {
        UnityEngine.Object.DestroyImmediate(_tutorialManager.gameObject);
        _tutorialManager = null;
    }

    /// <summary>
    /// Waits for DataLoader's check coroutine to finish before parsing content, so the tables are
    /// read only after that step completes.
    /// </summary>
    public static IEnumerator ProcessLoadContentsData()
    {
        yield return DataLoader.StartCoroutine(DataLoader.ProcessCheckData());
        LoadContentsData();
    }

    public static void LoadContentsData()
    {
        // The game rule is loaded first, before the tables.
        LoadGameRule();
        LoadDataTables();
    }

    /// <summary>
    /// Builds the resource name from the preset: null or empty gives "GameSettings.default", and
    /// "hard" gives "GameSettings.hard". The loaded object is initialized before anything else can
    /// use it.
    /// </summary>
    public static void LoadGameSetting(string preset = null)
    {
        var name = "GameSettings";
        if (string.IsNullOrEmpty(preset))
        {
            name += ".default";
        }
        else
        {
            name += $".{preset}";
        }
        GameSettings = ResourceManager.LoadData<GameSettings>(name);
        GameSettings.Initialize();
    }

    public static void LoadGameRule()
    {
        GameRule.Data = ResourceManager.LoadData<GameRule>("GameRule");
    }

    public static void LoadDataTables()
    {
        LevelCalculator.LoadData();

        LoadLangDataTables(ClientSettings.LanguageCode);

        ResourceManager.LoadDataTable("RandomBox", ref RandomBoxData.Table);
        ResourceManager.LoadDataTable("RankBonus", ref RankingBonus.Table);
    }

    /// <summary>
    /// Language tables are chosen by a two-digit code, so langCode 3 loads "Achievement_03".
    /// PlatformAchievementData has no language suffix. forceLoad is passed through to each loader,
    /// the scene-loading data and the quest info.
    /// </summary>
    public static void LoadLangDataTables(int langCode, bool forceLoad = false)
    {
        ResourceManager.LoadDataTable($"PlatformAchievementData", ref PlatformAchievementData.Table, forceLoad);
        ResourceManager.LoadDataTable($"Achievement_{langCode:D2}", ref AchievementData.Table, forceLoad);
        ResourceManager.LoadDataTable($"Character_{langCode:D2}", ref Character.Table, forceLoad);
        ResourceManager.LoadDataTable($"EpSelect_{langCode:D2}", ref EpisodeData.Table, forceLoad);
        ResourceManager.LoadDataTable($"InvenItem_{langCode:D2}", ref InvenItem.Table, forceLoad);
        ResourceManager.LoadDataTable($"Treasure_{langCode:D2}", ref TreasureData.Table, forceLoad);
        ResourceManager.LoadDataTable($"TimeItem_{langCode:D2}", ref TimeItemData.Table, forceLoad);
        SceneLoadingObj.LoadJsonData(langCode, forceLoad);
        QuestManager.LoadCurrentQuestInfo(forceLoad);
    }

    /// <summary>
    /// Pages through the Facebook friend list until no "after" cursor is left. The first page's
    /// summary.total_count sets the array size, and every page's entries are written at the running
    /// friendIndex. Any JSON parse failure resets FriendRankDatas to empty and ends the coroutine.
    /// Otherwise unused slots are removed at the end.
    /// </summary>
    public static IEnumerator ProcessLoadFriendRankDatas(NetReply reply)
    {
        var isFailed = false;
        var isFirst = true;
        int friendIndex = 0;

	string query = FBManager.FriendListQuery;
        while (true) {
            bool isLoadedFriends = false;

            // Each page gets a fresh NetReply carrying the caller's options, so one page's reply
            // state does not carry into the next request.
            NetReply reply2 = new NetReply();
            reply.CopyOptions(reply2);

            yield return Net.StartCoroutine(FBManager.ProcessCallFacebookApi(reply2, query, (result) =>
            {
                // Cancellation and errors are only logged, and the raw result is still parsed
                // below.
                if (result.Cancelled)
                {
                    UnityEngine.Debug.LogWarning("InitUserPopup CallFacebookAPI Cancelled");
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    UnityEngine.Debug.LogError("InitUserPopup CallFacebookAPI Error : " + result.Error);
                }

                var json = SimpleJSON.JSONNode.Parse(result.RawResult);
                if (json != null)
                {
                    if (isFirst)
                    {
                        int totalUserCount = json["summary"]["total_count"].AsInt;
                        FriendRankDatas = new RankData[totalUserCount];
                        isFirst = false;
                    }

                    var dataList = json["data"].Childs;
                    foreach (var data in dataList)
                    {
                        // Each friend starts with a zeroed score for every episode, to be filled
                        // in later by episode index.
                        FriendRankDatas[friendIndex++] = new RankData
                        {
                            Id = data["id"],
                            Name = data["name"],
                            ProfileUrl = data["picture"]["data"]["url"],
                            Records = new int[GameRule.Data.EpisodeCount],
                        };
                    }

                    // When a cursor exists, the next request appends "&after=<cursor>" to the base
                    // query. A null query stops the outer loop after this page.
                    var cursors = json["paging"]["cursors"]["after"];
                    if (cursors != null)
                    {
                        query = FBManager.FriendListQuery + "&after=" + cursors;
                    }
                    else
                    {
                        query = null;
                    }
                }
                else
                {
                    isFailed = true;
                }

                isLoadedFriends = true;
            }));

            // The callback may finish after the coroutine resumes, so this loop polls once per
            // frame until the page has arrived or has failed.
            while (!isLoadedFriends || isFailed)
            {
                if (isFailed)
                {
                    FriendRankDatas = new RankData[0];
                    yield break;
                }
                yield return null;
            }

            if (query == null) break;
        }

        // Drops empty slots left when fewer friends arrived than total_count promised.
        FriendRankDatas = FriendRankDatas.Where(p => p != null).ToArray();
    }

    public static void CleanFriendData()
    {
        FriendRankDatas = new RankData[0];
    }

    /// <summary>
    /// Returns a new array, so FriendRankDatas itself is not reordered. Entries are sorted highest
    /// first by their score for episodeIndex, and any additional entries need a Records array long
    /// enough for that index. List.Sort is not stable, so equal scores can come back in any order.
    /// </summary>
    public static RankData[] GetFriendRanksByEpisode(int episodeIndex, IEnumerable<RankData> additional = null)
    {
        var datas = FriendRankDatas.ToList();
        if (additional != null)
        {
            datas.AddRange(additional);
        }
        datas.Sort((x, y) => y.Records[episodeIndex].CompareTo(x.Records[episodeIndex]));
        return datas.ToArray();
    }

    /// <summary>
    /// Scales child uniformly to fit inside parent and never enlarges it. For example, parent
    /// (100,200) and child (200,100) give per-axis factors 0.5 and 1, the smaller factor 0.5 wins,
    /// and the result is (100,50). A child already inside parent comes back unchanged.
    /// </summary>
    public static Vector2 RectResize(Vector2 parent, Vector2 child)
    {
        Vector2 scaleVector = Vector2.one;

        if (child.x > parent.x)
        {
            scaleVector.x = parent.x / child.x;
        }

        if (child.y > parent.y)
        {
            scaleVector.y = parent.y / child.y;
        }

        float scale = scaleVector.x < scaleVector.y ? scaleVector.x : scaleVector.y;
        return child * scale;
    }

    /// <summary>
    /// Hides the notice by its image URL, not its index, so the hidden list stays valid when the
    /// notice order changes. The list is stored comma-joined together with today's server date as
    /// yyyyMMdd. Adding the same notice twice stores its URL twice.
    /// </summary>
    public static void AddIgnoreNoticeList(int noticeIndex)
    {
        IgnoreNoticeList.Add(NoticeList[noticeIndex].ImageUrl);

        Net_ST.I.SAVETEXT("Big_Banner_offList", string.Join(",", IgnoreNoticeList.ToArray()));
        Net_ST.I.SAVETEXT("Big_Banner_offTime", ServerClock.Now.ToString("yyyyMMdd"));
    }

    /// <summary>
    /// Saves again only if the URL was actually in the list.
    /// </summary>
    public static void RemoveIgnoreNoticeList(int noticeIndex)
    {
        if (IgnoreNoticeList.Remove(NoticeList[noticeIndex].ImageUrl))
        {
            Net_ST.I.SAVETEXT("Big_Banner_offList", string.Join(",", IgnoreNoticeList.ToArray()));
            Net_ST.I.SAVETEXT("Big_Banner_offTime", ServerClock.Now.ToString("yyyyMMdd"));
        }
    }

    /// <summary>
    /// The handler is subscribed right before loading and removes itself on the first result, so
    /// each call handles exactly one load.
    /// </summary>
    public static void LoadPlatformAchievements()
    {
        GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
        Singleton<GooglePlayManager>.Instance.LoadAchievements();
    }

    private static void OnAchievementsLoaded(GooglePlayResult result)
    {
        GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;

        if (result.IsSucceeded)
        {
            UnityEngine.Debug.Log($"Total Achievements:" + Singleton<GooglePlayManager>.Instance.Achievements.Count);

            // After a successful load, every locally known achievement is re-evaluated and
            // reported. This skips the login check in the public entry point.
            foreach (var data in AchievementData.Table.Values)
            {
                OnAchievementValueChangedInternal(data.Id);
            }
        }
        else
        {
            UnityEngine.Debug.Log("Achievements Loaded error: " + result.Message);
        }
    }

    /// <summary>
    /// Ignored unless the user is signed in with the platform's auth type.
    /// </summary>
    public static void OnAchievementValueChanged(int achivementId)
    {
        if (!G.Auth.IsLogined(G.Auth.PlatformAuthType))
            return;

        OnAchievementValueChangedInternal(achivementId);
    }

    /// <summary>
    /// Needs the id to be present in both AchievementData.Table and PlatformAchievementData.Table,
    /// or the dictionary lookup throws. Achievements without a Google id are skipped.
    /// </summary>
    private static void OnAchievementValueChangedInternal(int achivementId)
    {
        var data = AchievementData.Table[achivementId];

        var platform = PlatformAchievementData.Table[data.Id];

        string googleId = platform.GoogleId;
        if (string.IsNullOrEmpty(googleId))
            return;

        // A level-0 achievement whose count has not reached its first threshold is not reported.
        // With NowCount 3 and AchCount[0] 5 it returns here, while at 5 it reports full progress.
        if (data.UserLevel == 0 && data.NowCount < data.AchCount[0])
            return;

        PlayGamesPlatform.Instance.ReportProgress(googleId, 100.0f, (bool state) => 
        {
        });
    }

    public static void LoadLeaderboardScore()
    {
        if (!G.Auth.IsLogined(G.Auth.PlatformAuthType))
            return;

        // Reports the best score across all episodes. Enumerable.Max throws if BestRecords is
        // empty.
        var maxScore = G.PlayerDataInfo.BestRecords.Max();
        OnLeaderboardScoreChanged(maxScore);
    }

    public static void OnLeaderboardScoreChanged(long score)
    {
        if (!G.Auth.IsLogined(G.Auth.PlatformAuthType))
            return;

        UnityEngine.Debug.Log($"Report LeaderboardScore: {score}");
        PlayGamesPlatform.Instance.ReportScore(score, GameRule.Data.ScoreLeaderboardIdGoogle, (bool state) =>
        {
        });
    }

    /// <summary>
    /// Maps a listed price to its store product id, so 5500 gives the second SKU. Any price not
    /// listed gives an empty string.
    /// </summary>
    public static string PriceToSkuString(int price)
    {
        switch (price)
        {
            case 1100: return PurchaseItemsSkus[0];
            case 5500: return PurchaseItemsSkus[1];
            case 11000: return PurchaseItemsSkus[2];
            case 22000: return PurchaseItemsSkus[3];
            case 55000: return PurchaseItemsSkus[4];
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Same price mapping as PriceToSkuString, but for the Apple product ids.
    /// </summary>
    public static string PriceToAppleSkuString(int price)
    {
        switch (price)
        {
            case 1100: return PurchaseItemsAppleSkus[0];
            case 5500: return PurchaseItemsAppleSkus[1];
            case 11000: return PurchaseItemsAppleSkus[2];
            case 22000: return PurchaseItemsAppleSkus[3];
            case 55000: return PurchaseItemsAppleSkus[4];
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Keeps the pending game-end result in PlayerPrefs so it can be resent after a restart.
    /// </summary>
    public static void SaveGameEndData()
    {
        var data = JsonConvert.SerializeObject(GameEndDataInfo);
        PlayerPrefs.SetString("UnsavedGameEndData", data);
    }

    /// <summary>
    /// Returns false when nothing is saved. It also returns false, and discards the saved data,
    /// when the data belongs to another login id. Otherwise it rebuilds the screenshot texture from
    /// the stored encoded bytes before publishing the data as GameEndDataInfo.
    /// </summary>
    public static bool LoadGameEndData()
    {
        var str = PlayerPrefs.GetString("UnsavedGameEndData");
        if (string.IsNullOrEmpty(str))
            return false;

        var data = JsonConvert.DeserializeObject<GameEndData>(str);
        if (data.PlayerId != G.PlayerDataInfo.LoginId)
        {
            FlushGameEndData();
            return false;
        }

        data.EndScreenShot = new Texture2D(data.EndScreenShotWidth, data.EndScreenShotHeight, TextureFormat.RGB24, false);
        data.EndScreenShot.LoadImage(data.EndScreenShotData);
        data.EndScreenShot.Apply();
        GameEndDataInfo = data;
        return true;
    }

    public static void FlushGameEndData()
    {
        PlayerPrefs.DeleteKey("UnsavedGameEndData");
    }

    public static bool IsExternalReadPermission = false;
    public static bool IsExternalWritePermission = false;
}

/// <summary>
/// Adapts GameCenterManager's single auth-finished event to per-call callbacks.
/// </summary>
public static class GameCenterWrapper
{
	static CancellationToken _lastCancellationToken;
	static Action<SA.Common.Models.Result> _authFinishedAction;

	public static void Init()
	{
		// Must run before StartAuth or SimpleAuth, or the completion action is never invoked.
		GameCenterManager.OnAuthFinished += OnAuthFinished;
	}

	/// <summary>
	/// Fires the pending action at most once and then clears it, so a later auth event without a
	/// new request is ignored.
	/// </summary>
	private static void OnAuthFinished(SA.Common.Models.Result result)
	{
		if (_authFinishedAction != null)
		{
			_authFinishedAction(result);
			_authFinishedAction = null;
		}
	}

	/// <summary>
	/// Runs the network online check first, then turns the callback-based StartAuth into a
	/// coroutine by polling a flag each frame until the result arrives.
	/// </summary>
	public static IEnumerator ProcessStartAuth(Action<SocialAuthResult> authResultCallback = null)
	{
		var reply = new NetReply();

		yield return G.Auth.StartCoroutine(G.Net.ProcessCheckOnline(reply));

		var isProcessing = true;

		StartAuth((result) =>
		{
			if (authResultCallback != null)
			{
				authResultCallback(result);
			}

			isProcessing = false;
		});

		while (isProcessing) yield return null;
	}
		
	/// <summary>
	/// Flags the previous request's token as cancelled before starting a new one. The stored action
	/// is replaced, so only the newest request's callback receives the result.
	/// </summary>
	public static void StartAuth(Action<SocialAuthResult> authResultCallback = null)
	{
		if (_lastCancellationToken != null)
		{
			_lastCancellationToken.IsCancel = true;
		}

		CancellationToken currentToken = new CancellationToken();
		_lastCancellationToken = currentToken;

		_authFinishedAction = (result) =>
		{
			var authResult = new SocialAuthResult { AuthType = AuthType.GameCenter, IsSuccess = result.IsSucceeded };

			// The token is left empty and only the Game Center player id is reported. Achievements
			// and the leaderboard score are synced right after success.
			if (result.IsSucceeded)
			{
				authResult.TokenString = string.Empty;
				authResult.UserId = GameCenterManager.Player.Id;

				G.LoadPlatformAchievements();
				G.LoadLeaderboardScore();

				UnityEngine.Debug.Log($"GameCenter Authenticate Success");
				UnityEngine.Debug.Log($"Token: {authResult.TokenString}, Id: {authResult.UserId}");
			}
			else
			{
				UnityEngine.Debug.Log($"GameCenter Authenticate Failed");
			}

			if (authResultCallback != null)
			{
				authResultCallback(authResult);
			}
		};

		GameCenterManager.Init();
    }

	/// <summary>
	/// Replaces any pending StartAuth action, so a StartAuth callback still waiting will not fire.
	/// This path just records the outcome in the auth manager and, on success, syncs achievements
	/// and the leaderboard score.
	/// </summary>
	public static void SimpleAuth()
	{
		_authFinishedAction = (result) =>
		{
			G.Auth.SetAuth(AuthType.GameCenter, result.IsSucceeded);

			if (result.IsSucceeded)
			{
				G.LoadPlatformAchievements();
				G.LoadLeaderboardScore();
			}
		};

		GameCenterManager.Init();
	}
}
