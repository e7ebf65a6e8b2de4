/*
 * Places one column of wall tiles, Height screens tall, just outside the obstacle columns on the
 * side chosen by Type. It scrolls only through OnMoved tweens, with its speed scaled by the game's
 * wall speed, and has no drift of its own per update.
 */
using DG.Tweening;
using UnityEngine;

public class WallBackground : MovedBackground
{
	public WallBackgroundType Type;

	public int Height;
	public Vector2 MoveSpeed;
	public Ease EaseX;
	public Ease EaseY;

	private Tweener _xTweener;
	private Tweener _yTweener;

	public override void OnInitialized()
	{
		if (null != Data)
		{
			Prefab = LoadBackgroundPrefab(Data.PrefabName);
			Height = Data.Height;
			MoveSpeed = new Vector2(Data.MoveSpeed.x * G.GameSettings.WallSpeed.x, Data.MoveSpeed.y * G.GameSettings.WallSpeed.y);
			EaseX = Data.EaseX;
			EaseY = Data.EaseY;
			Invert = Data.Invert;
			Type = Data.WallType;
		}

		// The horizontal range spans the whole float range, so x scrolling has no limit.
		MaxSize.x = float.MaxValue;
		MinSize.x = float.MinValue;
		MaxSize.y = Height * G.GameSettings.ScreenSize.y * 0.5f;
		MinSize.y = -MaxSize.y;

		// Center x sits one obstacle column beyond the range: distance 2 with ObstacleIndexMin -2
		// gives 2 * -3 = -6 for a left wall.
		var center = new Vector2((Type == WallBackgroundType.Left ? G.GameSettings.ObstacleDistanceX * (G.GameSettings.ObstacleIndexMin - 1) : G.GameSettings.ObstacleDistanceX * (G.GameSettings.ObstacleIndexMax + 1)),
								 Height * Size.y * -0.5f + Size.y * 0.5f);

		foreach (var spriteRenderer in SpriteRendererList)
		{
			var sz = CameraExtension.GetBoundSpriteSize(Camera.main, spriteRenderer.sprite);
		}

		var max = -Size.y - MinSize.y;
		MaxSize.y += max;
		MinSize.y += max;
		center.y += max;

		// The grid is always exactly one column wide.
		MovedBackgroundInit(1, Height, center);

		foreach (var background in Backgrounds)
		{
			foreach (var sr in background.GetComponentsInChildren<SpriteRenderer>())
			{
				// Each sprite is moved outward by half its camera-bound width: left walls move
				// left and right walls move right.
				if (Type == WallBackgroundType.Left)
				{
					sr.gameObject.transform.SetLocalPositionX(sr.gameObject.transform.localPosition.x - CameraExtension.GetBoundSpriteSize(Camera.main, sr.sprite).x * 0.5f);
				}
				else
				{
					sr.gameObject.transform.SetLocalPositionX(sr.gameObject.transform.localPosition.x + CameraExtension.GetBoundSpriteSize(Camera.main, sr.sprite).x * 0.5f);
				}
			}
		}
	}

	public override void OnMoved(float toX, float y, float duration, float delay)
	{
		if (null != _xTweener)
			_xTweener.Complete();

		// X goes to an absolute target and y takes a relative step, both tweened on fixed update.
		if (Mathf.Abs(TotalPosition.x - toX * MoveSpeed.x) > float.Epsilon)
		{
			_xTweener = DOTween.To(() => TotalPosition.x, BackgroundMoveToX, toX * MoveSpeed.x, duration)
			                   .SetUpdate(UpdateType.Fixed)
			                   .SetDelay(delay)
			                   .SetEase(EaseX);
		}

		if (null != _yTweener)
			_yTweener.Complete();

		if (Mathf.Abs(y) > float.Epsilon)
		{
			_yTweener = DOTween.To(() => TotalPosition.y, BackgroundMoveToY, TotalPosition.y + y * MoveSpeed.y, duration)
			                   .SetUpdate(UpdateType.Fixed)
			                   .SetDelay(delay)
			                   .SetEase(EaseY);
		}
	}

	public override void OnUpdate()
	{
		if (IsInitialized == false)
		{
			return;
		}
	}
}
