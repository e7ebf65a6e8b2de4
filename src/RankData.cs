/*
 * One ranking entry. Its record arrays are sized by Data.EpisodeCount, and RecordInfos entries
 * start null.
 */
using static GameRule;
using LitJson;
using Newtonsoft.Json;

public class RankData
{
    public string Id;
    public string LoginId;
    public string Name;
    public string ProfileUrl;
    public int Rank;

    public int[] Records = new int[Data.EpisodeCount];
    public RecordInfoData[] RecordInfos = new RecordInfoData[Data.EpisodeCount];
}
