/*
 * A two-button confirmation popup that reports the user's choice through a bool callback; closing
 * the popup any other way reports false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class YesNoPopup : PopupBase
{
    //======================================
    //Fields
    //======================================

    [SerializeField]
    private Text yesBtnText;
    [SerializeField]
    private Text noBtnText;

    private System.Action<bool> resultCallback;


    //======================================
    //Methods
    //======================================

    public void InitYesNoPopup(string popupBodyText, Action<bool> resultCallback)
    {
        // This form uses the localized Yes and No strings for the buttons.
        InitYesNoPopup(popupBodyText,
            GameStringManager.GetString(GameStringEnum.str_Yes),
            GameStringManager.GetString(GameStringEnum.str_No)
            , resultCallback);
    }

    public void InitYesNoPopup(string popupBodyText, string yesText, string noText, Action<bool> __resultCallback)
    {
        this.yesBtnText.text = yesText;
        this.noBtnText.text = noText;

        // Replaces any callback from an earlier init.
        this.resultCallback = __resultCallback;

        base.Init(popupBodyText);
    }

    public override void OnClose()
    {
        this.SendResult(false);
    }

    public void SendResult(bool isYes)
    {
        if (this.resultCallback != null)
        {
            this.resultCallback(isYes);
        }
        // Calls the base OnClose, not the override, so closing after a result does not invoke the
        // callback a second time.
        base.OnClose();
    }

}
