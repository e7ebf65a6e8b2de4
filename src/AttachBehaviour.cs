/*
 * Watches a target object on each fixed update and invokes the OnDisable callback while the target
 * is destroyed or inactive in the hierarchy. Initialize runs one check at once.
 */
using System;
using UnityEngine;

public class AttachBehaviour : MonoBehaviour
{
	public GameObject TargetGo;
	public Action<AttachBehaviour> OnDisable;

	public static void Initialize(GameObject go, GameObject targetGo, Action<AttachBehaviour> onDisable)
	{
		var attachBehaviour = go.GetOrAddComponent<AttachBehaviour>();
		attachBehaviour.TargetGo = targetGo;
		attachBehaviour.OnDisable = onDisable;
		attachBehaviour.FixedUpdate();
	}

	protected void FixedUpdate()
	{
		// The callback fires again on every fixed update for as long as this condition holds.
		if (TargetGo == null || TargetGo.activeInHierarchy == false)
		{
			if (OnDisable != null)
			{
				OnDisable(this);
			}
		}
	}
}
