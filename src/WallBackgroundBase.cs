/*
 * Abstract background base that requires subclasses to report their total position as a Vector2.
 */
using UnityEngine;

public abstract class WallBackgroundBase : BackgroundBase
{
	public abstract Vector2 GetTotalPosition();
}
