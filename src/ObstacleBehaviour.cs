/*
 * Base for the obstacle behaviours, whose defaults make an obstacle safe, matching only its own
 * column and without an X offset; subclasses override just the hooks they need. Initialize must
 * run before any hook, since it sets the Obstacle and Controller that every subclass relies on,
 * taking Controller from the obstacle's own controller.
 */
using UnityEngine;

public class ObstacleBehaviour {

	protected ObstacleBase Obstacle;

	protected GameController Controller;

	public bool IsMarkRemove;

	public void Initialize(ObstacleBase obstacle) {
		Obstacle = obstacle;
		Controller = obstacle.Controller.Controller;
	}

	public virtual bool IsSafeObstacle() {
		return true;
	}

	public virtual bool? CheckColumn(int columnIndex) {
		return Obstacle.ColumnIndex == columnIndex;
	}

	public virtual void Update() {
	}

	public virtual void FixedUpdate() {
	}

	public virtual float? GetPositionOffsetX() {
		return null;
	}

	public virtual void OnRowChanged() {
	}

	public virtual void OnLandingStart(int y, JumpOption option, int addedDistance) {
	}

	public virtual void OnLandingEnd(int y, JumpOption option, int addedDistance) {
	}

	public virtual void OnMoveBack(int y, JumpOption option, int addedDistance) {
	}

	public virtual void OnLandingOut(int y, JumpOption option, int addedDistance) {
	}

	public virtual void OnSpawn() {
	}

	public virtual void OnSpawnLate() {
	}

	public virtual void OnDespawn() {
	}

	public virtual void OnStartGame() {
	}
}
