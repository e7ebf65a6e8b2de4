/*
 * Builds the wrapping tile grid from empty tiles and scatters ItemPrefab copies on the tiles at
 * random points inside SpawnRect, skipping tiles that lie in a fixed box around the origin.
 * OnInitialized sizes the wrap bounds, lays out the grid through MovedBackgroundInit and then
 * decorates the tiles. OnMoved drives horizontal and vertical scrolling with two independent
 * tweens.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class MovedBackgroundDecoration : MovedBackground
{
    public GameObject ItemPrefab;
    public int        Width;
    public int        Height;
    public Vector2    MoveSpeed;
    public Ease       EaseX;
    public Ease       EaseY;
    public Rect       SpawnRect;
    public int        Count;

    private          TweenerCore<float, float, FloatOptions> _xTweener;
    private          TweenerCore<float, float, FloatOptions> _yTweener;
    
    public override void OnInitialized()
    {
        if (Data != null)
        {
            // When Data is present, tiles are empty containers and their visible content comes
            // from the ItemPrefab children added below.
            Prefab = new GameObject();
            ItemPrefab = LoadBackgroundPrefab(Data.PrefabName);
            Width      = Data.Width;
            Height     = Data.Height;
            MoveSpeed  = Data.MoveSpeed;
            EaseX      = Data.EaseX;
            EaseY      = Data.EaseY;
            Invert     = Data.Invert;
            SpawnRect  = Data.RectSize;
            Count      = Data.Count;
        }

        MaxSize.x = Width * G.GameSettings.ScreenSize.x * 0.5f;
        MaxSize.y = Height * G.GameSettings.ScreenSize.y * 0.5f;
        
        MinSize = -MaxSize;

        // Centres the grid on the origin. With Width 3, the first column starts at -1.5 Size.x +
        // 0.5 Size.x = -Size.x, giving columns at -Size.x, 0 and Size.x.
        var initPosition = new Vector2(Width * Size.x * -0.5f + Size.x * 0.5f, Height * Size.y * -0.5f + Size.y * 0.5f);
        
        // Shifts the vertical bounds and the first row so MinSize.y ends at -Size.y. For example,
        // Height 3, ScreenSize.y 10 and Size.y 10 give bounds -15..15 and diffY 5, which yields
        // bounds -10..20 and rows at -5, 5 and 15.
        var diffY = -Size.y - MinSize.y;
        MaxSize.y    += diffY;
        MinSize.y    += diffY;
        initPosition.y += diffY;

        MovedBackgroundInit(Width, Height, initPosition);

        foreach (var background in Backgrounds)
        {
            for (var i = 0; i < Count; i++)
            {
                // A tile whose local position lies inside the fixed box gets no items, because the
                // loop breaks on its first pass.
                if (background.transform.localPosition.x >= -3.6f &&
                    background.transform.localPosition.x <= 3.6f &&
                    background.transform.localPosition.y >= -6.4f &&
                    background.transform.localPosition.y <= 6.4f)
                {
                    break;
                }

                SpawnObject(background);
            }
        }
    }

    public override void OnMoved(float toX, float y, float duration, float delay)
    {
        if (_xTweener != null)
            _xTweener.Complete();

        // The x target is absolute (toX scaled by MoveSpeed.x), while the y target is relative to
        // the current offset. The previous tween on each axis is completed first, so it jumps to
        // its end before a new one starts.
        if (Mathf.Abs(TotalPosition.x - toX * MoveSpeed.x) > float.Epsilon)
            _xTweener = DOTween.To(() => TotalPosition.x, BackgroundMoveToX, toX * MoveSpeed.x, duration)
                               .SetUpdate(UpdateType.Fixed).SetDelay(delay).SetEase(EaseX);

        if (_yTweener != null)
            _yTweener.Complete();

        if (Mathf.Abs(y) > float.Epsilon)
            _yTweener = DOTween.To(() => TotalPosition.y, BackgroundMoveToY, TotalPosition.y + y * MoveSpeed.y, duration)
                               .SetUpdate(UpdateType.Fixed).SetDelay(delay).SetEase(EaseY);
    }

    private void SpawnObject(GameObject parent)
    {
        var pos = new Vector2(
            Random.Range(SpawnRect.xMin, SpawnRect.xMax + 1),
            Random.Range(SpawnRect.yMin, SpawnRect.yMax + 1)
        );

        var newObject = AddChild(parent, ItemPrefab);
        newObject.transform.SetLocalPositionXy(pos.x, pos.y);
        newObject.SetActive(true);
    }
}
