/*
 * Scrolls a Width by Height tile grid. OnInitialized sizes and centers the grid the same way as
 * the other grid backgrounds, OnMoved tweens the shared position on demand, and OnUpdate adds a
 * constant drift of DefaultSpeed per fixed step on each nonzero axis.
 */
using UnityEngine;
using DG.Tweening;

public class MovedTileBackground : MovedBackground
{
	public int Width;
	public int Height;
	public Vector2 MoveSpeed;
	public Vector2 DefaultSpeed;
	public Ease EaseX;
	public Ease EaseY;

	private Tweener _xTweener;
	private Tweener _yTweener;

	public override void OnInitialized()
	{
		if (null != Data)
		{
			Prefab = LoadBackgroundPrefab(Data.PrefabName);
			Width = Data.Width;
			Height = Data.Height;
			MoveSpeed = Data.MoveSpeed;
			DefaultSpeed = Data.DefaultSpeed;
			EaseX = Data.EaseX;
			EaseY = Data.EaseY;
			Invert = Data.Invert;
		}

		MaxSize.x = Width * Size.x * 0.5f;
		MaxSize.y = Height * Size.y * 0.5f;
		MinSize = -MaxSize;

		var center = new Vector2(Width * Size.x * -0.5f + Size.x * 0.5f, Height * Size.y * -0.5f + Size.y * 0.5f);

		var max = -Size.y - MinSize.y;
		MaxSize.y += max;
		MinSize.y += max;
		center.y += max;

		MovedBackgroundInit(Width, Height, center);
	}

	public override void OnMoved(float toX, float y, float duration, float delay)
	{
		if (null != _xTweener)
			_xTweener.Complete();

		if (Mathf.Abs(TotalPosition.x - toX * MoveSpeed.x) > float.Epsilon)
		{
			// These tweens keep DOTween's default update type instead of fixed update, and a delay
			// is set only when it is positive.
			_xTweener = DOTween.To(() => TotalPosition.x, BackgroundMoveToX, toX * MoveSpeed.x, duration).SetEase(EaseX);
			if (delay > 0) _xTweener.SetDelay(delay);
		}

		if (null != _yTweener)
			_yTweener.Complete();

		if (Mathf.Abs(y) > float.Epsilon)
		{
			_yTweener = DOTween.To(() => TotalPosition.y, BackgroundMoveToY, TotalPosition.y + y * MoveSpeed.y, duration).SetEase(EaseY);
			if (delay > 0) _yTweener.SetDelay(delay);
		}
	}

	public override void OnUpdate()
	{
		// Nothing drifts before IsInitialized is set.
		if (IsInitialized == false)
		{
			return;
		}

		// An axis with zero speed is skipped; DefaultSpeed.x 1.5 with a 0.02 step moves 0.03 per
		// call.
		if (System.Math.Abs(DefaultSpeed.x) > float.Epsilon)
		{
			float x = DefaultSpeed.x * Time.fixedDeltaTime;
			BackgroundMoveByX(x);
		}

		if (System.Math.Abs(DefaultSpeed.y) > float.Epsilon)
		{
			float y = DefaultSpeed.y * Time.fixedDeltaTime;
			BackgroundMoveByY(y);
		}
	}
}
