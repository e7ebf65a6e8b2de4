/*
 * Per-episode play statistics, with every array sized by GameRule's Data.EpisodeCount and filled
 * with zeros.
 */
using static GameRule;
using Newtonsoft.Json;
using System;
using System.Linq;

public class PlayLogs
{
    public int[] MaxCombos;
    public int[] TotalRecordCounts;
    public int[] AverageRecords;
    public int[] BestRecords;
    public int[][] RecordTable;

    public PlayLogs()
    {
        MaxCombos = Enumerable.Repeat(0, Data.EpisodeCount).ToArray();
        TotalRecordCounts = Enumerable.Repeat(0, Data.EpisodeCount).ToArray();
        AverageRecords = Enumerable.Repeat(0, Data.EpisodeCount).ToArray();
        BestRecords = Enumerable.Repeat(0, Data.EpisodeCount).ToArray();
        // Each episode gets its own ten-slot row, so the rows are separate arrays that can change
        // independently.
        RecordTable = Enumerable.Range(0, Data.EpisodeCount).Select(_ => Enumerable.Repeat(0, 10).ToArray()).ToArray();
    }
}
