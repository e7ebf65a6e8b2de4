/*
 * Scrolls a wrapping tile grid while spawning objects on a random edge of SpawnRect that travel in
 * a straight line toward a random point on the vertical axis. OnInitialized loads settings,
 * derives a despawn rectangle larger than SpawnRect on every side, and lays out the grid. OnUpdate
 * spawns on the timer, advances live objects by their per-update Speed, places them relative to
 * TotalPosition, and caches any that leave the despawn rectangle. SpawnObject reuses cached
 * objects first, and OnMoved tweens the grid with an absolute x target and a relative y target.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class MovedBackgroundObject : MovedBackground
{
    public int Width;
    public int Height;
    public Vector2 MoveSpeed;
    public Vector2 DefaultSpeed;
    public Ease   EaseX;
    public Ease   EaseY;
    public Rect   SpawnRect;
    public float  ScaleMin;
    public float  ScaleMax;
    public float  Rotation;
    public float  SpawnIntervalMin;
    public float  SpawnIntervalMax;

    private readonly GameTimer            _backgroundObjectSpawnTimer = new GameTimer();
    private readonly List<BackgroundObject> _backgroundObjects = new List<BackgroundObject>();
    private readonly List<GameObject>       _cachedBackgroundObjects = new List<GameObject>();
    /// <summary>
    /// SpawnRect grown by 2 on every side; an object is despawned once its world position leaves
    /// this rectangle.
    /// </summary>
    private          Rect                 _objectBoundLimit;

    private TweenerCore<float, float, FloatOptions> _xTweener;
    private TweenerCore<float, float, FloatOptions> _yTweener;

    public override void OnInitialized()
    {
        if (Data != null)
        {
            Prefab       = LoadBackgroundPrefab(Data.PrefabName);
            Width        = Data.Width;
            Height       = Data.Height;
            MoveSpeed    = Data.MoveSpeed;
            DefaultSpeed = Data.DefaultSpeed;
            EaseX        = Data.EaseX;
            EaseY        = Data.EaseY;
            Invert       = Data.Invert;
            SpawnRect    = Data.RectSize;
            ScaleMin     = Data.ScaleMin;
            ScaleMax     = Data.ScaleMax;
            Rotation     = Data.Rotation;

            SpawnIntervalMin = Data.SpawnIntervalMin;
            SpawnIntervalMax = Data.SpawnIntervalMax;
        }

        // Setting xMin and the other edges on a Rect moves only that edge. A rect from (-5,-8) to
        // (5,8) therefore becomes (-7,-10) to (7,10).
        _objectBoundLimit = SpawnRect;
        _objectBoundLimit.xMin -= 2;
        _objectBoundLimit.xMax += 2;
        _objectBoundLimit.yMin -= 2;
        _objectBoundLimit.yMax += 2;
        
        MaxSize.x = Width * G.GameSettings.ScreenSize.x * 0.5f;
        MaxSize.y = Height * G.GameSettings.ScreenSize.y * 0.5f;
        
        MinSize = -MaxSize;

        // Centres the grid on the origin; the diffY shift below then moves MinSize.y to -Size.y
        // along with the first row.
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

        // The previous tween on each axis is completed before a new one starts. The x tween is
        // skipped when TotalPosition.x already equals the target, and the y tween when y is zero.
        if (Mathf.Abs(toX * MoveSpeed.x - TotalPosition.x) > float.Epsilon)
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
        // The next delay is drawn between SpawnIntervalMin and SpawnIntervalMax, so at most one
        // object spawns per update.
        if (_backgroundObjectSpawnTimer.IsCompleted())
        {
            SpawnObject();
            _backgroundObjectSpawnTimer.Start(Random.Range(SpawnIntervalMin, SpawnIntervalMax));
        }

        // The backward loop keeps indices valid across RemoveAt, and the else-if chain despawns
        // each object at most once per pass.
        for (var i = _backgroundObjects.Count - 1; 0 <= i; --i)
        {
            var backgroundObject = _backgroundObjects[i];
            backgroundObject.PositionOffset += backgroundObject.Speed;
            // Adding TotalPosition makes objects follow the grid's scroll on top of their own
            // motion, while the bound checks below use world position.
            backgroundObject.transform.localPosition = backgroundObject.PositionOffset + TotalPosition;

            if (backgroundObject.transform.position.x < _objectBoundLimit.xMin)
            {
                DespawnObject(i);
            }
            else if (backgroundObject.transform.position.x > _objectBoundLimit.xMax)
            {
                DespawnObject(i);
            }
            else if (backgroundObject.transform.position.y < _objectBoundLimit.yMin)
            {
                DespawnObject(i);
            }
            else if (backgroundObject.transform.position.y > _objectBoundLimit.yMax)
            {
                DespawnObject(i);
            }
        }
    }

    private void SpawnObject()
    {
        // Every object aims at x 0 and a random y in a fixed range.
        var targetPosition = new Vector2(0, Random.Range(-4f, 15f));
        var scale          = Random.Range(ScaleMin, ScaleMax);
        
        Vector2 firstPosition;
        // The int overload of Random.Range excludes 4, so each of cases 0 to 3 picks one edge. The
        // coordinate along the edge is a float that can reach one unit past the rect's max.
        switch (Random.Range(0, 4))
        {
            case 0: // LEFT
                firstPosition = new Vector2(SpawnRect.xMin, Random.Range(SpawnRect.yMin, SpawnRect.yMax + 1));
                break;

            case 1: // RIGHT
                firstPosition = new Vector2(SpawnRect.xMax, Random.Range(SpawnRect.yMin, SpawnRect.yMax + 1));
                break;

            case 2: // BOTTOM
                firstPosition = new Vector2(Random.Range(SpawnRect.xMin, SpawnRect.xMax + 1), SpawnRect.yMin);
                break;

            default: // TOP
                firstPosition = new Vector2(Random.Range(SpawnRect.xMin, SpawnRect.xMax + 1), SpawnRect.yMax);
                break;
        }
        
        var dY    = targetPosition.y - firstPosition.y;
        var dX    = targetPosition.x - firstPosition.x;
        // Gives the heading from the spawn point to the target in radians. For example, from (-5,
        // 0) to (0, 0) it is 0, pointing right.
        var angle = Mathf.Atan2(dY, dX);

        GameObject newBackground;

        // A cached object is reused with whatever sprite it already has; only a new one is created
        // from Prefab.
        if (_cachedBackgroundObjects.Count > 0)
        {
            newBackground = _cachedBackgroundObjects[0];
            _cachedBackgroundObjects.RemoveAt(0);
        }
        else
        {
            newBackground = AddChild(Prefab);
        }

        newBackground.transform.SetLocalPositionXy(firstPosition.x, firstPosition.y - TotalPosition.y);
        newBackground.transform.SetLocalScale(scale);
        // Converts the heading to degrees, subtracts 90 and adds Rotation; a heading of 0 gives
        // -90 + Rotation.
        newBackground.transform.SetLocalRotationZ(angle * Mathf.Rad2Deg - 90 + Rotation);

        var backgroundObject = newBackground.GetComponent<BackgroundObject>();
        backgroundObject.PositionOffset = backgroundObject.transform.position;
        backgroundObject.Direction      = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        // Per-update step along the unit heading, scaled by DefaultSpeed, fixedDeltaTime and the
        // object's local scale, so larger objects move faster. With heading (1,0), DefaultSpeed.x
        // 3, fixedDeltaTime 0.02 and scale 2, it is (0.12, 0).
        backgroundObject.Speed = new Vector2(backgroundObject.Direction.x * DefaultSpeed.x * Time.fixedDeltaTime * backgroundObject.transform.localScale.x,
                                             backgroundObject.Direction.y * DefaultSpeed.y * Time.fixedDeltaTime * backgroundObject.transform.localScale.y);
        SpriteRendererList.Add(backgroundObject.GetComponent<SpriteRenderer>());
        _backgroundObjects.Add(backgroundObject);

        newBackground.SetActive(true);
    }

    private void DespawnObject(int index)
    {
        // The object stays in the hierarchy and simply stops being moved until SpawnObject takes
        // it from the cache.
        _cachedBackgroundObjects.Add(_backgroundObjects[index].gameObject);
        _backgroundObjects.RemoveAt(index);
    }
}
