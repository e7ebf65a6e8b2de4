/*
 * Carries the result of one run. The screenshot texture is left out of JSON, and its width, height
 * and bytes travel in their own fields.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class GameEndData
{
	public string PlayerId = string.Empty;
	public int GameMode;
	public int CharacterId;
	public int EpisodeIndex;
	/// <summary>
	/// The D_Int32 fields start from an int 0, which needs an implicit conversion from int.
	/// </summary>
	public D_Int32 Meter = 0;
	public D_Int32 Blocks = 0;
	public D_Int32 DoubleBlocks = 0;
	public D_Int32 Gold = 0;
	public D_Int32 Gift = 0;
	public D_Int32 MaxCombo = 0;
	public int QuestCount;
	public TimeSpan PlayTime = TimeSpan.Zero;
	public int[] GainedItems;
	public bool IsUseFastStarter;
	public bool IsUseGameContinue;
	public bool IsUseHpBooster;
	[JsonIgnore]
	public Texture2D EndScreenShot;
	public int EndScreenShotWidth;
	public int EndScreenShotHeight;
	public byte[] EndScreenShotData;
}
