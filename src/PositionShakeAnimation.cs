/*
 * Endless position shake. On enable the object is reset to the local position StartPosition, then
 * DOShakePosition loops with the given duration, per-axis strength, vibrato and randomness.
 * Disabling kills the tween.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 動きをループさせるアニメーションクラス.
/// </summary>
public class PositionShakeAnimation : MonoBehaviour
{
    public Vector3 StartPosition;

    public float Duartion;

    public Vector3 Strength;
    public int Vibrato;
    public float Randomness;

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

        transform.localPosition = StartPosition;

        // The two false arguments turn off integer snapping and fade-out, so every cycle shakes at
        // full strength to its end.
        _tween = transform.DOShakePosition (Duartion, Strength, Vibrato, Randomness, false, false).SetEase (Ease).SetUpdate (IsIndependentUpdate).SetLoops (-1);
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
