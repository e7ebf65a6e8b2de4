/*
 * Holds one row of the achievement table and keeps the player's progress on it, a level and a
 * count, in PlayerPrefs under keys built from Id. The static coroutines ask G.Net to add to or set
 * an achievement's count. They report success through an optional callback. GetUserAchivements and
 * ApplyByUserAchivements turn all progress into parallel level and count arrays and back again.
 * ApplyByServerString clears every entry and then applies a JSON copy of those arrays.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using TemplateTable;

public class AchievementData
{
	public int Id;
	public int MaxLevel;
	public string AchEx;
	public int[] AchCount;
	public int[] AchReward;

	public static TemplateTable<int, AchievementData> Table;

	[JsonIgnore]
	public int UserLevel
	{
		get
		{
			return PlayerPrefs.GetInt("achi_" + Id + "_lev", 0);
		}
		set
		{
			PlayerPrefs.SetInt("achi_" + Id + "_lev", value);
		}
	}
	[JsonIgnore]
	public int NowCount
	{
		get
		{
			return PlayerPrefs.GetInt("achi_" + Id + "_cnt", 0);
		}
		set
		{
			PlayerPrefs.SetInt("achi_" + Id + "_cnt", value);
		}
	}

	/// <summary>
	/// The reply starts as a failure and a request goes out only when the achievement is below max
	/// level, its count is under the current level's target and value is nonzero. The callback
	/// still runs when nothing is sent. For example, with AchCount {10,50}, level 0, count 4 and
	/// value 3, the add request is sent.
	/// </summary>
	public static IEnumerator AchivementAddValue(int value, int achievementID, Action<bool> afterCallback = null)
	{
		var reply = new NetReply()
		{
			IsSuccess = false,
		};
		if (Table[achievementID].IsMaxLevel == false)
		{
			if (Table[achievementID].NowCount < Table[achievementID].AchCount[Table[achievementID].UserLevel] && value != 0)
			{
				if (Table[achievementID].NowCount >= Table[achievementID].AchCount[Table[achievementID].UserLevel] && Table[achievementID].NowCount > Table[achievementID].AchCount[Table[achievementID].UserLevel])
				{
					Table[achievementID].NowCount = Table[achievementID].AchCount[Table[achievementID].UserLevel];
				}
				yield return G.Net.StartCoroutine(G.Net.ProcessAchivementAdd(reply, achievementID, value));
			}
		}

		if (afterCallback != null)
			afterCallback(reply.IsSuccess);
	}

	/// <summary>
	/// At or above max level this stops before the callback runs. A value equal to the stored count
	/// sends nothing and reports false.
	/// </summary>
	public static IEnumerator AchivementSetValue(int value, int achievementID, Action<bool> afterCallback = null)
	{
		var reply = new NetReply()
		{
			IsSuccess = false,
		};
		if (Table[achievementID].UserLevel >= Table[achievementID].MaxLevel)
		{
			yield break;
		}

		if (Table[achievementID].NowCount != value)
		{
			// A stored count above the current target is lowered to it before the request; with a
			// target of 50, a count of 60 becomes 50.
			if (Table[achievementID].NowCount >= Table[achievementID].AchCount[Table[achievementID].UserLevel] && Table[achievementID].NowCount > Table[achievementID].AchCount[Table[achievementID].UserLevel])
			{
				Table[achievementID].NowCount = Table[achievementID].AchCount[Table[achievementID].UserLevel];
			}

			reply.SetBlockOnly();
			yield return G.Net.StartCoroutine(G.Net.ProcessAchivementSet(reply, achievementID, value));
		}

		if (afterCallback != null)
			afterCallback(reply.IsSuccess);
	}

	public bool IsMaxLevel
	{
		get
		{
			return UserLevel >= MaxLevel;
		}
	}

	/// <summary>
	/// 달성했는가? 다음 레벨 조건 만족도로.
	/// </summary>
	/// <param name="ignoreMaxLevel">만랩 조건 무시...</param>
	public bool IsCleared(bool ignoreMaxLevel)
	{
		// With ignoreMaxLevel false, a maxed achievement always reports not cleared. With it true,
		// the count is compared with the last threshold.
		if (ignoreMaxLevel == false && IsMaxLevel)
		{
			return false;
		}

		return NowCount >= CurrentMaxCount;
	}

	/// <summary>
	/// 현재 레벨에서 도전해야 할 카운트.
	/// </summary>
	public int CurrentMaxCount
	{
		get
		{
			// At max level the last entry of AchCount is used instead of indexing by UserLevel.
			if (IsMaxLevel)
			{
				return AchCount.Last();
			}

			return AchCount[UserLevel];
		}
	}

	public static UserAchievements GetUserAchivements()
	{
		// Both arrays follow the enumeration order of Table.Values.
		var userData = new UserAchievements()
		{
			Levels = (from p in AchievementData.Table.Values select p.UserLevel).ToArray(),
			Counts = (from p in AchievementData.Table.Values select p.NowCount).ToArray(),
		};

		return userData;
	}
	public static void ApplyByUserAchivements(UserAchievements userAchievements)
	{
		// Slot i is written to table id i + 1, and Counts must be at least as long as Levels.
		for (int i = 0; i < userAchievements.Levels.Length; i++)
		{
			AchievementData.Table[i + 1].UserLevel = userAchievements.Levels[i];
			AchievementData.Table[i + 1].NowCount = userAchievements.Counts[i];
		}
	}

	public static void ApplyByServerString(string dataString)
	{
		// Every entry is zeroed first, so ids missing from the string, or a null or empty string,
		// leave progress at 0.
		foreach (var item in AchievementData.Table.Values)
		{
			item.UserLevel = 0;
			item.NowCount = 0;
		}

		if (string.IsNullOrEmpty(dataString) == false)
		{
			var userData = JsonConvert.DeserializeObject<UserAchievements>(dataString);
			ApplyByUserAchivements(userData);
		}
	}
}
