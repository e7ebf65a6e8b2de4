/*
 * Tracks achievement progress in arrays indexed by id minus one. Levels picks the current target
 * in AchievementData.Table[id].AchCount, and once a level reaches that array's length, Set, Add
 * and ReceiveReward change nothing.
 */
using UnityEngine;

public class UserAchievements
{
    public int[] Levels;
    public int[] Counts;

    public void Set(int id, int value)
    {
        if (Levels[id - 1] >= AchievementData.Table[id].AchCount.Length)
            return;

        Counts[id - 1] = System.Math.Min(AchievementData.Table[id].AchCount[Levels[id - 1]], value);
    }

    public void Add(int id, int value)
    {
        if (Levels[id - 1] >= AchievementData.Table[id].AchCount.Length)
            return;

        // Counts are capped at the current target: target 10, count 8, Add 5 gives 10.
        Counts[id - 1] = System.Math.Min(AchievementData.Table[id].AchCount[Levels[id - 1]], Counts[id - 1] + value);
    }

    public void ReceiveReward(int id, bool isMakeToZero = false)
    {
        if (Levels[id - 1] >= AchievementData.Table[id].AchCount.Length)
            return;

        ++Levels[id - 1];

        if (isMakeToZero)
            Counts[id - 1] = 0;
    }

    public void ApplyByUserAchivements()
    {
        AchievementData.ApplyByUserAchivements(this);
    }

    public int GetLevel(int id)
    {
        return Levels[id - 1];
    }

    public int GetCount(int id)
    {
        return Counts[id - 1];
    }
}
