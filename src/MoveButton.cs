/*
 * Button graphics with two highlight variants that share one background image. `Awake` starts with
 * both highlight images hidden. The methods show or hide the background together with one variant;
 * hiding either variant also hides the shared background.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveButton : MonoBehaviour
{
    public Image Image;
    public Image HighlightBackground;
    public Image HighlightImage1;
    public Image HighlightImage2;

    protected void Awake()
    {
        HighlightImage1.gameObject.SetActive(false);
        // The second highlight image is optional here; `Disable2` and `SetHighlight2` use it
        // without a null check, so they need it assigned.
        if ((Object)HighlightImage2 != (Object)null)
            HighlightImage2.gameObject.SetActive(false);
    }

    public void SetSprite(Sprite sprite)
    {
        Image.sprite = sprite;
    }

    public void Disable()
    {
        HighlightBackground.gameObject.SetActive(false);
        HighlightImage1.gameObject.SetActive(false);
    }

    public void Disable2()
    {
        HighlightBackground.gameObject.SetActive(false);
        HighlightImage2.gameObject.SetActive(false);
    }

    public void SetHighlight()
    {
        HighlightBackground.gameObject.SetActive(true);
        HighlightImage1.gameObject.SetActive(true);
    }

    public void SetHighlight2()
    {
        HighlightBackground.gameObject.SetActive(true);
        HighlightImage2.gameObject.SetActive(true);
    }
}
