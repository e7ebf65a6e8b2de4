/*
 * Fades an image in to ShowAlpha on Show and out on Hide, and deactivates the object once the
 * fade-out ends. SetUpdate(true) runs both tweens on unscaled time.
 */
using image = UnityEngine.UI.Image;

using DG.Tweening;
using UnityEngine;

public class BackPanel : MonoBehaviour
{
    public image Image;
    
    public float ShowAlpha;

    public void Show(float duartion)
    {
        Image.DOKill();
        Image.color = Color.clear;
        gameObject.SetActive(true);

        Image.DOFade(ShowAlpha, duartion).SetUpdate(true);
    }

    public void Hide(float duartion)
    {
        Image.DOFade(0f, duartion).SetUpdate(true).OnComplete( () => gameObject.SetActive( false ) );
    }
}
