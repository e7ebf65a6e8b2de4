/*
 * Keeps this object at a target's position plus a fixed offset and, when given, an extra offset
 * read from a callback on every Update. Initialize snaps it into place at once.
 */
using System;
using UnityEngine;

public class ObjectFollowBehaviour : MonoBehaviour
{
	public Transform TargetTf;
	public Vector3 PositionOffset;
	public Func<Vector3> PositionOffsetGettter;

	public static void Initialize(GameObject go, Transform targetTf, Vector3 positionOffset = default(Vector3), Func<Vector3> positionOffsetGettter = null)
	{
		var objectFollowBehaviour = go.GetOrAddComponent<ObjectFollowBehaviour>();
		objectFollowBehaviour.TargetTf = targetTf;
		objectFollowBehaviour.PositionOffset = positionOffset;
		objectFollowBehaviour.PositionOffsetGettter = positionOffsetGettter;
		objectFollowBehaviour.UpdatePosition();
	}

	protected void Update()
	{
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		// With no target the object stays where it is.
		if (TargetTf != null)
		{
			if (PositionOffsetGettter != null)
			{
				transform.position = TargetTf.position + PositionOffset + PositionOffsetGettter();
			}
			else
			{
				transform.position = TargetTf.position + PositionOffset;
			}
		}
	}
}
