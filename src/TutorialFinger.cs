/*
 * Drives a tutorial hand. Show parks it at a point and lets TutorialFingerObject alternate its
 * pressed and released images. The move methods drag it pressed from a start point to an end point
 * and back in an endless loop. Hide kills that loop, stops the toggling and deactivates the
 * object.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFinger : MonoBehaviour {
	public TutorialFingerObject Finger;
	Sequence _moveSequence;

	public void Show(Vector2 position)
	{
		Finger.transform.localPosition = position;
		gameObject.SetActive(true);
		Finger.Play();
	}

	public void ShowMove(Vector2 startPosition, Vector2 endPoisition, float duration = 1, Ease ease = Ease.InOutSine)
	{
		gameObject.SetActive(true);
		// Passing 0 makes the coroutine end at once, so the motion continues until Hide.
		StartCoroutine(ProcessShowMove(startPosition, endPoisition, 0, duration, ease));
	}

	public IEnumerator ProcessShowMove(Vector2 startPosition, Vector2 endPosition, int targetCount = 0, float duration = 1, Ease ease = Ease.InOutSine)
	{
		gameObject.SetActive(true);
		ClearMoveSequence();
		Finger.transform.localPosition = startPosition;
		var loopCount = 0;
		_moveSequence = DOTween.Sequence()
			.AppendCallback(() =>
			{
				Finger.SetPress();
			})
			.Append(Finger.transform.DOLocalMove(endPosition, duration, false).SetEase(ease).SetUpdate(true))
			.AppendCallback(() =>
			{
				Finger.SetRelease();
			})
			.AppendInterval(0.2f)
			.AppendCallback(() =>
			{
				Finger.SetPress();
			})
			.Append(Finger.transform.DOLocalMove(startPosition, duration, false).SetEase(ease).SetUpdate(true))
			.AppendCallback(() =>
			{
				Finger.SetRelease();
			})
			.AppendInterval(0.2f)
			.AppendCallback(() =>
			{
				loopCount++;
			})
			.SetUpdate(true)
			.SetLoops(-1);
		while (true)
		{
			// Returns once targetCount round trips are done while the sequence keeps looping; with
			// 0 it returns immediately. For example, with duration 1 and targetCount 2, each trip
			// takes 2.4 s, so it ends after about 4.8 s.
			if (loopCount >= targetCount)
				yield break;
			yield return null;
		}
	}

	void ClearMoveSequence()
	{
		if ( _moveSequence != null && _moveSequence.IsPlaying() )
		{
			_moveSequence.Kill();
			_moveSequence = null;
		}
	}

	public void Hide()
	{
		ClearMoveSequence();
		Finger.Stop();
		gameObject.SetActive(false);
	}
}
