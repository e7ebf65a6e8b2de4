/*
 * Hands itself to G.SetActiveSceneObject each time it becomes enabled.
 */
using UnityEngine;

public class SceneObject : MonobehaviourCoroutineEvent
{
	protected void OnEnable()
	{
		G.SetActiveSceneObject (this);
	}
}
