/*
 * Wraps IgaworksUnityPluginAOS calls for sessions, activity tracking, purchases, targeting data
 * and push settings, so game code reports through one static class. Start opens a plugin session
 * and resumes LiveOps, and End closes the session. Initialize registers the player and sets up
 * LiveOps only when G.PlayerDataInfo.LoginId is non-empty. Activity reports go first to the game's
 * own G.Net log and then to Adbrix. Any G.Net exception is swallowed, so the Adbrix call still
 * happens. First-time activities are gated by a PlayerPrefs key, and shop and gacha purchases are
 * named through fixed product tables.
 */
using IgaworksUnityAOS;
using SimpleJSON;
using UnityEngine;

public static class IgawHelper
{
	public static void InitPlugin()
	{
		IgaworksUnityPluginAOS.InitPlugin();
	}

	public static void Start()
	{
		Debug.Log("IgawHelper::Start");
		IgaworksUnityPluginAOS.Common.startSession();
		IgaworksUnityPluginAOS.LiveOps.resume();
	}

	public static void End()
	{
		Debug.Log("IgawHelper::End");
		IgaworksUnityPluginAOS.Common.endSession();
	}

	public static void Initialize()
	{
		// With an empty or null login id the whole setup is skipped, so no user id and no LiveOps
		// initialisation is sent.
		if (!string.IsNullOrEmpty(G.PlayerDataInfo.LoginId))
		{
			Debug.Log("SerUserId: " + G.PlayerDataInfo.LoginId);
			IgaworksUnityPluginAOS.Common.setUserId(G.PlayerDataInfo.LoginId);
			IgaworksUnityPluginAOS.LiveOps.initialize("YOUR_GCM_SENDER_ID");
			IgaworksUnityPluginAOS.LiveOps.setNotificationIconStyle("ic_push", "ic_push", "ffffffff");
			Debug.Log("IgaworksUnityPlugin Initialize End");
		}
	}

	public static void SetInAppActivity(string activityName, string param = "")
	{
		try
		{
			// The empty catch ignores any failure of the game's own log so the Adbrix report below
			// still runs.
			G.Net.LogAdd(activityName, 1);
		}
		catch
		{
		}
		// An empty or null param selects the one-argument retention overload instead of passing an
		// empty string.
		if (string.IsNullOrEmpty(param))
		{
			IgaworksUnityPluginAOS.Adbrix.retention(activityName);
		}
		else
		{
			IgaworksUnityPluginAOS.Adbrix.retention(activityName, param);
		}
	}

	public static void SetNewUserActivity(int index, string activityName, string param = "")
	{
		// D2 pads to at least two digits: index 3 with name "Tutorial" gives the key
		// "FST:03_Tutorial".
		string indexText = $"{index:D2}";
		string prefsKey = "FST:" + indexText + "_" + activityName;
		// A stored key means this activity was already reported, so each index and name pair is
		// sent at most once while the PlayerPrefs entry exists.
		if (PlayerPrefs.HasKey(prefsKey))
		{
			return;
		}
		// The key is saved before reporting, so the activity is not retried even if a call below
		// fails.
		PlayerPrefs.SetInt(prefsKey, 1);
		try
		{
			G.Net.LogAdd(prefsKey, 1);
			// The pattern log gets the locale string derived from ClientSettings.LanguageCode and
			// a label such as "03:Tutorial".
			G.Net.LogPattern_NRU(LocaleManager.SystemLanguageToLocaleString(LocaleManager.IntIndexToSystemLanguage(ClientSettings.LanguageCode)), indexText + ":" + activityName);
		}
		catch
		{
		}
		if (string.IsNullOrEmpty(param))
		{
			IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(activityName);
		}
		else
		{
			IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(activityName, param);
		}
	}

	public static void SetInAppActivityCharacter(UserCharacter userCharacter)
	{
		// Id 7 at level 12 yields "Character07_Level12".
		SetInAppActivity($"Character{userCharacter.Id:D2}_Level{userCharacter.Level:D2}");
	}

	public static void SetInAppActivityBuyItem(JSONNode json)
	{
		string value = json["Id"].Value;
		string activityNameByProduct = GetActivityNameByProduct(value);
		// Ids absent from the table log a warning and report nothing.
		if (string.IsNullOrEmpty(activityNameByProduct))
		{
			Debug.LogWarning("Unknown ActivityName");
		}
		else
		{
			SetInAppActivity(activityNameByProduct);
		}
	}

	private static string GetActivityNameByProduct(string productName)
	{
		// Matching is exact and case-sensitive, and any other id, including null, yields an empty
		// string.
		return productName switch
		{
			"Jewelry_1" => "Video_Jewel", 
			"Jewelry_2" => "Shop_Jewel1100", 
			"Jewelry_3" => "Shop_Jewel5500", 
			"Jewelry_4" => "Shop_Jewel11000", 
			"Jewelry_5" => "Shop_Jewel22000", 
			"Jewelry_6" => "Shop_Jewel55000", 
			"Gold_1" => "Video_Gold", 
			"Gold_2" => "Shop_Gold10", 
			"Gold_3" => "Shop_Gold50", 
			"Gold_4" => "Shop_Gold100", 
			"Gold_5" => "Shop_Gold200", 
			"Gold_6" => "Shop_Gold500", 
			"Egg_1" => "Video_Egg", 
			"Egg_2" => "Shop_Egg5", 
			"Egg_3" => "Shop_Egg10", 
			"Egg_4" => "Shop_Egg50", 
			"Egg_5" => "Shop_Egg100", 
			"Egg_6" => "Shop_Egg200", 
			_ => string.Empty, 
		};
	}

	public static void SetInAppActivityBuyGacha(JSONNode json)
	{
		string productName = json["Id"].Value;
		string activityNameByGacha = GetActivityNameByGacha(productName);
		if (string.IsNullOrEmpty(activityNameByGacha))
		{
			Debug.LogWarning("Unknown ActivityName");
		}
		else
		{
			SetInAppActivity(activityNameByGacha);
		}
	}

	private static string GetActivityNameByGacha(string productName)
	{
		return productName switch
		{
			"Draw_1" => "Treasure_Shop1", 
			"Draw_2" => "Treasure_Shop2", 
			"Draw_3" => "Treasure_Shop3", 
			_ => string.Empty, 
		};
	}

	public static void Purchase(string orderId, string productId, string productName, double price, int quantity, string curreny, string category)
	{
		IgaworksUnityPluginAOS.Adbrix.purchase(orderId, productId, productName, price, quantity, curreny, category);
	}

	/// <summary>
	/// The five overloads differ only in value type, and each forwards to the plugin overload of
	/// the same type.
	/// </summary>
	public static void SetTargetingData(string userGroup, bool userData)
	{
		IgaworksUnityPluginAOS.LiveOps.setTargetingData(userGroup, userData);
	}

	public static void SetTargetingData(string userGroup, int userData)
	{
		IgaworksUnityPluginAOS.LiveOps.setTargetingData(userGroup, userData);
	}

	public static void SetTargetingData(string userGroup, long userData)
	{
		IgaworksUnityPluginAOS.LiveOps.setTargetingData(userGroup, userData);
	}

	public static void SetTargetingData(string userGroup, float userData)
	{
		IgaworksUnityPluginAOS.LiveOps.setTargetingData(userGroup, userData);
	}

	public static void SetTargetingData(string userGroup, string userData)
	{
		IgaworksUnityPluginAOS.LiveOps.setTargetingData(userGroup, userData);
	}

	public static void FlushTargetingData()
	{
		IgaworksUnityPluginAOS.LiveOps.flushTargetingData();
	}

	public static void SetPushEnbale(bool isEnable)
	{
		IgaworksUnityPluginAOS.LiveOps.enableService(isEnable);
	}
}
