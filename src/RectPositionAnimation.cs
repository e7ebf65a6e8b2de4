/*
 * UI counterpart of a position ping-pong. The sequence tweens RectTransform.anchoredPosition from
 * EndPosition to StartPosition and back, repeating forever. It is rebuilt on each enable and
 * killed on disable, with IsIndependentUpdate choosing unscaled time.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 動きをループさせるアニメーションクラス.
/// </summary>
public class RectPositionAnimation : MonoBehaviour
{
    public Vector2 StartPosition;
    public Ease StartEndEase;
    public float StartEndTime;

    public Vector2 EndPosition;
    public Ease EndStartEase;
    public float EndStartTime;

    public bool IsIndependentUpdate;
    private Sequence _sequence;
    private RectTransform _rtf;

    protected void Awake ()
    {
        // Cached once here for the getter and setter lambdas in OnEnable. The object must carry a
        // RectTransform.
        _rtf = GetComponent<RectTransform> ();
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected void OnEnable ()
    {
        if(_sequence != null) {
            _sequence.Kill ();
        }

        // Snapping to EndPosition makes the first leg start from the same point that every later
        // loop returns to.
        _rtf.anchoredPosition = EndPosition;

        // DOTween.To with a getter and setter lets the generic tweener drive anchoredPosition.
        // Each leg reads the current position and writes interpolated values back.
        _sequence = DOTween.Sequence ().Append (DOTween.To (() => {
            return _rtf.anchoredPosition;
        }, (Vector2 p) => {
            _rtf.anchoredPosition = p;
        }, StartPosition, StartEndTime).SetEase (StartEndEase).SetUpdate (IsIndependentUpdate)).Append (DOTween.To (() => {
            return _rtf.anchoredPosition;
        }, (Vector2 p) => {
            _rtf.anchoredPosition = p;
        }, EndPosition, EndStartTime).SetEase (EndStartEase).SetUpdate (IsIndependentUpdate)).SetUpdate (IsIndependentUpdate).SetLoops (-1);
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
