/*
 * Endless rotation shake. On enable the object is set to StartRotation, with an optional random Z,
 * then DOShakeRotation loops with the given duration, per-axis strength, vibrato and randomness.
 * Disabling kills the tween.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 動きをループさせるアニメーションクラス.
/// </summary>
public class RotationShakeAnimation : MonoBehaviour
{
    public bool IsRandomStartZ;
    public Vector3 StartRotation;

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

        if(IsRandomStartZ) {
            // Overwrites the serialized StartRotation.z on every enable. The integer Random.Range
            // excludes 360, so the angle is 0 to 359.
            StartRotation.z = Random.Range (0, 360);
        }
        transform.localRotation = Quaternion.Euler (StartRotation);

        _tween = transform.DOShakeRotation (Duartion, Strength, Vibrato, Randomness, false).SetEase (Ease).SetUpdate (IsIndependentUpdate).SetLoops (-1);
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
