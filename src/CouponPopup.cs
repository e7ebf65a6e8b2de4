/*
 * Coupon entry popup that rejects an empty code with a message popup, otherwise sends the code
 * over the network, shows the server's description and closes on success. Closing runs the stored
 * callback before the base close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CouponPopup : PopupBase
{
    [SerializeField]
    InputField inputField;

    /// <summary>
    /// Optional, and null when InitCouponPopup gets no argument, in which case SendResult skips it.
    /// </summary>
    System.Action resultCallback;

    public void InitCouponPopup(System.Action __resultCallback = null)
    {
        this.resultCallback = __resultCallback;

        inputField.text = string.Empty;
        this.Init(popupBodyText.text);
    }

    public void OnOkButtonClick()
    {
        if (string.IsNullOrEmpty(inputField.text))
        {
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                .GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_PutCouponNumber));
            return;
        }

        StartCoroutine(ProcessUseCoupon());
    }

    IEnumerator ProcessUseCoupon()
    {
        NetReply reply = new NetReply();

        // Waits for the network coroutine to fill reply before its data is read.
        yield return StartCoroutine(G.Net.ProcessUseCoupon(reply, inputField.text));

        NetCouponUse result = reply.GetCustomData<NetCouponUse>();

        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
            .GetComponent<NewSomethingPopup>().InitSomethingPopup(result.GetDescription());

        // On any other result the popup stays open with the typed code kept, so the user can
        // correct it.
        if (result.ResultType == NetCouponUse.Type.Success)
        {
            inputField.text = string.Empty;
            OnClose();
        }
    }

    /// <summary>
    /// Goes through SendResult so the callback runs before the base close.
    /// </summary>
    public override void OnClose()
    {
        this.SendResult();
    }

    public void SendResult()
    {
        if (resultCallback != null)
        {
            resultCallback(); ;
        }

        base.OnClose();
    }
}
