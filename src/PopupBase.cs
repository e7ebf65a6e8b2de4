/*
 * Shared open and close motion for popups. Enabling the object shows the dimmed background, scales
 * the main panel up and plays the open sound; OnClose shrinks the panel and hides the background
 * when the tween ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupBase : MonoBehaviour
{
    [SerializeField]
    protected GameObject alphaBackground;
    [SerializeField]
    protected GameObject mainPopup;
    [SerializeField]
    protected Text popupBodyText;

    public virtual void OnEnable()
    {
        this.alphaBackground.SetActive(true);

        this.mainPopup.transform.localScale = Vector3.zero;
        // SetUpdate(true) runs the tween on unscaled time, so it still plays when Time.timeScale
        // is 0. AfterScale is the subclass hook called once the 0.5 second scale-in completes.
        this.mainPopup.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutElastic).SetUpdate(true).OnComplete(() =>
        {
            AfterScale();
        });

        SoundManager.PlayEffectSound(SoundList.Sound_Effect_OpenPopup);
    }

    public virtual void AfterScale()
    {

    }

    public virtual void Init(string PopupBodyText, int TextSize = 34)
    {
        if (!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);

        this.popupBodyText.text = PopupBodyText;
        this.popupBodyText.fontSize = TextSize;
    }

    public virtual void OnClose()
    {
        this.mainPopup.transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.OutQuint).SetUpdate(true).OnComplete(() =>
        {
            this.alphaBackground.SetActive(false);
        });

        SoundManager.PlayEffectSound(SoundList.Sound_Effect_ClosePopup);
    }
}
