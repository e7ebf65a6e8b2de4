/*
 * Builds the per-run start data in G.GameStartInfo from the selected episode, equipped character,
 * cached rankings, the active quest and equipped treasures. ProcessSet first fetches world, nearby
 * and, when logged in through Facebook, friend records behind the blocking overlay, then calls
 * Set. Set alone uses whatever ranking data is already cached. The small classes hold
 * feedback-line scores, treasure levels and quest progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


public class FeedbackLineInfo
{
	public int MyAverage;
	public int MyBest;
	public int MyPrevious;
	public int Rank1;
	public int Rank2;
	public int Rank3;
	public int WorldBest;
}

public class GameTreasureData
{
	public int Id;
	public D_Int32 Level = 0;

}

public class GameQuestInfo
{
	public QuestManager.QuestType Type;
	public QuestManager.QuestCountType CountType;
	public int Count;
	public int MaxCount;

	public GameQuestInfo()
	{
	}

	/// <summary>
	/// Takes the current quest type, count type and target from QuestManager, along with the given
	/// progress count.
	/// </summary>
	public GameQuestInfo(int count)
	{
		this.Type = QuestManager.CurrentQuestType;
		this.CountType = QuestManager.CurrentQuestCountType;
		this.Count = count;
		this.MaxCount = QuestManager.QuestCount;
	}
}

public class GameStartInfo
{
	public string MyProfileUri;

	public TutorialType TutorialType;
	public int GameMode;
	public D_Int32 EpisodeIndex = 0;
	public D_Int32 CharacterId = 0;
	public D_Int32 CharacterLevel = 0;
	public D_Int32 MaxCombo = 0;
	public D_Int32 MaxDistance = 0;
	public bool IsFastStart;
	public bool IsGameContinue;
	public bool IsHpBooster;
	public GameTreasureData[] Treasures;
	public GameQuestInfo Quest;
	public FeedbackLineInfo FeedbackLineInfo;
	public GhostPlayerData[] GhostPlayerDatas;

	/// <summary>
	/// Episode index 2 gives map 10003.
	/// </summary>
	public int MapId { get { return 10001 + (int)EpisodeIndex; } }
	public Character Character { get { return Character.Table[CharacterId]; } }

	/// <summary>
	/// Returns the first equipped treasure whose table skill type matches, or null when none match
	/// or none are equipped.
	/// </summary>
	public GameTreasureData GeTreasureData(TreasureType type)
	{
		if (Treasures == null)
			return null;

		foreach (var t in Treasures)
		{
			var td = TreasureData.Table[t.Id];
			if (td.GetSkillType() == type)
				return t;
		}

		return null;
	}

	/// <summary>
	/// A match whose skill value is effectively zero is skipped so that a later match can supply a
	/// value; 0 is returned when none does.
	/// </summary>
	public float GetTreasureValue(TreasureType type)
	{
		if (Treasures == null)
			return 0;

		foreach (var t in Treasures)
		{
			var td = TreasureData.Table[t.Id];
			if (td.GetSkillType() == type)
			{
				var value = td.GetSkillValue(type, t.Level);
				if (Math.Abs(value) > float.Epsilon)
					return value;
			}
		}

		return 0;
	}

	/// <summary>
	/// Every request gets the scratch tmpReply, refreshed through reply.CopyOptions, rather than
	/// the caller's reply. Set runs whatever the requests returned, and then the overlay is hidden.
	/// </summary>
	public static IEnumerator ProcessSet(NetReply reply, int gameMode)
	{
		G.Net.BlockObject.Show(reply);

		var tmpReply = new NetReply();
		reply.CopyOptions(tmpReply);
		yield return G.Net.StartCoroutine(G.Net.ProcessGetWorldRecords(tmpReply, G.PlayerDataInfo.SelectedEpisodeIndex, 1));
		reply.CopyOptions(tmpReply);
		yield return G.Net.StartCoroutine(G.Net.ProcessGetNearWorldRecords(tmpReply, G.PlayerDataInfo.SelectedEpisodeIndex, 5));
		if (G.Auth.IsLogined(AuthType.Facebook))
		{
			reply.CopyOptions(tmpReply);
			yield return G.Net.StartCoroutine(G.Net.ProcessGetFriendRecords(tmpReply, G.PlayerDataInfo.SelectedEpisodeIndex));
		}

		Set(gameMode);

		G.Net.BlockObject.Hide(true, true, true);
	}

	/// <summary>
	/// Quest and Treasures start null and every feedback value 0. In offline mode the feedback
	/// values stay 0 and GhostPlayerDatas stays null.
	/// </summary>
	public static void Set(int gameMode, TutorialType tutorialType = TutorialType.None)
	{
		var episodeIndex = G.PlayerDataInfo.SelectedEpisodeIndex;

		G.GameStartInfo = new GameStartInfo
		{
			TutorialType = tutorialType,
			GameMode = gameMode,
			EpisodeIndex = episodeIndex,
			CharacterId = G.PlayerDataInfo.EquipedCharID,
			CharacterLevel = Character.Table[G.PlayerDataInfo.EquipedCharID].GetCharLevel(),
			MaxCombo = G.PlayerDataInfo.MaxCombo,
			MaxDistance = G.PlayerDataInfo.PlayLogs.BestRecords[episodeIndex],
			Quest = null, // 퀘스트 없음.
			Treasures = null, // 보물 없음.
			FeedbackLineInfo = new FeedbackLineInfo()
			{
				MyBest = 0,
				MyAverage = 0,
				MyPrevious = 0,
				Rank1 = 0,
				Rank2 = 0,
				Rank3 = 0,
				WorldBest = 0,
			},
		};

		// 튜토리얼이면.
		if (tutorialType != TutorialType.None)
		{
			// Only the episode and character are overridden. The level, best distance and feedback
			// data still come from the selected episode and equipped character.
			G.GameStartInfo.EpisodeIndex = 0;
			G.GameStartInfo.CharacterId = 1;
		}

		// 오프라인이 아니라면 피드백라인 정보 추가.
		if (G.IsOfflineMode == false)
		{
			/* 피드백 라인 */
			G.GameStartInfo.FeedbackLineInfo.MyBest = G.PlayerDataInfo.PlayLogs.BestRecords[episodeIndex];
			G.GameStartInfo.FeedbackLineInfo.MyAverage = G.PlayerDataInfo.PlayLogs.AverageRecords[episodeIndex];
			// The first entry of the episode's record list gives the previous run.
			G.GameStartInfo.FeedbackLineInfo.MyPrevious = G.PlayerDataInfo.PlayLogs.RecordTable[episodeIndex][0];

			List<GhostPlayerData> ghostPlayerDataList = new List<GhostPlayerData>();

			if (G.WorldRankDatas[episodeIndex] != null &&
					G.WorldRankDatas[episodeIndex].Length > 0 &&
					G.WorldRankDatas[episodeIndex][0] != null)
			{
				// 세계 순위 1등의 정보를 주입해 준다.
				G.GameStartInfo.FeedbackLineInfo.WorldBest = G.WorldRankDatas[episodeIndex][0].Records[episodeIndex];
			}


			// Each nearby world rank becomes a ghost that keeps its own rank.
			if (G.WorldRankNearDatas[episodeIndex] != null)
				foreach (var rankData in G.WorldRankNearDatas[episodeIndex])
					ghostPlayerDataList.Add(GhostPlayerData.FromRankData(rankData, episodeIndex, rankData.Rank));

			if (G.FriendRankDatas.Length > 0)
			{
				var friendRankDatas = G.GetFriendRanksByEpisode(G.PlayerDataInfo.SelectedEpisodeIndex);
				// Rank1 stays 0 when the top friend's record equals the world best; with WorldBest
				// 5000 and a top friend at 5000, only Rank2 and Rank3 can be filled.
				if (friendRankDatas.Length > 0)
					if (G.GameStartInfo.FeedbackLineInfo.WorldBest != friendRankDatas[0].Records[episodeIndex])
						G.GameStartInfo.FeedbackLineInfo.Rank1 = friendRankDatas[0].Records[episodeIndex];
				if (friendRankDatas.Length > 1)
					G.GameStartInfo.FeedbackLineInfo.Rank2 = friendRankDatas[1].Records[episodeIndex];
				if (friendRankDatas.Length > 2)
					G.GameStartInfo.FeedbackLineInfo.Rank3 = friendRankDatas[2].Records[episodeIndex];
			}

			G.GameStartInfo.GhostPlayerDatas = ghostPlayerDataList.ToArray();
		}

		if (QuestManager.IsQuestExist)
		{
			G.GameStartInfo.Quest = new GameQuestInfo(QuestManager.QuestNowCount);
		}

		// Non-positive ids are dropped and Treasures stays null when nothing is left. Each level
		// is a snapshot of the treasure's UserLevel.
		var treasureIDArray = G.PlayerDataInfo.EquipedTreasureIDArray.Where(p => p > 0).ToArray();
		if (treasureIDArray.Length > 0)
		{
			G.GameStartInfo.Treasures = new GameTreasureData[treasureIDArray.Length];
			for (var i = 0; i < treasureIDArray.Length; i++)
			{
				G.GameStartInfo.Treasures[i] = new GameTreasureData
				{
					Id = treasureIDArray[i],
					Level = TreasureData.Table[treasureIDArray[i]].UserLevel,
				};
			}
		}
	}
}
