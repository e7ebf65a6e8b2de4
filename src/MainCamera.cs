/*
 * On Awake, tags the assigned camera as MainCamera so Camera.main finds it, and sets the
 * EventSystem drag threshold from a physical distance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MainCamera : MonoBehaviour
{
	[SerializeField] private Camera _mainCamera;
	
	void Awake( )
	{
		SetMainCamera( );
		SetEventSystem( );
	}
	
	void SetMainCamera( )
	{
		_mainCamera.gameObject.tag = "MainCamera";
	}
	
	void SetEventSystem( )
	{
		// Centimetres times dots per inch, divided by centimetres per inch, gives pixels; the cast
		// truncates.
		FindObjectOfType<UnityEngine.EventSystems.EventSystem>( ).pixelDragThreshold = ( int )( G.g_DragThresholdCM * Screen.dpi / G.g_InchToCm );
	}
}
