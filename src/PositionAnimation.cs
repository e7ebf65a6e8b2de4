/*
 * Endless DOTween position ping-pong. On enable the object snaps to EndPosition, moves to
 * StartPosition over StartEndTime, returns over EndStartTime, and repeats forever. Disabling kills
 * the sequence. IsIndependentUpdate selects unscaled time, so the motion continues while timeScale
 * is zero.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 動きをループさせるアニメーションクラス.
/// </summary>
public class PositionAnimation : MonoBehaviour
{
    public Vector3 StartPosition;
    public Ease StartEndEase;
    public float StartEndTime;

    public Vector3 EndPosition;
    public Ease EndStartEase;
    public float EndStartTime;

    public bool IsIndependentUpdate;
    private Sequence _sequence;

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected void OnEnable ()
    {
        // Killing the old sequence first stops repeated enables from stacking two loops on one
        // transform.
        if(_sequence != null) {
            _sequence.Kill ();
        }
        transform.localPosition = EndPosition;

        _sequence = DOTween.Sequence ().Append (transform.DOLocalMove (StartPosition, StartEndTime).SetEase (StartEndEase).SetUpdate (IsIndependentUpdate)).Append (transform.DOLocalMove (EndPosition, EndStartTime).SetEase (EndStartEase).SetUpdate (IsIndependentUpdate)).SetUpdate (IsIndependentUpdate).SetLoops (-1);
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected void OnDisable ()
    {
        if(_sequence != null) {
            _sequence.Kill ();
        }
    }
}
