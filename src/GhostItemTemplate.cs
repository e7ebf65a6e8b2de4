/*
 * Shows one entry in a list of racers: a face sprite, a frame and a label with the distance gap to
 * the player. One `Set` overload builds the player's own "ME" entry and the other binds a
 * `GhostCharacter`. `SetDistance` eases a private distance value with a DOTween tween on fixed
 * update, and `FixedUpdate` copies that value into `DistanceDiff`, which rewrites the label only
 * when the gap changes. `SetLower` and `SetHigher` record which side of the player the ghost is on
 * and fade the label to a matching colour.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class GhostItemTemplate : MonoBehaviour
{
    public Image FaceImage;
    public Image FrameImage;
    public Text DistanceLabel;
    public RectTransform RectTransform;
    /// <summary>
    /// The ghost distance as the tween from `SetDistance(int, float)` eases it; `FixedUpdate`
    /// copies it into `DistanceDiff` on every fixed step.
    /// </summary>
    private int _easingDistance;
    private int _playerDistance;
    private Tween _distanceTween;
    private Tween _distanceAlphaTween;
    private Tween _distanceColorTween;
    /// <summary>
    /// The last gap written to the label, kept so the text is rebuilt only when the gap changes.
    /// </summary>
    private int _distanceDiff;

    public GhostCharacter GhostCharacter { get; private set; }

    public bool? IsHigher { get; private set; }

    public int Distance { get; private set; }

    /// <summary>
    /// Reading gives `Distance` minus the player's distance. Writing stores the value as `Distance`
    /// and then recomputes the gap, so the setter's value is a distance and not a gap. The label
    /// shows the gap without its sign: `Distance` 300 with the player at 350 gives -50, which is
    /// shown as "50".
    /// </summary>
    public int DistanceDiff
    {
        get
        {
            return Distance - _playerDistance;
        }
        private set
        {
            Distance = value;
            if (_distanceDiff == DistanceDiff)
                return;
            _distanceDiff = DistanceDiff;
            if (DistanceDiff >= 0)
                DistanceLabel.text = DistanceDiff.ToString();
            else
                DistanceLabel.text = (-DistanceDiff).ToString();
        }
    }

    public int TargetDistance { get; private set; }

    public void Set(float width)
    {
        // The width is scaled by 1280 over the screen height, so a width of 200 on a screen 720
        // pixels high gives 355.6 units.
        RectTransform = (this).transform as RectTransform;
        Vector2 sizeDelta = RectTransform.sizeDelta;
        sizeDelta.x = width * (1280f / Screen.height);
        RectTransform.sizeDelta = sizeDelta;
        // -1 marks this entry as the player's own, with no ghost target.
        TargetDistance = -1;
        FaceImage.sprite = AssetBundleManager.LoadGameUi<Sprite>(string.Format("{0}_quest", Character.Table[(int)G.GameStartInfo.CharacterId].Filename));
        FrameImage.sprite = AssetBundleManager.LoadGameUi<Sprite>("ghost_view_box_2");
        DistanceLabel.text = "ME     ";
        DistanceLabel.color = new Color(0.1f, 0.1f, 0.1f);
    }

    public void Set(float width, GhostCharacter ghostCharacter)
    {
        RectTransform = (this).transform as RectTransform;
        Vector2 sizeDelta = RectTransform.sizeDelta;
        sizeDelta.x = width * (1280f / Screen.height);
        RectTransform.sizeDelta = sizeDelta;
        GhostCharacter = ghostCharacter;
        TargetDistance = GhostCharacter.TargetDistance;
        FaceImage.sprite = AssetBundleManager.LoadGameUi<Sprite>(string.Format("{0}_quest", Character.Table[GhostCharacter.Model.CharacterId].Filename));
        FrameImage.sprite = AssetBundleManager.LoadGameUi<Sprite>("ghost_view_box");
        DistanceLabel.text = "0";
    }

    public void SetLower()
    {
        IsHigher = false;
        SetDisplayState(new Color(1f, 0.4f, 0.4f), 1f);
    }

    public void SetHigher()
    {
        IsHigher = true;
        SetDisplayState(Color.white, 1f);
    }

    private void SetDisplayState(Color distanceColor, float distanceAlpha)
    {
        // The earlier colour and alpha tweens are killed first so that two tweens never write the
        // label colour at once. The colour eases over 0.5 s and the alpha over 0.2 s, both on
        // fixed update.
        if (_distanceColorTween != null)
            TweenExtensions.Kill(_distanceColorTween, false);
        _distanceColorTween = TweenSettingsExtensions.SetEase<TweenerCore<Color, Color, ColorOptions>>(TweenSettingsExtensions.SetUpdate<TweenerCore<Color, Color, ColorOptions>>(DOTween.To(() =>
        {
            return DistanceLabel.color;
        }, (Color p) =>
        {
            DistanceLabel.color = p;
        }, distanceColor, 0.5f), UpdateType.Fixed), Ease.OutQuart);
        if (_distanceAlphaTween != null)
            TweenExtensions.Kill(_distanceAlphaTween, false);
        _distanceAlphaTween = TweenSettingsExtensions.SetEase<Tweener>(TweenSettingsExtensions.SetUpdate<Tweener>(DOTween.ToAlpha(() =>
        {
            return DistanceLabel.color;
        }, (Color p) =>
        {
            DistanceLabel.color = p;
        }, distanceAlpha, 0.2f), UpdateType.Fixed), Ease.OutQuart);
    }

    /// <summary>
    /// Sets the value at once. A tween started by the other overload keeps writing
    /// `_easingDistance` until that tween ends.
    /// </summary>
    public void SetDistance(int distance)
    {
        _easingDistance = distance;
    }

    public void SetDistance(int distance, float time)
    {
        // A new eased move replaces any running one and starts from the current eased value, using
        // the ease curve from game settings.
        if (_distanceTween != null)
            TweenExtensions.Kill(_distanceTween, false);
        _distanceTween = TweenSettingsExtensions.SetEase<Tweener>(TweenSettingsExtensions.SetUpdate<Tweener>(DOTween.To(() =>
        {
            return _easingDistance;
        }, (int p) =>
        {
            _easingDistance = p;
        }, distance, time), UpdateType.Fixed), G.GameSettings.WallEaseY);
    }

    public void SetPlayerDistance(int distance)
    {
        _playerDistance = distance;
    }

    /// <summary>
    /// The label follows the eased value in steps of fixed update, not of frame rate.
    /// </summary>
    protected void FixedUpdate()
    {
        DistanceDiff = _easingDistance;
    }
}
