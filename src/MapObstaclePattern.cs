/// <summary>
/// Plain obstacle-placement data: groups hold distance spacing and count limits, safe ids and
/// patterns; each pattern holds rates, priority, next-obstacle include and exclude id lists, and
/// sub-patterns with their own rate.
/// </summary>
public class SubObstaclePattern
{
	public int ObstacleId;
	public float Rate;
}

public class ObstaclePattern
{
	public int ObstacleId;

	public float StartRate;
	public int StartRateCount;

	public float EndRate;
	public float RateInterval;
	public int RateIntervalCount;

	public int Priority;

	public bool SameColumn;

	public int IsNextObstacleSameColumn;
	public int[] IncludeNextObstacleIds;
	public int[] ExcludeNextObstacleIds;

	public SubObstaclePattern[] SubPatterns;
}

public class MapObstaclePatternGroup
{
	public int Id;
	public int DistanceInterval;
	public int MaxDistanceCount;
	public int[] SafeObstacleIds;
	public ObstaclePattern[] Patterns;
}
