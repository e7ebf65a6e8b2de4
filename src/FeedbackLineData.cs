/// <summary>
/// Plain pair of a RankType and a distance.
/// </summary>
public class FeedbackLineData
{
	public RankType Type;
	public int Distance;
}
