/*
 * Unity component holding a background element's name and movement settings.
 */
using System;
using UnityEngine;

public class BackgroundObject : MonoBehaviour
{
    public string Name;
    /// <summary>
    /// NonSerialized, so Unity neither saves it nor shows it in the Inspector.
    /// </summary>
    [NonSerialized] public Vector2 PositionOffset;
    public Vector2 Direction;
    public Vector2 Speed;
}
