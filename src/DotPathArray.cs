/*
 * Holds an inspector-editable array of positions, each paired with an animation curve.
 */
using UnityEngine;

public class DotPathArray : MonoBehaviour
{
	[System.Serializable]
	public struct DotPath
	{
		[SerializeField]public Vector2 pos;
		[SerializeField]public AnimationCurve curve;
	}
	public DotPath[] dots;
}
