/*
 * Shows one of two images for a pressed or released finger, and can switch between them every
 * ChangeTime seconds of unscaled time until stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFingerObject : MonoBehaviour
{
    public bool IsPressed { get; private set; }
    public bool IsPlaying { get; private set; }
    public Image PressImage;
    public Image ReleaseImage;
    public float ChangeTime;
    float _nextChangeTime;

    public void Play()
    {
        StartCoroutine(ProcessPlay());
    }

    IEnumerator ProcessPlay()
    {
        _nextChangeTime = Time.unscaledTime + ChangeTime;
        IsPlaying = true;
        while (IsPlaying)
        {
            if (Time.unscaledTime >= _nextChangeTime)
            {
                Set(!IsPressed);
                // Adding to the scheduled time rather than the current time keeps the cadence even
                // when a frame arrives late.
                _nextChangeTime += ChangeTime;
            }
            yield return null;
        }
    }

    public void SetPress()
    {
        // Stopping first ends any running toggle loop, so it cannot flip this explicit press back.
        Stop();
        Set(true);
    }

    public void SetRelease()
    {
        Stop();
        Set(false);
    }

    public void Set(bool isPressed)
    {
        IsPressed = isPressed;
        PressImage.gameObject.SetActive(isPressed);
        ReleaseImage.gameObject.SetActive(!isPressed);
    }

    public void Stop()
    {
        // The loop sees the flag on its next frame and exits.
        IsPlaying = false;
    }
}
