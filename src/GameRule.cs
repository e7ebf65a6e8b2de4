/*
 * Holds game-wide constants in the one shared instance Data. Reward strings such as "gold:10000"
 * or "8:2" use the "kind:amount" form that Item.Parse reads.
 */
using System;
using TemplateTable;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameRule
{
	public static GameRule Data = new GameRule();

	public int EpisodeCount = 4;
	public int PostSplitCount = 100;
	public int GameHpItemBonus = 20;
	public int RankInfoIndexCount = 5;
	public int MailAvailableDays = 10;
	public string[][] FacebookFriendInviteRewards = new[]
		{
			new []	{ "gold:10000" },
			new []	{ "8:2" },
			new []	{ "gem:300" },
			new []	{ "106:1" },
		};
	public int[] FacebookFriendInviteCounts = new[]
		{
			10,
			20,
			30,
			40,
		};
	public string NoCharacterReward = "gold:50000";
	public string ScoreLeaderboardIdGoogle = "LEADERBOARD_ID_PLACEHOLDER";
	public string ScoreLeaderboardIdGameCenter = "LEADERBOARD_ID_PLACEHOLDER";
}
