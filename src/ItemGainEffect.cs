/*
 * Shows a short floating caption when an item is picked up. `Show` picks a localized text and a
 * colour by item type, resets the text's position and the group's alpha, and kills any effect
 * still running so that rapid pickups restart cleanly. The text rises 100 units over 2 s while a
 * sequence fades the group in, holds it, fades it out, and then hides the text.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class ItemGainEffect : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public Text Text;
    private Sequence _tweenSequence;
    private Tween _moveTween;
    /// <summary>
    /// Entries are in the same order as the enum values Heart, Dash, Magnetic and Resurrection;
    /// `GetGainTextColor` maps each type to its index.
    /// </summary>
    private static readonly Color[] GainTextColors = new Color[4]
    {
        new Color(1f, 94f / 255f, 94f / 255f),
        new Color(111f / 255f, 158f / 255f, 251f / 255f),
        new Color(1f, 201f / 255f, 60f / 255f),
        new Color(1f, 232f / 255f, 75f / 255f)
    };

    public void Show(Type type)
    {
        Text.gameObject.SetActive(true);
        Text.text = GetGainText(type);
        Text.color = GetGainTextColor(type);
        // Alpha and height are reset before the tweens start, so that a restart begins from hidden
        // and at rest rather than from the last frame.
        CanvasGroup.alpha = 0.0f;
        TransformExtensions.SetLocalPositionY(Text.transform, 0.0f);
        if (_tweenSequence != null && TweenExtensions.IsActive(_tweenSequence))
            TweenExtensions.Kill(_tweenSequence, false);
        if (_moveTween != null && TweenExtensions.IsActive(_moveTween))
            TweenExtensions.Kill(_moveTween, false);
        _moveTween = ShortcutExtensions.DOLocalMoveY(Text.transform, 100f, 2f, false);
        // The timing is a 0.6 s fade-in, a 1 s hold and a 0.45 s fade-out, 2.05 s in all, slightly
        // longer than the 2 s rise. The text object is deactivated when the fade-out ends.
        _tweenSequence = TweenSettingsExtensions.Append(TweenSettingsExtensions.AppendInterval(TweenSettingsExtensions.Append(DOTween.Sequence(), DOTween.To(() =>
        {
            return CanvasGroup.alpha;
        }, (float p) =>
        {
            CanvasGroup.alpha = p;
        }, 1f, 0.6f)), 1f), TweenSettingsExtensions.OnComplete<TweenerCore<float, float, FloatOptions>>(DOTween.To(() =>
        {
            return CanvasGroup.alpha;
        }, (float p) =>
        {
            CanvasGroup.alpha = p;
        }, 0.0f, 0.45f), () =>
        {
            Text.gameObject.SetActive(false);
        }));
    }

    private static string GetGainText(Type type)
    {
        switch (type)
        {
            case Type.Heart:
                return GameStringManager.GetString(GameStringEnum.str_IncreaseHP);
            case Type.Dash:
                return GameStringManager.GetString(GameStringEnum.str_ActivateAutoJump);
            case Type.Magnetic:
                return GameStringManager.GetString(GameStringEnum.str_ActivateMagnetEffect);
            case Type.Resurrection:
                return GameStringManager.GetString(GameStringEnum.str_Revive);
            // An unlisted type gives empty text; its colour falls back to white.
            default:
                return string.Empty;
        }
    }

    private static Color GetGainTextColor(Type type)
    {
        switch (type)
        {
            case Type.Heart:
                return GainTextColors[0];
            case Type.Dash:
                return GainTextColors[1];
            case Type.Magnetic:
                return GainTextColors[2];
            case Type.Resurrection:
                return GainTextColors[3];
            default:
                return Color.white;
        }
    }

    public enum Type
    {
        Heart,
        Dash,
        Magnetic,
        Resurrection,
    }
}
