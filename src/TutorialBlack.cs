/*
 * Darkens the screen with four panels laid around a rectangular hole, so only the area inside it
 * stays uncovered, and fades or blinks that darkness through the shared CanvasGroup alpha. Awake
 * reads the canvas size that SetRect needs to size the panels, so it must run before any show
 * call. The show and hide coroutines first kill earlier tweens with CheckTween. They then tween
 * alpha and, in ProcessShow, also the hole itself, shrinking it from a large square down to the
 * target rect. Every tween uses SetUpdate(true), so it keeps running while Time.timeScale is zero.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialBlack : MonoBehaviour
{
    public RectTransform Top;
    public RectTransform Left;
    public RectTransform Bottom;
    public RectTransform Right;
    public RectTransform Center;
    /// <summary>
    /// Rebuilt in Awake from the four panels in Top, Left, Bottom, Right order. CenterImage is kept
    /// apart, so SetColor never tints the hole.
    /// </summary>
    public Image[] Images;
    public Image CenterImage;
    public Camera WorldCamera;
    public Canvas Canvas;
    public CanvasGroup CanvasGroup;
    public const float AnimationTime = 0.6f;
    public const float AnimationTargetAlpha = 0.74f;
    public const float AnimationTargetEndAlpha = 0.2f;

    Rect _currentRect;

    Tween _blinkTween;

    public float Width = 720;
    public float WidthHalf = 360;
    public float Height = 1280;
    public float HeightHalf = 640;
    public Vector2 StartSize = new Vector2(1280, 1280);

    /// <summary>
    /// Slot 0 holds the alpha tween and slot 1 the rect tween. CheckTween kills both, so a new show
    /// or hide does not fight a running one over alpha.
    /// </summary>
    Tween[] _animationTweens = new Tween[2];

    protected void Awake()
    {
        Images = new Image[4];
        Images[0] = Top.GetComponent<Image>();
        Images[1] = Left.GetComponent<Image>();
        Images[2] = Bottom.GetComponent<Image>();
        Images[3] = Right.GetComponent<Image>();
        CenterImage = Center.GetComponent<Image>();
        var canvasRectTransfrom = (RectTransform)Canvas.transform;
        var canvasSize = canvasRectTransfrom.sizeDelta;
        Width = canvasSize.x;
        WidthHalf = canvasSize.x * 0.5f;
        Height = canvasSize.y;
        HeightHalf = canvasSize.y * 0.5f;
        // A square of the larger canvas side, e.g. 1280x1280 for a 720x1280 canvas, so the hole
        // starts no smaller than either canvas side.
        var startLength = Mathf.Max(Width, Height);
        StartSize = new Vector2(startLength, startLength);
    }

    /// <summary>
    /// When true, the four panels catch raycasts and the hole's image does not, so touches inside
    /// the hole are not taken by this overlay. When false, this is swapped.
    /// </summary>
    public void SetClickableCenter(bool isClickable)
    {
        foreach (var image in Images)
        {
            image.raycastTarget = isClickable;
        }
        CenterImage.raycastTarget = !isClickable;
    }

    public IEnumerator ProcessShow(Rect rect)
    {
        gameObject.SetActive(true);
        SetColor(Color.black);
        Center.gameObject.SetActive(true);
        // The rect tween starts at the target position with StartSize and shrinks to rect while
        // alpha rises to AnimationTargetAlpha. Only the rect tween is awaited; both last
        // AnimationTime.
        yield return StartCoroutine(ProcessSetRect(rect, StartSize));
    }

    public void ShowBlack()
    {
        gameObject.SetActive(true);
        SetRect(Rect.zero);
        SetColor(Color.black);
        Center.gameObject.SetActive(false);
        CanvasGroup.alpha = AnimationTargetAlpha;
    }

    public IEnumerator ProcessShowBlack(float alpha = AnimationTargetAlpha)
    {
        CheckTween();
        gameObject.SetActive(true);
        SetColor(Color.black);
        Center.gameObject.SetActive(false);
        // Reset to fully clear so this fade always starts from 0. ProcessShowContinueBlack instead
        // fades from whatever alpha is current.
        CanvasGroup.alpha = 0;
        SetRect(Rect.zero);
        _animationTweens[0] = DOTween.To(() => { return CanvasGroup.alpha; }, (p) =>
        {
            CanvasGroup.alpha = p;
        }, alpha, AnimationTime).SetUpdate(true);
        yield return _animationTweens[0].WaitForCompletion();
    }

    public IEnumerator ProcessShowContinueBlack(float alpha = AnimationTargetAlpha)
    {
        CheckTween();
        gameObject.SetActive(true);
        SetRect(Rect.zero);
        SetColor(Color.black);
        Center.gameObject.SetActive(false);
        _animationTweens[0] = DOTween.To(() => { return CanvasGroup.alpha; }, (p) =>
        {
            CanvasGroup.alpha = p;
        }, alpha, AnimationTime).SetUpdate(true);
        yield return _animationTweens[0].WaitForCompletion();
    }

    public void ShowSolidBlink(Color color)
    {
        gameObject.SetActive(true);
        SetColor(color);
        Center.gameObject.SetActive(false);
        CanvasGroup.alpha = AnimationTargetEndAlpha;
        SetRect(Rect.zero);
        // Loops forever: alpha rises to 0.74 over 0.3 s, then falls back to 0.2 over 0.3 s.
        // Because it is kept outside _animationTweens, CheckTween leaves it running and only
        // StopSolidBlink ends it.
        _blinkTween = DOTween.Sequence()
            .Append(DOTween.To(() =>
            {
                return CanvasGroup.alpha;
            }, (p) =>
            {
                CanvasGroup.alpha = p;
            }, AnimationTargetAlpha, 0.3f).SetUpdate(true))
            .Append(DOTween.To(() =>
            {
                return CanvasGroup.alpha;
            }, (p) =>
            {
                CanvasGroup.alpha = p;
            }, AnimationTargetEndAlpha, 0.3f).SetUpdate(true)).SetUpdate(true).SetLoops(-1);
    }

    public void StopSolidBlink()
    {
        if (_blinkTween != null && _blinkTween.IsPlaying())
        {
            _blinkTween.Kill();
        }
    }

    public IEnumerator ProcessHide()
    {
        CheckTween();
        _animationTweens[0] = DOTween.To(() => { return CanvasGroup.alpha; }, (p) =>
        {
            CanvasGroup.alpha = p;
        }, 0, AnimationTime).SetUpdate(true);
        // Only alpha reaches 0; the object stays active and the panels and hole keep their layout.
        yield return _animationTweens[0].WaitForCompletion();
    }

    IEnumerator ProcessSetRect(Rect rect, Vector2 startSize)
    {
        CheckTween();
        // Places the hole at the target position with StartSize, so the tween below changes only
        // its size.
        _currentRect = new Rect(rect.position, startSize);
        _animationTweens[0] = DOTween.To(() => { return CanvasGroup.alpha; }, (p) =>
        {
            CanvasGroup.alpha = p;
        }, AnimationTargetAlpha, AnimationTime).SetUpdate(true);
        _animationTweens[1] = DOTween.To(() => { return _currentRect; }, SetRect, rect, AnimationTime).SetUpdate(true);
        yield return _animationTweens[1].WaitForCompletion();
    }

    /// <summary>
    /// The sizes treat rect.x and rect.y as the hole's centre offset from the canvas centre, and
    /// they tile the canvas. For a 720x1280 canvas and a 200x100 hole at (0,100), Top is 490 high
    /// and Bottom 690, which with 100 sums to 1280. Left and Right are 260 wide each, which with
    /// 200 sums to 720.
    /// </summary>
    void SetRect(Rect rect)
    {
        Center.anchoredPosition = new Vector2(rect.x, rect.y);
        Center.sizeDelta = new Vector2(rect.width, rect.height);
        Top.anchoredPosition = new Vector2(rect.x, 0);
        Top.sizeDelta = new Vector2(rect.width, HeightHalf - rect.height * 0.5f - rect.y);
        Bottom.anchoredPosition = new Vector2(rect.x, 0);
        Bottom.sizeDelta = new Vector2(rect.width, HeightHalf - rect.height * 0.5f + rect.y);
        Left.anchoredPosition = new Vector2(0, 0);
        Left.sizeDelta = new Vector2(WidthHalf - rect.width * 0.5f + rect.x, Height);
        Right.anchoredPosition = new Vector2(0, 0);
        Right.sizeDelta = new Vector2(WidthHalf - rect.width * 0.5f - rect.x, Height);
        // Stored so the next rect tween's getter starts from the shape last drawn.
        _currentRect = rect;
    }

    void SetColor(Color color)
    {
        foreach (var image in Images)
        {
            image.color = color;
        }
    }

    void CheckTween()
    {
        foreach (var tween in _animationTweens)
        {
            if (tween != null)
            {
                tween.Kill();
            }
        }
    }
}
