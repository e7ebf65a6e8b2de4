/*
 * Fills a background with drifting objects spawned at random points in SpawnRect at random
 * intervals, reusing despawned objects from a pool. OnInitialized copies settings from Data, lays
 * out a Width by Height grid and can prewarm by spawning objects already advanced in time. OnMoved
 * tweens the shared TotalPosition, and OnUpdate adds it to each object's own drift offset.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class MovedBackgroundFog : MovedBackground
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

		// MaxSize is half the grid extent: Width 3 with Size.x 2 gives MaxSize.x 3 and MinSize.x
		// -3.
		MaxSize.x = Width * Size.x * 0.5f;
		MaxSize.y = Height * Size.y * 0.5f;
		MinSize = -MaxSize;

		// Center of the lowest, leftmost tile: Width 3 with Size.x 2 gives -3 + 1 = -2.
		var center = new Vector2(Width * Size.x * -0.5f + Size.x * 0.5f, Height * Size.y * -0.5f + Size.y * 0.5f);

		// Shifts the vertical range so MinSize.y lands at -Size.y: Height 3 with Size.y 2 gives
		// max 1, a range of -2 to 4, and a center raised by 1.
		var max = -Size.y - MinSize.y;
		MaxSize.y += max;
		MinSize.y += max;
		center.y += max;

		MovedBackgroundInit(Width, Height, center);

		// Spawns at simulated times 0, 0 plus a random interval, and so on, while below
		// PrewarmTime.
		if (null != Data && Data.PrewarmTime > 0)
		{
			var postTime = 0f;
			while (postTime < Data.PrewarmTime)
			{
				SpawnObject(postTime);
				postTime += Random.Range(SpawnIntervalMin, SpawnIntervalMax);
			}
		}
	}

	public override void OnMoved(float toX, float y, float duration, float delay)
	{
		if (null != _xTweener)
			_xTweener.Complete();

		// X goes to the absolute target toX * MoveSpeed.x and is skipped when already there; y is
		// a relative step added to TotalPosition.y.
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
		if (_backgroundObjectSpawnTimer.IsCompleted())
		{
			SpawnObject();
			_backgroundObjectSpawnTimer.Start(Random.Range(SpawnIntervalMin, SpawnIntervalMax));
		}

		// Walks backwards so that RemoveAt in DespawnObject does not shift entries not yet
		// visited.
		for (var i = _backgroundObjects.Count - 1; i >= 0; i--)
		{
			var b = _backgroundObjects[i];
			var speed = new Vector2(b.Direction.x * DefaultSpeed.x * Time.fixedDeltaTime, b.Direction.y * DefaultSpeed.y * Time.fixedDeltaTime);
			b.PositionOffset += speed;

			// Final position is the object's own drift plus the shared scroll; objects whose world
			// x or y falls below -12 are pooled.
			b.transform.localPosition = b.PositionOffset + TotalPosition;
			if (b.transform.position.x < -12f)
			{
				DespawnObject(i);
				continue;
			}

			if (b.transform.position.y < -12f)
			{
				DespawnObject(i);
			}
		}
	}

	private void SpawnObject(float time = 0)
	{
		// Float Random.Range, so each coordinate can reach one unit past the rect's maximum.
		var spawnX = Random.Range(SpawnRect.xMin, SpawnRect.xMax + 1);
		var spawnY = Random.Range(SpawnRect.yMin, SpawnRect.yMax + 1);
		var position = new Vector2(spawnX, spawnY);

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

		newBackground.transform.SetLocalPositionXy(position.x, position.y - TotalPosition.y);
		var movedBackgroundObject = newBackground.GetComponent<BackgroundObject>();
		movedBackgroundObject.PositionOffset = movedBackgroundObject.transform.position;
		movedBackgroundObject.Direction = new Vector2(1, 1);

		// Prewarm advance: time 2 with DefaultSpeed (0.5, 0.3) adds (1, 0.6); live spawns pass 0
		// and get none.
		var speed = new Vector2(movedBackgroundObject.Direction.x * DefaultSpeed.x * time, movedBackgroundObject.Direction.y * DefaultSpeed.y * time);
		movedBackgroundObject.PositionOffset += speed;
		_backgroundObjects.Add(movedBackgroundObject);
		newBackground.SetActive(true);
	}

	private void DespawnObject(int index)
	{
		// Pools the object without deactivating it; SpawnObject reuses the front of the pool
		// first.
		_cachedBackgroundObjects.Add(_backgroundObjects[index].gameObject);
		_backgroundObjects.RemoveAt(index);
	}
}
