/*
 * Shows health on two sliders: the main one for base HP and a second one for HP plus any bonus.
 * `Initialize` sets both without effects. `Set` updates them and, when the shown total falls by
 * more than `AnimationLimit`, calls `Decrease`. `Decrease` plays the warning screen once, shakes
 * the bar, and spawns a half-transparent copy of the fill that drains to the new value, fades, and
 * is then destroyed.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class HpProgress : MonoBehaviour
{
    public WarningScreen WarningScreen;
    public Slider HpSlider;
    public Slider SubHpSlider;
    public GameObject FillTemplate;
    public float AnimationLimit;
    private TweenerCore<float, float, FloatOptions> _tween;

    public float Hp
    {
        get
        {
            return HpSlider.value;
        }
    }

    public void Initialize(float hp, float addHp)
    {
        HpSlider.value = hp;
        // The sub slider holds hp plus the bonus, or 0 when there is no bonus, so that with no
        // bonus it never shows past the main fill.
        SubHpSlider.value = addHp > 0.0f ? hp + addHp : 0.0f;
    }

    public void Set(float hp, float addHp)
    {
        // The old shown total is the larger of the two sliders. For example, with 0.8 shown, new
        // hp 0.5 and no bonus, diffValue is -0.3.
        float shownHp = SubHpSlider.value > HpSlider.value ? SubHpSlider.value : HpSlider.value;
        float diffValue = hp + addHp - shownHp;
        HpSlider.value = hp;
        SubHpSlider.value = addHp > 0.0f ? hp + addHp : 0.0f;
        // Only drops larger than `AnimationLimit` are animated; gains and small changes just jump
        // to the new value.
        if (Mathf.Abs(diffValue) <= (double)AnimationLimit || diffValue >= 0.0f)
            return;
        Decrease(diffValue, shownHp);
    }

    public void Decrease(float diffValue, float sliderValue)
    {
        WarningScreen.Play(1);
        ShortcutExtensions.DOShakePosition(base.gameObject.transform, 0.6f, 6f, 16, 90f, false, true);
        // The copy starts at the old total (0.8 in the example) and drains to 0.5 over 2 s. Its
        // alpha fades to 0 over 0.6 s after a 0.8 s delay, and the copy is destroyed when the
        // drain completes.
        GameObject go = Object.Instantiate(FillTemplate, base.gameObject.transform);
        go.SetActive(true);
        Image image = go.GetComponentInChildren<Image>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0.5f);
        image.fillAmount = sliderValue;
        TweenSettingsExtensions.SetEase<Tweener>(TweenSettingsExtensions.SetUpdate<Tweener>(TweenSettingsExtensions.SetDelay<Tweener>(DOTween.ToAlpha(() =>
        {
            return image.color;
        }, (Color p) =>
        {
            image.color = p;
        }, 0.0f, 0.6f), 0.8f), UpdateType.Fixed), Ease.OutQuart);
        TweenSettingsExtensions.OnComplete<TweenerCore<float, float, FloatOptions>>(TweenSettingsExtensions.SetUpdate<TweenerCore<float, float, FloatOptions>>(TweenSettingsExtensions.SetEase<TweenerCore<float, float, FloatOptions>>(DOTween.To(() =>
        {
            return (float)image.fillAmount;
        }, (float p) =>
        {
            image.fillAmount = p;
        }, sliderValue + diffValue, 2f), Ease.OutQuart), UpdateType.Fixed), () =>
        {
            Object.DestroyImmediate(go);
        });
    }
}
