/*
 * Endless uniform-scale ping-pong. On enable the object starts at EndScale, scales to StartScale
 * over StartEndTime, returns over EndStartTime, and repeats forever. Disabling kills the sequence,
 * and IsIndependentUpdate selects unscaled time.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 動きをループさせるアニメーションクラス.
/// </summary>
public class ScaleAnimation : MonoBehaviour
{
    public float StartScale;
    public Ease StartEndEase;
    public float StartEndTime;

    public float EndScale;
    public Ease EndStartEase;
    public float EndStartTime;

    public bool IsIndependentUpdate;
    private Sequence _sequence;

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected void OnEnable ()
    {
        if(_sequence != null) {
            _sequence.Kill ();
        }
        // The loop starts from EndScale, the value each cycle returns to, so there is no jump
        // between loops.
        transform.SetLocalScale (EndScale);

        _sequence = DOTween.Sequence ().Append (transform.DOScale (StartScale, StartEndTime).SetEase (StartEndEase).SetUpdate (IsIndependentUpdate)).Append (transform.DOScale (EndScale, EndStartTime).SetEase (EndStartEase).SetUpdate (IsIndependentUpdate)).SetUpdate (IsIndependentUpdate).SetLoops (-1);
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
