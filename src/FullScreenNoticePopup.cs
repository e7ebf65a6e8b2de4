/*
 * Shows one entry of G.NoticeList as a full-screen popup with its title, image and a "don't show
 * again" toggle. Init shows the image at once if its SpriteRequest has already loaded, and
 * otherwise starts a coroutine that waits for it. The toggle starts checked when the entry's
 * ImageUrl is in G.IgnoreNoticeList. Closing the popup, or switching the toggle on, passes the
 * notice index to G.AddIgnoreNoticeList or G.RemoveIgnoreNoticeList according to the toggle, and
 * the caller's callback runs after the base close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FullScreenNoticePopup : PopupBase
{
    [SerializeField]
    private Text TitleText;
    [SerializeField]
    private Image NoticeImage;

    [SerializeField]
    private GameObject LoadingTextObject;

    [SerializeField]
    private Toggle NotShowingToggle;

    private int _noticeIndex;
    private NoticeData _noticeData;
    private Action callback;

    /// <summary>
    /// False while Init runs, so a toggle change raised by setting NotShowingToggle.isOn there is
    /// ignored by OnToggleButtonClicked.
    /// </summary>
    private bool _isInitialized;

    public bool IsNextNotShowing
    {
        get
        {
            return this.NotShowingToggle.isOn;
        }
    }

    public void Init(int noticeIndex, Action __callback = null)
    {
        _isInitialized = false;

        this._noticeIndex = noticeIndex;
        this.callback = __callback;

        this.NotShowingToggle.isOn = G.IgnoreNoticeList.Contains(G.NoticeList[this._noticeIndex].ImageUrl);

        this._noticeData = G.NoticeList[noticeIndex];
        this.TitleText.text = this._noticeData.Title;

        if (this._noticeData.ImageSprite.IsLoaded)
        {
            NoticeImage.sprite = this._noticeData.ImageSprite.Sprite;
            // If the loaded request holds no sprite, the loading text keeps whatever state it had.
            if(NoticeImage.sprite != null)
            {
                this.LoadingTextObject.SetActive(false);
            }
        }
        else
            StartCoroutine(this.ProcessApplySprite(this._noticeData.ImageSprite));

        _isInitialized = true;
    }
    private IEnumerator ProcessApplySprite(SpriteRequest spriteRequest)
    {
        this.LoadingTextObject.SetActive(true);

        // The block object stays shown for as long as the loop below keeps polling IsLoaded, once
        // per frame.
        G.Net.BlockObject.Show(true, true, true);
        while (!spriteRequest.IsLoaded)
            yield return null;
        G.Net.BlockObject.Hide(true, true, true);
        NoticeImage.sprite = spriteRequest.Sprite;
        // Only this delayed path resizes the image to the sprite's native size; an image that was
        // already loaded keeps the Image's current size.
        NoticeImage.SetNativeSize();
        if(NoticeImage.sprite != null)
        {
            this.LoadingTextObject.SetActive(false);
        }
    }
    public void OnNoticeClicked()
    {
        if (!string.IsNullOrEmpty(this._noticeData.ClickUrl))
            Application.OpenURL(this._noticeData.ClickUrl);
    }

    public override void OnClose()
    {
        if (IsNextNotShowing)
        {
            G.AddIgnoreNoticeList(this._noticeIndex);
        }
        else
        {
            G.RemoveIgnoreNoticeList(this._noticeIndex);
        }

        base.OnClose();
        if (this.callback != null)
            this.callback();
    }

    public void OnToggleButtonClicked()
    {
        if (!this._isInitialized)
            return;

        // Switching the toggle on records the index and closes at once. OnClose then sees the
        // toggle still on and adds the same index again.
        if (IsNextNotShowing)
        {
            G.AddIgnoreNoticeList(this._noticeIndex);
            this.OnClose();
        }
        else
        {
            G.RemoveIgnoreNoticeList(this._noticeIndex);
        }
    }
}
