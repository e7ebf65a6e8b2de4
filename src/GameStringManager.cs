/*
 * Loads localised strings from GameString.json into a dictionary keyed by each row's Id, cast to
 * GameStringEnum. Lookups pick the column "GameString_" plus a two-digit language code. Init must
 * run before any lookup, and calling it again does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public static class GameStringManager
{
    static Dictionary<GameStringEnum, JSONNode> stringData;

    static GameStringManager()
	{
        
    }

    public static void Init()
    {
        
        if (stringData == null)
        {
            stringData = new Dictionary<GameStringEnum, JSONNode>(328);
            JSONNode data = JSONNode.Parse(G.ResourceManager.LoadText("GameString.json"));

            
            for (int i = 0; i < data.Count; i++)
            {
                // A duplicate Id is logged, and the Add that follows then throws.
                if (stringData.ContainsKey((GameStringEnum)int.Parse(data[i]["Id"].Value)))
                {
                    Debug.LogError("ContainKey!! : " + i + " / " + data[i]["Id"].Value);
                }
                stringData.Add((GameStringEnum)int.Parse(data[i]["Id"].Value), data[i]);
            }
        }

    }
    
    

    public static string GetString(GameStringEnum strEnumVal)
    {
		// The code is padded to two digits, so language 3 reads "GameString_03".
		return stringData[strEnumVal]["GameString_" + ClientSettings.LanguageCode.ToString("D2")].Value;
    }

	public static string GetNativeLanguageName(int langCode)
	{
		return stringData[GameStringEnum.str_LanguageName_NativeWord]["GameString_" + langCode.ToString("D2")].Value;
	}

    public static string GetString(GameStringEnum strEnumVal , params object[] args)
    {
        return string.Format(stringData[strEnumVal]["GameString_" + ClientSettings.LanguageCode.ToString("D2")].Value , args);
    }

}
