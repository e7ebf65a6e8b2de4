/*
 * Holds the grid placement, model choice and scale of one obstacle, and fans game events out to
 * its list of ObstacleBehaviour objects. Behaviours must be added before Initialize, which binds
 * each one to this obstacle and its controller. The spawn, landing, row and update hooks then call
 * them in list order, and OnDespawn clears the list so each spawn must add them again. Safety,
 * column and position queries combine the answers of all behaviours, each with its own rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObstacleBase : MonoBehaviour {

	public int Id { get; private set; }

	public int ColumnIndex { get; private set; }

	public int DefaultColumnIndex { get; private set; }

	public int ColumnSize { get; private set; }

	public int RowIndex { get; private set; }

	public bool IsVisit { get; private set; }

	public ObstacleData Data;

	public GameObject[] Models;

	public GameObject ActiveModel;

	[NonSerialized]
	public ObstacleController Controller;

	public Vector2 Position;

	public List<ObstacleBehaviour> Behaviours = new List<ObstacleBehaviour>();

	public Vector2 CenterPosition {
		get { return Position + Data.CenterOffset; }
	}

	public Vector2 BottomPosition {
		get { return Position + Data.BottomOffset; }
	}

	public Vector2 TopPosition {
		get { return Position + Data.TopOffset; }
	}

	public Vector2 Scale { get; private set; }

	public Vector2 ScaleMultiplier { get; private set; }

	//--------------------------------------------------------------------------
	// Initializing
	//--------------------------------------------------------------------------

	public void Initialize(ObstacleController controller, int id, int columnIndex, int columnSize, int rowIndex, Vector2 defaultPosiiton = default(Vector2)) {
		Controller = controller;
		Id = id;
		ColumnIndex = columnIndex;
		DefaultColumnIndex = columnIndex;
		ColumnSize = columnSize;
		RowIndex = rowIndex;
		IsVisit = false;
		// Centers the obstacle across the columns it spans: with ObstacleDistanceX 2, column 1 and
		// size 3, X is 2 + 2 = 4 before the center offset and defaultPosiiton are applied.
		Position = -Data.CenterOffset + defaultPosiiton + new Vector2(
			G.GameSettings.ObstacleDistanceX * ColumnIndex + G.GameSettings.ObstacleDistanceX * (ColumnSize - 1) * .5f, 0f
		);
		transform.SetLocalPositionXy(Position.x, Position.y);

		// E.g. a data multiplier of (0.2, 0.2) with obstacle scale 1.5 gives Scale (1.8, 1.8) and
		// ScaleMultiplier (0.8, 0.8), which effects receive to match the obstacle's size.
		Scale = Vector2.one + Data.ScaleMultiplier;
		if (!Data.IsIgnoreScale) {
			Scale *= G.GameSettings.ObstacleScale;
		}
		ScaleMultiplier = Scale - Vector2.one;
		transform.SetLocalScaleXy(Scale.x, Scale.y);

		// Mirrors the active model on about half of the spawns.
		var flip = UnityEngine.Random.Range(0, 2) == 0;
		if (flip) {
			ActiveModel.transform.SetLocalScaleX(-1);
		}

		foreach (var behaviour in Behaviours) {
			behaviour.Initialize(this);
		}
		ActiveModel.gameObject.SetActive(true);

		var spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		if (spriteRenderer != null) {
			// Later rows and higher columns sort further back: row 2, column 1 gives -7.
			spriteRenderer.sortingOrder = -rowIndex * 3 - ColumnIndex;
		}
	}

	/// <summary>
	/// Changes only the logical column; the transform and DefaultColumnIndex are untouched.
	/// </summary>
	public void ChangeColumnIndex(int columnIndex) {
		ColumnIndex = columnIndex;
	}

	/// <summary>
	/// Expects index to be within Models; every other model is hidden.
	/// </summary>
	public void SetModel(int index) {
		for (int i = 0; i < Models.Length; i++) {
			Models[i].SetActive(i == index);
		}
		ActiveModel = Models[index];
	}

	public GameObject GetModel(int index) {
		return Models[index];
	}

	public void SetVisit(bool visit) {
		IsVisit = visit;
	}

	//--------------------------------------------------------------------------
	// Behaviours
	//--------------------------------------------------------------------------

	public void AddBehaviour(ObstacleBehaviour behaviour) {
		Behaviours.Add(behaviour);
	}

	public void RemoveBehaviour<T>() where T : ObstacleBehaviour {
		for (int i = Behaviours.Count - 1; i >= 0; i--) {
			if (Behaviours[i] is T) {
				Behaviours.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// True when the list is empty; a single unsafe behaviour makes the obstacle unsafe.
	/// </summary>
	public bool IsSafe() {
		foreach (var behaviour in Behaviours) {
			if (!behaviour.IsSafeObstacle()) {
				return false;
			}
		}
		return true;
	}

	public bool CheckColumn(int columnIndex) {
		// A behaviour answering null counts as a match for any column; with no behaviours the
		// result is false.
		return Behaviours.Any(p => {
			var check = p.CheckColumn(columnIndex);
			if (check == null) {
				return true;
			} else {
				return check.Value;
			}
		});
	}

	public bool IsAllColumnSafe() {
		// True only while some behaviour answers null, such as a moving obstacle inside its
		// overlap band.
		return Behaviours.Any(p => p.CheckColumn(ColumnIndex) == null);
	}

	public T GetObstacleBehaviour<T>() where T : ObstacleBehaviour {
		foreach (var behaviour in Behaviours) {
			var obj = behaviour as T;
			if (obj != null) {
				return obj;
			}
		}
		return null;
	}

	/// <summary>
	/// Sums the offsets of behaviours that have one and returns null rather than zero when none
	/// does, so callers can tell no offset from an offset of 0.
	/// </summary>
	public float? GetPositionOffsetX() {
		var result = 0f;
		var hasOffset = false;
		foreach (var behaviour in Behaviours) {
			var offset = behaviour.GetPositionOffsetX();
			if (offset != null) {
				result += offset.Value;
				hasOffset = true;
			}
		}
		return hasOffset ? result : (float?)null;
	}

	//--------------------------------------------------------------------------
	// Event Handlers
	//--------------------------------------------------------------------------

	public void OnStartGame() {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnStartGame();
		}
	}

	public void UpdateObstacle() {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].Update();
		}
	}

	public void FixedUpdateObstacle() {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].FixedUpdate();
		}
	}

	public void OnRowChanged() {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnRowChanged();
		}
	}

	public void OnLandingStart(int y, JumpOption option, int addedDistance) {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnLandingStart(y, option, addedDistance);
		}
	}

	public void OnLandingEnd(int y, JumpOption option, int addedDistance) {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnLandingEnd(y, option, addedDistance);
		}
	}

	public void OnMoveBack(int y, JumpOption option, int addedDistance) {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnMoveBack(y, option, addedDistance);
		}
	}

	public void OnLandingOut(int y, JumpOption option, int addedDistance) {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnLandingOut(y, option, addedDistance);
		}
	}

	public void OnSpawn() {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnSpawn();
		}
	}

	public void OnSpawnLate() {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnSpawnLate();
		}
	}

	public void OnDespawn() {
		for (int i = 0; i < Behaviours.Count; i++) {
			Behaviours[i].OnDespawn();
		}
		// After this, the same behaviour instances receive no hooks from a later spawn.
		Behaviours.Clear();
	}
}
