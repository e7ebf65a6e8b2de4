/*
 * Builds ghost-run data for one episode, either from a ranking entry or from the player's own best
 * record, and returns null when there is nothing to show.
 */
using System;

public class GhostPlayerData
{
	public string Nick;
	public string Name;
	public int CharacterId;
	public int Distance;
	public TimeSpan Time;

	public static GhostPlayerData FromRankData(RankData rankData, int episodeIndex, RankType rankType)
	{
		// A null entry or CharacterId 0 counts as no record. episodeIndex is not range-checked, so
		// it must fit both RecordInfos and Records.
		if (rankData == null || rankData.RecordInfos == null || rankData.RecordInfos[episodeIndex] == null
			|| rankData.RecordInfos[episodeIndex].CharacterId == 0)
		{
			return null;
		}

		return new GhostPlayerData
		{
			Nick = rankData.LoginId,
			Name = rankType.ToLocaleString(),
			CharacterId = rankData.RecordInfos[episodeIndex].CharacterId,
			Time =
				TimeSpan.FromSeconds(rankData.RecordInfos[episodeIndex].TimeSeconds),
			Distance = rankData.Records[episodeIndex]
		};
	}

	/// <summary>
	/// Same as the overload above, except Name is the rank number as text: rank 3 gives "3".
	/// </summary>
	public static GhostPlayerData FromRankData(RankData rankData, int episodeIndex, int rank)
	{
		if (rankData == null || rankData.RecordInfos == null || rankData.RecordInfos[episodeIndex] == null
			|| rankData.RecordInfos[episodeIndex].CharacterId == 0)
		{
			return null;
		}

		return new GhostPlayerData
		{
			Nick = rankData.LoginId,
			Name = rank.ToString(),
			CharacterId = rankData.RecordInfos[episodeIndex].CharacterId,
			Time =
				TimeSpan.FromSeconds(rankData.RecordInfos[episodeIndex].TimeSeconds),
			Distance = rankData.Records[episodeIndex]
		};
	}

	/// <summary>
	/// Reads G.PlayerDataInfo. Only CharacterId 0 is treated as missing here, and Name comes from
	/// RankType.MyBest.
	/// </summary>
	public static GhostPlayerData FromMy(int episodeIndex)
	{
		if (G.PlayerDataInfo.BestRecordInfos[episodeIndex].CharacterId == 0)
		{
			return null;
		}

		return new GhostPlayerData
		{
			Nick = G.PlayerDataInfo.LoginId,
			Name =
				RankType.MyBest.ToLocaleString(),
			CharacterId = G.PlayerDataInfo.BestRecordInfos[episodeIndex].CharacterId,
			Time =
				TimeSpan.FromSeconds(G.PlayerDataInfo.BestRecordInfos[episodeIndex].TimeSeconds),
			Distance = G.PlayerDataInfo.BestRecords[episodeIndex]
		};
	}
}
