/*
 * Turns the server's login reply into client state. SetLogin splits a '|'-separated text into
 * fields addressed by LoginResultIndexType and writes them into G.PlayerDataInfo, Character.Table,
 * TreasureData.Table, QuestManager and AchievementData. GetCharacterInfo, SetUsedItem and
 * SetCharacter decode the nested comma-separated fields. SetDefault instead resets the same state
 * to a fresh-account baseline. Several steps depend on their order: treasure levels are written
 * before equipped treasures are checked against them, and quest info is reloaded only after
 * achievements are applied.
 */
using LitJson;
using System;
using System.Linq;
using UnityEngine;

public static class DataHelper
{
    /// <summary>
    /// Decodes one character field laid out as "level,questLevel,questCount", e.g. "5,2,3" gives
    /// Level 5, QuestLevel 2, QuestCount 3. The defaults -1, 1 and 0 are handed to
    /// NetParser.GetData for each position.
    /// </summary>
    public static UserCharacter GetCharacterInfo(string dataText)
    {
        try
        {
            // Null or empty text yields a UserCharacter with its own default values, the same
            // result as any exception thrown while parsing.
            if(string.IsNullOrEmpty(dataText))
                return new UserCharacter();

            string[] datas = dataText.Split(',');
            return new UserCharacter
            {
                Level = NetParser.GetData(datas, 0, -1),
                QuestLevel = NetParser.GetData(datas, 1, 1),
                QuestCount = NetParser.GetData(datas, 2, 0),
            };
        }
        catch (Exception e)
        {
            return new UserCharacter();
        }
    }

    /// <summary>
    /// Every '|' field is looked up by its LoginResultIndexType position. Fields read with direct
    /// indexing, such as loginText[...Id], throw IndexOutOfRangeException when the reply has fewer
    /// fields. Fields read through NetParser.GetData are given an explicit default instead.
    /// </summary>
    public static void SetLogin(object message)
    {
        if(message == null)
        {
            Debug.Log("login message is null");
            return;
        }

        // The message must be a MSG_paser; any other non-null object makes this cast throw
        // InvalidCastException.
        string text = ((MSG_paser)message).GetText();
        if(string.IsNullOrEmpty(text))
        {
            Debug.Log("login param is empty");
            return;
        }

        string[] loginText = text.Split('|');

        G.PlayerDataInfo.LoginId = loginText[(int)LoginResultIndexType.Id];
        G.PlayerDataInfo.FacebookId = loginText[(int)LoginResultIndexType.FacebookId];
        G.PlayerDataInfo.Nick = loginText[(int)LoginResultIndexType.Nickname];
        G.PlayerDataInfo.TutorialState = (TutorialType)NetParser.GetData(loginText, (int)LoginResultIndexType.TutorialState, (int)TutorialType.Start);
        G.PlayerDataInfo.JackpotValue = NetParser.GetData(loginText, (int)LoginResultIndexType.JackpotValue, 0);
        G.PlayerDataInfo.Exp = NetParser.GetData(loginText, (int)LoginResultIndexType.Exp, 0);
        G.PlayerDataInfo.SelectedEpisodeIndex = NetParser.GetData(loginText, (int)LoginResultIndexType.SelectedEpisodeIndex, 0);

        // 부스터 아이템 사용 시간
        SetUsedItem(loginText, LoginResultIndexType.UsedItem01, UsedItemType.GoldBooster);
        // Each booster slot is stored in UsedItemStartDateTimes and UsedItemEndDateTimes under the
        // slot's UsedItemType index.
        SetUsedItem(loginText, LoginResultIndexType.UsedItem02, UsedItemType.ExpBooster);

        // 장착 중인 캐릭터 아이디
        G.PlayerDataInfo.EquipedCharID = NetParser.GetData(loginText, (int)LoginResultIndexType.SelectedCharacterId, 1);

        // 장착 중인 트레저 아이디 배열 - 장착 중인 트레저가 없다면 에러가 발생하므로 미리 Fix 시켜둠.
        G.PlayerDataInfo.EquipedTreasureIDArray = NetParser.Split<int>(loginText[(int)LoginResultIndexType.SelectedTreasureIds], G.PlayerDataInfo.EquipedTreasureIDArray.Length, -1, ',')
                                                  .ToArray();

        // Any parsed treasure array shorter than three slots is replaced by three empty (-1)
        // slots, so the unequip loop below always sees at least three entries.
        if (G.PlayerDataInfo.EquipedTreasureIDArray.Length < 3)
            G.PlayerDataInfo.EquipedTreasureIDArray = Enumerable.Repeat(-1, 3)
                                                                .ToArray();

        // Clamps the equipped character to the valid range 1..Character.Table.Count. For example,
        // with 13 characters an ID of 0 or 20 becomes 1.
        if (G.PlayerDataInfo.EquipedCharID < 1 || Character.Table.Count < G.PlayerDataInfo.EquipedCharID)
            G.PlayerDataInfo.EquipedCharID = 1;

        // 에피소드 별 최고 기록
        G.PlayerDataInfo.BestRecords = new int[GameRule.Data.EpisodeCount];
        // Per-episode fields sit at consecutive indexes starting at BestRecord01. With
        // EpisodeCount 3 this reads BestRecord01, BestRecord01+1 and BestRecord01+2. The same
        // layout applies to the today, info and accumulated records below.
        for (var i = 0; i < GameRule.Data.EpisodeCount; ++i)
        {
            G.PlayerDataInfo.BestRecords[i] = NetParser.GetData(loginText, (int)LoginResultIndexType.BestRecord01 + i, 0);
        }

        // 금일 최고 기록
        G.PlayerDataInfo.TodayBestRecords = new int[GameRule.Data.EpisodeCount];
        for (var i = 0; i < GameRule.Data.EpisodeCount; ++i)
        {
            G.PlayerDataInfo.TodayBestRecords[i] = NetParser.GetData(loginText, (int)LoginResultIndexType.TodayRecord01 + i, 0);
        }

        // 에피소드 최고 기록 상세 정보
        G.PlayerDataInfo.BestRecordInfos = new RecordInfoData[GameRule.Data.EpisodeCount];
        for (var i = 0; i < GameRule.Data.EpisodeCount; ++i)
        {
            // Direct indexing is used here, so the reply must contain every BestRecordInfo slot
            // for all episodes.
            var recordText = loginText[(int)LoginResultIndexType.BestRecordInfo01 + i];
            G.PlayerDataInfo.BestRecordInfos[i] = RecordInfoData.Deserialize(recordText);
        }

        // 누적 최고 기록
        G.PlayerDataInfo.AccumRecords = new int[GameRule.Data.EpisodeCount];
        for (var i = 0; i < GameRule.Data.EpisodeCount; ++i)
        {
            G.PlayerDataInfo.AccumRecords[i] = NetParser.GetData(loginText, (int)LoginResultIndexType.AccumRecord01 + i, 0);
        }

        // 플레이 로그
        var playLogs = NetParser.GetPlayLogs(loginText[(int)LoginResultIndexType.PlayLogs]);
        // A fresh PlayLogs is always installed. Server values are copied into it only when
        // GetPlayLogs returns a result.
        if (playLogs != null)
        {
            G.PlayerDataInfo.PlayLogs = new PlayLogs();
            // Each copy loop stops at the shorter of the two arrays. Extra server entries are
            // dropped, and missing ones keep the values the new PlayLogs starts with.
            for (var i = 0; i < G.PlayerDataInfo.PlayLogs.AverageRecords.Length && i < playLogs.AverageRecords.Length; ++i)
            {
                G.PlayerDataInfo.PlayLogs.AverageRecords[i] = playLogs.AverageRecords[i];
            }
            for (var i = 0; i < G.PlayerDataInfo.PlayLogs.TotalRecordCounts.Length && i < playLogs.TotalRecordCounts.Length; ++i)
            {
                G.PlayerDataInfo.PlayLogs.TotalRecordCounts[i] = playLogs.TotalRecordCounts[i];
            }
            for (var i = 0; i < G.PlayerDataInfo.PlayLogs.BestRecords.Length && i < playLogs.BestRecords.Length; ++i)
            {
                G.PlayerDataInfo.PlayLogs.BestRecords[i] = playLogs.BestRecords[i];
            }
            for (var i = 0; i < G.PlayerDataInfo.PlayLogs.MaxCombos.Length && i < playLogs.MaxCombos.Length; ++i)
            {
                G.PlayerDataInfo.PlayLogs.MaxCombos[i] = playLogs.MaxCombos[i];
            }
            for (var i = 0; i < G.PlayerDataInfo.PlayLogs.RecordTable.Length && i < playLogs.RecordTable.Length; ++i)
            {
                G.PlayerDataInfo.PlayLogs.RecordTable[i] = playLogs.RecordTable[i];
            }
            for (var i = 0; i < G.PlayerDataInfo.PlayLogs.RecordTable.Length && i < playLogs.RecordTable.Length; ++i)
            {
                for (var j = 0; j < G.PlayerDataInfo.PlayLogs.RecordTable[i].Length && i < playLogs.RecordTable[i].Length; ++j)
                {
                    G.PlayerDataInfo.PlayLogs.RecordTable[i][j] = playLogs.RecordTable[i][j];
                }
            }
        }
        else
        {
            G.PlayerDataInfo.PlayLogs = new PlayLogs();
        }

        // Fields Character01..Character13 map in order to CharacterType.Player1..Player13. Each
        // one sets a level and a quest state through SetCharacter.
        SetCharacter(loginText, LoginResultIndexType.Character01, (int)CharacterType.Player1);
        SetCharacter(loginText, LoginResultIndexType.Character02, (int)CharacterType.Player2);
        SetCharacter(loginText, LoginResultIndexType.Character03, (int)CharacterType.Player3);
        SetCharacter(loginText, LoginResultIndexType.Character04, (int)CharacterType.Player4);
        SetCharacter(loginText, LoginResultIndexType.Character05, (int)CharacterType.Player5);
        SetCharacter(loginText, LoginResultIndexType.Character06, (int)CharacterType.Player6);
        SetCharacter(loginText, LoginResultIndexType.Character07, (int)CharacterType.Player7);
        SetCharacter(loginText, LoginResultIndexType.Character08, (int)CharacterType.Player8);
        SetCharacter(loginText, LoginResultIndexType.Character09, (int)CharacterType.Player9);
        SetCharacter(loginText, LoginResultIndexType.Character10, (int)CharacterType.Player10);
        SetCharacter(loginText, LoginResultIndexType.Character11, (int)CharacterType.Player11);
        SetCharacter(loginText, LoginResultIndexType.Character12, (int)CharacterType.Player12);
        SetCharacter(loginText, LoginResultIndexType.Character13, (int)CharacterType.Player13);
        
        // Level -1 means the character is not owned. If the server left character 1 unowned, it is
        // granted at level 1 with quest level 1 and count 0, so the fallback equipped ID of 1
        // always points to an owned character.
        if (Character.Table[1].GetCharLevel() == -1)
        {
            Character.Table[1].SetCharLevel(1);
            QuestManager.SetCharacterQuest(1, 1, 0);
        }

        // 트레져 단계
        var r = NetParser.Split<int>(loginText[(int)LoginResultIndexType.Treasures], TreasureData.Table.Count, -1, ',')
                         .Select(item => item)
                         .ToArray();

        // Treasure levels are assigned to consecutive table keys starting at
        // TreasureType.Retokong. Split is asked for exactly TreasureData.Table.Count values, with
        // -1 as the default for missing ones.
        for (var i = 0; i < TreasureData.Table.Count; ++i)
        {
            var data = TreasureData.Table[(int)TreasureType.Retokong + i];
            data.UserLevel = r[i];
        }

        // 장착중인 트레저 중 보유하지 않은 트레저는 장착 해제한다.
        for (var i = 0 ; i < G.PlayerDataInfo.EquipedTreasureIDArray.Length ; ++i)
        {
            // This must run after the treasure levels above are set. An ID of 0 or below marks an
            // empty slot. A treasure whose UserLevel is still negative is not owned, so its slot
            // is emptied.
            var equipedTreasureID = G.PlayerDataInfo.EquipedTreasureIDArray[i];
            if (equipedTreasureID <= 0)
            {
                continue;
            }

            if (TreasureData.Table[equipedTreasureID].UserLevel < 0)
            {
                G.PlayerDataInfo.EquipedTreasureIDArray[i] = -1;
            }
        }

        // 에피소드 Open 상태 / 프린지 상태
        G.PlayerDataInfo.UserEpisodes = UserEpisode.Deserialize(loginText[(int)LoginResultIndexType.EpisodeStates]);
            
        //친구 한테 받은 초대장 hash값.
        G.PlayerDataInfo.FacebookInviteInfo = FacebookInviteInfo.Deserialize(loginText[(int)LoginResultIndexType.FacebookInviteIds]);

        // 업적
        AchievementData.ApplyByServerString(loginText[(int)LoginResultIndexType.Achievements]);

        // 업적 Apply 완료후에 호출 해줘야함.
        // 현재 퀘스트 정보 로컬에서 갱신
        QuestManager.LoadCurrentQuestInfo(false);

        // 무료 상자 시간
        G.PlayerDataInfo.FreeRandomBoxTime = new DateTime(NetParser.GetData(loginText, (int)LoginResultIndexType.FreeRandomBoxTime, 0L));

        // 출석체크
        G.PlayerDataInfo.LoginComboRewardDay = NetParser.GetData(loginText, (int)LoginResultIndexType.LoginComboReward, 0);

        // Runs last, after every login field has been applied.
        G.CleanFriendData();
    }

    /// <summary>
    /// The field holds "start,end". A value such as "a, b" is split on the comma and each side is
    /// trimmed before it is parsed. Text without a comma, including an empty field, resets both
    /// times to DateTime.MinValue.
    /// </summary>
    private static void SetUsedItem(string[] datas, LoginResultIndexType type, UsedItemType usedItemType)
    {
        var text = NetParser.GetData(datas, (int)type, string.Empty);
        if (text.Any(p => p == ','))
        {
            var loginText = text.Split(',');
            G.PlayerDataInfo.UsedItemStartDateTimes[(int)usedItemType] = NetParser.GetData(loginText[0].Trim(), DateTime.MinValue);
            G.PlayerDataInfo.UsedItemEndDateTimes[(int)usedItemType] = NetParser.GetData(loginText[1].Trim(), DateTime.MinValue);
        }
        else
        {
            G.PlayerDataInfo.UsedItemStartDateTimes[(int)usedItemType] = DateTime.MinValue;
            G.PlayerDataInfo.UsedItemEndDateTimes[(int)usedItemType] = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Looks up the character by its numeric ID and sets its level from the decoded field. The
    /// quest state is registered under character.Id. A malformed field falls back to
    /// GetCharacterInfo's defaults.
    /// </summary>
    private static void SetCharacter(string[] datas, LoginResultIndexType type, int characterId)
    {
        var character = Character.Table[characterId];
        var characterText = datas[(int)type];
        var characterInfo = GetCharacterInfo(characterText);
        character.SetCharLevel(characterInfo.Level);
        QuestManager.SetCharacterQuest(character.Id, characterInfo.QuestLevel, characterInfo.QuestCount);
    }

    /// <summary>
    /// Without force, a reset happens only while LastLoadedDateTime is null. Because the last line
    /// sets it to DateTime.MinValue, a second non-forced call returns at the guard.
    /// </summary>
    public static void SetDefault(bool force = false)
    {
        // 완전한 초기화
        if (force == false)
        {
            if (G.PlayerDataInfo.LastLoadedDateTime != null)
            {
                return;
            }
        }

        G.PlayerDataInfo.JackpotValue = 0;
        G.PlayerDataInfo.Exp = 0;
        G.PlayerDataInfo.MaxCombo = 0;
        G.PlayerDataInfo.PlayLogs = new PlayLogs();
        ClientSettings.EffectSound = true;
        ClientSettings.BackGroundMusic = true;
        ClientSettings.Vibrate = true;
        ClientSettings.PushNotice = true;
        ClientSettings.Country = ClientSettings.CountryCodeEnum.ROK;
        ClientSettings.ShowTutorial = true; //게스트 계정 컨버팅 이슈때문에, 마지막 로그인 타입에 따라서
        G.Auth.LastLoginType = null;        //튜토리얼을 보여줄지 말지 결정해야함. 로그인 타입이 저장이 안되어 있으면 튜토리얼 보여야 함,

        // Every character is first made unowned (-1) with its quests cleared. Below, character 1
        // alone is given level 10 and quest 1/1/0.
        foreach (Character pair in Character.Table.Values)
        {
            pair.SetCharLevel(-1);
            QuestManager.CleanAllQuest(pair.Id);
        }

        // -1 marks every treasure as not owned, which is the same convention SetLogin uses when it
        // unequips treasures.
        foreach (var data in TreasureData.Table.Values)
        {
            data.UserLevel = -1;
        }

        Character.Table[1].SetCharLevel(10);

        QuestManager.SetCharacterQuest(1, 1, 0);
        // Runs after the quest state of character 1 is set, so the reloaded quest info reflects
        // that state.
        QuestManager.LoadCurrentQuestInfo(false);
        G.PlayerDataInfo.UserEpisodes = UserEpisode.GetDefaults();
        G.PlayerDataInfo.EquipedCharID = 1;
        G.PlayerDataInfo.SelectedEpisodeIndex = 0;
        G.PlayerDataInfo.LastLoadedDateTime = DateTime.MinValue;
    }
}
