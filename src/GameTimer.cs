/*
 * Countdown measured in Time.fixedTime: Start sets the start and target times, the other methods
 * move only the target, and IsCompleted checks whether the target has been reached.
 */
using UnityEngine;

public class GameTimer 
{
	/// <summary>
	/// Without a Start call, TargetTime is 0, so RemainingTime is never positive and the timer
	/// reads as completed.
	/// </summary>
	public GameTimer()
    {
    }

    public GameTimer(float time)
    {
        Start(time);
    }

    public GameController Controller { get; private set; }

	public float StartTime { get; private set; }
	public float TargetTime { get; private set; }
	public float ActiveTime { get; private set; }

	public float RemainingTime
	{
		get { return TargetTime - Time.fixedTime; }
	}

	public float ElapsedTime
	{
		get { return Time.fixedTime - StartTime; }
	}

	public void Start(float time)
	{
		ActiveTime = time;
        StartTime = Time.fixedTime;
		TargetTime = Time.fixedTime + ActiveTime;
	}

	/// <summary>
	/// For example, Start(3) at fixed time 10 gives a target of 13; Increase(2) moves it to 15,
	/// while ActiveTime stays 3.
	/// </summary>
	public void Increase(float time)
	{
		TargetTime += time;
	}

	public void Decrease(float time)
	{
		TargetTime -= time;
	}

	public void ForceComplete()
	{
		TargetTime = Time.fixedTime;
	}

	public bool IsCompleted()
	{
		return RemainingTime <= 0.0f;
	}
}
