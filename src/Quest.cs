/// <summary>
/// Field-only quest record holding id, type, name, text, game type, count and reward, with no
/// behavior.
/// </summary>
public class Quest
{
	public int Id;

	public int QuestType;

	public string QuestName;

	public string QuestEx;

	public int GameType;

	public int QuestCount;

	public int QuestReward;
}
