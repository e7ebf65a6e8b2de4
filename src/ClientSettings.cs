/*
 * Holds client options in PlayerPrefs and reads them again on every access. Booleans are stored as
 * 1 or 0 and default to 1, so a fresh install has each of them turned on.
 */
using UnityEngine;

public static class ClientSettings
{
	public enum CountryCodeEnum
	{
		ROK,
		USA,
		JPN,
	}


	public static bool EffectSound { get { return PlayerPrefs.GetInt("effectSound", 1) == 1; } set { PlayerPrefs.SetInt("effectSound", value ? 1 : 0); } }
	public static bool BackGroundMusic { get { return PlayerPrefs.GetInt("bgm", 1) == 1; } set { PlayerPrefs.SetInt("bgm", value ? 1 : 0); } }
	public static bool Vibrate { get { return PlayerPrefs.GetInt("vibrate", 1) == 1; } set { PlayerPrefs.SetInt("vibrate", value ? 1 : 0); } }
	public static bool PushNotice { get { return PlayerPrefs.GetInt("pushNotice", 1) == 1; } set { PlayerPrefs.SetInt("pushNotice", value ? 1 : 0); } }
	/// <summary>
	/// A missing key reads as 0, which is ROK.
	/// </summary>
	public static CountryCodeEnum Country { get { return (CountryCodeEnum)PlayerPrefs.GetInt("country", 0); } set { PlayerPrefs.SetInt("country", (int)value); } }
	public static int LanguageCodeInternal;
	/// <summary>
	/// With no stored value, the default comes from the device language through LocaleManager. The
	/// setter also updates LanguageCodeInternal, but the getter never reads it.
	/// </summary>
	public static int LanguageCode { get { return PlayerPrefs.GetInt("languageSettings", LocaleManager.SystemLanguageToIntIndex(Application.systemLanguage)); } set { LanguageCodeInternal = value; PlayerPrefs.SetInt("languageSettings", value); } }
	public static bool ShowTutorial { get { return PlayerPrefs.GetInt("showTutorial", 1) == 1; } set { PlayerPrefs.SetInt("showTutorial", value ? 1 : 0); } }

	/// <summary>
	/// Runs on first use of the class and seeds the cached code from the stored value or the system
	/// language.
	/// </summary>
	static ClientSettings()
	{
		LanguageCodeInternal = LanguageCode;
	}
}
