/*
 * Generic message popup with either one confirm button or a yes/no pair, plus one of two character
 * images chosen by papaState. The two full InitSomethingPopup overloads set the body text, button
 * labels, body height and Canvas sorting. The short overloads pass papaState 1 and the localized
 * Ok or Yes/No labels. A stored callback runs at most once: a button click runs it and clears it
 * before closing, and closing any other way runs the confirm callback or answers the yes/no
 * callback with false.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewSomethingPopup : PopupBase
{
    [SerializeField]
    private Button confirmButton;
    [SerializeField]
    private Button yesBtn;
    [SerializeField]
    private Button noBtn;

    [SerializeField]
    private Animation papaMoveAni;

    [SerializeField]
    private GameObject papaOne;
    [SerializeField]
    private GameObject papaTwo;

    private Action<bool> yesnoCallback;
    private Action confirmCallback;

    public override void OnEnable()
    {
        // The character is put back at its start position each time the popup is enabled, before
        // its move clip plays.
        this.papaMoveAni.GetComponent<RectTransform>().localPosition = new Vector3(-500f, -100f);
        papaMoveAni.Play();
        // Below normal time scale, the clip time is set to 1 second instead of playing from the
        // start.
        if(Time.timeScale < 1)
        {
            papaMoveAni["papaMove"].time = 1f; //don't play move
        }
        // Base OnEnable runs afterwards, starting the scale-in tween and the open sound.
        base.OnEnable();
    }

    public void InitSomethingPopup(string __popupBodyText, int papaState, string yesBtnText, string noBtnText, bool alwaysTop, Action<bool> __resultCallback)
    {
        // The yes/no layout gives the body a height of 170 and the confirm layout 210.
        // SettingByOption later changes only the body's x position and width.
        this.popupBodyText.GetComponent<RectTransform>().sizeDelta = new Vector2(this.popupBodyText.GetComponent<RectTransform>().sizeDelta.x, 170);

        this.popupBodyText.text = __popupBodyText;

        this.yesBtn.transform.GetChild(0).GetComponent<Text>().text = yesBtnText;
        this.noBtn.transform.GetChild(0).GetComponent<Text>().text = noBtnText;

        this.yesnoCallback = __resultCallback;

        this.SettingByOption(papaState);

        this.confirmButton.gameObject.SetActive(false);
        this.yesBtn.gameObject.SetActive(true);
        this.noBtn.gameObject.SetActive(true);

        // alwaysTop turns on overrideSorting for this popup's Canvas, so the Canvas uses its own
        // sorting order instead of inheriting its parent's.
        this.GetComponent<Canvas>().overrideSorting = alwaysTop;
    }
    public void InitSomethingPopup(string __popupBodyText, int papaState, string confirmBtnText, bool alwaysTop, Action __resultCallback)
    {
        this.popupBodyText.GetComponent<RectTransform>().sizeDelta = new Vector2(this.popupBodyText.GetComponent<RectTransform>().sizeDelta.x, 210);

        this.popupBodyText.text = __popupBodyText;

        this.confirmButton.transform.GetChild(0).GetComponent<Text>().text = confirmBtnText;

        this.confirmCallback = __resultCallback;

        this.SettingByOption(papaState);

        this.confirmButton.gameObject.SetActive(true);
        this.yesBtn.gameObject.SetActive(false);
        this.noBtn.gameObject.SetActive(false);

        this.GetComponent<Canvas>().overrideSorting = alwaysTop;
    }

    public void InitSomethingPopup(string __popupBodyText, Action __resultCallback = null, bool alwaysTop = false)
    {
        this.InitSomethingPopup(__popupBodyText, 1, GameStringManager.GetString(GameStringEnum.str_Ok), alwaysTop, __resultCallback);
    }
    public void InitSomethingPopup(string __popupBodyText, Action<bool> __resultCallback, bool alwaysTop = false)
    {
        this.InitSomethingPopup(__popupBodyText, 1, GameStringManager.GetString(GameStringEnum.str_Yes), GameStringManager.GetString(GameStringEnum.str_No), alwaysTop, __resultCallback);
    }
    public void InitSomethingPopup(string __popupBodyText, string yesBtnText, string noBtnText, Action<bool> __resultCallback, bool alwaysTop = false)
    {
        this.InitSomethingPopup(__popupBodyText, 1, yesBtnText, noBtnText, alwaysTop, __resultCallback);
    }

    /// <summary>
    /// Option 1 shows papaOne and places the body at x 30 with width 440; option 2 shows papaTwo
    /// and uses x 20 with width 448. Any other value hides both images and leaves the body's
    /// position and width unchanged.
    /// </summary>
    private void SettingByOption(int opt)
    {
        this.papaOne.SetActive(opt == 1);
        this.papaTwo.SetActive(opt == 2);

        if (opt == 1)
        {
            this.popupBodyText.GetComponent<RectTransform>().localPosition = new Vector2(30, this.popupBodyText.GetComponent<RectTransform>().localPosition.y);
            this.popupBodyText.GetComponent<RectTransform>().sizeDelta = new Vector2(440f, this.popupBodyText.GetComponent<RectTransform>().sizeDelta.y);
        }
        else if(opt == 2)
        {
            this.popupBodyText.GetComponent<RectTransform>().localPosition = new Vector2(20, this.popupBodyText.GetComponent<RectTransform>().localPosition.y);
            this.popupBodyText.GetComponent<RectTransform>().sizeDelta = new Vector2(448f, this.popupBodyText.GetComponent<RectTransform>().sizeDelta.y);
        }
    }
    /// <summary>
    /// btnInfo 0 is the confirm button and 1 is yes; any other value counts as no, so 2 passes
    /// false to the yes/no callback.
    /// </summary>
    public void OnButtonClicked(int btnInfo)
    {
        if(btnInfo == 0)
        {
            if(this.confirmCallback != null)
            {
                this.confirmCallback();
                // Cleared before OnClose so the same callback is not run a second time there.
                this.confirmCallback = null;
            }
        }
        else
        {
            if (this.yesnoCallback != null)
            {
                this.yesnoCallback(btnInfo == 1);
                this.yesnoCallback = null;
            }
        }
        this.OnClose();
    }

    /// <summary>
    /// A callback still set here means the popup was closed without one of its buttons, for example
    /// through PopupManager.CloseLastPopup. The confirm callback is checked first, and a pending
    /// yes/no question is answered with false.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        if (this.confirmCallback != null)
        {
            this.confirmCallback();
            this.confirmCallback = null;
        }
        else if (this.yesnoCallback != null)
        {
            this.yesnoCallback(false);
            this.yesnoCallback = null;
        }
    }
}
