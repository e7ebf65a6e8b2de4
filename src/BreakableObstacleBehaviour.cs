/*
 * Turns a block into a timed trap. Landing arms a timer of Duration seconds, and FixedUpdate
 * starts the break once it runs out. The break hides the model, spawns an effect and marks the
 * block unsafe, and damage is dealt only if the player is still standing on it shortly afterwards.
 */
using System.Collections;
using UnityEngine;

public class BreakableObstacleBehaviour : ObstacleBehaviour {

	BreakableObstacleBehaviourDesc _desc;
	bool _active;
	bool _isLanding;
	float _landingLimitTime;
	bool _isBroken;

	public BreakableObstacleBehaviour(BreakableObstacleBehaviourDesc desc) {
		_desc = desc;
	}

	public override void OnSpawn() {
		_isBroken = false;
	}

	public override bool IsSafeObstacle() {
		return !_isBroken;
	}

	public override void OnLandingEnd(int y, JumpOption option, int addedDistance) {
		_active = true;
		_isLanding = true;
		_landingLimitTime = Time.fixedTime + _desc.Duration;
	}

	public override void OnLandingOut(int y, JumpOption option, int addedDistance) {
		_isLanding = false;
	}

	public override void FixedUpdate() {
		if (_active && _landingLimitTime <= Time.fixedTime) {
			Obstacle.StartCoroutine(ProcessBreak());
		}
	}

	IEnumerator ProcessBreak() {
		float delay = .3f;

		Obstacle.ActiveModel.gameObject.SetActive(false);

		if (!string.IsNullOrEmpty(_desc.BreakEffectName)) {
			var sortingLayer = SortingLayer.ObstacleNear.GetName();
			var effect = Controller.Effect.SpawnEffect(_desc.BreakEffectName, delay, sortingLayer, scaleMultiplier: Obstacle.ScaleMultiplier);
			ObjectFollowBehaviour.Initialize(effect.gameObject, Obstacle.transform, effect.Offset - Obstacle.Data.CenterOffset);
		}

		// Clearing _active before the first yield stops FixedUpdate from starting a second
		// coroutine on the next tick.
		_active = false;
		_isBroken = true;
		// Waits 0.3 × 0.66 ≈ 0.2 s; an OnLandingOut during this wait clears _isLanding and spares
		// the player the damage.
		yield return new WaitForFixedSeconds(delay * .66f);

		if (_isLanding) {
			Controller.OnBreakCurrentBlock(_desc.Damage, _desc.InvincibleTime);
			_isLanding = false;
		}
	}
}
