/*
 * Plain data classes holding a user's profile, client settings, owned characters and treasures,
 * and an optional backup date, grouped under UserContext.
 */
using UnityEngine;

public class UserContext
{
	public UserData User;
	public ClientSettingsData Settings;
	public UserCharacter[] Characters;
	public UserTreasure[] Treasures;
    /// <summary>
    /// Nullable, so a context can exist with no backup date.
    /// </summary>
    public System.DateTime? BackupDate;
}

public class UserData
{
	public string NickName;
	public D_Int32 Eggs = 0;
	public D_Int32 Gold = 0;
	public D_Int32 Jewel = 0;
	public D_Int32 Level = 0;
	public D_Int32 Exp = 0;
	public D_Int32 JackpotValue = 0;
	public D_Int32 MaxCombo = 0;
	public float AverageRecord = 0;
	public float BestRecord = 0;
	public float TodayBestRecord = 0;
	public D_Int32 RecordCount = 0;
	public D_Int32 TotalRecordCount = 0;
	public float[] Records;
	public int EquipedCharId;
	public D_Int32[] EquipedTreasureIdArray;
	public int SelectedEpisodeIndex;
}

public class ClientSettingsData
{
	public bool EffectSound;
	public bool BackgroundMusic;
	public bool Vibrate;
	public bool PushNotice;
	public ClientSettings.CountryCodeEnum Country;
	public string Language;
	public bool ShowTutorial;
}

public class UserCharacter
{
	public int	Id;
	/// <summary>
	/// Starts at -1 until a level is assigned; UserTreasure uses the same default.
	/// </summary>
	public D_Int32 Level = -1;
	public D_Int32 QuestLevel = 0;
	public D_Int32 QuestCount = 0;

	/// <summary>
	/// "level,questLevel,questCount", as DataHelper.GetCharacterInfo reads it back.
	/// </summary>
	public string ToServerString()
	{
		// Each value is cast to int before formatting, so Level 3, QuestLevel 1 and QuestCount 7
		// yield "3,1,7".
		return string.Format("{0},{1},{2}", (int)Level, (int)QuestLevel, (int)QuestCount);
	}
}

public class UserTreasure
{
	public int Id;
	public D_Int32 Level = -1;
}
