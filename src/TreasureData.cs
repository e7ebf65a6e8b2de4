/*
 * Describes an upgradable treasure held in a static table. The player's level for it is kept in
 * PlayerPrefs under a key built from its Id. That level picks entries of UpgradeSkillValues for
 * the current skill value and for the formatted current and next-level descriptions. A static
 * check lists ids that cannot be equipped, and an extension looks through the player's equipped
 * slots.
 */
using TemplateTable;
using System.Linq;
using System.Text;
using UnityEngine;
using System;
using Newtonsoft.Json;

public class TreasureData
{
    public int              Id;
    public string           Filename;
    public string           Name;
    public int              MaxLevel;
    public string           UpgradeSkillEx;
    public string           NextSkillEx;
    public float[]          UpgradeSkillValues;
    
    public static TemplateTable<int, TreasureData> Table;

    public D_Int32 UserLevel
    {
        // The key is "treasure" + Id + "level". A level never stored reads as -1.
        get { return PlayerPrefs.GetInt("treasure" + Id + "level", -1); }
        set { PlayerPrefs.SetInt("treasure" + Id + "level", value); }
    }

    public static bool IsCanEquip(int id)
    {
        // && binds tighter than ||, so ids 22–30 inclusive and id 18 are not equippable.
        if (22 <= id && id <= 30 || id == 18)
            return false;

        return true;
    }

    public string FullExplainString(bool exportWithNextLevel = true, int currentUpgradeLevel = -1)
    {
        // -1 means "use the stored level".
        if (currentUpgradeLevel == -1)
            currentUpgradeLevel = UserLevel;

        var result = new StringBuilder();
        // If the text has an integer-only specifier such as {0:D}, formatting a float throws
        // FormatException. The catch retries with the value cast to int.
        try { var formattedString = string.Format(UpgradeSkillEx, UpgradeSkillValues[currentUpgradeLevel]); result.Append(formattedString); }
        catch (FormatException) { result.AppendFormat(UpgradeSkillEx, (int)UpgradeSkillValues[currentUpgradeLevel]); }

        // The next-level line appears only below the top index: with MaxLevel 5, levels 0–3 show
        // it and level 4 does not.
        if (exportWithNextLevel && currentUpgradeLevel < MaxLevel - 1)
        {
            result.AppendLine();
            result.AppendLine();

            try { var formattedString2 = string.Format(NextSkillEx, UpgradeSkillValues[currentUpgradeLevel + 1]); result.Append(formattedString2); }
            catch (FormatException) { result.AppendFormat(NextSkillEx, (int)UpgradeSkillValues[currentUpgradeLevel + 1]); }
        }

        return result.ToString();
    }

    public float CurrentSkillValue
    {
        get
        {
            // Returns NaN for a treasure whose level was never stored.
            if (UserLevel == -1)
                return float.NaN;

            // Levels at or past MaxLevel read the last value instead of indexing past the array.
            if (UserLevel >= MaxLevel)
                return UpgradeSkillValues.Last();

            return UpgradeSkillValues[UserLevel];
        }
    }

    public static D_Int32[] GetTreasureLevels()
    {
        // Returns levels in the order of Table.Values.
        return Table.Values.Select(p => p.UserLevel).ToArray();
    }

    public static void ApplyTreasureLevels(D_Int32[] treasureLevels)
    {
        for (int i = 0; i < treasureLevels.Length; i++)
            Table[i + 1].UserLevel = treasureLevels[i];
    }
}

public static class TreasureExtenstion
{
    public static bool CheckTreasureEquiped(this TreasureData data)
    {
        // True when any of the player's equip slots holds this treasure's Id.
        for (int i = 0; i < G.PlayerDataInfo.EquipedTreasureIDArray.Length; i++)
        {
            if (G.PlayerDataInfo.EquipedTreasureIDArray[i] == data.Id)
                return true;
        }

        return false;
    }
}
