using System;
using UnityEngine;

public static class CoroutineUtils
{
    /// <summary>
    /// Yields until the next fixed update.
    /// </summary>
    public static readonly WaitForFixedUpdate Fixed = new WaitForFixedUpdate();
}

/// <summary>
/// Waits seconds of fixed (scaled) game time, so a paused game (timeScale 0) keeps waiting.
/// </summary>
public class WaitForFixedSeconds : CustomYieldInstruction
{
    private readonly float _endTime;

    public WaitForFixedSeconds(float seconds)
    {
        _endTime = Time.fixedTime + seconds;
    }

    public override bool keepWaiting
    {
        get { return Time.fixedTime < _endTime; }
    }
}

/// <summary>
/// Waits seconds of unscaled time, so it also ends while the game is paused.
/// </summary>
public class WaitForUnscaledSeconds : CustomYieldInstruction
{
    private readonly float _endTime;

    public WaitForUnscaledSeconds(float seconds)
    {
        _endTime = Time.unscaledTime + seconds;
    }

    public override bool keepWaiting
    {
        get { return Time.unscaledTime < _endTime; }
    }
}

/// <summary>
/// Plays an animator state and waits until it has played through once, or until whilePlaying (when
/// given) turns false.
/// </summary>
public class WaitForAnimationPlay : CustomYieldInstruction
{
    private readonly Animator _animator;
    private readonly string _stateName;
    private readonly Func<bool> _whilePlaying;

    public WaitForAnimationPlay(Animator animator, string stateName, Func<bool> whilePlaying = null)
    {
        _animator = animator;
        _stateName = stateName;
        _whilePlaying = whilePlaying;
        _animator.Play(stateName, -1, 0f);
    }

    public override bool keepWaiting
    {
        get
        {
            if (_animator == null || !_animator.gameObject.activeInHierarchy)
                return false;
            if (_whilePlaying != null && !_whilePlaying())
                return false;
            var state = _animator.GetCurrentAnimatorStateInfo(0);
            return state.IsName(_stateName) && state.normalizedTime < 1f;
        }
    }
}
