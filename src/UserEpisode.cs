/*
 * Holds the lock state of each episode, with Ids 1 to Data.EpisodeCount. States convert to and
 * from a comma-separated string of "1" and "0" flags. Defaults unlock only the first episode.
 */
using static GameRule;
using Newtonsoft.Json;
using System;
using System.Linq;

public class UserEpisode
{
    public int Id;
    public bool IsLocked = true;

    public static UserEpisode[] GetDefaults()
    {
        var result = Enumerable.Range(0, Data.EpisodeCount).Select(_ => new UserEpisode()).ToArray();
        for (int i = 0; i < result.Length; i++)
            result[i].Id = i + 1;

        result[0].IsLocked = false;

        return result;
    }

    public static UserEpisode[] Deserialize(string data)
    {
        if (string.IsNullOrEmpty(data))
            return GetDefaults();

        var splits = data.Split(',');
        var result = new UserEpisode[Data.EpisodeCount];
        for (int i = 0; i < Data.EpisodeCount; i++)
        {
            result[i] = new UserEpisode();
            result[i].Id = i + 1;

            if (i < splits.Length)
            {
                // Only "1" unlocks; any other text locks. "1,1,0" with five episodes unlocks
                // episodes 1 and 2 and locks 3 to 5.
                result[i].IsLocked = splits[i] != "1";
            }
            else
            {
                // Episodes past the end of the string stay locked, and extra entries beyond
                // Data.EpisodeCount are ignored.
                result[i].IsLocked = true;
            }
        }

        return result;
    }
}

public static class UserEpisodeExtension
{
    /// <summary>
    /// "1" for an unlocked episode, "0" for a locked one, comma separated, as Deserialize reads it.
    /// </summary>
    public static string Serialize(this UserEpisode[] episodes)
    {
        // Writes one flag per array element in order, so the result round-trips through
        // Deserialize when the lengths match.
        return string.Join(",", episodes.Select(p => p.IsLocked ? "0" : "1").ToArray());
    }
}
