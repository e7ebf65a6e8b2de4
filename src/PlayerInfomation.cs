/*
 * Holds one player's profile, records, login counters and item timers. Fields set at construction
 * size every per-episode array by Data.EpisodeCount. Several properties read or write through
 * elsewhere: login ids go to Net_ST.I text storage, the inventory values come from Net_ST.I, and
 * the selected episode, max combo and last-load time live in PlayerPrefs. Level is computed from
 * Exp and cached until Exp changes.
 */
using System;
using System.Text;
using UnityEngine;
using SimpleJSON;
using Newtonsoft.Json;
using static GameRule;

public class PlayerInfomation
{
    public string Nick;
    public string FacebookId;
    public int Exp;
    private int jackpotValue;
    public int[] BestRecords;
    public int[] AccumRecords;
    public RecordInfoData[] BestRecordInfos;
    public int[] TodayBestRecords;
    public PlayLogs PlayLogs;
    public int LoginComboCount;
    public int LoginComboRewardDay;
    public int LoginStackCount;
    public int LoginStackRewardCount;
    /// <summary>
    /// Indexed by position in the UsedItemType enum. Both arrays start at DateTime.MinValue for
    /// every item type.
    /// </summary>
    public DateTime[] UsedItemStartDateTimes;
    public DateTime[] UsedItemEndDateTimes;
    public TutorialType TutorialState;
    public DateTime FreeRandomBoxTime;

    public String Name = string.Empty;
    public String ProfileUrl_Small = string.Empty;
    public String ProfileUrl_Large = string.Empty;

    public readonly int RecordMaxCount = 10;

    public int[] MyRanks = new int[GameRule.Data.EpisodeCount];
    public int[] MyAccumRanks = new int[GameRule.Data.EpisodeCount];

    public int EquipedCharID = 1;

    /// <summary>
    /// Three equip slots, each starting at -1.
    /// </summary>
    public int[] EquipedTreasureIDArray = new[] { -1, -1, -1 };


    public UserEpisode[] UserEpisodes = UserEpisode.GetDefaults();
    public FacebookInviteInfo FacebookInviteInfo = new FacebookInviteInfo();

    /// <summary>
    /// Starting at -1 makes the first Level read with any other Exp run the calculation.
    /// </summary>
    private int savedExp = -1;
    private int savedLevel = 1;

    public PlayerInfomation()
    {
        PlayLogs = new PlayLogs();

        BestRecords = new int[Data.EpisodeCount];
        BestRecordInfos = new RecordInfoData[Data.EpisodeCount];
        TodayBestRecords = new int[Data.EpisodeCount];

        // Enum.GetValues returns one entry per declared member, which sets the length of the two
        // timer arrays.
        var itemTypeArray = Enum.GetValues(typeof(UsedItemType));
        UsedItemStartDateTimes = new DateTime[itemTypeArray.Length];
        UsedItemEndDateTimes = new DateTime[itemTypeArray.Length];

        for (int i = 0; i < itemTypeArray.Length; i++)
        {
            UsedItemStartDateTimes[i] = DateTime.MinValue;
            UsedItemEndDateTimes[i] = DateTime.MinValue;
        }
    }

    public string LoginId
    {
        get
        {
            return Net_ST.I.LOADTEXT("LoginId", string.Empty);
        }
        set
        {
            Net_ST.I.SAVETEXT("LoginId", value);
        }
    }

    public string LoginUid
    {
        get
        {
            return Net_ST.I.LOADTEXT("LoginUid", string.Empty);
        }
        set
        {
            Net_ST.I.SAVETEXT("LoginUid", value);
        }
    }

    public string Password
    {
        get
        {
            // Recomputed on every read from the device's unique identifier through
            // Net_ST.I.GetHash; nothing is stored.
            return Net_ST.I.GetHash(SystemInfo.deviceUniqueIdentifier).ToString();
        }
    }

    public DateTime? LastLoadedDateTime
    {
        get
        {
            if (!PlayerPrefs.HasKey("playerLastLoadedDateTime"))
                return null;

            // The setter writes value.ToString(). If TryParse fails on the stored text, dt stays
            // DateTime.MinValue, and that is returned instead of null.
            var dateTimeText = PlayerPrefs.GetString("playerLastLoadedDateTime", string.Empty);
            DateTime dt;
            DateTime.TryParse(dateTimeText, out dt);

            return dt;
        }

        set
        {
            // Assigning null removes the key, so later reads return null.
            if (value == null)
            {
                PlayerPrefs.DeleteKey("playerLastLoadedDateTime");
                return;
            }

            PlayerPrefs.SetString("playerLastLoadedDateTime", value.ToString());
        }
    }

    public D_Int32 Eggs
    {
        get { return Net_ST.I.INVEN_HEART; }
    }
    public D_Int32 Gold
    {
        get { return Net_ST.I.INVEN_GOLD; }
    }
    public D_Int32 Jewel
    {
        get { return Net_ST.I.INVEN_GEM; }
    }

    public int Level 
    { 
        get 
        {
            // Exp 값이 달라진 경우만, 한 번만 계산을 한다.
            // **주의: JSON에서 세팅된 이후로는 레벨 계산법을 수정하지 않는다.**
            if (savedExp != Exp)
            {
                savedLevel = LevelCalculator.GetLevelByExpSum(Exp);
                savedExp = Exp;
            }

            return savedLevel;
        } 
    }
    /// <summary>
    /// Clamped to 0–100 on every set: 150 is stored as 100, and -5 as 0.
    /// </summary>
    public int JackpotValue
    {
        get { return jackpotValue; }
        set
        {
            if (value > 100)
                value = 100;
            else if (value < 0)
                value = 0;

            jackpotValue = value;
        }
    }
    public int SelectedEpisodeIndex
    {
        get
        {
            // In offline mode the getter always gives 0 and the setter drops the value, so the
            // stored choice is kept for online play.
            if (G.IsOfflineMode)
                return 0;

            return PlayerPrefs.GetInt("playerSelectEpisode", 0);
        }
        set
        {
            if (!G.IsOfflineMode)
                PlayerPrefs.SetInt("playerSelectEpisode", value);
        }
    }
    public int MaxCombo
    {
        get
        {
            return PlayerPrefs.GetInt("playerMaxCombo", 0);
        }
        set
        {
            PlayerPrefs.SetInt("playerMaxCombo", value);
        }
    }
}
