/*
 * Shows an input hint sprite over the obstacle in the row just ahead of the player. OnSpawnLate
 * creates or reuses a child object holding the hint renderer, and Update toggles it as the
 * player's row changes. OnRowChanged picks the sprite from the input the game settings say is
 * needed. Once the player's distance reaches 10000 the renderer is destroyed and _isEnd turns
 * later calls into no-ops.
 */
using UnityEngine;

public class GuideObstacleBehaviour : ObstacleBehaviour {

	SpriteRenderer _guideRenderer;
	bool _isEnable;
	bool _isEnd;

	readonly Color _defaultColor = new Color(173f, 173f, 173f);

	public GuideObstacleBehaviour(GuideObstacleBehaviourDesc desc) {

	}

	public override void OnSpawnLate() {
		if (_isEnd) {
			return;
		}

		// The child is looked up by name so a later spawn of the same object reuses its renderer
		// instead of adding a second child.
		var spriteTransform = Obstacle.transform.Find("GuideObstacleBehaviour");
		if (spriteTransform == null) {
			var go = new GameObject("GuideObstacleBehaviour");
			go.transform.SetParent(Obstacle.transform);
			go.transform.SetLocalPosition(Obstacle.Data.CenterOffset.x * .5f, Obstacle.Data.CenterOffset.y * .5f, 0f);
			go.transform.SetLocalScale(Obstacle.Data.Size.x * .5f);

			_guideRenderer = go.AddComponent<SpriteRenderer>();
			_guideRenderer.color = _defaultColor;
			_guideRenderer.sortingLayerName = SortingLayer.ObstacleFar.GetName();
		} else {
			_guideRenderer = spriteTransform.GetComponent<SpriteRenderer>();
		}

		var activeRenderer = Obstacle.ActiveModel.GetComponent<SpriteRenderer>();
		if (activeRenderer != null) {
			// One above the model's order draws the hint on top of it.
			_guideRenderer.sortingOrder = activeRenderer.sortingOrder + 1;
		}

		_guideRenderer.gameObject.SetActive(false);

		OnRowChanged();
	}

	public override void OnDespawn() {
		var spriteTransform = Obstacle.transform.Find("GuideObstacleBehaviour");
		if (spriteTransform != null) {
			_guideRenderer = spriteTransform.GetComponent<SpriteRenderer>();
		}

		if (_guideRenderer != null) {
			_guideRenderer.gameObject.SetActive(false);
		}
	}

	public override void Update() {
		if (_guideRenderer != null) {
			// Visible only for the row directly after the player's, e.g. with the player on row 4
			// the hint shows on row 5; the sprite is refreshed at each switch.
			if (Obstacle.RowIndex == Controller.Player.RowIndex + 1) {
				if (!_isEnable) {
					OnRowChanged();
				}
				_isEnable = true;
				_guideRenderer.gameObject.SetActive(true);
			} else {
				if (_isEnable) {
					OnRowChanged();
				}
				_isEnable = false;
				_guideRenderer.gameObject.SetActive(false);
			}
		}
	}

	public override void OnRowChanged() {
		if (_isEnd) {
			return;
		}

		if (Controller.Player.Distance >= 10000) {
			var spriteTransform = Obstacle.transform.Find("GuideObstacleBehaviour");
			if (spriteTransform != null) {
				_guideRenderer = spriteTransform.GetComponent<SpriteRenderer>();
			}

			GameObject.Destroy(_guideRenderer);
			_isEnd = true;
			return;
		}

		// Holds for rows up to one ahead of the player, and a sprite is chosen only when an
		// obstacle exists in the row before this one.
		if (Obstacle.RowIndex < Controller.Player.RowIndex + 2) {
			var prevObstacle = GetPrevObstacle();
			if (prevObstacle != null) {
				var inputType = G.GameSettings.GetNeedInputType(Obstacle, Controller.Player.RowIndex, Controller.Player.ColumnIndex, true);
				if (inputType != InputType.None) {
					_guideRenderer.sprite = AssetBundleManager.LoadGameUi<Sprite>(inputType.GetOnSpriteName());
				}
			}
		}
	}

	public ObstacleBase GetPrevObstacle() {
		return Controller.Obstacle.GetNextObstacle(Obstacle.RowIndex - 1, false, true);
	}
}
