/*
 * Builds a width-by-height grid of tiles cloned from Prefab and scrolls them as a wrapping strip.
 * MovedBackgroundInit must run first, because every move method walks Backgrounds. The MoveTo
 * overloads turn an absolute target into a delta against TotalPosition. The MoveBy overloads apply
 * that delta to each tile and then add it to TotalPosition. The per-transform overloads wrap any
 * tile that passes MinSize or MaxSize to the other side, and flip its X scale when Invert is set.
 */
using UnityEngine;

public class MovedBackground : BackgroundBase
{
    /// <summary>
    /// Tiles are stored column by column, so column i, row j sits at index i * height + j.
    /// </summary>
    protected GameObject[] Backgrounds;
    protected Vector2      MinSize;
    protected Vector2      MaxSize;

    /// <summary>
    /// Places the tiles from initPosition, stepping Size.x per column and Size.y per row. With
    /// Invert, odd columns are mirrored in X and odd rows in Y, which gives a checkerboard of
    /// mirrored tiles.
    /// </summary>
    protected void MovedBackgroundInit(int width, int height, Vector2 initPosition)
    {
        Backgrounds = new GameObject[width * height];

        var x       = initPosition.x;
        for (var i = 0; i < width; ++i)
        {
            // y resets for each column while x carries over. A 2x2 grid from (0,0) therefore fills
            // (0,0), (0,Size.y), (Size.x,0) and (Size.x,Size.y).
            var y = initPosition.y;
            for (var j = 0; j < height; ++j)
            {
                var idx = i * height + j;
                var newBackground = AddChild(Prefab);
                newBackground.name = $"background_{i}_{j}";

                newBackground.transform.SetLocalPositionXy(x, y);

                if (Invert)
                {
                    if (i % 2 == 1)
                    {
                        newBackground.transform.SetLocalScaleX(-1);
                    }

                    if (j % 2 == 1)
                    {
                        newBackground.transform.SetLocalScaleY(-1);
                    }
                }

                newBackground.SetActive(true);
                
                Backgrounds[idx] = newBackground;

                y += Size.y;
            }

            x += Size.x;
        }
    }

    protected void BackgroundMoveTo(float x, float y)
    {
        // Converts the absolute target into a delta from the accumulated offset. For example,
        // TotalPosition (3,1) and target (5,1) give a move of (2,0).
        x -= TotalPosition.x;
        y -= TotalPosition.y;
        
        BackgroundMoveBy(x, y);
    }

    protected void BackgroundMoveToX(float x)
    {
        x -= TotalPosition.x;

        BackgroundMoveByX(x);
    }

    protected void BackgroundMoveToY(float y)
    {
        y -= TotalPosition.y;
        
        BackgroundMoveByY(y);
    }

    /// <summary>
    /// Each tile wraps on its own, while TotalPosition keeps the unwrapped running sum that the
    /// MoveTo overloads and subclasses read.
    /// </summary>
    protected void BackgroundMoveBy(float x, float y)
    {
        foreach (var background in Backgrounds)
        {
            BackgroundMoveBy(background.transform, x, y);
        }

        TotalPosition.x += x;
        TotalPosition.y += y;
    }

    protected void BackgroundMoveByX(float x)
    {
        foreach (var background in Backgrounds)
        {
            BackgroundMoveByX(background.transform, x);
        }

        TotalPosition.x += x;
    }

    protected void BackgroundMoveByY(float y)
    {
        foreach (var background in Backgrounds)
        {
            BackgroundMoveByY(background.transform, y);
        }
        
        TotalPosition.y += y;
    }

    protected void BackgroundMoveBy(Transform backgroundTf, float x, float y)
    {
        BackgroundMoveTo(backgroundTf, backgroundTf.localPosition.x + x, backgroundTf.localPosition.y + y);
    }
    
    protected void BackgroundMoveByX(Transform backgroundTf, float x)
    {
        BackgroundMoveToX(backgroundTf, backgroundTf.localPosition.x + x);
    }

    protected void BackgroundMoveByY(Transform backgroundTf, float y)
    {
        BackgroundMoveToY(backgroundTf, backgroundTf.localPosition.y + y);
    }
    
    protected void BackgroundMoveTo(Transform backgroundTf, float x, float y)
    {
        // A tile past either bound moves to the opposite bound plus the remainder of its position
        // by SizeRect.center.x. C# % keeps the dividend's sign, so with MinSize.x -5, MaxSize.x 5
        // and center.x 2, x = -5.5 becomes 5 + (-1.5) = 3.5.
        if (x < MinSize.x)
        {
            x = MaxSize.x + x % SizeRect.center.x;
            if (Invert)
            {
                // Flips the tile's X scale when the wrapped x divided by center.x truncates to an
                // even number. In the example, 3.5 / 2 truncates to 1, so there is no flip.
                if ((int) (x / SizeRect.center.x) % 2 == 0)
                {
                    backgroundTf.SetLocalScaleX(backgroundTf.localScale.x * -1);
                }
            }
        }
        else if (x > MaxSize.x)
        {
            x = MinSize.x + x % SizeRect.center.x;
            if (Invert)
            {
                if ((int) (x / SizeRect.center.x) % 2 == 0)
                {
                    backgroundTf.SetLocalScaleX(backgroundTf.localScale.x * -1);
                }
            }
        }

        // Vertical wrapping uses the same rule with center.y but never changes scale.
        if (y < MinSize.y)
        {
            y = MaxSize.y + y % SizeRect.center.y;
        }
        else if (y > MaxSize.y)
        {
            y = MinSize.y + y % SizeRect.center.y;
        }

        backgroundTf.SetLocalPositionXy(x, y);
    }
    
    /// <summary>
    /// Same wrapping as BackgroundMoveTo, limited to x; local y is left untouched.
    /// </summary>
    protected void BackgroundMoveToX(Transform backgroundTf, float x)
    {
        if (x < MinSize.x)
        {
            x = MaxSize.x + x % SizeRect.center.x;
            if (Invert)
            {
                if ((int) (x / SizeRect.center.x) % 2 == 0)
                {
                    backgroundTf.SetLocalScaleX(backgroundTf.localScale.x * -1);
                }
            }
        }
        else if (x > MaxSize.x)
        {
            x = MinSize.x + x % SizeRect.center.x;
            if (Invert)
            {
                if ((int) (x / SizeRect.center.x) % 2 == 0)
                {
                    backgroundTf.SetLocalScaleX(backgroundTf.localScale.x * -1);
                }
            }
        }
        
        backgroundTf.SetLocalPositionX(x);
    }

    protected void BackgroundMoveToY(Transform backgroundTf, float y)
    {
        if (y < MinSize.y)
        {
            y = MaxSize.y + y % SizeRect.center.y;
        }
        else if (y > MaxSize.y)
        {
            y = MinSize.y + y % SizeRect.center.y;
        }

        backgroundTf.SetLocalPositionY(y);
    }
}
