/*
 * Slides an obstacle back and forth beside its column. _positionX ping-pongs between 0 and
 * ObstacleDistanceX at MoveSpeed, pausing for StopDelay at each end, and the obstacle's X is its
 * spawn X plus _positionX times _direction. Crossing the center threshold moves the logical column
 * between the default one and its neighbour. While the player stands on the obstacle, the player's
 * column, character index and X follow it, and in the overlap band column checks match any column.
 */
using UnityEngine;

public class MovedObstacleBehaviour : ObstacleBehaviour {

	MovedObstacleBehaviourDesc _desc;

	int _direction;

	Vector2 _startPosition;

	float _positionX;

	bool _moveFlag;

	float _stopTime;

	bool _isLanding;
	float _landingPlayerPosition;
	int _landingPlayerCharacterIndex;

	bool _isCenter;

	public MovedObstacleBehaviour(MovedObstacleBehaviourDesc desc) {
		_desc = desc;
	}

	public override void OnSpawn() {
		_startPosition = Obstacle.Position;
		_isCenter = true;

		// Obstacles on an edge column always slide inward; others pick a side at random.
		if (Obstacle.DefaultColumnIndex == G.GameSettings.ObstacleIndexMin) {
			_direction = 1;
		} else if (Obstacle.DefaultColumnIndex == G.GameSettings.ObstacleIndexMax) {
			_direction = -1;
		} else {
			_direction = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
		}

		_moveFlag = UnityEngine.Random.Range(0, 2) == 0;
		_positionX = UnityEngine.Random.Range(0f, G.GameSettings.ObstacleDistanceX);
	}

	bool IsOverlap() {
		// A band of width OverlapRate × ObstacleDistanceX around the midpoint: with distance 2 and
		// rate 0.2 it spans 0.8 to 1.2.
		return _positionX >= G.GameSettings.ObstacleDistanceX * (0.5f - _desc.OverlapRate * 0.5f) &&
			_positionX <= G.GameSettings.ObstacleDistanceX * (0.5f + _desc.OverlapRate * 0.5f);
	}

	bool IsCeneter() {
		return _positionX < G.GameSettings.ObstacleDistanceX * _desc.CenterRate;
	}

	public override bool? CheckColumn(int columnIndex) {
		if (IsOverlap()) {
			return null;
		}
		return Obstacle.ColumnIndex == columnIndex;
	}

	public override float? GetPositionOffsetX() {
		return _positionX * _direction;
	}

	public override void OnMoveBack(int y, JumpOption option, int addedDistance) {
		// Replays a full landing so a player moved back onto this obstacle is tracked like one who
		// jumped here.
		OnLandingStart(y, option, addedDistance);
		OnLandingEnd(y, option, addedDistance);
	}

	public override void OnLandingStart(int y, JumpOption option, int addedDistance) {
	}

	public override void OnLandingEnd(int y, JumpOption option, int addedDistance) {
		_isLanding = true;
		_landingPlayerPosition = Controller.Background.WallPosition.x;

		// Arriving from an edge column, the player's base X comes from the jump distance; the
		// character index is recorded so later column changes shift from it.
		if (Controller.Player.PrevColumnIndex == G.GameSettings.ObstacleIndexMax) {
			_landingPlayerPosition = G.GameSettings.GetJumpDistance(1).x;
		} else if (Controller.Player.PrevColumnIndex == G.GameSettings.ObstacleIndexMin) {
			_landingPlayerPosition = G.GameSettings.GetJumpDistance(-1).x;
		} else {
			_landingPlayerPosition = (_landingPlayerPosition - Controller.Background.WallPosition.x) * -1;
		}

		_landingPlayerCharacterIndex = Controller.Player.CharacterIndex;
	}

	public override void OnLandingOut(int y, JumpOption option, int addedDistance) {
		_isLanding = false;
	}

	public override void FixedUpdate() {
		if (_stopTime > 0) {
			// During the pause nothing is repositioned, so neither the obstacle nor the player
			// moves.
			_stopTime -= Time.fixedDeltaTime;
			return;
		} else {
			if (_moveFlag) {
				_positionX += _desc.MoveSpeed * Time.fixedDeltaTime;
				if (_positionX >= G.GameSettings.ObstacleDistanceX) {
					_positionX = G.GameSettings.ObstacleDistanceX;
					_moveFlag = !_moveFlag;
					_stopTime = _desc.StopDelay;
				}
			} else {
				_positionX -= _desc.MoveSpeed * Time.fixedDeltaTime;
				if (_positionX <= 0) {
					_positionX = 0;
					_moveFlag = !_moveFlag;
					_stopTime = _desc.StopDelay;
				}
			}
		}

		// Inside the overlap band the obstacle also counts as center, so it takes the neighbouring
		// column only when outside both ranges.
		var isCenter = IsCeneter() || IsOverlap();
		if (_isCenter != isCenter) {
			_isCenter = isCenter;
			Obstacle.ChangeColumnIndex(isCenter ? Obstacle.DefaultColumnIndex : Obstacle.DefaultColumnIndex + _direction);
			if (_isLanding) {
				Controller.Player.ChangeColumnIndex(Obstacle.ColumnIndex);
				Controller.Player.ChangeCharacterIndex(isCenter ? _landingPlayerCharacterIndex : _landingPlayerCharacterIndex + _direction);
			}
			Controller.OnCheckGuideButtonState();
		}

		Obstacle.Position.x = _startPosition.x + _positionX * _direction;

		if (_isLanding) {
			Controller.Player.GameCharacter.transform.SetLocalPositionX(_landingPlayerPosition + _positionX * _direction);
		}
	}
}
