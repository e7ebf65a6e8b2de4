/*
 * Reads UserLevel.json on first use, one row per level with level n at index n - 1. Lookups past
 * the last row return -1.
 */
using SimpleJSON;
using UnityEngine;

public static class LevelCalculator
{
	static JSONNode data = null;
	static LevelCalculator()
	{
		if (data == null)
		{
			LoadData();
		}
	}

	public static void LoadData()
	{
		var userLevels = G.ResourceManager.LoadText("UserLevel.json");
		if (userLevels == null)
		{
			Debug.LogError("LevelCalculator Load Error!!");
		}
		data = JSONNode.Parse(userLevels);
	}

	public static int LevelBonus(int level)
	{
		// From level 101 up the bonus is fixed at 100.
		if (level >= 101)
		{
			return 100;
		}
		else if (level > data.Count)
		{
			return -1;
		}
		return data[level - 1]["BonusScore"].AsInt;
	}

	public static int CumulativeExp(int level)
	{
		if (level > data.Count)
		{
			return -1;
		}
		return data[level - 1]["ExAccPoint"].AsInt;
	}

	public static int NonCumulativeExp(int level)
	{
		if (level > data.Count)
		{
			return -1;
		}
		return data[level - 1]["ExPoint"].AsInt;
	}

	/// <summary>
	/// Returns the highest level whose cumulative exp does not exceed exp. With cumulative values
	/// {0,100,250} and exp 120, the loop passes levels 1 and 2 and stops at 250, returning 2.
	/// </summary>
	public static int GetLevelByExpSum(int exp)
	{
		int level = 0;

		while (true)
		{
			int expSum = CumulativeExp(level + 1);
			if (expSum == -1 || expSum > exp)
				return level;
			level++;
		}
	}
}
