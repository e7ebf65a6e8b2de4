/*
 * Describes an episode table row; IsLocked looks up the player's episode list at Id - 1, so ids
 * count from 1.
 */
using TemplateTable;
using Newtonsoft.Json;

public class EpisodeData
{
	public int Id = -1;							
	public string Name = string.Empty;			
	public string EpMap = string.Empty;			
	public string Open = string.Empty;			
	public int Price;						
	public int[] CharacterId;						    

	public static TemplateTable<int, EpisodeData> Table;

	[JsonIgnore]
	public bool IsLocked { get { return G.PlayerDataInfo.UserEpisodes[this.Id - 1].IsLocked; } }
}
