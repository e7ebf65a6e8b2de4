/*
 * Holds fixed layout numbers: a 720 by 1280 reference screen size and the two bottom-button sizes,
 * all set once in the static constructor.
 */
using UnityEngine;

public static class GlobalDefines
{
	public static readonly Vector2 g_ScreenSize;
	public static readonly float g_BottomButtonDisableSize;
	public static readonly float g_BottomButtonEnableSize;

	static GlobalDefines( )
	{
		g_ScreenSize.x = 720f;
		g_ScreenSize.y = 1280f;
		g_BottomButtonDisableSize = 150;
		g_BottomButtonEnableSize = 270;
	}
}
