/*
 * Base for pooled effects: subclasses implement Play and may override ProcessLoad for one-time
 * preparation.
 */
using System.Collections;
using UnityEngine;

public abstract class EffectBase : MonoBehaviour
{
	public string Name;
	public Vector2 Offset;
	public float ReleaseTime;
	public bool IsAlways;

	public abstract void Play(float duration, bool loop);

	public virtual IEnumerator ProcessLoad()
	{
		yield break;
	}
}
