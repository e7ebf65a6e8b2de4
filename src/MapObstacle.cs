/*
 * Describes obstacle behaviours as plain settings objects. Each descriptor class returns a
 * constant behaviour name from GetBehaviourName. From GetUsedResources it returns the effect names
 * it needs, or null when it needs none. MapObstacle ties an id to its model prefab names, its
 * ObstacleData and its array of descriptors.
 */
using DG.Tweening;
using UnityEngine;

public class WallFollowObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
    /// <summary>
    /// The string is a fixed identifier that differs for each descriptor class in this file.
    /// </summary>
    public string GetBehaviourName() { return "WallFollowObstacleBehaviour"; }
    /// <summary>
    /// Null, not an empty array, marks a descriptor with no effects, so anything gathering
    /// resources has to skip null.
    /// </summary>
    public string[] GetUsedResources() { return null; }
}

public class LandingDownObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public float Distance;
	public float Duration;
	public float Delay;
	
	public Ease DownEase;
	public Ease UpEase;
	
	public string LandingEffectName;
	public string GetBehaviourName() { return "LandingDownObstacleBehaviour"; }
	/// <summary>
	/// Returns a one-element array even when LandingEffectName is unset, so the element itself can
	/// be null; the same holds for the other single-effect descriptors below.
	/// </summary>
	public string[] GetUsedResources() { return new string[]{LandingEffectName}; }
	
}

public class ItemObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public string DropEffectName;
	public string GetBehaviourName() { return "ItemObstacleBehaviour"; }
	public string[] GetUsedResources() { return new string[]{DropEffectName}; }
}

public class AttachEffectObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public string EffectName;

	/// <summary>
	/// OffsetType is a free string kept alongside Offset; no meaning is attached to it here.
	/// </summary>
	public string OffsetType;
	public Vector2 Offset;

	public string GetBehaviourName() { return "AttachEffectObstacleBehaviour"; }
	public string[] GetUsedResources() { return new string[]{EffectName}; }
}

public class BreakableObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public float Damage;
	public float InvincibleTime;
	public float Duration;

	public string BreakEffectName;
	public string GetBehaviourName() { return "BreakableObstacleBehaviour"; }
	public string[] GetUsedResources() { return new string[]{BreakEffectName}; }
}

public class MultiplePositionObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
    public string GetBehaviourName() { return "MultiplePositionObstacleBehaviour"; }
    public string[] GetUsedResources() { return null; }
}

public class TrapObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public float Damage;
	public string GetBehaviourName() { return "TrapObstacleBehaviour"; }
	public string[] GetUsedResources() { return null; }
}

public class LakeObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public float Damage;
	public float Duration;
	public string GetBehaviourName() { return "LakeObstacleBehaviour"; }
	public string[] GetUsedResources() { return null; }
}

/// <summary>
/// Carries its own LakeDamage and LakeDelay, separate from the Map fields of the same names.
/// </summary>
public class ToggleObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public int NormalPrefabIndex;
	public int UpPrefabIndex;
	public int DownPrefabIndex;
	public int HidePrefabIndex;
	
	public float LakeDamage;
	public float LakeDelay;
	public float ToggleDelay;
	public string GetBehaviourName() { return "ToggleObstacleBehaviour"; }
	public string[] GetUsedResources() { return null; }

}

public class MovedObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public float MoveSpeed;
	public float StopDelay;
	public float CenterRate;
	public float OverlapRate;
	public string GetBehaviourName() { return "MovedObstacleBehaviour"; }
	public string[] GetUsedResources() { return null; }
}

public class GuideObstacleBehaviourDesc : IMapObstacleBehaviour , IMapObstacleEffectResources
{
	public string GetBehaviourName() { return "GuideObstacleBehaviour"; }
	public string[] GetUsedResources() { return null; }
}

public class RandomModelObstacleBehaviourDesc : IMapObstacleBehaviour, IMapObstacleEffectResources
{
	public float[] ShowRates;
	public string GetBehaviourName() { return "RandomModelObstacleBehaviour"; }
	public string[] GetUsedResources() { return null; }
}

public class MapObstacle
{
	public int Id;
	public string[] ModelPrefabNames;
	public ObstacleData Data;
	/// <summary>
	/// Entries are the descriptor types above. Each of them also implements
	/// IMapObstacleEffectResources, so their effect names can be gathered through GetUsedResources
	/// after a type check.
	/// </summary>
	public IMapObstacleBehaviour[] Behaviours;
}
