/*
 * Instantiates one background prefab named "background" at local Offset with scale 1, taking its
 * settings from Data when present.
 */
using UnityEngine;

public class StaticBackground : MovedBackground
{
	public Vector2 Offset;
	private GameObject _background;

	public override void OnInitialized()
	{
		if (null != Data)
		{
			Prefab = LoadBackgroundPrefab(Data.PrefabName);
			Invert = Data.Invert;
			Offset = Data.Offset;
		}

		_background = AddChild(Prefab);
		_background.name = "background";
		_background.transform.SetLocalPositionXy(Offset.x, Offset.y);
		_background.transform.SetLocalScale(1);
	}
}
