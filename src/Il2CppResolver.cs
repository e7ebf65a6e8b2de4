/*
 * Holds one constructed instance of each of 31 listed game types across four arrays, and writes
 * every one to the Unity log when Init is called. The field initializers build the instances when
 * an Il2CppResolver is created, so their constructors run then, and Init only reads them.
 */
using UnityEngine;

public class Il2CppResolver
{
	/// <summary>
	/// Eight entries, with Character listed at two positions, so it yields two instances and two
	/// log lines.
	/// </summary>
	private readonly object[] _missingTableObjects = new object[8]
	{
		new RandomBox(),
		new Character(),
		new PlatformAchievementData(),
		new Character(),
		new EpisodeData(),
		new InvenItem(),
		new TreasureData(),
		new TimeItemData()
	};

	private readonly object[] _missingObstacleObjects = new object[12]
	{
		new AttachEffectObstacleBehaviourDesc(),
		new BreakableObstacleBehaviourDesc(),
		new GuideObstacleBehaviourDesc(),
		new ItemObstacleBehaviourDesc(),
		new LakeObstacleBehaviourDesc(),
		new LandingDownObstacleBehaviourDesc(),
		new MovedObstacleBehaviourDesc(),
		new MultiplePositionObstacleBehaviourDesc(),
		new ToggleObstacleBehaviourDesc(),
		new TrapObstacleBehaviourDesc(),
		new WallFollowObstacleBehaviourDesc(),
		new RandomModelObstacleBehaviourDesc()
	};

	private readonly object[] _missingBackgroundObjects = new object[9]
	{
		new MovedBackground(),
		new MovedBackgroundObject(),
		new MovedBackgroundFloatObject(),
		new MovedBackgroundDecoration(),
		new MovedBackgroundFog(),
		new MovedBackgroundWave(),
		new MovedTileBackground(),
		new StaticBackground(),
		new WallBackground()
	};

	private readonly object[] _missingEtcObjects = new object[2]
	{
		new GameSettings(),
		new GameRule()
	};

	/// <summary>
	/// Debug.Log prints each object's ToString result, array by array: table objects, obstacle
	/// descriptors, backgrounds, then the two settings objects.
	/// </summary>
	public void Init()
	{
		object[] missingTableObjects = _missingTableObjects;
		for (int i = 0; i < missingTableObjects.Length; i++)
		{
			Debug.Log(missingTableObjects[i]);
		}
		object[] missingObstacleObjects = _missingObstacleObjects;
		for (int i = 0; i < missingObstacleObjects.Length; i++)
		{
			Debug.Log(missingObstacleObjects[i]);
		}
		object[] missingBackgroundObjects = _missingBackgroundObjects;
		for (int i = 0; i < missingBackgroundObjects.Length; i++)
		{
			Debug.Log(missingBackgroundObjects[i]);
		}
		object[] missingEtcObjects = _missingEtcObjects;
		foreach (object obj in missingEtcObjects)
		{
			Debug.Log(obj);
		}
	}
}
