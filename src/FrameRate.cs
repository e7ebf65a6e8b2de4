using UnityEngine;

public class FrameRate
{
    public float updateInterval = 0.5f;

    private float _accum; // FPS accumulated over the interval
    private int _frames; // Frames drawn over the interval
    private float _timeleft; // Left time for current interval
    private int _frameCount;
    private float _totalFrame;

    // Current FPS, acquired by counting the number of frames per second.
    public float CurrentFps { get; private set; }

    public float MinFps { get; private set; }
    public float AverageFps { get; private set; }

    public void Start()
    {
        _timeleft = updateInterval;
        // A high starting value, so the first frame's rate becomes the minimum.
        MinFps = 999f;
    }

    // Update FPS every frame

    public void Update()
    {
        _timeleft -= Time.deltaTime;
        // Dividing by the unscaled frame time keeps the rate valid while paused, when timeScale
        // and deltaTime are both 0. For example an unscaledDeltaTime of 0.02 gives 50.
        var lastFps = 1f / Time.unscaledDeltaTime;

        _accum += lastFps;
        ++_frames;

        _totalFrame += lastFps;
        ++_frameCount;
        // The average covers every frame since the object was created, not just the current
        // interval.
        AverageFps = _totalFrame / _frameCount;

        if (MinFps > lastFps) MinFps = lastFps;

        // Time.timeScale is the speed of time relative to the clock

        // Interval ended - start new interval
        if (_timeleft <= 0.0)
        {
            // The mean of the per-frame rates, recomputed each time about 0.5 seconds have passed.
            CurrentFps = _accum / _frames;
            _timeleft = updateInterval;
            _accum = 0.0f;
            _frames = 0;
        }
    }
}
