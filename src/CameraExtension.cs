using UnityEngine;

public static class CameraExtension
{
    /// <summary>
    /// The sprite's size in world units, as the camera draws it at scale 1; zero for no sprite.
    /// </summary>
    public static Vector2 GetBoundSpriteSize(this Camera camera, Sprite sprite)
    {
        if (sprite == null)
            return Vector2.zero;
        return new Vector2(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit);
    }
}
