/*
 * Anchors a named effect to the obstacle once it has spawned. The configured offset is shifted to
 * the obstacle's top, center or bottom anchor, the effect follows the obstacle's transform, and
 * the callback handed to AttachBehaviour despawns it.
 */
using UnityEngine;

public class AttachEffectObstacleBehaviour : ObstacleBehaviour {

	AttachEffectObstacleBehaviourDesc _desc;

	public AttachEffectObstacleBehaviour(AttachEffectObstacleBehaviourDesc desc) {
		_desc = desc;
	}

	public override void OnSpawnLate() {
		var offset = _desc.Offset;

		// Any other OffsetType value leaves the configured offset unshifted.
		if (_desc.OffsetType == "Top") {
			offset += Obstacle.Data.TopOffset;
		} else if (_desc.OffsetType == "Center") {
			offset += Obstacle.Data.CenterOffset;
		} else if (_desc.OffsetType == "Bottom") {
			offset += Obstacle.Data.BottomOffset;
		}

		var effect = Controller.Effect.SpawnEffect(_desc.EffectName, 1f, SortingLayer.ObstacleNear.GetName(), true, default(Vector2), default(Vector3), Obstacle.ScaleMultiplier, true);
		ObjectFollowBehaviour.Initialize(effect.gameObject, Obstacle.transform, offset + effect.Offset);
		AttachBehaviour.Initialize(effect.gameObject, Obstacle.ActiveModel.gameObject, (p) => {
			Controller.Effect.Despawn(effect);
		});
	}
}
