/*
 * Makes every image in Images pulse white from transparent to opaque and back, each half taking
 * Time seconds of unscaled time, for as long as the object is enabled. Disabling kills the loop,
 * and each enable restarts it from transparent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

class TutorialBlackCenter : MonoBehaviour
{
    public Image[] Images;
    public float Time;
    Sequence _sequence;
    Color _currentColor;

    protected void Awake()
    {
        SetColor(Color.white);
    }

    protected void OnEnable()
    {
        SetColor(new Color(1, 1, 1, 0));
        _sequence = DOTween.Sequence()
            .Append(DOTween.ToAlpha(() => { return _currentColor; }, SetColor, 1f, Time).SetUpdate(true))
            .Append(DOTween.ToAlpha(() => { return _currentColor; }, SetColor, 0, Time).SetUpdate(true))
            .SetUpdate(true).SetLoops(-1);
    }

    protected void OnDisable()
    {
        if (_sequence != null)
        {
            _sequence.Kill();
        }
    }

    void SetColor(Color color)
    {
        _currentColor = color;
        foreach (var image in Images)
        {
            image.color = _currentColor;
        }
    }
}
