/*
 * Endless DOTween rotation ping-pong. On enable the object snaps to EndRotation, rotates to
 * StartRotation over StartEndTime, returns over EndStartTime, and repeats forever. Disabling kills
 * the sequence, and IsIndependentUpdate selects unscaled time.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 動きをループさせるアニメーションクラス.
/// </summary>
public class RotationLoopAnimation : MonoBehaviour
{
    public Vector3 StartRotation;
    public Ease StartEndEase;
    public float StartEndTime;

    public Vector3 EndRotation;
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
        // Starting at EndRotation matches the pose each loop ends on, so later loops begin without
        // a jump.
        transform.localRotation = Quaternion.Euler (EndRotation);

        _sequence = DOTween.Sequence ().Append (transform.DOLocalRotate (StartRotation, StartEndTime).SetEase (StartEndEase).SetUpdate (IsIndependentUpdate)).Append (transform.DOLocalRotate (EndRotation, EndStartTime).SetEase (EndStartEase).SetUpdate (IsIndependentUpdate)).SetUpdate (IsIndependentUpdate).SetLoops (-1);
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
