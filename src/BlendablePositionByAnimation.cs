/*
 * Loops the transform back and forth with DOTween while the component is enabled. On enable it
 * builds an endless sequence of two blendable local moves, each with its own ease and duration. On
 * disable it rewinds and kills that sequence.
 */
using DG.Tweening;
using UnityEngine;

public class BlendablePositionByAnimation : MonoBehaviour
{
    /// <summary>
    /// Relative offset for the first move, not a target point. EndPosition is also an offset, so it
    /// must undo this for the object to come back: StartPosition (0,1,0) with EndPosition (0,-1,0)
    /// bobs up one unit and back.
    /// </summary>
    public Vector3 StartPosition;
    public Ease StartEndEase;
    public float StartEndTime;
    public Vector3 EndPosition;
    public Ease EndStartEase;
    public float EndStartTime;
    public bool IsIndependentUpdate = false;

    Sequence _sequence;

    protected void OnEnable()
    {
        // Killing any earlier sequence keeps two looping sequences from moving the same transform
        // at once.
        if (_sequence != null)
            _sequence.Kill();

        _sequence = DOTween.Sequence()
            .Append(transform.DOBlendableLocalMoveBy(StartPosition, StartEndTime).SetEase(StartEndEase).SetUpdate(IsIndependentUpdate))
            .Append(transform.DOBlendableLocalMoveBy(EndPosition, EndStartTime).SetEase(EndStartEase).SetUpdate(IsIndependentUpdate))
            .SetUpdate(IsIndependentUpdate)
            .SetLoops(-1);
    }

    protected void OnDisable()
    {
        if (_sequence != null)
        {
            // Rewinding before the kill puts the transform back where the sequence began, so each
            // enable starts from the same spot.
            _sequence.Rewind();
            _sequence.Kill();
        }
    }
}
