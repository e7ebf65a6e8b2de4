/*
 * Links an achievement Id to its Google and Apple ids; rows sit in the static Table.
 */
using TemplateTable;

public class PlatformAchievementData
{
    public int Id;
    public string GoogleId;
    public string AppleId;
    public static TemplateTable<int, PlatformAchievementData> Table;
}
