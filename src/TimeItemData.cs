/*
 * A time item table row with type, name and explanation, held in the static Table.
 */
using TemplateTable;
using Newtonsoft.Json;

public class TimeItemData
{
    public int          Id;
    public string       ItemType;
    public string       Name;
    public string       Explain;

    public static TemplateTable<int, TimeItemData> Table;

}
