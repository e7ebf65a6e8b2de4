/*
 * Drives the settings popup. On init it sets four toggle switches from ClientSettings, shows the
 * social-login buttons only outside offline mode, and prints the login id and app version, while
 * Update re-skins the Facebook and Google status badges every frame from G.Auth. OnButtonClicked
 * dispatches on an integer index from the UI buttons: it flips a setting and re-aligns its switch,
 * or opens the language, terms or coupon popups, or composes a support mail, or replays the intro,
 * or starts a login or logout. Logout runs as a coroutine that waits on a confirmation popup
 * before clearing server state. The native ad view is hidden while a terms popup covers this one
 * and shown again from that popup's close callback.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsPopup : PopupBase
{
    /// <summary>
    /// Update swaps these sprites onto the Facebook and Google status badges: the on sprite while
    /// that account is logged in, the off sprite otherwise.
    /// </summary>
    [SerializeField]
    private Sprite buttonOnImage;
    [SerializeField]
    private Sprite buttonOffImage;

    /// <summary>
    /// These are the toggle switch roots. SetMoveButton finds a MoveBox/ButtonGroup child under
    /// each, so the prefab must keep that hierarchy.
    /// </summary>
    [SerializeField]
    private RectTransform effectSound;
    [SerializeField]
    private RectTransform backGroundMusic;
    [SerializeField]
    private RectTransform vibrate;
    [SerializeField]
    private RectTransform pushNotice;

    [SerializeField]
    private Image facebookLogined;
    [SerializeField]
    private Image googlePlayLogined;

    /// <summary>
    /// Each of these is active only outside offline mode and hidden otherwise.
    /// </summary>
    [SerializeField]
    private GameObject[] socialLoginButtons;

    [SerializeField]
    private Text clientInfo;

    [SerializeField]
    private NativeAdsView nativeAdsView;

    [SerializeField]
    private GameObject googleLoginButton;
    [SerializeField]
    private GameObject gameCenterLoginButton;

    /// <summary>
    /// It reads the current settings instead of keeping its own copy, so calling it again resyncs
    /// the switches with ClientSettings.
    /// </summary>
    public void InitializeSettingsPopup()
    {
        if (nativeAdsView != null)
        {
            nativeAdsView.Show(NativeAdsType.Facebook, "설정팝업");
        }

        SetMoveButton(ref effectSound, ClientSettings.EffectSound);
        SetMoveButton(ref backGroundMusic, ClientSettings.BackGroundMusic);

        SetMoveButton(ref vibrate, ClientSettings.Vibrate);
        SetMoveButton(ref pushNotice, ClientSettings.PushNotice);

        for (int i = 0; i < socialLoginButtons.Length; ++i)
        {
            socialLoginButtons[i].SetActive(!G.IsOfflineMode);
        }

        // Only online are the Google button forced on and the Game Center button off; in offline
        // mode these two keep whatever state they already had.
        if (G.IsOfflineMode == false)
        {
            googleLoginButton.gameObject.SetActive(true);
            gameCenterLoginButton.gameObject.SetActive(false);
        }

        // The number after "sv" is the fixed literal in this call, not Application.version; the id
        // comes from G.PlayerDataInfo.LoginId.
        clientInfo.text = string.Format("ID : {0}\nVer : {1} (sv{2})", G.PlayerDataInfo.LoginId, Application.version, "1.1.9");
    }

    /// <summary>
    /// The native ad is hidden before the base close runs.
    /// </summary>
    public override void OnClose()
    {
        if (nativeAdsView != null)
        {
            nativeAdsView.Hide();
        }

        base.OnClose();
    }

    /// <summary>
    /// Login state is polled every frame rather than on events, so the badges also catch a login
    /// started from this popup that completes later. Child 0 of each badge must carry both a
    /// GameStringSetter and a Text; connected text is brown (100, 59, 17 on a 0-255 scale) and not
    /// connected is white.
    /// </summary>
    private void Update()
    {
        if (G.IsOfflineMode == false)
        {
            if (G.Auth.IsLogined(AuthType.Facebook))
            {
                facebookLogined.sprite = buttonOnImage;
                facebookLogined.transform.GetChild(0).GetComponent<GameStringSetter>().TargetStr = GameStringEnum.str_Connected;
                facebookLogined.transform.GetChild(0).GetComponent<Text>().color = new Color(100 / 255.0f, 59 / 255.0f, 17 / 255.0f);
            }
            else
            {
                facebookLogined.sprite = buttonOffImage;
                facebookLogined.transform.GetChild(0).GetComponent<GameStringSetter>().TargetStr = GameStringEnum.str_NotConnected;
                facebookLogined.transform.GetChild(0).GetComponent<Text>().color = Color.white;
            }

            if (G.Auth.IsLogined(AuthType.Google))
            {
                googlePlayLogined.sprite = buttonOnImage;
                googlePlayLogined.transform.GetChild(0).GetComponent<GameStringSetter>().TargetStr = GameStringEnum.str_Connected;
                googlePlayLogined.transform.GetChild(0).GetComponent<Text>().color = new Color(100 / 255.0f, 59 / 255.0f, 17 / 255.0f);
            }
            else
            {
                googlePlayLogined.sprite = buttonOffImage;
                googlePlayLogined.transform.GetChild(0).GetComponent<GameStringSetter>().TargetStr = GameStringEnum.str_NotConnected;
                googlePlayLogined.transform.GetChild(0).GetComponent<Text>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// The knob moves by switching the grid's child alignment: true pushes it to the right edge and
    /// false to the left.
    /// </summary>
    private void SetMoveButton(ref RectTransform target, bool value)
    {
        target.Find("MoveBox").Find("ButtonGroup").GetComponent<GridLayoutGroup>().childAlignment = value ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
    }

    // ClickButton
    public void OnButtonClicked(int idx)
    {
        // Indices come from the button bindings. 0-3 toggle effect sound, music, vibration and
        // push notices; 4 opens language selection; 6 and 7 log in or out; 8 and 9 open the
        // privacy policy and the terms of use; 11 opens coupons; 14 opens the support mail; 15
        // replays the intro. Indices 5, 10, 12 and 13 do nothing.
        Debug.Log("clicked : " + idx);
        switch (idx)
        {
            case 0:
                ClientSettings.EffectSound = !ClientSettings.EffectSound;
                SetMoveButton(ref effectSound, ClientSettings.EffectSound);
                break;
            case 1:
                ClientSettings.BackGroundMusic = !ClientSettings.BackGroundMusic;
                SetMoveButton(ref backGroundMusic, ClientSettings.BackGroundMusic);

                // Turning music off also silences all sound at once; turning it back on starts
                // nothing here.
                if (ClientSettings.BackGroundMusic == false)
                {
                    SoundManager.TurnOffAllSound();
                }
                break;
            case 2:
                ClientSettings.Vibrate = !ClientSettings.Vibrate;
                SetMoveButton(ref vibrate, ClientSettings.Vibrate);
                break;
            case 3:
                ClientSettings.PushNotice = !ClientSettings.PushNotice;
                // The new push flag is passed to IgawHelper right after it is stored, so the
                // external push state follows ClientSettings.
                IgawHelper.SetPushEnbale(ClientSettings.PushNotice);
                SetMoveButton(ref pushNotice, ClientSettings.PushNotice);
                break;
            case 4: // lang
                // 언어 선택 팝업
                SelectLangPopup _popupLang = G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_LangSelect).GetComponent<SelectLangPopup>();
                _popupLang.InitPopup(true);
                break;
            case 5: // version
                // 버전정보
                break;
            case 6:
                // 페이스북 연동 / 해제
                if (G.Auth.IsLogined(AuthType.Facebook))
                {
                    // 로그아웃
                    LogoutAuth(AuthType.Facebook);
                }
                else
                {
                    // 로그인 
                    StartAuth(AuthType.Facebook);
                }
                break;
            case 7:
                // 구글플레이 연동 / 해제         
                if (G.Auth.IsLogined(G.Auth.PlatformAuthType))
                {
                    // 로그아웃
                    LogoutAuth(G.Auth.PlatformAuthType);
                }
                else
                {
                    // 로그인 
                    StartAuth(G.Auth.PlatformAuthType);
                }
                break;
            case 8:
                // 개인정보보호정책
                if (nativeAdsView != null)
                {
                    nativeAdsView.Hide();
                }

                // Terms type 2 selects the privacy policy in TermsPopup.Init. The ad stays hidden
                // while that popup is open and is shown again from its close callback.
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Terms).GetComponent<TermsPopup>().Init(2, () =>
                {
                    if (nativeAdsView != null)
                    {
                        nativeAdsView.Show(NativeAdsType.Facebook, "설정팝업");
                    }
                });
                break;
            case 9:
                // 이용약관
                if (nativeAdsView != null)
                {
                    nativeAdsView.Hide();
                }

                // Type 1 selects the terms of use, with the same hide-and-restore of the ad as
                // case 8.
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Terms).GetComponent<TermsPopup>().Init(1, () =>
                {
                    if (nativeAdsView != null)
                    {
                        nativeAdsView.Show(NativeAdsType.Facebook, "설정팝업");
                    }
                });
                break;
            case 10:
                break;
            case 11:
                // 쿠폰
                ShowCouponPopup();
                break;
            case 12:
                break;
            case 13:
                break;
            case 14:
                // CS
                SendEmailCS();
                break;
            case 15: // tutorial           
                // The callback rebinds G's active PopupManager and scene object to the ones found
                // after the intro, because the intro's scenes change which are live.
                G.IntroReplayManager.StartPlayIntro(
                () =>
                {
                    G.SetActivePopupManager(FindObjectOfType<PopupManager>());
                    G.SetActiveSceneObject(FindObjectOfType<SceneObject>());
                });

                // The popup closes right after the replay starts; the rebinding callback runs
                // later, when the intro finishes.
                OnClose();
                break;
        }
    }

    private void SendEmailCS()
    {
        string mailTo = "cs@studio.example";
        // The subject and the localized body are both escaped for the mailto URL.
        string body = MyEscapeURL("CS");
        // The body is five localized lines, each followed by a line break, then escaped into the
        // mailto link that Application.OpenURL hands to the OS.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(GameStringManager.GetString(GameStringEnum.str_CS_Moji_TextIsNeedToEnglish));
        sb.AppendLine(GameStringManager.GetString(GameStringEnum.str_CS_Support_Mail));
        sb.AppendLine(GameStringManager.GetString(GameStringEnum.str_CS_UserInfoAndID));
        sb.AppendLine(GameStringManager.GetString(GameStringEnum.str_CS_AppIssue));
        sb.AppendLine(GameStringManager.GetString(GameStringEnum.str_CS_IAPWrong));
        string mailbody = MyEscapeURL(sb.ToString());

        Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", mailTo, body, mailbody));
    }

    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void ShowTutorial(bool isPlayEasyTutorial)
    {
        // The coroutine runs on G.ActiveSceneObject rather than on this popup, so it keeps running
        // even if the popup is disabled during the one-second wait.
        G.ActiveSceneObject.StartCoroutine(ShowTutorial_Coroutine(isPlayEasyTutorial));
    }

    IEnumerator ShowTutorial_Coroutine(bool isYes)
    {
        if (nativeAdsView != null)
        {
            nativeAdsView.Hide();
        }
        
        // The loading overlay is shown and both main-scene BGM tracks are stopped a second before
        // the scene load.
        SceneLoadingObj.GetLoadingObj().ShowObject();

        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_01);
        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_02);

        yield return new WaitForSeconds(1.0f);

        // true maps to (1, ReplayEasy) and false to (0, ReplyHard); GameStartInfo is set just
        // before GameScene loads.
        GameStartInfo.Set(isYes ? 1 : 0, isYes ? TutorialType.ReplayEasy : TutorialType.ReplyHard);
        SceneManager.LoadScene("GameScene");
    }

    private void StartAuth(AuthType authType)
    {
        // The completion callback only hides the native ad; the second argument is passed as null.
        G.Auth.StartSocialAuthWithPopup(authType, null, () =>
        {
            if (nativeAdsView != null)
            {
                nativeAdsView.Hide();
            }
        });
      
    }

    private void LogoutAuth(AuthType authType)
    {
        // The coroutine runs on this popup, so disabling the popup stops a pending logout partway
        // through.
        StartCoroutine(ProcessLogoutAuth(authType));
    }

    /// <summary>
    /// Order: ask for confirmation and wait; for Facebook, send an empty id to the server; show a
    /// done message, and only from that popup's callback clear friend data (Facebook only) and log
    /// out of the server session.
    /// </summary>
    IEnumerator ProcessLogoutAuth(AuthType authType)
    {
        // The nullable flag stays null while the confirmation popup is open and then holds the
        // user's answer; the loop below polls it once per frame.
        bool? isContinue = null;
        string message = string.Empty;

        switch (authType)
        {
            case AuthType.Facebook:
                message = GameStringManager.GetString(GameStringEnum.str_AskLogoutFacebook);
                break;
            case AuthType.Google:
                message = GameStringManager.GetString(GameStringEnum.str_AskLogoutGoogle);
                break;
            default:
                // Types other than Facebook and Google end here without showing any popup.
                yield break;
        }

        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                       .GetComponent<NewSomethingPopup>()
                       .InitSomethingPopup(message, (bool isYes) =>
                       {
                           isContinue = isYes;
                       }, false);

        while (!isContinue.HasValue)
        {
            yield return null;
        }

        if (isContinue.Value == false)
        {
            yield break;
        }

        if (authType == AuthType.Facebook)
        {
            NetReply reply = new NetReply();
            // The reply is not inspected, so the logout continues whatever the server answered.
            yield return StartCoroutine(G.Net.ProcessSetFacebookId(reply, string.Empty));
        }

        switch (authType)
        {
            case AuthType.Facebook:
                message = GameStringManager.GetString(GameStringEnum.str_LogoutedFacebook);
                break;
            case AuthType.Google:
                message = GameStringManager.GetString(GameStringEnum.str_LogoutedGoogle);
                break;
            default:
                yield break;
        }

        // The logout itself happens in this popup's callback, so the account stays logged in, and
        // Update keeps its badge on, until NewSomethingPopup invokes it.
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                       .GetComponent<NewSomethingPopup>()
                       .InitSomethingPopup(message, () =>
                       {
                           if (authType == AuthType.Facebook)
                           {
                               G.CleanFriendData();
                           }

                           G.Auth.MakeServerLogout(authType);
                       }, false);
    }

    private void ShowCouponPopup()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Coupon).GetComponent<CouponPopup>().InitCouponPopup(null);
    }
}
