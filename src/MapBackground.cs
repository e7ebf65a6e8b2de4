/// <summary>
/// Plain record tying an Id and Name to BackgroundData entries.
/// </summary>
public class MapBackground
{
	public int Id;
	public string Name;
	public BackgroundData[] Backgrounds;
}
