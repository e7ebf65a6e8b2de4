/*
 * Tweens this object's scale to DownScale when a pointer presses it and to UpScale when it is
 * released, each with its own duration and ease.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ButtonScaleAnimationBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Vector3 DownScale;
	public float   DownDuration;
	public Ease    DownEase;

	public Vector3 UpScale;
	public float   UpDuration;
	public Ease    UpEase;

	public void OnPointerDown(PointerEventData eventData)
	{
		transform.DOScale(DownScale, DownDuration).SetEase(DownEase);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		transform.DOScale(UpScale, UpDuration).SetEase(UpEase);
	}
}
