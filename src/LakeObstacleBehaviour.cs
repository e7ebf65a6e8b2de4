/*
 * Makes the tile always unsafe: landing shows a warning and blocks input, and landing end drowns
 * the player with the map's lake damage and delay, then moves them back by the added distance.
 */
using UnityEngine;

public class LakeObstacleBehaviour : ObstacleBehaviour {

	public LakeObstacleBehaviour(LakeObstacleBehaviourDesc desc) {
	}

	public override bool IsSafeObstacle() {
		return false;
	}

	public override void OnLandingStart(int y, JumpOption option, int addedDistance) {
		Controller.Player.GameCharacter.SetWarning(true);
		Controller.SetInput(false);
	}

	public override void OnLandingEnd(int y, JumpOption option, int addedDistance) {
		Controller.OnDrowning(Controller.Map.LakeDamage, Controller.Map.LakeDelay, true);
		Controller.Player.MoveBack(addedDistance);
	}
}
