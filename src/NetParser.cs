/*
 * Turns server text fields into typed values. Every method returns a default instead of throwing
 * when the input is empty or a conversion it guards fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public static class NetParser
{
    /// <summary>
    /// Converts with `Convert.ChangeType`; an empty string, or text that cannot convert, gives
    /// `defaultValue`.
    /// </summary>
    public static T GetData<T>(string data, T defaultValue)
    {
        if (string.IsNullOrEmpty(data))
            return defaultValue;
        try
        {
            return (T)Convert.ChangeType(data, typeof(T));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// `type` is an index into `datas` and must be within range, because the lookup happens outside
    /// the try.
    /// </summary>
    public static T GetData<T>(string[] datas, int type, T defaultValue)
    {
        if (string.IsNullOrEmpty(datas[type]))
            return defaultValue;
        try
        {
            return (T)Convert.ChangeType(datas[type], typeof(T));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public static PlayLogs GetPlayLogs(string dataJson)
    {
        if (string.IsNullOrEmpty(dataJson))
            return null;
        try
        {
            return JsonConvert.DeserializeObject<PlayLogs>(dataJson);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Reads "level,questLevel,questCount". For example "5,3" gives Level 5, QuestLevel 3 and
    /// QuestCount 0; fields that are missing or empty fall back to 0, 1 and 0.
    /// </summary>
    public static UserCharacter GetCharacterInfo(string dataText)
    {
        try
        {
            if (string.IsNullOrEmpty(dataText))
                return new UserCharacter();
            string[] strArray = dataText.Split(',');
            return new UserCharacter()
            {
                Level = GetData<int>(strArray, 0, 0),
                QuestLevel = strArray.Length > 1 ? GetData<int>(strArray, 1, 1) : 1,
                QuestCount = strArray.Length > 2 ? GetData<int>(strArray, 2, 0) : 0
            };
        }
        catch (Exception)
        {
            return new UserCharacter();
        }
    }

    /// <summary>
    /// With empty text, gives `count` copies of `defaultValue`; otherwise gives one converted value
    /// for each separated piece, and `count` is ignored.
    /// </summary>
    public static IEnumerable<T> Split<T>(string dataText, int count, T defaultValue, char separator = ',') where T : new ()
    {
        try
        {
            if (string.IsNullOrEmpty(dataText))
                return Enumerable.Repeat(defaultValue, count);
            return ((IEnumerable<string>)dataText.Split(separator)).Select(p => (T)Convert.ChangeType(p, typeof(T)));
        }
        catch (Exception)
        {
            return Enumerable.Repeat(defaultValue, count);
        }
    }

    /// <summary>
    /// Splits on ':' into integers, so "12:300" gives [12, 300]; empty or unparsable text gives {
    /// 0, 600 }, and the length is not checked.
    /// </summary>
    public static int[] ParseHeart(string data)
    {
        try
        {
            if (string.IsNullOrEmpty(data))
                return new int[2] { 0, 600 };
            return ((IEnumerable<string>)data.Split(':')).Select(int.Parse).ToArray();
        }
        catch (Exception)
        {
            return new int[2] { 0, 600 };
        }
    }
}
