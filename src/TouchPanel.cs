/*
 * Turns pointer events on a UI element into TouchInputType events through TouchEvents. A swipe
 * fires during OnDrag as soon as movement passes DragEndDelta on an axis, or at OnEndDrag if it
 * passed only MinDragDelta. _isDragEnd stops any further reports for that drag. With
 * MultiDirection off, both axes are checked on their own, so one move can report a horizontal and
 * a vertical direction. With it on, only the larger axis counts, and equal dx and dy report
 * nothing. Taps are decided in OnPointerUp from the press point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPanel : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
	public delegate void TouchEventDelegate(TouchInputType direction);

	public TouchEventDelegate TouchEvents;

	public bool MultiDirection;

	/// <summary>
	/// Threshold checked once, when the drag ends.
	/// </summary>
	public float MinDragDelta;

	/// <summary>
	/// Threshold checked while dragging. It is also the largest movement that still counts as a
	/// tap.
	/// </summary>
	public float DragEndDelta;

	private Vector2 _startPosition;

	private Vector2 _pointerStartPosition;

	private bool _isDragEnd;

	public void OnBeginDrag(PointerEventData eventData)
	{
		_startPosition = eventData.position;
		_isDragEnd = false;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (_isDragEnd)
		{
			return;
		}
		// For example, with start (100,100), end (60,110), MinDragDelta 30 and MultiDirection on:
		// dx 40 > dy 10, and 60 < 70, so Left fires.
		float dx = Mathf.Abs(_startPosition.x - eventData.position.x);
		float dy = Mathf.Abs(_startPosition.y - eventData.position.y);
		if (!MultiDirection || dx > dy)
		{
			if (eventData.position.x < _startPosition.x - MinDragDelta)
			{
				if (TouchEvents != null)
				{
					TouchEvents(TouchInputType.Left);
				}
			}
			else if (eventData.position.x > _startPosition.x + MinDragDelta && TouchEvents != null)
			{
				TouchEvents(TouchInputType.Right);
			}
		}
		if (!MultiDirection || dx < dy)
		{
			if (eventData.position.y < _startPosition.y - MinDragDelta)
			{
				if (TouchEvents != null)
				{
					TouchEvents(TouchInputType.Down);
				}
			}
			else if (eventData.position.y > _startPosition.y + MinDragDelta && TouchEvents != null)
			{
				TouchEvents(TouchInputType.Up);
			}
		}
		_isDragEnd = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (_isDragEnd)
		{
			return;
		}
		float dx = Mathf.Abs(_startPosition.x - eventData.position.x);
		float dy = Mathf.Abs(_startPosition.y - eventData.position.y);
		if (!MultiDirection || dx > dy)
		{
			if (eventData.position.x < _startPosition.x - DragEndDelta)
			{
				if (TouchEvents != null)
				{
					TouchEvents(TouchInputType.Left);
					// _isDragEnd is set only when a listener exists. With no listener, later drag
					// events keep checking.
					_isDragEnd = true;
				}
			}
			else if (eventData.position.x > _startPosition.x + DragEndDelta && TouchEvents != null)
			{
				TouchEvents(TouchInputType.Right);
				_isDragEnd = true;
			}
		}
		if (!MultiDirection || dx < dy)
		{
			if (eventData.position.y < _startPosition.y - DragEndDelta)
			{
				if (TouchEvents != null)
				{
					TouchEvents(TouchInputType.Down);
					_isDragEnd = true;
				}
			}
			else if (eventData.position.y > _startPosition.y + DragEndDelta && TouchEvents != null)
			{
				TouchEvents(TouchInputType.Up);
				_isDragEnd = true;
			}
		}
	}

	protected void FixedUpdate()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		_pointerStartPosition = eventData.position;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Measured from the press point rather than the drag start, since the drag starts only
		// after some movement.
		float dx = Mathf.Abs(_pointerStartPosition.x - eventData.position.x);
		float dy = Mathf.Abs(_pointerStartPosition.y - eventData.position.y);
		// A tap is movement under DragEndDelta on both axes, unless a drag past MinDragDelta already
		// counts as a swipe in OnEndDrag.
		if (dx < DragEndDelta && dy < DragEndDelta && (!eventData.dragging || (Mathf.Abs(_startPosition.x - eventData.position.x) <= MinDragDelta && Mathf.Abs(_startPosition.y - eventData.position.y) <= MinDragDelta)))
		{
			if (TouchEvents != null)
			{
				TouchEvents(TouchInputType.Touch);
			}
		}
	}
}
