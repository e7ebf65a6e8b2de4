/*
 * Debug screen for choosing map, game mode, character and level, treasures, a quest and a few game
 * settings, then starting GameScene with them. Selections live in static fields, so they survive
 * leaving and reloading this scene in the same session; HP decrease, heart spawn and drowning are
 * written straight to G.GameSettings instead. Each control pairs a Refresh method, which rebuilds
 * the widget from stored state, with an On...Changed handler, which stores the widget's value.
 * OnStartButtonClick turns the stored state into G.GameStartInfo.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using GoogleMobileAds.Api;

public class TestScene : SceneObject
{
    public RectTransform ViewPort;
    public InputField MapIdText;
    public ToggleGroup GameModeGroup;
    public Dropdown CharacterDropdown;
    public Dropdown CharacerLevelDropdown;
    public Text CharacterDescriptionText;
    public InputField HpDecreaseText;
    public Toggle HeartSpawnToggle;
    public Toggle IsDrowningToDieToggle;
    public Dropdown[] TreasureDropdowns;
    public Dropdown[] TresureLevelDropdowns;
    public Dropdown QuestDropdown;
    public InputField QuestStartCountText;
    public InputField AdSizeX;
    public InputField AdSizeY;

    /// <summary>
    /// Three treasure slots; Id 0 means an empty slot and Level holds a zero-based dropdown index.
    /// </summary>
    private static GameTreasureData[] _treasureDatas = new GameTreasureData[] {new GameTreasureData(), new GameTreasureData(), new GameTreasureData()};
    private static int _characterId = 1;
    private static int _characterLevel = 0;
    /// <summary>
    /// Default map id; OnStartButtonClick subtracts 10001 from it, so this default gives episode
    /// index 0.
    /// </summary>
    private static int _mapId = 10001;
    private static int _questId = 0;
    private static int _questStartCount = 0;

    /// <summary>
    /// Maps a game mode value to the index of its toggle within GameModeGroup, and a toggle index
    /// back to its mode.
    /// </summary>
    private readonly int[] GameModes = new int[] {0, 1};

    /// <summary>
    /// Holds the quests of the current character only; reloaded whenever the character changes.
    /// </summary>
    private TemplateTable.TemplateTable<int, Quest> _questTable;

    protected void Awake()
    {
        // The quest table must be loaded before RefreshAll, since RefreshQuest reads its keys.
        LoadQuestTable(_characterId);

        RefreshAll();
        StartCoroutine(RebuildViewPort());
    }

    private void LoadQuestTable(int characterId)
    {
        // Character 3 gives the path "Quest/Quest03_01", because {0:D2} pads the id to two digits.
        G.ResourceManager.LoadDataTable(string.Format("Quest/Quest{0:D2}_01", characterId), ref _questTable, false);
    }

    public void RefreshAll()
    {
        RefreshMapId();

        RefreshGameMode();

        RefreshCharacter();
        RefreshCharacterLevel(_characterId);

        RefreshHpDecrease();
        RefreshHeartSpawn();
        RefreshIsDrowningToDie();

        RefreshQuest();
        RefreshQuestStartCount();

        // Three matches the length of _treasureDatas and needs three dropdowns in each dropdown
        // array.
        for (int i = 0; i < 3; ++i)
        {
            RefreshTreasure(i);
            RefreshTreasureLevel(i, _treasureDatas[i].Id);
        }
    }

    private IEnumerator RebuildViewPort()
    {
        // Hiding the viewport and showing it again two frames later makes Unity disable and
        // re-enable it and its children after the freshly filled widgets exist.
        ViewPort.gameObject.SetActive(false);
        yield return null;
        yield return null;
        ViewPort.gameObject.SetActive(true);
    }

    #region MapId

    public void RefreshMapId()
    {
        MapIdText.text = string.Format("{0}", _mapId);
    }

    public void OnMapIdChanged()
    {
        int mapId;

        // On text that is not an integer, the last valid id is written back, so the field never
        // keeps unparsable text.
        if (int.TryParse(MapIdText.text, out mapId))
        {
            _mapId = mapId;
            return;
        }

        MapIdText.text = string.Format("{0}", _mapId);
    }

    #endregion

    #region GameMode

    public void RefreshGameMode()
    {
        // Toggles come back in hierarchy order, so their child order must follow the GameModes
        // mapping.
        var toggles = GameModeGroup.GetComponentsInChildren<Toggle>();

        toggles[GameModes[G.GameSettings.GameMode]].isOn = true;
    }

    public void OnGameModeChange(int toggleIndex)
    {
        // Passes the mode value as text, e.g. toggle index 1 gives "1".
        G.LoadGameSetting(GameModes[toggleIndex].ToString());
    }

    #endregion

    #region Character

    public void RefreshCharacter()
    {
        CharacterDropdown.options.Clear();

        foreach (var characterId in Character.Table.Keys)
        {
            // Options are added in table key order and the dropdown index is treated as id minus
            // one, so ids must run 1, 2, 3 and so on in that order.
            CharacterDropdown.options.Add(new Dropdown.OptionData(string.Format("{0:D2}: {1}", characterId, Character.Table[characterId].Name)));
        }

        CharacterDropdown.value = _characterId - 1;
        CharacterDropdown.RefreshShownValue();

        SetCharacterDescription();
    }

    public void OnCharacterChanged()
    {
        // Index 2 maps to character id 3; the quest selection is reset because each character has
        // its own quest table.
        _characterId = CharacterDropdown.value + 1;

        RefreshCharacterLevel(_characterId);
        LoadQuestTable(_characterId);

        _questId = 0;
        RefreshQuest();
    }

    public void RefreshCharacterLevel(int characterId)
    {
        CharacerLevelDropdown.options.Clear();

        var character = Character.Table[characterId];

        // One option per UpgradeSkillPoint entry; option i describes level i + 1.
        for (int i = 0; i < character.UpgradeSkillPoint.Length; ++i)
        {
            var level = i + 1;

            CharacerLevelDropdown.options.Add(new Dropdown.OptionData(string.Format("Level: {0}, Hp: {1}, Jump: {2}", level, character.GetMaxHp(level), character.GetJumpDistanceBonus(level))));
        }

        // _characterLevel stays a zero-based index here; OnStartButtonClick adds one to it.
        CharacerLevelDropdown.value = _characterLevel;
        CharacerLevelDropdown.RefreshShownValue();

        SetCharacterDescription();
    }

    public void OnCharacterLevelChanged()
    {
        _characterLevel = CharacerLevelDropdown.value;

        // Rebuilding the list also refreshes the description for the newly chosen level.
        RefreshCharacterLevel(_characterId);
    }

    public void SetCharacterDescription()
    {
        var character = Character.Table[_characterId];

        // Non-passive skills use UpgradeSkillEx as a format string whose {0} receives the skill
        // point at the current level index; passive skill text is shown as it is.
        if (character.SkillType != CharacterSkillType.Passive)
        {
            CharacterDescriptionText.text = string.Format(character.UpgradeSkillEx, string.Format("{0}", character.UpgradeSkillPoint[_characterLevel]));
        }
        else
        {
            CharacterDescriptionText.text = character.UpgradeSkillEx;
        }
    }

    #endregion

    #region HpDecrease

    public void RefreshHpDecrease()
    {
        HpDecreaseText.text = string.Format("{0}", G.GameSettings.HpDecreaseValue);
    }

    public void OnHpDecreaseChanged()
    {
        float value;

        // Invalid text falls back to the current setting, the same pattern as the map id field.
        if (float.TryParse(HpDecreaseText.text, out value))
        {
            G.GameSettings.HpDecreaseValue = value;
            return;
        }

        HpDecreaseText.text = string.Format("{0}", G.GameSettings.HpDecreaseValue);
    }

    #endregion

    #region HertSpawn

    public void RefreshHeartSpawn()
    {
        HeartSpawnToggle.isOn = G.GameSettings.IsSpawnHeart;
    }

    public void OnHeartSpawnChanged()
    {
        G.GameSettings.IsSpawnHeart = HeartSpawnToggle.isOn;
    }

    #endregion

    #region IsDrowningToDie

    public void RefreshIsDrowningToDie()
    {
        IsDrowningToDieToggle.isOn = G.GameSettings.IsDrowningToDie;
    }

    public void OnIsDrowningToDieChanged()
    {
        G.GameSettings.IsDrowningToDie = IsDrowningToDieToggle.isOn;
    }

    #endregion

    #region Treasure

    public void RefreshTreasure(int index)
    {
        TreasureDropdowns[index].options.Clear();
        // Option 0 stands for an empty slot, so option index equals treasure id when ids run 1, 2,
        // 3 and so on in key order.
        TreasureDropdowns[index].options.Add(new Dropdown.OptionData(string.Format("보물{0} 없음", index)));

        foreach (var treasureId in TreasureData.Table.Keys)
        {
            // Treasures held by another slot get a prefix so duplicates are visible; the slot's
            // own treasure is left unmarked, and marked ones can still be picked.
            if (_treasureDatas[index].Id != treasureId && _treasureDatas.Any(p => p.Id == treasureId))
            {
                TreasureDropdowns[index].options.Add(new Dropdown.OptionData(string.Format("[사용중]{0:D2}: {1}", treasureId, TreasureData.Table[treasureId].Name)));
            }
            else                 
            {                    
                TreasureDropdowns[index].options.Add(new Dropdown.OptionData(string.Format("{0:D2}: {1}", treasureId, TreasureData.Table[treasureId].Name)));
            }                    
        }

        // Selects straight from the id, e.g. Id 0 selects the empty-slot option.
        TreasureDropdowns[index].value = _treasureDatas[index].Id;
        TreasureDropdowns[index].RefreshShownValue();
    }

    public void OnTreasureChanged(int index)
    {
        // Only this slot's level list is rebuilt; other slots' in-use prefixes are redrawn on the
        // next RefreshAll.
        _treasureDatas[index].Id = TreasureDropdowns[index].value;

        RefreshTreasureLevel(index, _treasureDatas[index].Id);
    }

    public void RefreshTreasureLevel(int index, int treasureId)
    {
        TresureLevelDropdowns[index].options.Clear();

        // Id 0 leaves the level dropdown with no options.
        if (treasureId > 0)
        {
            var treasureData = TreasureData.Table[treasureId];

            for (int i = 0; i < treasureData.MaxLevel; ++i)
            {
                var level = i + 1;

                // Newlines in the template become spaces so each option fits one line; {0}
                // receives UpgradeSkillValues[level - 1], the value for that level.
                TresureLevelDropdowns[index].options.Add(new Dropdown.OptionData(string.Format("Lv: {0}, {1}", level, string.Format(treasureData.UpgradeSkillEx.Replace("\n", " "), treasureData.UpgradeSkillValues[level-1]))));
            }

            TresureLevelDropdowns[index].value = _treasureDatas[index].Level;
        }

        TresureLevelDropdowns[index].RefreshShownValue();
    }

    public void OnTreasureLevelChanged(int index)
    {
        _treasureDatas[index].Level = TresureLevelDropdowns[index].value;
    }

    #endregion

    #region Quest

    public void RefreshQuest()
    {
        QuestDropdown.options.Clear();
        // Option 0 means no quest, so a dropdown index is used directly as the quest id.
        QuestDropdown.options.Add(new Dropdown.OptionData(string.Format("퀘스트 없음")));

        foreach (var questId in _questTable.Keys)
        {
            QuestDropdown.options.Add(new Dropdown.OptionData(string.Format("{0:D2}: {1} ({2})", questId, _questTable[questId].QuestName, _questTable[questId].QuestCount)));
        }

        QuestDropdown.value = _questId;
        QuestDropdown.RefreshShownValue();
    }

    public void OnQuestChanged()
    {
        _questId = QuestDropdown.value;
    }

    #endregion

    #region QuestStartCount

    public void RefreshQuestStartCount()
    {
        QuestStartCountText.text = string.Format("{0}", _questStartCount);
    }

    public void OnQuestStartCountChanged()
    {
        int value;

        if (int.TryParse(QuestStartCountText.text, out value))
        {
            _questStartCount = value;
            return;
        }

        QuestStartCountText.text = string.Format("{0}", _questStartCount);
    }

    #endregion

    public void OnStartButtonClick()
    {
        // EpisodeIndex is the map id minus 10001, e.g. 10003 gives 2; CharacterLevel turns the
        // zero-based dropdown index into a level starting at 1. The FeedbackLineInfo scores are
        // fixed numbers.
        G.GameStartInfo = new GameStartInfo
        {
            EpisodeIndex = _mapId - 10001,
            GameMode = G.GameSettings.GameMode,
            CharacterId = _characterId,
            CharacterLevel  = _characterLevel + 1,
            FeedbackLineInfo = new FeedbackLineInfo()
            {
                MyAverage = 20500,
                MyPrevious = 3000,
                MyBest = 41200,

                Rank1 = 90500,
                Rank2 = 70500,
                Rank3 = 60500,

                WorldBest = 123400,
            }
        };

        // Empty slots (Id 0) are dropped; Treasures stays unset when none remain.
        var treasureDatas = _treasureDatas.Where(treasureData => treasureData.Id > 0).ToArray();

        if (treasureDatas.Length > 0)
        {
            G.GameStartInfo.Treasures = treasureDatas;
        }

        // A quest is attached only when one is chosen; its type fields are cast from the table's
        // integers to QuestManager's enums, and Count starts at the entered start count.
        if (_questId > 0)
        {
            G.GameStartInfo.Quest = new GameQuestInfo()
            {
                Type = (QuestManager.QuestType)_questTable[_questId].QuestType,
                CountType = (QuestManager.QuestCountType)_questTable[_questId].GameType,
                Count = _questStartCount,
                MaxCount = _questTable[_questId].QuestCount,
            };
        }

        // Loads by scene name, so GameScene must be in the build's scene list.
        SceneManager.LoadScene("GameScene");
    }

    #region Ad

    public void OnAdInitButtonClick()
    {
        int width;

        // Both sizes must parse as integers, otherwise the button does nothing.
        if (int.TryParse(AdSizeX.text, out width) == false)
        {
            return;
        }

        int height;

        if (int.TryParse(AdSizeY.text, out height) == false)
        {
            return;
        }

        G.Ads.InitNativeAd(new AdSize(width, height), false);
        G.Ads.ShowNativeAd("테스트");
    }

    public void OnAdRemoveButtonClick()
    {
        G.Ads.HideNativeAd();
    }
    #endregion
}
