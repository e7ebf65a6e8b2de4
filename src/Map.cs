/// <summary>
/// Plain data record of one map's tuning values, keyed by Id; nothing here computes with them.
/// </summary>
public class Map
{
	public int Id;
	public float HpDecreaseMultiplier;
	public float HardScoreBonusRate;
	public float EasyScoreBonusRate;
	public float LakeDamage;
	public float LakeDelay;
	public string FeedbackArrivalPrefabName;
	public int GuideGhostDistance;
	public int GuideGhostPlayTimeSeconds;
}
