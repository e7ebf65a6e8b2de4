using UnityEngine;

/// <summary>
/// Base for UI screens, so they can receive network events.
/// </summary>
public class MonoBehaviour_UI : MonoBehaviour_Event {
	// UI 기본
}
