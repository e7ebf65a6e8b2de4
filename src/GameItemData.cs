/*
 * Two plain data holders with public fields and no behaviour: one describes a spawnable game item,
 * the other a background layer; DG.Tweening supplies the Ease type.
 */
using UnityEngine;
using DG.Tweening;

public class GameItemData
{
    public string Id;
    public GameItem.Type ItemType;
    public int Value;
    public float ShowRate;
    public string ShowDistanceKey;
    /// <summary>
    /// An array field, so readers must allow for it being null or empty.
    /// </summary>
    public int[] ForceSpawnDistances;
    public int ShowDistanceMin;
    public int ShowDistanceMax;
    public int ShowDistanceMinLimit;
    public bool IsNextAlwaysDistanceMax;
    public int ShowPriority;

    public Vector2 Size;
    public Vector2 PositionOffset;
}

public class BackgroundData
{
    public string BackgroundType;
    public string DayType;
    public string SpriteDayType;
    public Color SpriteDayColor;
    public string SpriteAlphaDayType;
    public string PrefabName;
    /// <summary>
    /// A single PrefabName and a PrefabNames array are both held, and nothing here ties them
    /// together.
    /// </summary>
    public string[] PrefabNames;
    public Vector2 Size;
    public Vector2 Offset;
    public int Width;
    public int Height;
    public Vector2 MoveSpeed;
    public Vector2 DefaultSpeed;
    /// <summary>
    /// DOTween easing curves, one for each axis.
    /// </summary>
    public Ease EaseX;
    public Ease EaseY;
    public bool Invert;
    public bool IsWall;
    public WallBackgroundType WallType;
    public Rect RectSize;
    public float ScaleMin;
    public float ScaleMax;
    public float Rotation;
    public float SpawnIntervalMin;
    public float SpawnIntervalMax;
    public float PrewarmTime;
    public bool ResizeStatic;
    public int Count;
}
