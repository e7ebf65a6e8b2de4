/*
 * Describes one character table row and works out the gold cost of its next upgrade from the
 * player's current level for that character, with an optional percentage discount taken from
 * treasure entry 18.
 */
using UnityEngine;
using TemplateTable;

public class Character
{
	public int Id;
	public string Filename;
	public string Name;
	public string Explain;
	public string Grade;
	public int PriceJ;
	public string Open;
	public int PriceG;
	public int MaxLevel;
	public CharacterSkillType SkillType;
	public int FastStartPoint;
	public int ContinuePoint;
	public string UpgradeSkillEx;
	public int[] UpgradePrice;
	public int[] UpgradeHp;
	public float[] UpgradeJump;
	public float[] UpgradeSkillPoint;

	public static TemplateTable<int, Character> Table;

	public int CalcCurrentUpgradePrice
	{
		get
		{
			// Levels below 1, or at or above MaxLevel, give -1 and log a warning instead of a
			// price.
			if ((int)CharacterExtension.GetCharLevel(this) < 1 || (int)CharacterExtension.GetCharLevel(this) >= MaxLevel)
			{
				Debug.LogWarning("CharLev is under 1 or over MaxLev.");
				return -1;
			}

			int currentUpgradePrice = this.UpgradePrice[(int)CharacterExtension.GetCharLevel(this)];
			if (TreasureData.Table != null &&(int)TreasureData.Table[18].UserLevel != -1)
			{
				// The skill value is a percent and the cast truncates the discount; a price of
				// 1000 with a value of 20 becomes 800.
				currentUpgradePrice -= (int)(currentUpgradePrice * (TreasureData.Table[18].CurrentSkillValue / 100f));
			}

			return currentUpgradePrice;
		}
	}
}
