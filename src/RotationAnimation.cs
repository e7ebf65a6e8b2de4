/*
 * Continuous rotation loop. On enable the object is set to StartRotation, then rotated by
 * Roatation degrees over Duartion, and this repeats forever. Disabling kills the tween.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 動きをループさせるアニメーションクラス.
/// </summary>
public class RotationAnimation : MonoBehaviour
{
    public Vector3 StartRotation;

    public float Duartion;

    public Vector3 Roatation;

    public Ease Ease;
    public bool IsIndependentUpdate;
    private Tween _tween;

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected void OnEnable ()
    {
        if(_tween != null) {
            _tween.Kill ();
        }

        transform.localRotation = Quaternion.Euler (StartRotation);

        // SetRelative makes Roatation an offset added to the start angle, not an absolute target,
        // so (0,0,360) spins one full turn per loop. OnStart resets the pose when the tween
        // begins.
        _tween = transform.DOLocalRotate (Roatation, Duartion).SetEase (Ease).SetRelative ().SetUpdate (IsIndependentUpdate).OnStart (() => {
            transform.localRotation = Quaternion.Euler (StartRotation);
        }).SetLoops (-1);
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected void OnDisable ()
    {
        if(_tween != null) {
            _tween.Kill ();
        }
    }
}
