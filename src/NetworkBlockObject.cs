/*
 * Shows and hides a loading overlay that can play an animation, show a background and block UI
 * input through its raycaster, driven by explicit flags or by a NetReply. When the overlay is
 * already active, Show and Hide return early if the call would switch off a part that is currently
 * showing, so the stronger state wins. IsEnabled records whether it was last shown or hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkBlockObject : MonoBehaviour
{
    public Animation Animation;
    public Image Background;
    public GraphicRaycaster GraphicRaycaster;

    public bool IsEnabled { get; private set; }

    public void Show(NetReply reply)
    {
        // The reply's single loading flag drives both the animation and the background.
        Show(reply.IsShowLoadingObject, reply.IsShowLoadingObject, reply.IsBlockInput);
    }

    public void Show(bool isShowAnimation = true, bool isShowBackground = true, bool isBlockInput = true)
    {
        // With all three flags false nothing was requested, so the call changes nothing.
        if (!isShowAnimation && !isShowBackground && !isBlockInput)
        {
            return;
        }

        // While already visible, a weaker request never downgrades the overlay: if the background
        // or animation is up and this call would turn it off, the call only adds input blocking.
        if (gameObject.activeSelf)
        {
            if (isBlockInput)
            {
                GraphicRaycaster.enabled = true;
            }

            if (Background.gameObject.activeSelf && !isShowBackground)
            {
                return;
            }

            if (Animation.gameObject.activeSelf && !isShowAnimation)
            {
                return;
            }
        }

        gameObject.SetActive(true);
        Animation.gameObject.SetActive(isShowAnimation);
        Background.gameObject.SetActive(isShowBackground);
        GraphicRaycaster.enabled = isBlockInput;

        if (isShowAnimation)
        {
            Animation.Play();
        }

        IsEnabled = true;
    }

    public void ShowRepair()
    {
        // Only the root is activated; the children and raycaster keep their last state, so after
        // Hide this shows an empty overlay that blocks nothing.
        gameObject.SetActive(true);
        IsEnabled = true;
    }

    public void Hide(NetReply reply)
    {
        Hide(reply.IsShowLoadingObject, reply.IsShowLoadingObject, reply.IsBlockInput);
    }

    public void Hide(bool isShowAnimation = true, bool isShowBackground = true, bool isBlockInput = true)
    {
        if (!isShowAnimation && !isShowBackground && !isBlockInput)
        {
            return;
        }

        if (gameObject.activeSelf)
        {
            if (Background.gameObject.activeSelf && !isShowBackground)
            {
                return;
            }
            
            // For example, Hide(false, true, true) while the animation is showing returns here
            // without hiding anything.
            if (Animation.gameObject.activeSelf && !isShowAnimation)
            {
                return;
            }
        }
        
        // Once past the checks, every part is turned off whichever flags were passed.
        gameObject.SetActive(false);
        Animation.gameObject.SetActive(false);
        Background.gameObject.SetActive(false);
        GraphicRaycaster.enabled = false;
        IsEnabled = false;
    }
}
