/*
 * Scrolls rows of background objects downward. Each spawn places one object per screen-width
 * column across Width columns at the top of SpawnRect, mirroring odd columns when Invert is set.
 * Objects move by a fixed per-update step on top of the shared TotalPosition that OnMoved tweens,
 * and they return to a reuse pool once below ObstacleExitY.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class MovedBackgroundWave : MovedBackground
{
	public int Width;
	public int Height;
	public Vector2 MoveSpeed;
	public Vector2 DefaultSpeed;
	public Ease EaseX;
	public Ease EaseY;

	public Rect SpawnRect;
	public float SpawnIntervalMin;
	public float SpawnIntervalMax;

	private readonly GameTimer _backgroundObjectSpawnTimer = new GameTimer();
	private readonly List<BackgroundObject> _backgroundObjects = new List<BackgroundObject>();
	private readonly List<GameObject> _cachedBackgroundObjects = new List<GameObject>();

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
			SpawnIntervalMin = Data.SpawnIntervalMin;
			SpawnIntervalMax = Data.SpawnIntervalMax;
			SpawnRect = Data.RectSize;
		}

		// The range comes from the screen size while the center uses Size; the vertical shift then
		// puts MinSize.y at -Size.y.
		MaxSize.x = Width * G.GameSettings.ScreenSize.x * 0.5f;
		MaxSize.y = Height * G.GameSettings.ScreenSize.y * 0.5f;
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
		// A whole row spawns each time the timer completes, then the timer restarts with a random
		// interval.
		if (_backgroundObjectSpawnTimer.IsCompleted())
		{
			SpawnObject();
			_backgroundObjectSpawnTimer.Start(Random.Range(SpawnIntervalMin, SpawnIntervalMax));
		}

		// The backwards loop keeps indices valid across RemoveAt.
		for (var i = _backgroundObjects.Count - 1; i >= 0; i--)
		{
			var b = _backgroundObjects[i];
			// Speed is fixed at spawn, so later DefaultSpeed changes do not affect objects already
			// moving.
			b.PositionOffset += b.Speed;

			b.transform.localPosition = b.PositionOffset + TotalPosition;
			if (b.transform.position.y < G.GameSettings.ObstacleExitY)
			{
				DespawnObject(i);
			}
		}
	}

	private void SpawnObject()
	{
		// Leftmost column center: Width 3 with screen width 10 gives -15 + 5 = -10, so the columns
		// sit at -10, 0 and 10.
		var posX = Width * G.GameSettings.ScreenSize.x * -0.5f + G.GameSettings.ScreenSize.x * 0.5f;

		for (var i = 0; i < Width; i++)
		{
			var spawnPosition = new Vector2(posX, SpawnRect.yMax);

			GameObject newBackground;
			if (_cachedBackgroundObjects.Count > 0)
			{
				newBackground = _cachedBackgroundObjects[0];
				_cachedBackgroundObjects.RemoveAt(0);
			}
			else
			{
				newBackground = AddChild(Prefab);
			}

			newBackground.transform.SetLocalPositionXy(spawnPosition.x, spawnPosition.y - TotalPosition.y);

			// With Invert set, columns 1, 3 and so on are flipped horizontally through scale x -1.
			if (Invert)
			{
				if (i % 2 == 1)
				{
					newBackground.transform.SetLocalScaleX(-1);
				}
			}

			var movedBackgroundObject = newBackground.GetComponent<BackgroundObject>();
			movedBackgroundObject.PositionOffset = movedBackgroundObject.transform.position;
			movedBackgroundObject.Direction = new Vector2(0, -1);
			// Downward step per update: DefaultSpeed.y 2 with a 0.02 fixed step gives (0, -0.04).
			movedBackgroundObject.Speed = new Vector2(0, movedBackgroundObject.Direction.y * DefaultSpeed.y * Time.fixedDeltaTime);

			_backgroundObjects.Add(movedBackgroundObject);
			newBackground.SetActive(true);

			posX += G.GameSettings.ScreenSize.x;
		}
	}

	private void DespawnObject(int index)
	{
		// Pools the object without deactivating it; SpawnObject takes from the front of the pool.
		_cachedBackgroundObjects.Add(_backgroundObjects[index].gameObject);
		_backgroundObjects.RemoveAt(index);
	}
}
