/*
 * One row of random box data: type, reward and a double probability, held in the static Table.
 */
using System;
using TemplateTable;
using Newtonsoft.Json;

public class RandomBoxData
{
    public int Id;
    public string Type;
    public int Reward;
    public double Probability;

    public static TemplateTable<int, RandomBoxData> Table;
}
