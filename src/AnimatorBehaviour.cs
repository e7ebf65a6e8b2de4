using UnityEngine;
using System;

/// <summary>
/// Applies one speed multiplier to every Animator under this object.
/// </summary>
public class AnimatorBehaviour : MonoBehaviour
{
	public float InitSpeedMultiplier;

	[NonSerialized] public Animator[] Animators;
	private float _speedMultipler;

	public float SpeedMultiplier
	{
		get { return _speedMultipler; }
		set
		{
			_speedMultipler = value;
			SetSpeed(_speedMultipler);
		}
	}

	protected void Start()
	{
		Animators = GetComponentsInChildren<Animator>();
		// Setting the property pushes the initial speed to all animators found in Start. Setting
		// it before Start runs fills the array first.
		SpeedMultiplier = InitSpeedMultiplier;
	}

	private void SetSpeed(float value)
	{
		if (Animators == null)
			Animators = GetComponentsInChildren<Animator>();
		foreach (var animator in Animators)
		{
			animator.speed = _speedMultipler;
		}
	}
}
