/// <summary>
/// Obstacle behaviours give a name and the resources they use.
/// </summary>
public interface IMapObstacleEffectResources
{
    string[] GetUsedResources();
}

public interface IMapObstacleBehaviour : IMapObstacleEffectResources
{
    string GetBehaviourName();
}
