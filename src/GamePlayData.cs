/*
 * Per-run counters and state, plus two parallel arrays pairing each item type with its gain count.
 */
using System;
using UnityEngine;

public class GamePlayData
{
	public D_Int32 Distance = 0;
	public D_Int32 Gold = 0;
	public D_Int32 RandomBox = 0;
	public D_Int32 Combo = 0;
	public D_Int32 MaxCombo = 0;
	public D_Int32 FrontJumpCount = 0;
	public D_Int32 SideJumpCount = 0;
	public D_Int32 DoubleJumpCount = 0;
	public D_Int32 DrowningCount = 0;

	public string BgmName;
	public float Hp;

	public GameItem.Type[] ItemGainTypes;
	public D_Int32[] ItemGainCounts;

	public bool IsUseFastStarter;
	public bool IsUseGameContinue;

	public GamePlayData()
	{
		// Enum.GetValues returns the members sorted by value, so position i holds the type whose
		// value is i as long as the values run 0, 1, 2 with no gaps; indexing ItemGainCounts by
		// (int)itemType relies on this.
		GameItem.Type[] itemTypes = Enum.GetValues(typeof(GameItem.Type)) as GameItem.Type[];
		ItemGainTypes = new GameItem.Type[itemTypes.Length];
		ItemGainCounts = new D_Int32[itemTypes.Length];

		for (int i = 0; i < itemTypes.Length; i++)
		{
			GameItem.Type itemType = itemTypes[i];
			ItemGainTypes[i] = itemType;
			ItemGainCounts[(int)itemType] = 0;
		}
	}

}
