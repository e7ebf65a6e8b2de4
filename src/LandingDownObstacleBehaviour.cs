/*
 * Sinks the obstacle and the player together when landed on. OnLandingEnd starts a sequence that,
 * after Delay, tweens _tweenValue out to Distance over half of Duration and back to zero over the
 * other half. Update adds that value to the saved Y of both the obstacle and the character. On
 * completion both snap back to their saved Y, and OnLandingOut completes the sequence early so
 * leaving mid-dip restores them at once.
 */
using UnityEngine;
using DG.Tweening;

public class LandingDownObstacleBehaviour : ObstacleBehaviour {

	LandingDownObstacleBehaviourDesc _desc;

	bool _isDown;
	float _characterStartPositionY;
	float _characterPositionY;
	float _saveValue;
	float _tweenValue;

	Sequence _sequence;

	GameCharacter _character;

	public LandingDownObstacleBehaviour(LandingDownObstacleBehaviourDesc desc) {
		_desc = desc;
	}

	public override void OnLandingStart(int y, JumpOption option, int addedDistance) {
		_character = Controller.Player.GameCharacter;
		_isDown = false;
	}

	public override void OnLandingEnd(int y, JumpOption option, int addedDistance) {
		var tweenDuration = _desc.Duration * .5f;
		_isDown = true;
		_tweenValue = 0;
		// Saved before the tween starts so the dip is always measured from the resting height.
		_saveValue = Obstacle.transform.localPosition.y;

		_sequence = DOTween.Sequence()
			.Append(DOTween.To(() => _tweenValue, p => _tweenValue = p, _desc.Distance, tweenDuration).SetEase(_desc.DownEase))
			.Append(DOTween.To(() => _tweenValue, p => _tweenValue = p, 0f, tweenDuration).SetEase(_desc.UpEase))
			.OnComplete(() => {
				_isDown = false;
				Obstacle.transform.SetLocalPositionY(_saveValue);
				_character.transform.SetLocalPositionY(_characterStartPositionY);
			})
			.SetDelay(_desc.Delay)
			.Play()
		;

		// Update applies _tweenValue, still zero during Delay, on top of this height.
		_characterPositionY = _character.transform.localPosition.y;
		_characterStartPositionY = _character.transform.localPosition.y;

		if (!string.IsNullOrEmpty(_desc.LandingEffectName)) {
			var sortingLayer = SortingLayer.ObstacleNear.GetName();
			var effect = Controller.Effect.SpawnEffect(_desc.LandingEffectName, .5f, sortingLayer,  scaleMultiplier: Obstacle.ScaleMultiplier);
			ObjectFollowBehaviour.Initialize(effect.gameObject, Obstacle.transform, effect.Offset - Obstacle.Data.CenterOffset);
		}
	}

	public override void OnLandingOut(int y, JumpOption option, int addedDistance) {
		_sequence.Complete();
	}

	public override void Update() {
		if (_isDown) {
			Obstacle.transform.SetLocalPositionY(_saveValue + _tweenValue);
			_character.transform.SetLocalPositionY(_characterPositionY + _tweenValue);
		}
	}
}
