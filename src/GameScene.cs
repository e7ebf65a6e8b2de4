/*
 * Runs one play session of the game scene from loading to exit. Awake registers a control handler
 * with the GameController and Start launches the Initialize coroutine, which prepares start data
 * (building test data when none was passed in), loads asset bundles, sets up the camera, input UI
 * and controller, optionally plays the intro, and starts the game. Update relays keyboard input
 * and re-applies an application pause. Time.timeScale serves as the pause flag: Pause sets it to
 * 0, and the pause dialog's callback resumes with a countdown, ends the game, or restarts. Ending
 * captures a screenshot into GameEndData before loading the end scene, while restarting reports
 * the result to the server and reloads this scene.
 */
using System.Collections;
using System.Linq;
using LitJson;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class GameScene : SceneObject
{
    [Header("Game Screen")]
    public Transform[] MainCameraTransforms;
    public Camera MainCamera;
    public Camera UiCamera;
    public Canvas InfoCanvas;
    public CanvasGroup UiCanvasGroup;
    public HpProgress HpProgress;
    public Image HpProgressBackground;
    public Text DistanceLabel;
    public TextMesh ScreenDistanceLabel;
    public BackPanel BackPanel;

    //getLabel
    public Text FrameMinLabel;
    public Text FrameAvgLabel;
    public Text FrameCurLabel;

    //EarningsItem
    public Image GoldIcon;
    public Text GoldLabel;
    public GameObject RandomBoxParent;
    public Text RandomBoxLabel;
    public CanvasGroup ComboObject;
    public Text ComboLabel;
    public Slider ComboProgress;
    public Text ComboBonusDistanceLabel;

    public GameStartAnimation GameStartObject;

    [Header("Gauge Effect")]
    public Animator DashAnimation;
    public Animator DashPrepareAnimation;
    public Animator MagnetAnimation;
    public ItemGainEffect ItemGainEffect;

    public GameQuest GameQuest;
    public WarningScreen WarningScreen;

    public ActiveItems ActiveItems;
    [Header("Move Button")]
    public GameObject MoveButtonPanel;
    public MoveButton MoveLeftButton;
    public MoveButton MoveCenterButton;
    public MoveButton MoveCenterUpButton;
    public MoveButton MoveRightButton;
    /// <summary>
    /// Awake overwrites this with a fixed order of left, center, center-up, right, so any inspector
    /// value is replaced.
    /// </summary>
    public MoveButton[] MoveButtons;
    public TouchPanel TouchPanel;
    public Animator ReadyGoAnimator;

    public GameOverAnimation GameOverAnimation;
    public GamePauseDialog GamePauseDialog;
    public GameEndDialog GameEndDialog;
    public GameAdvantageDialog GameAdvantageDialog;
    #region GameControl
    public GameController Controller;
    /// <summary>
    /// Created in Awake and added as a listener on Controller, so it is in place before
    /// Controller.Initialize runs.
    /// </summary>
    private GameControlHandler _handler;
    /// <summary>
    /// Stays null until Initialize finishes Controller.Initialize; Update only calls
    /// FrameRate.Update once Controller.IsInitialized is true.
    /// </summary>
    private FrameRate FrameRate;
    #endregion

    /// <summary>
    /// In Public builds Awake deactivates every object in this array.
    /// </summary>
    public GameObject[] TestObjects = null;

    public bool SkipStartAnimation = false;
    
    // 어드민 패널의 Game Scene 시작 버튼 변경선택으로 사용. 0인 경우 무시. 
    public int CharacterId = 0;
    /// <summary>
    /// Turned into an episode index by subtracting 10001, so 10003 selects episode index 2.
    /// </summary>
    public int MapId = 0;
    /// <summary>
    /// When not None, Start writes it into the player's tutorial state and starts that tutorial
    /// before Initialize runs.
    /// </summary>
    public TutorialType TestTutorial = TutorialType.None;

    /// <summary>
    /// UI input stays disabled here and is only enabled by Initialize after the intro has played.
    /// </summary>
    protected void Awake()
    {
        MoveButtons = new MoveButton[] { MoveLeftButton, MoveCenterButton, MoveCenterUpButton, MoveRightButton };
        UiCanvasGroup.interactable = false;

        // 게임 초기화
        _handler = new GameControlHandler(this);
        Controller.AddListener(_handler);

        if (BuildConfig.Build == BuildType.Public)
        {
            foreach (GameObject go in TestObjects)
                go.SetActive(false);
        }

    }


    protected void Start()
    {
        if (TestTutorial != TutorialType.None)
        {
            G.PlayerDataInfo.TutorialState = TestTutorial;
            G.LoadTutorial();
            G.Tutorial.StartTutorial(G.PlayerDataInfo.TutorialState);
        }
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// Each numbered step depends on the one before: bundles must be loaded before the quest,
    /// camera and UI use them, and the controller must finish initializing before it is marked
    /// ready and given input.
    /// </summary>
    private IEnumerator Initialize()
    {
        Debug.Log("Start GameLoading: " + Time.realtimeSinceStartup);

#region test Data
        // No start info means the scene was launched without the lobby, so fixed sample values are
        // filled in to let the game run.
        if (G.GameStartInfo == null)
        {
            G.LoadGameSetting(null);

            G.GameStartInfo = new GameStartInfo
            {
                IsFastStart = true,
                GameMode = -1,
                EpisodeIndex = 0,
                CharacterId = 2,
                CharacterLevel = 2,
                FeedbackLineInfo = new FeedbackLineInfo()
                {
                    MyAverage = 10000,
                    MyBest = 20000,
                    WorldBest = 30000,
                    Rank1 = 15000,
                    Rank2 = 25000,
                    Rank3 = 29000,
                },
                Quest = new GameQuestInfo
                {
                    Type = QuestManager.QuestType.GetPoint,
                    CountType = QuestManager.QuestCountType.Cumulative,
                    Count = 0,
                    MaxCount = 100000,
                },
                Treasures = new GameTreasureData[]
                {
                    new GameTreasureData
                    {
                        Id = 16,    // FastStarter
                        Level = 9
                    },
                },
                IsGameContinue = true,
            };

            // Five sample ghost players get random distances from 2000 to 99999 and character ids
            // from 1 to 10, because the integer Random.Range excludes its upper bound. Their times
            // come from RecordInfoData.MakeDummyTime.
            var dummys = new List<GhostPlayerData>();
            for( int i=0; i<5; ++i )
            {
                int distance = UnityEngine.Random.Range( 2000, 100000 );
                dummys.Add( new GhostPlayerData()
                {
                    Name = i.ToString(),
                    Nick = i.ToString(),
                    CharacterId = UnityEngine.Random.Range( 1, 11 ),
                    Distance = distance,
                    Time = TimeSpan.FromSeconds( RecordInfoData.MakeDummyTime( distance ) ),
                } );
            }
            G.GameStartInfo.GhostPlayerDatas = dummys.ToArray();

            if (CharacterId > 0)
            {
                G.GameStartInfo.CharacterId = CharacterId;
            }
            if (MapId > 0)
            {
                G.GameStartInfo.EpisodeIndex = MapId - 10001;
            }
        }
        else
        {
            // A tutorial type in the start info takes priority; otherwise the HardReady state is
            // read from the player data in normal mode.
            if (G.GameStartInfo.TutorialType != TutorialType.None)
            {
                G.LoadTutorial();
                G.Tutorial.StartTutorial(G.GameStartInfo.TutorialType);
            }
            //lobbyMenu에서 튜토리얼 시작시에 gameStartInfo.TutorialType이 Null일 가능성이 높으며 playerDataInfo로 판단함.
            else if (G.PlayerDataInfo.TutorialState == TutorialType.HardReady && G.GameStartInfo.GameMode == (int)RoomType.NormalMode)
            {
                G.LoadTutorial();
                G.Tutorial.StartTutorial(TutorialType.HardReady);
            }
                

            // A negative game mode loads settings with an empty key; otherwise the mode number is
            // used as text, so mode 3 passes "3".
            G.LoadGameSetting(G.GameStartInfo.GameMode < 0 ? string.Empty : G.GameStartInfo.GameMode.ToString());
        }
#endregion

        // Play data is rebuilt for every run. The BGM name ends in a random number from 1 to 4,
        // since 5 is excluded.
        G.GamePlayData = new GamePlayData
        {
            BgmName = string.Format("BGM_Main_{0}", UnityEngine.Random.Range(1, 5)),
        };

        G.GameEndDataInfo = new GameEndData();

        // A full collection is forced before the bundle loads begin.
        System.GC.Collect();
        // #1 Load Asset Bundle
        Debug.Log("GameInit:: Start ProcessLoadGameUiBundle: " + Time.realtimeSinceStartup);
        // The bundle coroutines run one after another, and each yield waits for its bundle to
        // finish before the next starts.
        yield return StartCoroutine(AssetBundleManager.ProcessLoadGameUiBundle());

        Debug.Log("GameInit:: Start ProcessLoadGameResourceBundle: " + Time.realtimeSinceStartup);
        yield return StartCoroutine(AssetBundleManager.ProcessLoadGameResourceBundle());

        Debug.Log("GameInit:: Start ProcessLoadCharacterSpineBundle: " + Time.realtimeSinceStartup);
        yield return StartCoroutine(AssetBundleManager.ProcessLoadCharacterSpineBundle());
        Debug.Log("GameInit:: Start ProcessLoadCharacterImageBundle: " + Time.realtimeSinceStartup);
        yield return StartCoroutine(AssetBundleManager.ProcessLoadCharacterImageBundle());

        Debug.Log("GameInit:: Start LoadAssetBundle::AssetBundle_Key_of_Character_Trim: " + Time.realtimeSinceStartup);
        // These two loads are plain calls, not awaited coroutines.
        AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Trim);
        Debug.Log("GameInit:: Start LoadAssetBundle::AssetBundle_Key_of_Sound: " + Time.realtimeSinceStartup);
        AssetBundleManager.LoadAssetBundle(AssetBundleManager.AssetBundle_Key_of_Sound);
        GameQuest.Set();

        // #2 Camera
        InitializeCamera();

        // #3 게임 UI 초기화
        InitializeUi();

        // #4 게임 Controller 초기화
        Debug.Log("GameInit:: Start Controller.Initialize: " + Time.realtimeSinceStartup);
        // Waiting here ensures SetReady, SetInput and PlayBgm below act on a fully initialized
        // controller.
        yield return StartCoroutine(Controller.Initialize());
        Debug.Log("GameInit:: End Controller.Initialize: " + Time.realtimeSinceStartup);

        FrameRate = new FrameRate();

        // #5 게임 준비
        Controller.SetReady(true);
        Controller.SetInput(true);
        FrameRate.Start();
        Controller.Sound.PlayBgm(G.GamePlayData.BgmName, true);

        // #6 시작 애니메이션
        Debug.Log("GameInit:: Start Game: " + Time.realtimeSinceStartup);
        // The intro plays only outside tutorials and when SkipStartAnimation is off. Otherwise the
        // loading overlay and the start object are hidden right away.
        if (G.TutorialState == TutorialType.None && !SkipStartAnimation)
        {
            yield return StartCoroutine(ProcessGameStartAnimation());
        }
        else
        {
            SceneLoadingObj.GetLoadingObj().DisappearObject();
            GameStartObject.gameObject.SetActive(false);
        }

        // The UI becomes interactable only after the intro and any fast-start dialog have
        // completed.
        Controller.OnShowUi();
        UiCanvasGroup.interactable = true;

        // #7 게임 시작
        Controller.StartGame();
        Controller.OnStartGame();


        
    }

    /// <summary>
    /// Only perspective mode changes anything. It acts on Camera.main, not on the MainCamera field,
    /// and leaves the camera unchanged otherwise.
    /// </summary>
    private void InitializeCamera()
    {

        if (G.GameSettings.IsPerspective)
        {
            Camera.main.orthographic = false;
            Camera.main.transform.SetLocalPosition(0, -7, -10);
            Camera.main.transform.SetLocalRotation(-35, 0, 0);
        }

    }

    /// <summary>
    /// Button mode shows the four move buttons and skins them from the input settings, while swipe
    /// mode routes touch events to OnSwipeTouchPanel. Any other mode leaves both panels as they are
    /// in the scene.
    /// </summary>
    private void InitializeUi()
    {
        if (G.GameSettings.InputMode == InputMode.Button)
        {
            MoveButtonPanel.SetActive(true);
            TouchPanel.gameObject.SetActive(false);

            ApplyMoveButtonSprite(MoveLeftButton, G.GameSettings.InputLeft);
            ApplyMoveButtonSprite(MoveRightButton, G.GameSettings.InputRight);
            ApplyMoveButtonSprite(MoveCenterButton, G.GameSettings.InputCenter);
            ApplyMoveButtonSprite(MoveCenterUpButton, G.GameSettings.InputCenterUp);
        }
        else if (G.GameSettings.InputMode == InputMode.Swipe)
        {
            TouchPanel.gameObject.SetActive(true);
            MoveButtonPanel.SetActive(false);
            TouchPanel.TouchEvents = OnSwipeTouchPanel;
        }
    }

    /// <summary>
    /// Shifts the background, feedback line, player and ghost down 8 units and fades in the episode
    /// name over 1 second. It then moves everything back over 1.5 seconds while the name fades out
    /// during the last 0.8 seconds. After that it may show the fast-start dialog, runs the
    /// countdown, fades the UI in, and applies the fast-start advantage.
    /// </summary>
    private IEnumerator ProcessGameStartAnimation()
    {
        float backgroundMoveY = 8f;
        float backgroundMoveDuration = 1.5f;

        // The game UI stays invisible until the fade near the end of this coroutine.
        UiCanvasGroup.alpha = 0f;

        // The background offset is divided by WallSpeed.y, so with a wall speed of 4 the value
        // passed is -2 rather than -8.
        Controller.Background.Move(0, -backgroundMoveY / G.GameSettings.WallSpeed.y, backgroundMoveDuration);
        Controller.FeedbackLine.transform.SetLocalPositionY(-backgroundMoveY);
        Controller.Player.transform.SetLocalPositionY(-backgroundMoveY);
        Controller.GhostPlayer.transform.SetLocalPositionY(-backgroundMoveY);
        GameStartObject.EpisodeNameText.color = new Color(1f, 1f, 1f, 0f);

        // The outlines are made transparent so they fade in together with the text.
        var nameTextOutLines = GameStartObject.EpisodeNameText.GetComponents<FastOutline8>();
        for (int i = 0; i < nameTextOutLines.Length; ++i)
            nameTextOutLines[i].effectColor = new Color(0f, 0f, 0f, 0f);

        GameStartObject.EpisodeNameAlpha.color = new Color(0f, 0f, 0f, 0f);
        // The name is read at SelectedEpisodeIndex + 1. " - " becomes a line break followed by "~
        // ", and " ~" is appended, so "A - B" shows as "A" over "~ B ~".
        GameStartObject.EpisodeNameText.text = EpisodeData.Table[G.PlayerDataInfo.SelectedEpisodeIndex + 1].Name.Replace(" - ", "\n~ ") + " ~";

        // Four frames pass with the shifted positions and transparent colors in place before the
        // loading overlay is hidden.
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        SceneLoadingObj.GetLoadingObj().DisappearObject();

        // The backdrop, outlines and text all fade over 1 second on fixed update. Only the text
        // tween is awaited, and it ends together with the others.
        DOTween.ToAlpha(() => GameStartObject.EpisodeNameAlpha.color, p => GameStartObject.EpisodeNameAlpha.color = p, 0.36078432f, 1).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);

        for (int i = 0; i < nameTextOutLines.Length; ++i)
        {
            // The index is copied per iteration so each lambda targets its own outline rather than
            // the loop variable's final value.
            int outlineIndex = i;
            DOTween.ToAlpha(() => nameTextOutLines[outlineIndex].effectColor, p => nameTextOutLines[outlineIndex].effectColor = p, 1, 1).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
        }

        yield return DOTween.ToAlpha(() => GameStartObject.EpisodeNameText.color, p => GameStartObject.EpisodeNameText.color = p, 1, 1).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear).WaitForCompletion();
        // This reverses the earlier background move using the same offset and the 1.5-second
        // duration.
        Controller.Background.Move(0, backgroundMoveY / G.GameSettings.WallSpeed.y, backgroundMoveDuration);

        // Each fade-out waits 1.5 − 0.8 = 0.7 seconds, then runs for 0.8 seconds, so it finishes
        // when the 1.5-second move does.
        DOTween.ToAlpha(() => GameStartObject.EpisodeNameAlpha.color, p => GameStartObject.EpisodeNameAlpha.color = p, 0, 0.8f).SetDelay(backgroundMoveDuration - 0.8f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);

        for (int i = 0; i < nameTextOutLines.Length; ++i)
        {
            int outlineIndex = i;
            DOTween.ToAlpha(() => nameTextOutLines[outlineIndex].effectColor, p => nameTextOutLines[outlineIndex].effectColor = p, 0, 0.8f).SetDelay(backgroundMoveDuration - 0.8f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
        }

        DOTween.ToAlpha(() => GameStartObject.EpisodeNameText.color, p => GameStartObject.EpisodeNameText.color = p, 0, 0.8f).SetDelay(backgroundMoveDuration - 0.8f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);


        
        Controller.FeedbackLine.transform.DOLocalMoveY(0, backgroundMoveDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
        Controller.GhostPlayer.transform.DOLocalMoveY(0, backgroundMoveDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
        // Only the player's move is awaited; the feedback line and ghost tweens have the same
        // duration and finish with it.
        yield return Controller.Player.transform.DOLocalMoveY(0, backgroundMoveDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear).WaitForCompletion();

        // The fast-start dialog fades in, and the loop polls each frame until its close callback
        // sets the flag. The dialog is then faded out and deactivated before the countdown begins.
        if (G.GameStartInfo.IsFastStart && G.TutorialState == TutorialType.None)
        {
            GameAdvantageDialog.CanvasGroup.alpha = 0;
            GameAdvantageDialog.gameObject.SetActive(true);
            DOTween.To(() => GameAdvantageDialog.CanvasGroup.alpha, p => GameAdvantageDialog.CanvasGroup.alpha = p, 1, 0.5f).SetUpdate(UpdateType.Fixed);

            var isAdvantageDialogClosed = false;
            GameAdvantageDialog.Show(arg =>
            {
                isAdvantageDialogClosed = true;
            });

            while (!isAdvantageDialogClosed)
                yield return null;

            yield return DOTween.To(() => GameAdvantageDialog.CanvasGroup.alpha, p => GameAdvantageDialog.CanvasGroup.alpha = p, 0, 0.5f).SetUpdate(UpdateType.Fixed).OnComplete(() =>
            {
                GameAdvantageDialog.gameObject.SetActive(false);
            }).WaitForCompletion();
        }

        Controller.OnPlayCountdown(2, 0.2f, 0.1f);
        // The advantage is reset to 0 here, and the fast-starter value is applied only after the
        // UI fade further down.
        Controller.Player.SetStartAdvantage(0);

        // For example, a delay of 0.5 with a multiplier of 1 gives 0.5 × (1 + 1) = 1.0 fixed
        // seconds of waiting.
        var maxJumpTime = G.GameSettings.StartAdvantageJumpDelay * (1 + G.GameSettings.JumpTimeRowMultiplier);
        yield return new WaitForFixedSeconds(maxJumpTime);

        // The 0.3-second delay plus the 0.6-second fade equals the 0.9-second wait below, so the
        // UI is fully visible before the fast starter is applied.
        DOTween.To(() => UiCanvasGroup.alpha, p => UiCanvasGroup.alpha = p, 1, 0.6f).SetDelay(0.3f).SetUpdate(UpdateType.Fixed).SetEase(Ease.InQuart);
        yield return new WaitForFixedSeconds(0.9f);

        if (G.GamePlayData.IsUseFastStarter)
            Controller.Player.SetStartAdvantage(G.GameStartInfo.Character.FastStartPoint);
    }

    /// <summary>
    /// Runs while Time.timeScale is 0, which is why every tween uses SetUpdate(true) and the final
    /// wait uses real time. The game only resumes when timeScale is set back to 1 at the end.
    /// </summary>
    private IEnumerator ProcessGameResumeAnimation()
    {
        GameStartObject.gameObject.SetActive(true);
        GameStartObject.EpisodeNameText.gameObject.SetActive(false);
        GameStartObject.EpisodeNameAlpha.gameObject.SetActive(false);

        // A fresh copy of the countdown text is created for each number, showing 2 and then 1.
        // Each copy scales and fades in over 0.5 seconds, and its 0.15-second fade-out is not
        // awaited.
        var countdownLength = 2;
        for (var i = 0; i < countdownLength; i++)
        {
            var go = GameStartObject.gameObject.AddChild(GameStartObject.CountdownText.gameObject);
            go.transform.localPosition = GameStartObject.CountdownText.transform.localPosition;
            go.SetActive(true);
            var text = go.GetComponent<Text>();
            text.text = string.Format("{0}", countdownLength - i);
            text.color = new Color(1, 1, 1, 0);
            text.transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.5f).SetUpdate(true).SetEase(Ease.OutQuart).WaitForCompletion();

            yield return text.DOFade(1f, 0.5f).SetUpdate(true).SetEase(Ease.Linear).WaitForCompletion();
            text.DOFade(0, 0.15f).SetUpdate(true).SetEase(Ease.Linear).WaitForCompletion();
        }

        ReadyGoAnimator.gameObject.SetActive(true);
        ReadyGoAnimator.Play("go");

        // First throws if the controller has no clip named "go". The clip's length sets how long
        // the game stays frozen after the countdown.
        var clip = ReadyGoAnimator.runtimeAnimatorController.animationClips.First(p => p.name == "go");
        yield return new WaitForSecondsRealtime(clip.length);

        // 게임 재개
        Time.timeScale = 1;
    }

    /// <summary>
    /// InputType is tested as bit flags. Any value containing Center gets up sprites, using the
    /// double variant when Double is also set. Exactly Left or Right gets the arrow sprites, and
    /// None hides the button. Any other value without Center gets the side sprite with separate
    /// left and right highlight images.
    /// </summary>
    private void ApplyMoveButtonSprite(MoveButton button, InputType type)
    {
        if ((type & InputType.Center) != 0)
        {
            if ((type & InputType.Double) != 0)
            {
                button.Image.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_up_double");
                button.HighlightBackground.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_up_double");
                button.HighlightImage1.sprite = AssetBundleManager.LoadGameUi<Sprite>("btn_center_double_on");
            }
            else
            {
                button.Image.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_up");
                button.HighlightBackground.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_up");
                button.HighlightImage1.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_up_on");
            }
        }
        else if (type == InputType.Left)
        {
            button.Image.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_left");
            button.HighlightBackground.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_left");
            button.HighlightImage1.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_left_on");
        }
        else if (type == InputType.Right)
        {
            button.Image.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_right");
            button.HighlightBackground.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_right");
            button.HighlightImage1.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_right_on");
        }
        else if (type == InputType.None)
        {
            button.gameObject.SetActive(false);
        }
        else
        {
            button.Image.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_side");
            button.HighlightBackground.sprite = AssetBundleManager.LoadGameUi<Sprite>("button_move_side");
            button.HighlightImage1.sprite = AssetBundleManager.LoadGameUi<Sprite>("btn_side_left_on");
            button.HighlightImage2.sprite = AssetBundleManager.LoadGameUi<Sprite>("btn_side_right_on");
        }
    }

    /// <summary>
    /// While the application pause flag is set, Pause is requested every frame; Pause returns early
    /// once timeScale is 0, so repeated calls do not reopen the dialog.
    /// </summary>
    protected void Update()
    {
        if (Controller.IsInitialized && _pauseStatus)
            Pause(true, true);

        // Test builds only: FPS labels, keyboard shortcuts for the move handlers (Z, X, S, C, V),
        // and cheat keys.
        if (BuildConfig.Build == BuildType.Test)
        {
            if (Controller.IsInitialized)
                FrameRate.Update();

            if (Controller.IsPlayingGame && FrameCurLabel.gameObject.activeInHierarchy)
            {
                FrameCurLabel.text = string.Format("FPS Cur: {0:F2}", FrameRate.CurrentFps);
                FrameMinLabel.text = string.Format("FPS Min: {0:F2}", FrameRate.MinFps);
                FrameAvgLabel.text = string.Format("FPS Avg: {0:F2}", FrameRate.AverageFps);
            }

            if (Input.GetKeyDown(KeyCode.Z))
                OnMoveLeftButtonClick();
            else if (Input.GetKeyDown(KeyCode.X))
                OnMoveMiddleButtonClick();
            else if (Input.GetKeyDown(KeyCode.S))
                OnMoveMiddleUpButtonClick();
            else if (Input.GetKeyDown(KeyCode.C))
                OnMoveRightButtonClick();
            else if (Input.GetKeyDown(KeyCode.V))
                OnAutoJumpButtonClick();
                
#region Test Button
            // Keys 1 and 6 fire once on release. Keys 2 to 5 use GetKey and repeat every frame
            // while held. Ten dashes get a dash condition lasting DashJumpDelay × 10.
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                const int dashCount = 10;
                Controller.Player.SetDash(dashCount);
                Controller.Player.SetCondition(CharacterCondition.Type.Dash, G.GameSettings.DashJumpDelay * dashCount);
            }
            
            if (Input.GetKey(KeyCode.Alpha2))
                Controller.Player.SetCondition(CharacterCondition.Type.Magnetic, 5);
            
            if (Input.GetKey(KeyCode.Alpha3))
                Controller.Player.GainHp(10);
            
            if (Input.GetKey(KeyCode.Alpha4))
                Controller.OnCharacterHit(1, HitType.Default);
            
            if (Input.GetKey(KeyCode.Alpha5))
                Controller.Player.SetStartAdvantage(Controller.Player.Distance + 10000);
            
            if (Input.GetKeyUp(KeyCode.Alpha6))
                Controller.Player.SetStartAdvantage(Controller.Player.Distance + 100000);
#endregion

        }

        // Escape first closes the topmost popup. If the pause dialog is open it resumes the game.
        // If time is already stopped for another reason, such as the resume countdown or game
        // over, it does nothing; otherwise it pauses.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (G.ActivePopupManager.CloseLastPopup())
                return;

            if (GamePauseDialog.gameObject.activeSelf)
                GamePauseDialog.OnResumeButtonClick();
            else if (Math.Abs(Time.timeScale) < float.Epsilon)
                return;
            else
                OnPauseButtonClick();
        }
    }

    /// <summary>
    /// Each swipe direction maps to its configured InputType; directions not listed are ignored.
    /// </summary>
    void OnSwipeTouchPanel(TouchInputType direction)
    {
        switch (direction)
        {
            case TouchInputType.Left:
                Controller.OnUserInput(G.GameSettings.InputSwipeLeft);
                break;
            case TouchInputType.Touch:
                Controller.OnUserInput(G.GameSettings.InputTouch);
                break;
            case TouchInputType.Up:
                Controller.OnUserInput(G.GameSettings.InputSwipeUp);
                break;
            case TouchInputType.Right:
                Controller.OnUserInput(G.GameSettings.InputSwipeRight);
                break;
        }
    }

    public void OnMoveLeftButtonClick()
    {
        Controller.OnUserInput(G.GameSettings.InputLeft);
    }

    public void OnMoveMiddleButtonClick()
    {
        Controller.OnUserInput(G.GameSettings.InputCenter);
    }

    public void OnMoveMiddleUpButtonClick()
    {
        Controller.OnUserInput(G.GameSettings.InputCenterUp);
    }

    public void OnMoveRightButtonClick()
    {
        Controller.OnUserInput(G.GameSettings.InputRight);
    }

    /// <summary>
    /// The Auto input only reaches the controller in Test builds.
    /// </summary>
    public void OnAutoJumpButtonClick()
    {
        if (BuildConfig.Build == BuildType.Test)
            Controller.OnUserInput(InputType.Auto);
    }

    /// <summary>
    /// The flag is kept because the application may pause before the controller is initialized;
    /// Update then applies the pause once initialization completes.
    /// </summary>
    bool _pauseStatus = false;
    protected void OnApplicationPause(bool pauseStatus)
    {
        _pauseStatus = pauseStatus;

        if (Controller.IsInitialized && _pauseStatus)
            Pause(true, true);
    }

    public void OnPauseButtonClick()
    {
        Pause();
    }

    /// <summary>
    /// Time.timeScale of 0 marks the paused state, so a second call while paused returns at once.
    /// An application pause opens the dialog without the popup sound. Tutorial display is hidden
    /// while the dialog is open and restored after any close.
    /// </summary>
    public void Pause(bool checkInitialize = true, bool isApplicationPause = false)
    {
        if (checkInitialize && !Controller.IsInitialized)
            return;

        if (Time.timeScale <= 0)
            return;

        BackPanel.gameObject.SetActive(true);
        GamePauseDialog.gameObject.SetActive(true);
        Time.timeScale = 0;

        if (!isApplicationPause)
            Controller.Sound.PlayEffect("PopupOpen");

        if (G.Tutorial != null)
            G.Tutorial.IsShowing = false;

        GamePauseDialog.Show(arg =>
        {
            BackPanel.gameObject.SetActive(false);
            GamePauseDialog.gameObject.SetActive(false);


            // Setting only acts in Test builds, where it restores time and loads TestScene.
            if (arg.CloseType == global::GamePauseDialog.CloseType.Setting)
            {
                if (BuildConfig.Build == BuildType.Test)
                {
                    Time.timeScale = 1;
                    SceneManager.LoadScene("TestScene");
                }
            }
            else if (arg.CloseType == global::GamePauseDialog.CloseType.Exit)
            {
                Controller.Sound.PlayEffect("PopupClose");

                // Time is restored before ending so the game-over animation and the tutorial skip
                // run at normal speed.
                Time.timeScale = 1;

                if (G.TutorialState != TutorialType.None && G.Tutorial != null)
                {
                    G.Tutorial.OnSkipButtonClick();
                }
                else
                {
                    EndGame();
                }
            }
            else if (arg.CloseType == global::GamePauseDialog.CloseType.Resume)
            {
                Controller.Sound.PlayEffect("ButtonClick");
                // Resume keeps timeScale at 0; the countdown coroutine restores it.
                StartCoroutine(ProcessGameResumeAnimation());
            }
            else if (arg.CloseType == global::GamePauseDialog.CloseType.Restart && G.TutorialState == TutorialType.None)
            {
                StartCoroutine(ProcessRestartGame());
            }

            if (G.Tutorial != null)
                G.Tutorial.IsShowing = true;
        });
    }

    /// <summary>
    /// WaitForEndOfFrame is required before ReadPixels so the capture reads the finished frame. The
    /// screenshot is stored both as a texture and as JPG bytes with the screen size. The results
    /// are then sent to the server, or only counted when offline.
    /// </summary>
    public IEnumerator ProcessSaveGameEndData()
    {
        yield return new WaitForEndOfFrame();

        var endScreenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        endScreenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        endScreenShot.Apply();

        G.GameEndDataInfo = new GameEndData
        {
            PlayerId = G.PlayerDataInfo.LoginId,

            GameMode = G.GameStartInfo.GameMode,
            CharacterId = Controller.Player.GameCharacter.Data.Id,
            EpisodeIndex = Controller.Background.MapBackground.Id - 10001,

            Meter = G.GamePlayData.Distance,

            Blocks = (int)G.GamePlayData.FrontJumpCount +
                    (int)G.GamePlayData.SideJumpCount +
                     (int)G.GamePlayData.DoubleJumpCount,

            DoubleBlocks = G.GamePlayData.DoubleJumpCount,
            Gold = G.GamePlayData.Gold,
            Gift = G.GamePlayData.RandomBox,
            MaxCombo = G.GamePlayData.MaxCombo,

            QuestCount = GameQuest.Count,

            GainedItems = G.GamePlayData.ItemGainCounts.Select(p => (int)p).ToArray(),

            IsUseFastStarter = G.GamePlayData.IsUseFastStarter,
            IsUseGameContinue = G.GamePlayData.IsUseGameContinue,
            IsUseHpBooster = G.GameStartInfo.IsHpBooster,

            PlayTime = TimeSpan.FromSeconds(Controller.PlayTime),

            EndScreenShot = endScreenShot,
            EndScreenShotWidth = Screen.width,
            EndScreenShotHeight = Screen.height,
            EndScreenShotData = endScreenShot.EncodeToJPG(),
        };


        if (!G.IsOfflineMode)
            G.SaveGameEndData();
        else
            G.OfflineGamePlayCount++;
    }

    public void EndGame()
    {
        StartCoroutine(ProcessEndGame());
    }

    public IEnumerator ProcessEndGame()
    {
        // Time runs during the game-over animation, then stops. The info canvas is hidden before
        // the screenshot so it is left out of the capture.
        Time.timeScale = 1;

        Controller.Sound.PlayEffect("Gameover");

        GameOverAnimation.gameObject.SetActive(true);
        yield return StartCoroutine(GameOverAnimation.Play((int)G.GameStartInfo.CharacterId));

        Time.timeScale = 0;

        InfoCanvas.gameObject.SetActive(false);
        yield return StartCoroutine(ProcessSaveGameEndData());

        // Activation is held back so GameEndSceneScript.SceneInitialize can run against this scene
        // while the end scene loads. Sounds, tweens and the controller are released only after the
        // switch completes.
        var asyncLoad = SceneManager.LoadSceneAsync("02_GameEndScene");
        asyncLoad.allowSceneActivation = false;

        yield return StartCoroutine(GameEndSceneScript.SceneInitialize(this));

        asyncLoad.allowSceneActivation = true;
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        Controller.Sound.StopAll();
        DOTween.Clear();
        Controller.Unload();

        Time.timeScale = 1;
    }



    /// <summary>
    /// Saves the results, shows the loading overlay, and computes rewards locally before reporting
    /// them through G.Net.ProcessEndGame. It then resets the start info for the same mode and asks
    /// the server to start a new game. On success it reloads the current scene by build index; a
    /// failure of either server call falls back to EndGame.
    /// </summary>
    public IEnumerator ProcessRestartGame()
    {
        yield return StartCoroutine(ProcessSaveGameEndData());
        SceneLoadingObj.GetLoadingObj().ShowObject();


        Time.timeScale = 1;
        Controller.Sound.StopAll();

        DOTween.Clear();

        var calcExp = GameEndSceneScript.CalcExpValue();
        var calcGold = GameEndSceneScript.CalcGoldValue();
        var jackpotCalcValue = GameEndSceneScript.CalcRouletteValue();

        var calcJewel = 0;
        // Each level threshold crossed by the gained experience adds gold of (level + i) × 200 and
        // jewels of (level + i) × 2. The loop stops where CumulativeExp returns -1. For example,
        // starting at level 3 and crossing two thresholds adds 600 + 800 = 1400 gold and 6 + 8 =
        // 14 jewels.
        for (var i = 0; LevelCalculator.CumulativeExp(G.PlayerDataInfo.Level + 1 + i) != -1 && G.PlayerDataInfo.Exp + calcExp >= LevelCalculator.CumulativeExp(G.PlayerDataInfo.Level + 1 + i); ++i)
        {
            calcGold += (G.PlayerDataInfo.Level + i) * 200;
            calcJewel += (G.PlayerDataInfo.Level + i) * 2;
        }
        {
            var reply = new NetReply();
            yield return StartCoroutine(G.Net.ProcessEndGame(reply, calcExp, jackpotCalcValue, calcGold, calcJewel));
            if (!reply.IsSuccess)
            {
                SceneLoadingObj.GetLoadingObj().DisappearObject();
                EndGame();
                yield break;
            }
        }

        {
            var reply = new NetReply();
            // This reply's result is not checked; the next server call decides whether the restart
            // goes ahead.
            yield return StartCoroutine(GameStartInfo.ProcessSet(reply, G.GameStartInfo.GameMode));
        }

        {
            var reply = new NetReply();
            yield return StartCoroutine(G.Net.ProcessStartGame(reply));

            if (reply.IsSuccess)
            {
                // The daily game count is incremented only after the server accepts the new game.
                G.todayGameCount++;
                var scene = SceneManager.GetActiveScene().buildIndex;
                var async = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
                while (!async.isDone)
                {
                    yield return null;
                }
                SceneLoadingObj.GetLoadingObj().DisappearObject();
            }
            else
            {
                SceneLoadingObj.GetLoadingObj().DisappearObject();
                EndGame();
            }
        }
    }
}
