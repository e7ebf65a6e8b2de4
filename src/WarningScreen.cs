/*
 * Pulses a full-screen overlay by ramping a canvas group's alpha up and down on fixed update.
 * `Play` starts a run with a set number of pulses, or loops until `Stop`. The object deactivates
 * itself when a run ends.
 */
using UnityEngine;

public class WarningScreen : MonoBehaviour
{
    public CanvasGroup Canvas;
    public float MinAlpha;
    public float MaxAlpha;
    public float Duration;
    private bool _type;
    private bool _stop;
    private int _count;

    /// <summary>
    /// Turns false as soon as `Stop` is called, even while the last fade-out is still running.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            return base.gameObject.activeSelf && !_stop;
        }
    }

    public void Play(int count = -1)
    {
        Canvas.alpha = 0.0f;
        _type = true;
        _stop = false;
        _count = count;
        base.gameObject.SetActive(true);
    }

    public void Stop()
    {
        _stop = true;
        _type = false;
    }

    private void End()
    {
        base.gameObject.SetActive(false);
    }

    protected void FixedUpdate()
    {
        if (!(Canvas != null))
            return;
        if (_type)
        {
            // The rise per step is fixedDeltaTime divided by `Duration`, times `MaxAlpha`. For
            // example 0.02 / 0.5 × 1 = 0.04, which reaches 1 after 25 steps. The switch happens at
            // alpha 1, not at `MaxAlpha`.
            Canvas.alpha += (Time.fixedDeltaTime / Duration) * MaxAlpha;
            if ((double)Canvas.alpha < 1.0)
                return;
            _type = !_type;
        }
        else
        {
            Canvas.alpha -= (Time.fixedDeltaTime / Duration) * (MaxAlpha - MinAlpha);
            if ((double)Canvas.alpha > 0.0)
                return;
            _type = !_type;
            // Pulse count rules: 1 ends after this pulse, more than 1 counts down, and 0 or
            // negative loops. `Stop` ends at the next zero alpha.
            if (_stop || _count == 1)
                End();
            else
            {
                if (_count <= 1)
                    return;
                --_count;
            }
        }
    }
}
