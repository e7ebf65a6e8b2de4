/*
 * Serializable data for one obstacle: size, scale multiplier, column size, bottom, center and top
 * offsets.
 */
using System;
using UnityEngine;

[Serializable]
public class ObstacleData
{
    public bool IsIgnoreScale;
    public int ColumnSize;
    public Vector2 ScaleMultiplier;
    public Vector2 Size;
    public Vector2 BottomOffset;
    public Vector2 CenterOffset;
   public Vector2 TopOffset;
}
