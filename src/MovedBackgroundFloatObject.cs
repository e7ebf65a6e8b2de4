/*
 * Scrolls a wrapping tile grid while a stream of objects falls through it. OnInitialized builds
 * the prefab pool, sizes the wrap bounds and lays out the grid. OnUpdate spawns one object
 * whenever the spawn timer completes, steps each live object by its per-update speed, places it
 * relative to TotalPosition, and moves objects below ObstacleExitY into a reuse cache. OnMoved
 * tweens the grid, which also shifts every live object because their positions are offsets from
 * TotalPosition.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class MovedBackgroundFloatObject : MovedBackground
{
    /// <summary>
    /// Holds PrefabNames in order, then PrefabName last when it is non-empty; new objects pick from
    /// these at random.
    /// </summary>
    private GameObject[] Prefabs;
    public  int     Width;
    public  int     Height;
    public  Vector2 MoveSpeed;
    public  Vector2 DefaultSpeed;
    public  Ease    EaseX;
    public  Ease    EaseY;
    public  Rect    SpawnRect;
    public  float   SpawnIntervalMin;
    public  float   SpawnIntervalMax;
    
    private readonly GameTimer            _backgroundObjectSpawnTimer = new GameTimer();
    private readonly List<BackgroundObject> _backgroundObjects = new List<BackgroundObject>();
    /// <summary>
    /// Holds despawned objects waiting for reuse; SpawnObject takes from the front before creating
    /// new ones.
    /// </summary>
    private readonly List<GameObject>       _cachedBackgroundObjects = new List<GameObject>();

    private TweenerCore<float, float, FloatOptions> _xTweener;
    private TweenerCore<float, float, FloatOptions> _yTweener;
    
    public override void OnInitialized()
    {
        if (Data != null)
        {
            Prefabs = new GameObject[Data.PrefabNames.Length + (string.IsNullOrEmpty(Data.PrefabName) ? 0 : 1)];
            for (var i = 0; i < Data.PrefabNames.Length; i++)
            {
                Prefabs[i] = LoadBackgroundPrefab(Data.PrefabNames[i]);
            }

            if (!string.IsNullOrEmpty(Data.PrefabName))
            {
                Prefab = LoadBackgroundPrefab(Data.PrefabName);
                Prefabs[Data.PrefabNames.Length] = Prefab;
            }
            
            Width        = Data.Width;
            Height       = Data.Height;
            MoveSpeed    = Data.MoveSpeed;
            DefaultSpeed = Data.DefaultSpeed;
            EaseX        = Data.EaseX;
            EaseY        = Data.EaseY;
            Invert       = Data.Invert;
            SpawnIntervalMin = Data.SpawnIntervalMin;
            SpawnIntervalMax = Data.SpawnIntervalMax;
            SpawnRect = Data.RectSize;
        }
        else
        {
            // Without Data, the Prefab already assigned is the only spawn candidate.
            Prefabs = new[] { Prefab };
        }

        MaxSize.x = Width * G.GameSettings.ScreenSize.x * 0.5f;
        MaxSize.y = Height * G.GameSettings.ScreenSize.y * 0.5f;
        
        MinSize = -MaxSize;

        // Centres the grid and then shifts it vertically so MinSize.y ends at -Size.y.
        var initPosition = new Vector2(Width * Size.x * -0.5f + Size.x * 0.5f, Height * Size.y * -0.5f + Size.y * 0.5f);
        
        var diffY = -Size.y - MinSize.y;
        MaxSize.y    += diffY;
        MinSize.y    += diffY;
        initPosition.y += diffY;

        MovedBackgroundInit(Width, Height, initPosition);
    }

    public override void OnMoved(float toX, float y, float duration, float delay)
    {
        if (_xTweener != null)
            _xTweener.Complete();

        // The x target is absolute and the y target is relative. The previous tween on each axis
        // is completed before a new one starts on that axis.
        if (Mathf.Abs(TotalPosition.x - toX * MoveSpeed.x) > float.Epsilon)
            _xTweener = DOTween.To(() => TotalPosition.x, BackgroundMoveToX, toX * MoveSpeed.x, duration)
                               .SetUpdate(UpdateType.Fixed).SetDelay(delay).SetEase(EaseX);

        if (_yTweener != null)
            _yTweener.Complete();

        if (Mathf.Abs(y) > float.Epsilon)
            _yTweener = DOTween.To(() => TotalPosition.y, BackgroundMoveToY, TotalPosition.y + y * MoveSpeed.y, duration)
                               .SetUpdate(UpdateType.Fixed).SetDelay(delay).SetEase(EaseY);
    }
    
    public override void OnUpdate()
    {
        if (_backgroundObjectSpawnTimer.IsCompleted())
        {
            SpawnObject();
            // The next delay is drawn between SpawnIntervalMin and SpawnIntervalMax, so at most
            // one object spawns per update.
            _backgroundObjectSpawnTimer.Start(Random.Range(SpawnIntervalMin, SpawnIntervalMax));
        }

        // Walks backwards so RemoveAt in DespawnObject does not shift items not yet visited.
        for (var i = _backgroundObjects.Count - 1; 0 <= i; --i)
        {
            var backgroundObject = _backgroundObjects[i];
            backgroundObject.PositionOffset += backgroundObject.Speed;
            // Adding TotalPosition makes objects follow the grid's scroll on top of their own
            // fall.
            backgroundObject.transform.localPosition = backgroundObject.PositionOffset + TotalPosition;

            // Compares the world y, not the local y, against the exit line.
            if (backgroundObject.transform.position.y < G.GameSettings.ObstacleExitY)
            {
                DespawnObject(i);
            }
        }
    }

    private void SpawnObject()
    {
        // Objects enter at SpawnRect's top edge at a random x. Subtracting TotalPosition.y cancels
        // the scroll offset that OnUpdate adds back.
        var pos = new Vector2(Random.Range(SpawnRect.xMin, SpawnRect.xMax), SpawnRect.yMax);

        GameObject newBackground;
        
        // A reused object keeps the prefab it was first made from; the random choice applies only
        // to new objects.
        if (0 < _cachedBackgroundObjects.Count)
        {
            newBackground = _cachedBackgroundObjects[0];
            _cachedBackgroundObjects.RemoveAt(0);
        }
        else
        {
            newBackground = AddChild(Prefabs[Random.Range(0, Prefabs.Length)]);
        }

        newBackground.transform.SetLocalPositionXy(pos.x, pos.y - TotalPosition.y);
        
        var backgroundObject = newBackground.GetComponent<BackgroundObject>();
        backgroundObject.PositionOffset = backgroundObject.transform.position;
        backgroundObject.Direction      = new Vector2(0, -1);
        // Speed is a per-update step straight down. With DefaultSpeed.y 2 and fixedDeltaTime 0.02,
        // it is (0, -0.04).
        backgroundObject.Speed = new Vector2(0, backgroundObject.Direction.y * DefaultSpeed.y * Time.fixedDeltaTime);

        _backgroundObjects.Add(backgroundObject);

        newBackground.SetActive(true);
    }

    private void DespawnObject(int index)
    {
        // The object stays in the hierarchy; it is just no longer moved until SpawnObject reuses
        // it.
        _cachedBackgroundObjects.Add(_backgroundObjects[index].gameObject);
        _backgroundObjects.RemoveAt(index);
    }
}
