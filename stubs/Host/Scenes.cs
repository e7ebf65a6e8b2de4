// Stand-in for the engine's scene files: which objects each scene holds (not the game's scenes
// themselves, which are not written out). Each scene gets its root script and the other scene objects
// that the scripts look for; their serialized fields are the engine stand-in's blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public const string FirstScene = "ShowCI";

        /// <summary>The popup prefab of each PopupListEnum entry, as the scenes' PopupManagers list them.</summary>
        static readonly (PopupListEnum Name, Type Script)[] Popups =
        {
            (PopupListEnum.Popup_Common, typeof(CommonPopup)),
            (PopupListEnum.Popup_YesNo, typeof(YesNoPopup)),
            (PopupListEnum.Popup_CharacterInfo, typeof(CharInfoPopup)),
            (PopupListEnum.Popup_Achievement, typeof(AchievementPopup)),
            (PopupListEnum.Popup_Quest, typeof(QuestPopup)),
            (PopupListEnum.Popup_UserInfo, typeof(UserInfoPopup)),
            (PopupListEnum.Popup_Settings, typeof(SettingsPopup)),
            (PopupListEnum.Popup_TreasureInfo, typeof(TreasureInfoPopup)),
            (PopupListEnum.Popup_NoticeAndMail, typeof(ETCPopup)),
            (PopupListEnum.Popup_GameStart, typeof(GameStartPopup)),
            (PopupListEnum.Popup_FriendInvite, typeof(FriendInvitePopup)),
            (PopupListEnum.Popup_FatherGift, typeof(FatherGiftPopup)),
            (PopupListEnum.Popup_EpisodeSelect, typeof(EpisodeSelectPopup)),
            (PopupListEnum.Popup_Attend, typeof(AttendancePopup)),
            (PopupListEnum.Popup_FullScreenNotice, typeof(FullScreenNoticePopup)),
            (PopupListEnum.Popup_IsOpenedNewSomething, typeof(NewSomethingPopup)),
            (PopupListEnum.Popup_JewelShop, typeof(ShopPopupBase)),
            (PopupListEnum.Popup_GoldShop, typeof(ShopPopupBase)),
            (PopupListEnum.Popup_EggShop, typeof(ShopPopupBase)),
            (PopupListEnum.Popup_Coupon, typeof(CouponPopup)),
            (PopupListEnum.Popup_Ranking, typeof(RankPopup)),
            (PopupListEnum.Popup_LangSelect, typeof(SelectLangPopup)),
            (PopupListEnum.Popup_TimeItemInfo, typeof(TimeItemInfoPopup)),
            (PopupListEnum.Popup_Terms, typeof(TermsPopup)),
            (PopupListEnum.Popup_AttendReward, typeof(AttendRewardPopup)),
            (PopupListEnum.Popup_RoulettePopup, typeof(RoulettePopupScript)),
            (PopupListEnum.Popup_TreasureEquip, typeof(TreasureEquipScreen)),
        };

        public static void Register()
        {
            // How many elements the scenes' serialized arrays hold where the scripts index them.
            EngineSerializer.SetArrayLength(typeof(SelectLangPopup), "languages", 13);
            EngineSerializer.SetArrayLength(typeof(LoginScene), "titleImgs", LocaleManager.LocaleCount + 1);
            EngineSerializer.SetArrayLength(typeof(ShopPopupBase), "itemList", 6);
            EngineSerializer.SetArrayLength(typeof(ShopPageScript), "jewelItemList", 6);
            EngineSerializer.SetArrayLength(typeof(ShopPageScript), "goldItemList", 6);
            EngineSerializer.SetArrayLength(typeof(ShopPageScript), "eggItemList", 6);
            EngineSerializer.SetArrayLength(typeof(ShopPageScript), "titleList", 3);
            // The shops' free rows (jewels, gold, eggs): a button, its label and the name its view count is kept under.
            EngineSerializer.SetArrayLength(typeof(ShopAdsChecker), "adButtons", 3);
            EngineSerializer.SetArrayLength(typeof(ShopAdsChecker), "adButtonTexts", 3);
            EngineSerializer.SetPlaceholderValue(typeof(ShopAdsChecker), "adNames", (Func<object>)(() => new[] { "ShopAdJewel", "ShopAdGold", "ShopAdEgg" }));
            // A shop row's bonus label sits in a badge of its own, which the row hides when the item has no bonus.
            EngineSerializer.SetPlaceholderValue(typeof(ShopItemScript), "bonusText", (Func<GameObject, object>)(row =>
                EngineSerializer.CreatePlaceholder("bonusText", EngineSerializer.CreatePlaceholder("bonusBadge", row.transform).transform).AddComponent<UnityEngine.UI.Text>()));
            EngineSerializer.SetArrayLength(typeof(TestScene), "TreasureDropdowns", 3);
            EngineSerializer.SetArrayLength(typeof(TestScene), "TresureLevelDropdowns", 3);
            // The developer scene's game mode group holds a toggle for each game mode.
            EngineSerializer.SetPlaceholderValue(typeof(TestScene), "GameModeGroup", (Func<GameObject, object>)(go =>
            {
                var group = EngineSerializer.CreatePlaceholder("GameModeGroup", go.transform).AddComponent<UnityEngine.UI.ToggleGroup>();
                for (int i = 0; i < 2; i++)
                    EngineSerializer.CreatePlaceholder("GameMode" + i, group.transform).AddComponent<UnityEngine.UI.Toggle>().group = group;
                return group;
            }));
            // The camera that a dash pushes forward.
            EngineSerializer.SetArrayLength(typeof(GameScene), "MainCameraTransforms", 1);
            // The paths reward icons fly along: a start, a bend and an end.
            EngineSerializer.SetArrayLength(typeof(DotPathArray), "dots", 3);
            // The attendance map has a check point for each of the 15 days of login rewards.
            EngineSerializer.SetChildCount(typeof(AttendancePopup), "checkPointList", 15);
            // The notice and mail popup: tab 0 notices, tab 1 the mailbox, each body hidden until its tab is chosen.
            EngineSerializer.SetChildCount(typeof(ETCPopup), "TabListContent", 2);
            EngineSerializer.SetPlaceholderValue(typeof(ETCPopup), "tabBodyList", (Func<GameObject, object>)(go => new List<ETCPopup.TabBodyContent>
            {
                TabBody<ETCPopup_Notice>(go), TabBody<ETCPopup_MailBox>(go),
            }));
            // The friend invite popup marks each of the four invite goals; the profile graph has two background colours.
            EngineSerializer.SetArrayLength(typeof(FriendInvitePopup), "checkMarks", 4);
            EngineSerializer.SetPlaceholderValue(typeof(UserInfoItem), "graphBackgroundColorList", (Func<object>)(() => new List<Color> { Color.white, Color.gray }));
            // The game's day: day, evening, night and dawn over 100 seconds of play.
            EngineSerializer.SetPlaceholderValue(typeof(DayPostProcessing), "DaySecond", 100f);
            EngineSerializer.SetPlaceholderValue(typeof(DayPostProcessing), "Increase", 1f);
            EngineSerializer.SetPlaceholderValue(typeof(DayPostProcessingData), "DayPhaseList", (Func<object>)(() => new List<DayPostProcessingPhase>
            {
                new DayPostProcessingPhase { Name = "_Day", IncreaseStart = -5, IncreaseEnd = 0, DecreaseStart = 25, DecreaseEnd = 30 },
                new DayPostProcessingPhase { Name = "_Evening", IncreaseStart = 25, IncreaseEnd = 30, DecreaseStart = 40, DecreaseEnd = 45 },
                new DayPostProcessingPhase { Name = "_Night", IncreaseStart = 40, IncreaseEnd = 45, DecreaseStart = 70, DecreaseEnd = 75 },
                new DayPostProcessingPhase { Name = "_Dawn", IncreaseStart = 70, IncreaseEnd = 75, DecreaseStart = 90, DecreaseEnd = 95 },
                new DayPostProcessingPhase { Name = "_Day", IncreaseStart = 90, IncreaseEnd = 95, DecreaseStart = 100, DecreaseEnd = 105 },
            }));
            // The pause dialog and the fast-start and continue offers of a run are hidden until the run shows them; the offers wait five seconds for a tap.
            EngineSerializer.SetPlaceholderValue(typeof(GameScene), "GamePauseDialog", (Func<GameObject, object>)(scene => Hidden(scene, "GamePauseDialog").AddComponent<GamePauseDialog>()));
            EngineSerializer.SetPlaceholderValue(typeof(GameScene), "GameAdvantageDialog", (Func<GameObject, object>)(scene => Hidden(scene, "GameAdvantageDialog").AddComponent<GameAdvantageDialog>()));
            EngineSerializer.SetPlaceholderValue(typeof(GameScene), "GameEndDialog", (Func<GameObject, object>)(scene => Hidden(scene, "GameEndDialog").AddComponent<GameEndDialog>()));
            // The result screen's level-up panel is hidden until a level-up shows it.
            EngineSerializer.SetPlaceholderValue(typeof(GameEndSceneScript), "LevelUpPopupObject", (Func<GameObject, object>)(result => Hidden(result, "LevelUpPopupObject")));
            EngineSerializer.SetPlaceholderValue(typeof(GameAdvantageDialog), "ExitDelayTime", 5f);
            EngineSerializer.SetPlaceholderValue(typeof(GameEndDialog), "ExitDelayTime", 5f);
            // The game's effects are particle effects; item prefabs name their GameItem after themselves.
            EngineSerializer.SetConcreteType(typeof(EffectBase), typeof(ParticleEffect));
            EngineSerializer.SetPlaceholderValue(typeof(GameItem), "Name", (Func<GameObject, object>)(go => go.name));
            // Number labels show the number itself.
            EngineSerializer.SetPlaceholderValue(typeof(NumberTextChanger), "formatString", "{0}");
            EngineSerializer.SetArrayLength(typeof(TreasureScreenScript), "gachaSlotList", 2);
            EngineSerializer.SetArrayLength(typeof(TreasureScreenScript), "equipSlotList", 3);
            EngineSerializer.SetArrayLength(typeof(TreasureEquipScreen), "targetIconPosList", 3);
            EngineSerializer.SetArrayLength(typeof(MainEquipedSettingScript), "equipTreaureList", 3);
            EngineSerializer.SetArrayLength(typeof(EpisodeInfoSettingScript), "episodeArrow", 2);
            EngineSerializer.SetArrayLength(typeof(EpisodeInfoSettingScript), "textOutlines", 4);
            // An episode card has a portrait row for each of its characters (four at most).
            EngineSerializer.SetChildCount(typeof(EpisodeItem), "charListContent", 4);
            // The combo bonus label of a run holds a second Text (its point text) as a child.
            EngineSerializer.SetPlaceholderValue(typeof(GameScene), "ComboBonusDistanceLabel", (Func<GameObject, object>)(go =>
            {
                var label = EngineSerializer.CreatePlaceholder("ComboBonusDistanceLabel", go.transform).AddComponent<UnityEngine.UI.Text>();
                EngineSerializer.CreatePlaceholder("Point", label.transform).AddComponent<UnityEngine.UI.Text>();
                return label;
            }));

            Engine.RegisterScene(FirstScene, () =>
            {
                Root<ShowCI>();
            });
            Engine.RegisterScene("03_Intro", () =>
            {
                Common();
                var intro = Root<IntroRunning>();
                intro.gameObject.AddComponent<Animator>();
                intro.gameObject.AddComponent<IntroEvents>();
            });
            Engine.RegisterScene("LoginScene", () =>
            {
                Common();
                Root<LoginScene>().gameObject.AddComponent<LoginEvents>();
            });
            Engine.RegisterScene("01_MainMenuScene", () =>
            {
                Common();
                Root<MainMenuSceneScript>();
                Root<TopMenuScript>();
                Root<FriendInviteBox>();
                Root<TreasureScreenScript>();
                Root<EpisodeInfoSettingScript>();
                Root<MainEquipedSettingScript>();
                // The offline menu's start and reconnect buttons.
                Root<OfflineModeController>();
                // The game start button carries the anchor that the menu tutorial points at.
                Root<TutorialAnchor>().Name = "GameStart";
                Root<FreeGachaTicketController>();
            });
            Engine.RegisterScene("GameScene", () =>
            {
                Common();
                Root<GameScene>();
            });
            Engine.RegisterScene("02_GameEndScene", () =>
            {
                Common();
                Root<GameEndSceneScript>();
                Root<TopMenuScript>();
                Root<JackpotObjectScript>();
            });
            Engine.RegisterScene("TestScene", () =>
            {
                Common();
                // The developer scene's fields and dropdowns call its handlers, as the scene wires them.
                var test = Root<TestScene>();
                test.MapIdText.onEndEdit.AddListener(_ => test.OnMapIdChanged());
                test.CharacterDropdown.onValueChanged.AddListener(_ => test.OnCharacterChanged());
                test.CharacerLevelDropdown.onValueChanged.AddListener(_ => test.OnCharacterLevelChanged());
                for (int i = 0; i < 3; i++)
                {
                    int slot = i;
                    test.TreasureDropdowns[i].onValueChanged.AddListener(_ => test.OnTreasureChanged(slot));
                    test.TresureLevelDropdowns[i].onValueChanged.AddListener(_ => test.OnTreasureLevelChanged(slot));
                }
                test.QuestDropdown.onValueChanged.AddListener(_ => test.OnQuestChanged());
                test.QuestStartCountText.onEndEdit.AddListener(_ => test.OnQuestStartCountChanged());
            });
        }

        /// <summary>A root object of the scene with its script.</summary>
        static T Root<T>() where T : Component
        {
            return EngineSerializer.CreatePlaceholder(typeof(T).Name, null).AddComponent<T>();
        }

        /// <summary>A tab's body under the popup, hidden until its tab is chosen.</summary>
        static T TabBody<T>(GameObject popup) where T : Component
        {
            var body = EngineSerializer.CreatePlaceholder(typeof(T).Name, popup.transform);
            body.SetActive(false);
            return body.AddComponent<T>();
        }

        /// <summary>A scene object that stays hidden until the game shows it.</summary>
        static GameObject Hidden(GameObject owner, string name)
        {
            var go = EngineSerializer.CreatePlaceholder(name, owner.transform);
            go.SetActive(false);
            return go;
        }

        /// <summary>A popup prefab: its dimmed background is the popup's root, so closing the popup hides it.</summary>
        static GameObject PopupPrefab(Type script, string name)
        {
            var popup = (Component)EngineSerializer.CreatePrefab(script, name);
            EngineSerializer.SetField(popup, "alphaBackground", popup.gameObject);
            if (script == typeof(FullScreenNoticePopup)) popup.gameObject.AddComponent<NoticeToggleWiring>();
            return popup.gameObject;
        }

        /// <summary>What every scene holds: the camera, the UI event system and the popup manager.</summary>
        static void Common()
        {
            var camera = EngineSerializer.CreatePlaceholder("Main Camera", null);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Root<UnityEngine.EventSystems.EventSystem>();
            var popupManager = Root<PopupManager>();
            var boxes = Popups.Select(p => new PopupManager.PopupObjectBox
            {
                PopupName = p.Name,
                PopupObject = PopupPrefab(p.Script, p.Name.ToString()),
            }).ToArray();
            EngineSerializer.SetField(popupManager, "popupObjectList", boxes);
        }
    }

    /// <summary>The notice popup's "not today" toggle calls OnToggleButtonClicked when it changes, as the prefab wires it.</summary>
    public class NoticeToggleWiring : MonoBehaviour
    {
        void Awake()
        {
            var popup = GetComponent<FullScreenNoticePopup>();
            var toggle = (UnityEngine.UI.Toggle)typeof(FullScreenNoticePopup).GetField("NotShowingToggle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup);
            toggle.onValueChanged.AddListener(_ => popup.OnToggleButtonClicked());
        }
    }
}
