/*
 * Holds one timed status effect (Dash or Magnetic) with a duration, a strength value and a
 * GameTimer. It counts as active while that timer exists and does not report completion.
 * GameCharacter keeps the nested ActiveState flag beside each condition so it can notice when
 * Active() changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class CharacterCondition
{
    public enum Type
    {
        Dash,
        Magnetic,
    }

    public CharacterCondition(Type condition)
    {
        Timer = new GameTimer();
        Condition = condition;
    }

    public GameTimer Timer { get; private set; }

    public Type Condition { get; private set; }

    public float Duration { get; private set; }

    public float Value { get; private set; }

    public void Set(Type type, float duration, float value)
    {
        Condition = type;
        Duration = duration;
        Value = value;
        // Set starts a fresh timer of the given length, so time left from an earlier Set is
        // dropped rather than added.
        Timer = new GameTimer(duration);
    }

    public void Increase(float duration)
    {
        Duration += duration;
        Timer.Increase(duration);
    }

    public void Decrease(float duration)
    {
        Duration -= duration;
        Timer.Decrease(duration);
    }

    public void Disable()
    {
        Timer.ForceComplete();
    }

    public bool Active()
    {
        return Timer != null && !Timer.IsCompleted();
    }

    public class ActiveState
    {
        public bool Active;
        public ActiveState(bool active)
        {
            Active = active;
        }
    }
}
