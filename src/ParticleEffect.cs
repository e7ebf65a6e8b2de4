/*
 * Effect that reapplies shaders once after loading and plays its ParticleSystem, ignoring duration
 * and loop.
 */
using System.Collections;
using UnityEngine;

public class ParticleEffect : EffectBase
{
	public ParticleSystem ParticleSystem;

	public override IEnumerator ProcessLoad()
	{
		gameObject.ReApplyShader();

		yield break;
	}

	public override void Play(float duration, bool loop)
	{
		ParticleSystem.Play();
	}
}
