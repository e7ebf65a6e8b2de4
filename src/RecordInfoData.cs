/*
 * Stores the character id and time in seconds for a record, and converts them to and from a
 * "CharacterId,TimeSeconds" string such as "3,95".
 */
using Newtonsoft.Json;
using System;

public class RecordInfoData
{
    public int CharacterId;
    public int TimeSeconds;
    
    public String Serialize()
    {
        return CharacterId + "," + TimeSeconds;
    }

    public static RecordInfoData Deserialize(String data)
    {
        if (string.IsNullOrEmpty(data))
            return new RecordInfoData() { CharacterId = 0, TimeSeconds = 0 };

        var arr = data.Split(',');

        // Reads only the first two comma fields. Int32.Parse throws on non-numeric text, and a
        // string with no comma fails on arr[1].
        return new RecordInfoData { CharacterId = Int32.Parse(arr[0]), TimeSeconds = Int32.Parse(arr[1])  };
    }

    public static int MakeDummyTime(int distance)
    {
        // Unity's integer Random.Range excludes the upper bound, so the result is 70 to 200.
        return UnityEngine.Random.Range(70, 201);
    }
}
