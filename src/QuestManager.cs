/*
 * Tracks the equipped character's quest chain. The quests are a JSON array of entries loaded per
 * character and language; the current level and its progress count are kept in PlayerPrefs.
 * LoadCurrentQuestInfo parses the JSON when the character changes or a load is forced, then picks
 * the entry at level minus one, and the getters read that entry. Progress changes go out through
 * coroutines on G.Net. CurrentQuestClear advances the stored level and reloads. Other static
 * methods read or reset the stored keys for any character id.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using SimpleJSON;
using LitJson;

public static class QuestManager
{
    /// <summary>
    /// Parsed quest entries for nowEquipedCharId in the current language, or null when the file is
    /// missing.
    /// </summary>
    private static JSONNode questData;    

    private static int nowEquipedCharId;
    /// <summary>
    /// Entry at index questNowLevel - 1. It is null when there is no file or the level is past the
    /// last quest.
    /// </summary>
    private static JSONNode nowQuestValue;
    private static int charQuestCount;
    /// <summary>
    /// Quest levels start at 1; level L reads array index L - 1.
    /// </summary>
    private static int questNowLevel;
    private static int questNowCount;

    static QuestManager()
    {
        // Starting at -1 makes the check below load quests for any real character id. It also
        // needs G.PlayerDataInfo ready at the first use of this class.
        nowEquipedCharId = -1; //Reset
        charQuestCount = -1;

        if(nowEquipedCharId != G.PlayerDataInfo.EquipedCharID)
        {
            LoadCurrentQuestInfo();
        }
    }

    public enum QuestType
    {
        RecordGoal              = 1,    //RecordComplete
        FrontJumpCount          = 2,    //JumpFront
        SideJumpCount           = 3,    //JumpSide
        GetGold                 = 4,    //GetGold
        UseAutoJump             = 5,    //AutoJump
        GetRandomBox            = 6,    //GetRandomBox
        UseDoubleJump           = 7,
        RecordCombo             = 8,    //ComboComplete
        FailIntoWater           = 9,    //WaterDive
        DoContinueGame          = 10,   //ContinueGame
        GetPoint                = 11,   //GetScore
    }

    public static string GetShortQuestName()
    {
        if(nowQuestValue != null)
        {
            // UseDoubleJump has no case here, so it returns an empty string, as an unknown type or
            // a missing quest does.
            switch(CurrentQuestType)
            {
                case QuestManager.QuestType.RecordGoal:         return GameStringManager.GetString(GameStringEnum.str_Quest_RecordComplete);
                case QuestManager.QuestType.FrontJumpCount:     return GameStringManager.GetString(GameStringEnum.str_Quest_JumpFront);
                case QuestManager.QuestType.SideJumpCount:      return GameStringManager.GetString(GameStringEnum.str_Quest_JumpSide);
                case QuestManager.QuestType.GetGold:            return GameStringManager.GetString(GameStringEnum.str_Quest_GetGold);
                case QuestManager.QuestType.UseAutoJump:        return GameStringManager.GetString(GameStringEnum.str_Quest_AutoJump);
                case QuestManager.QuestType.GetRandomBox:       return GameStringManager.GetString(GameStringEnum.str_Quest_GetRandomBox);
                case QuestManager.QuestType.RecordCombo:        return GameStringManager.GetString(GameStringEnum.str_Quest_ComboComplete);
                case QuestManager.QuestType.FailIntoWater:      return GameStringManager.GetString(GameStringEnum.str_Quest_WaterDive);
                case QuestManager.QuestType.DoContinueGame:     return GameStringManager.GetString(GameStringEnum.str_Quest_ContinueGame);
                case QuestManager.QuestType.GetPoint:           return GameStringManager.GetString(GameStringEnum.str_Quest_GetScore);
            }
        }

        return string.Empty;
    }

    public static bool IsQuestExist
    {
        get
        {
            return (nowQuestValue != null);
        }
    }

    public static bool IsQuestCleared
    {
        get
        {
            if(IsQuestExist)
            {
                // Cleared once the stored progress reaches the entry's QuestCount target.
                return QuestNowCount >= QuestCount;
            }
            else
            {
                return false;
            }
        }
    }

    public static int CharAllQuestCount
    {
        get
        {
            // Stays -1 until LoadCurrentQuestInfo has run.
            return charQuestCount;
        }
    }

    public static string QuestExplain
    {
        get
        {
            // Reads nowQuestValue without a null check, so this getter and the entry getters below
            // need IsQuestExist to be true.
            return nowQuestValue["QuestEx"].Value;
        }
    }

    public static string QuestExplainFormatted
    {
        get
        {
            string result = string.Empty;
            // Fills {0} with the target count: "Jump {0} times" with 30 gives "Jump 30 times".
            // Text with bad format braces throws FormatException and is shown unformatted.
            try { result = string.Format(QuestExplain, QuestCount); }
            catch (FormatException) { result = QuestExplain; }

            return result;
        }
    }

    public static int QuestCount
    {
        get
        {
            return nowQuestValue["QuestCount"].AsInt;
        }
    }

    public static int QuestNowCount
    {
        get
        {
            return questNowCount;
        }
    }

    public static int QuestNowLevel
    {
        get
        {
            return questNowLevel;
        }
    }

    public static string QuestName
    {
        get
        {
            return nowQuestValue["QuestName"].Value;
        }
    }

    public static int QuestReward
    {
        get
        {
            return nowQuestValue["QuestReward"].AsInt;
        }
    }

    public static QuestType CurrentQuestType
    {
        get
        {
            return (QuestManager.QuestType)nowQuestValue["QuestType"].AsInt;
        }
    }

    public static QuestCountType CurrentQuestCountType
    {
        get
        {
            // The count type comes from the entry's GameType field, not from QuestType.
            return (QuestManager.QuestCountType)nowQuestValue["GameType"].AsInt;
        }
    }

    public static void AddQuestCountValue(int value, bool ignoreTemporary = false)
    {
        if (IsQuestExist)
        {
            NetReply nr = new NetReply();
            nr.SetBlockOnly();

            // The change is sent through a coroutine on G.Net with a block-only NetReply, and
            // ignoreTemporary is passed on unchanged.
            G.Net.StartCoroutine(G.Net.ProcessQuestAdd(nr, value, ignoreTemporary));
        }
        else
        {
            Debug.Log("There's no any quest OBJ.");
        }
    }

    public static void SetQuestCountValue(int value)
    {
        if (IsQuestExist)
        {
            NetReply nr = new NetReply();
            nr.SetBlockOnly();

            G.Net.StartCoroutine(G.Net.ProcessQuestSet(nr, value));
        }
        else
        {
            Debug.Log("There's no any quest OBJ.");
        }
    }

    public static void CurrentQuestClear(Action<bool> callback)
    {
        // Writing level + 1 first lets the reload below pick the next entry and that level's own
        // count key. After the last quest the entry becomes null.
        PlayerPrefs.SetInt(GetQuestFormatNameWithoutLanguageCode() + "level", questNowLevel + 1);

        // The character is unchanged, so this reload reads the stored values without parsing the
        // JSON again.
        LoadCurrentQuestInfo();

        // The callback always receives true.
        callback(true);
    }

    public static void LoadCurrentQuestInfo(bool isForceLoad = false)
    {
        // A language change alone does not parse the JSON again; pass isForceLoad for that.
        if(isForceLoad || nowEquipedCharId != G.PlayerDataInfo.EquipedCharID)
        {
            nowEquipedCharId = G.PlayerDataInfo.EquipedCharID;

            LoadJsonData(ClientSettings.LanguageCode);
        }

        // Keys are per character, without the language: character 3 uses "Quest/Quest03level", and
        // its level-2 progress is "Quest/Quest03level2count".
        questNowLevel = PlayerPrefs.GetInt(GetQuestFormatNameWithoutLanguageCode() + "level", 1);

        questNowCount = PlayerPrefs.GetInt(GetQuestFormatNameWithoutLanguageCode() + "level" + questNowLevel + "count", 0);

        // With 5 quests, level 6 gives 5 <= 5, so there is no current quest: every quest is done.
        if(questData == null || questData.Count <= (questNowLevel - 1))
        {
            nowQuestValue = null;
        }
        else
        {
            nowQuestValue = questData[questNowLevel - 1];
        }

        // A missing quest file leaves no quests for this character.
        charQuestCount = questData != null ? questData.Count : 0;
    }

    public static void LoadJsonData(int langCode)
    {
        // The name comes from nowEquipedCharId and ClientSettings.LanguageCode: character 3 with
        // language 1 loads "Quest/Quest03_01.json".
        string beTranslatedResourceName = G.ResourceManager.LoadText(GetQuestFormatName() + ".json");

        if(beTranslatedResourceName == null)
        {
            // A missing file clears the parsed data and the current entry together, so
            // IsQuestExist turns false.
            questData = null;
            questNowLevel = 0;
            questNowCount = 0;

            nowQuestValue = null;
            return;
        }

        questData = JSON.Parse(beTranslatedResourceName);
    }

    public static void CleanAllQuest(int characterId)
    {
        // Reads the language-free "Quest/QuestNN.json" only to count entries. If that file is
        // absent, nothing is reset.
        string QuestFormat = GetQuestFormatNameWithoutLanguageCode(characterId);

        string loadedQuestText = G.ResourceManager.LoadText(QuestFormat + ".json");

        if(loadedQuestText != null)
        {
            // Resets the level to 1 and zeroes the count of every level from 1 to the number of
            // entries.
            PlayerPrefs.SetInt(QuestFormat + "level", 1);
            
            JSONNode questList = JSONNode.Parse(loadedQuestText);

            for(int i = 0; i < questList.Count; i++)
            {
                PlayerPrefs.SetInt(QuestFormat + "level" + (i + 1) + "count", 0);
            }
        }
    }

    public static int GetCharacerQuestCount(int characterId, int level)
    {
        string QuestFormat = GetQuestFormatNameWithoutLanguageCode(characterId);

        return PlayerPrefs.GetInt(QuestFormat + "level" + level + "count", 0);
    }

    public static int GetCharacerQuestLevel(int characterId)
    {
        string QuestFormat = GetQuestFormatNameWithoutLanguageCode(characterId);

        return PlayerPrefs.GetInt(QuestFormat + "level", 1);
    }

    public static void SetCharacterQuest(int characterId, int level, int count)
    {
        string QuestFormat = GetQuestFormatNameWithoutLanguageCode(characterId);

        // Writes the level and the count for that same level together.
        PlayerPrefs.SetInt(QuestFormat + "level", level);
        PlayerPrefs.SetInt(QuestFormat + "level" + level + "count", count);

    }

    public static string GetQuestFormatName()
    {
        return GetQuestFormatName(nowEquipedCharId, ClientSettings.LanguageCode);
    }

    public static string GetQuestFormatName(int equipedCharId, int langCode)
    {
        // D2 pads to two digits, so id 3 and language 1 become "Quest03_01".
        return string.Format("Quest/Quest{0:D2}_{1:D2}", equipedCharId, langCode);
    }

    public static string GetQuestFormatNameWithoutLanguageCode()
    {
        return GetQuestFormatNameWithoutLanguageCode(nowEquipedCharId);
    }

    public static string GetQuestFormatNameWithoutLanguageCode(int equipedCharId)
    {
        return string.Format("Quest/Quest{0:D2}", equipedCharId);
    }

    public static int AllQuestClearCount()
    {
        int result = 0;
        var allCharacters = Character.Table.Values.ToList();

        for(int i = 0; i < allCharacters.Count; i++)
        {
            int nowChar = GetCharacerQuestLevel(allCharacters[i].Id);

            // A stored level L means L - 1 quests are done. Levels 3, 1 and 0 across three
            // characters add up to 2.
            result += nowChar > 0 ? (nowChar - 1) : 0;
        }

        return result;
    }

    public enum QuestCountType
    {
        Temporary   = 1,
        Cumulative  = 2,
    }
}
