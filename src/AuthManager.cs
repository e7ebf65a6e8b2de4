/*
 * Tracks which sign-in methods in AuthType are active for this session and which ones the device
 * remembers. It also drives the coroutine flow that turns a platform sign-in into a server login,
 * join or account link. Two bool arrays indexed by AuthType hold this state: _currentAuths for the
 * session, and _clientAuths, which is saved through Net_ST as a comma-separated string of 1 and 0.
 * Init must run first, since it allocates _currentAuths and loads the saved array. A sign-in
 * starts at StartSocialAuth or StartSocialAuthWithPopup, waits for the platform result, then runs
 * ProcessStartAuth, which picks login, join-then-link or link and reports one AuthResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using SA.Android.Vending.Billing;
using SA.Common.Pattern;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AuthManager : MonobehaviourCoroutineEvent
{
    /// <summary>
    /// Every AuthType value in declaration order. Its length sizes the state arrays, which are
    /// indexed by casting an AuthType to int, so the enum values must run from zero without gaps.
    /// </summary>
    public readonly AuthType[] AuthTypes;

    /// <summary>
    /// The string last read from or written to the ClientAuthTypes key. LoadClientAuths compares
    /// the stored value against it to skip reparsing a value that has not changed.
    /// </summary>
    private string _lastClientAuthsString;

    /// <summary>
    /// Saved per-type sign-in flags that survive restarts. Every change made through SetClientAuth
    /// is written back to storage.
    /// </summary>
    private bool[] _clientAuths;

    public readonly AuthType PlatformAuthType;
    /// <summary>
    /// Store name sent to the server on join and login requests.
    /// </summary>
    public readonly string PlatformStoreName;
    /// <summary>
    /// Session-only per-type login flags. This stays null until Init runs, so IsLogined, SetAuth
    /// and SetClientAuth all need Init first.
    /// </summary>
    private bool[] _currentAuths;

    public AuthManager()
    {
        // Enum.GetValues returns an array whose runtime type is AuthType[], so this cast does not
        // yield null.
        AuthTypes = Enum.GetValues(typeof(AuthType)) as AuthType[];
        PlatformAuthType = AuthType.Google;
        PlatformStoreName = "google";
    }

    /// <summary>
    /// Stores the enum member's name under the LastLoginAuthType key. A missing, empty or
    /// unparsable saved name reads as null, and assigning null saves an empty string.
    /// </summary>
    public AuthType? LastLoginType
    {
        get
        {
            var value = Net_ST.I.LOADTEXT("LastLoginAuthType", string.Empty);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            try
            {
                // Enum.Parse throws on a name that matches no member; the catch turns that into
                // null instead of failing the caller.
                return (AuthType)Enum.Parse(typeof(AuthType), value);
            }
            catch (Exception)
            {
                return null;
            }
        }
        set
        {
            if (value == null)
            {
                Net_ST.I.SAVETEXT("LastLoginAuthType", string.Empty);
            }
            else
            {
                Net_ST.I.SAVETEXT("LastLoginAuthType", Enum.GetName(typeof(AuthType), value));
            }
        }
    }

    public bool[] ClientAuths
    {
        get
        {
            return _clientAuths;
        }
    }

    public string FacebookId { get; private set; }
    public object LoginResult { get; private set; }

    /// <summary>
    /// An empty or missing saved value resets to all false, with one slot per AuthType. Otherwise
    /// the string is split on commas and each part equal to "1" becomes true, so "0,1,1" gives
    /// [false, true, true]. In that case the array length follows the saved string rather than
    /// AuthTypes.
    /// </summary>
    public void LoadClientAuths()
    {
        var value = Net_ST.I.LOADTEXT("ClientAuthTypes", string.Empty);
        if (string.IsNullOrEmpty(value))
        {
            _clientAuths = new bool[AuthTypes.Length];
            _lastClientAuthsString = string.Empty;
        }
        else if (_lastClientAuthsString != value)
        {
            _clientAuths = value.Split(',').Select(p => p == "1").ToArray();
            _lastClientAuthsString = value;
        }
    }

    /// <summary>
    /// Sets both the session flag and the saved flag, then rebuilds and stores the whole string.
    /// For example, flags [true, false] are stored as "1,0".
    /// </summary>
    public void SetClientAuth(AuthType authType, bool value)
    {
        _currentAuths[(int) authType] = value;
        _clientAuths[(int)authType] = value;
        _lastClientAuthsString = string.Join(",", _clientAuths.Select(p => p ? "1" : "0").ToArray());
        Net_ST.I.SAVETEXT("ClientAuthTypes", _lastClientAuthsString);
    }

    /// <summary>
    /// Allocates the session array before loading saved flags and starting the platform managers,
    /// so this must run before any login call.
    /// </summary>
    public void Init()
    {
        _currentAuths = new bool[AuthTypes.Length];
        LoadClientAuths();
        FBManager.Init();
        PlayGameManager.Init();
    }

    public void ClearLastAuth()
    {
        LastLoginType = null;
    }

    public bool IsLogined(AuthType authType)
    {
        return _currentAuths[(int) authType];
    }

    /// <summary>
    /// True when any session flag is set, the guest flag included.
    /// </summary>
    public bool IsLogined()
    {
        foreach (var auth in _currentAuths)
        {
            if (auth)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when no flag other than Guest is set, which also makes it true when nothing is set at
    /// all.
    /// </summary>
    public bool IsGuestOnly()
    {
        for (var index = 0; index < _currentAuths.Length; index++)
        {
            var auth = _currentAuths[index];
            if (auth)
            {
                if (index == (int)AuthType.Guest)
                {
                    continue;
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unlike SetAuth, this also persists the flag through SetClientAuth.
    /// </summary>
    private void SetLogin(AuthType authType, bool isLogined)
    {
        SetClientAuth(authType, isLogined);
    }

    /// <summary>
    /// Changes only the session flag and leaves the saved client flag as it is.
    /// </summary>
    public void SetAuth(AuthType authType, bool isLogined)
    {
        _currentAuths[(int)authType] = isLogined;
    }

    /// <summary>
    /// Signs out of every platform except authType and clears all saved and session flags,
    /// authType's own included. It then records authType as the last login. The loop runs over
    /// ClientAuths.Length, so the saved array's length decides how many types are touched.
    /// </summary>
    public void SetTitleLogin(AuthType authType)
    {
        for (var i = 0; i < ClientAuths.Length; i++)
        {
            var type = (AuthType)i;
            if (type != authType)
            {
                MakeSocialLogout(type);
            }
            SetClientAuth(type, false);
        }
        LastLoginType = authType;
    }

    /// <summary>
    /// Starts the popup flow as a coroutine on this component and returns at once.
    /// </summary>
    public void StartSocialAuthWithPopup(AuthType authType, Action<AuthResult> resultCallback = null, Action sceneChangeCallback = null)
    {
        StartCoroutine(ProcessStartSocialAuthWithPopup(authType, resultCallback, sceneChangeCallback));
    }

    /// <summary>
    /// Shows the blocking overlay, starts the platform sign-in, then polls once per frame until its
    /// callback fills authResult. Guest is filled immediately. The wait has no timeout, and types
    /// with no platform sign-in here throw.
    /// </summary>
    public IEnumerator ProcessStartSocialAuthWithPopup(AuthType authType, Action<AuthResult> resultCallback = null, Action sceneChangeCallback = null)
    {
        G.Net.BlockObject.Show(true, true, true);
        SocialAuthResult authResult = null;

        switch (authType)
        {
            case AuthType.Google:
                PlayGameManager.StartAuth(result =>
                {
                    authResult = result;
                });
                break;
            case AuthType.Facebook:
                FBManager.StartAuth(result =>
                {
                    authResult = result;
                });
                break;
            case AuthType.Guest:
                authResult = new SocialAuthResult() {AuthType = AuthType.Guest, IsSuccess = true};
                break;
            default:
                throw new NotImplementedException();
        }

        while (authResult == null)
        {
            yield return null;
        }

        // Runs the server step and the result popup; the overlay is hidden only after both finish.
        yield return StartCoroutine(ProcessStartAuthWithPopup(authResult, resultCallback, sceneChangeCallback));
        G.Net.BlockObject.Hide(true, true, true);
    }

    /// <summary>
    /// Sign-in without popups. A failed platform result reports Fail directly without contacting
    /// the server, while a successful one continues in ProcessStartAuth. Guest skips the platform
    /// step entirely.
    /// </summary>
    public void StartSocialAuth(AuthType authType, Action<AuthResult> resultCallback = null)
    {
        switch (authType)
        {
            case AuthType.Google:
                PlayGameManager.StartAuth(authResult =>
                {
                    if (authResult.IsSuccess)
                    {
                        StartCoroutine(ProcessStartAuth(authResult, resultCallback));
                    }
                    else
                    {
                        if (resultCallback != null)
                        {
                            resultCallback(AuthResult.Fail);
                        }
                    }
                });
                break;
            case AuthType.Facebook:
                FBManager.StartAuth(authResult =>
                {
                    if (authResult.IsSuccess)
                    {
                        StartCoroutine(ProcessStartAuth(authResult, resultCallback));
                    }
                    else
                    {
                        if (resultCallback != null)
                        {
                            resultCallback(AuthResult.Fail);
                        }
                    }
                });
                break;
            case AuthType.Guest:
                var guestAuthResult = new SocialAuthResult() { AuthType = AuthType.Guest, IsSuccess = true };
                StartCoroutine(ProcessStartAuth(guestAuthResult, resultCallback));
                break;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Runs ProcessStartAuth and turns its result into a message and popup. On Success it picks a
    /// per-type login message, logs an activity event, adds achievement progress for Facebook and
    /// Google, and reloads achievements and the leaderboard. NeedToLogout picks a warning, and any
    /// other result picks a failure text. resultCallback runs only after the user closes the popup,
    /// or at once for Guest.
    /// </summary>
    public IEnumerator ProcessStartAuthWithPopup(SocialAuthResult socialAuthResult, Action<AuthResult> resultCallback = null, Action sceneChangeCallback = null)
    {
        G.Net.BlockObject.Show(true, true, true);
        yield return StartCoroutine(ProcessStartAuth(socialAuthResult, authResult =>
        {
            string message;
            if (authResult == AuthResult.Success)
            {
                switch (socialAuthResult.AuthType)
                {
                    case AuthType.Facebook:
                        message = GameStringManager.GetString(GameStringEnum.str_LoggedFacebook);
                        IgawHelper.SetInAppActivity("Login_Facebook", string.Empty);
                        G.Net.StartCoroutine(AchievementData.AchivementAddValue(1, 1, id =>
                        {
                            Debug.Log("AchievementClear : " + id);
                        }));
                        break;
                    case AuthType.Google:
                        message = GameStringManager.GetString(GameStringEnum.str_LoggedGoogle);
                        IgawHelper.SetInAppActivity("Login_Google", string.Empty);
                        G.Net.StartCoroutine(AchievementData.AchivementAddValue(1, 1, id =>
                        {
                            Debug.Log("AchievementClear : " + id);
                        }));
                        break;
                    case AuthType.GameCenter:
                        message = GameStringManager.GetString(GameStringEnum.str_LoggedGoogle);
                        IgawHelper.SetInAppActivity("Login_GameCenter", string.Empty);
                        break;
                    case AuthType.Guest:
                        message = string.Empty;
                        break;
                    default:
                        throw new NotImplementedException();
                }
                
                // Runs for every successful type, Guest included.
                G.LoadPlatformAchievements();
                G.LoadLeaderboardScore();
            }
            else if (authResult == AuthResult.NeedToLogout)
            {
                switch (socialAuthResult.AuthType)
                {
                    case AuthType.Facebook:
                        message = GameStringManager.GetString(GameStringEnum.str_ConnectFacebookWarningExplain);
                        break;
                    case AuthType.Google:
                        message = GameStringManager.GetString(GameStringEnum.str_ConnectGoogleWarningExplain);
                        break;
                    case AuthType.GameCenter:
                        message = GameStringManager.GetString(GameStringEnum.str_ConnectGoogleWarningExplain);
                        break;
                    case AuthType.Guest:
                        message = string.Empty;
                        break;
                    default:
                        throw new NotImplementedException();
                }

            }
            else
            {
                switch (socialAuthResult.AuthType)
                {
                    case AuthType.Facebook:
                        message = GameStringManager.GetString(GameStringEnum.str_FailLoggedFacebook);
                        break;
                    case AuthType.Google:
                        message = GameStringManager.GetString(GameStringEnum.str_FailLoggedGoogle);
                        break;
                    case AuthType.GameCenter:
                        message = GameStringManager.GetString(GameStringEnum.str_FailLoggedGoogle);
                        break;
                    case AuthType.Guest:
                        message = string.Empty;
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
            
            // Guest shows no popup: the callback runs and the overlay hides straight away.
            if (socialAuthResult.AuthType == AuthType.Guest)
            {
                if (resultCallback != null)
                {
                    resultCallback(authResult);
                }
                G.Net.BlockObject.Hide(true, true, true);
            }
            else if (authResult == AuthResult.NeedToLogout)
            {
                // Asks whether to switch to the account already tied to this platform id. Yes
                // clears all auth state, logs out on the server and, after a restart notice,
                // reloads LoginScene, so resultCallback is not called on that path. No signs out
                // of this platform only and reports NeedToLogout.
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                .GetComponent<NewSomethingPopup>()
                .InitSomethingPopup(message, isYes =>
                {
                    if (isYes)
                    {
                        // Clears every flag and records this type as the last login before the
                        // server logout runs.
                        G.Auth.SetTitleLogin(socialAuthResult.AuthType);
                        var netReply = new NetReply();
                        netReply.SendCompleteCallback = r =>
                        {
                            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                                .GetComponent<NewSomethingPopup>()
                                .InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_SuccToLoadAccount_AndRestart), () =>
                                {
                                    if (sceneChangeCallback != null)
                                    {
                                        sceneChangeCallback();
                                    }
                                    SceneManager.LoadScene("LoginScene");
                                }, false);};
                        StartCoroutine(G.Net.ProcessLogout(netReply));
                    }
                    else
                    {
                        G.Auth.MakeSocialLogout(socialAuthResult.AuthType);
                        if (resultCallback != null)
                        {
                            resultCallback(authResult);
                        }
                        G.Net.BlockObject.Hide(true, true, true);
                    }
                }, false);
            }
            else
            {
                // Success and plain failure both show a one-button popup; the callback and the
                // overlay hide wait until it is closed.
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                .GetComponent<NewSomethingPopup>()
                .InitSomethingPopup(message, () =>
                {
                    if (resultCallback != null)
                    {
                        resultCallback(authResult);
                    }
                    G.Net.BlockObject.Hide(true, true, true);
                }, false);
            }
        }));
    }

    /// <summary>
    /// Invokes func with param only when func is not null.
    /// </summary>
    private static void __Call_FuncCheckNull<T>(Action<T> func, T param)
    {
        if (func != null)
        {
            func(param);
        }
    }

    /// <summary>
    /// Reports AlreadyLogined at once if this type is already on in the session. Otherwise it
    /// checks the connection and, only if the platform step succeeded, either links the type to the
    /// current account or logs in, joining first when needed. On Success the type's flags are set
    /// and it becomes LastLoginType. On other results the flag is cleared and, except for
    /// NeedToLogout, the platform is signed out.
    /// </summary>
    public IEnumerator ProcessStartAuth(SocialAuthResult socialAuthResult, Action<AuthResult> resultCallback = null)
    {
        if (IsLogined(socialAuthResult.AuthType))
        {
            __Call_FuncCheckNull(resultCallback, AuthResult.AlreadyLogined);
            yield break;
        }
        // Taken before any network call, so the choice between link and login follows the state at
        // entry.
        var isAlreadyLogin = IsLogined();

        Debug.Log("Auth Start At: " + socialAuthResult.AuthType.GetTypeString());
        var reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessCheckOnline(reply));

        AuthResult authResult = AuthResult.Fail;
        if (socialAuthResult.IsSuccess)
        {
            if (isAlreadyLogin)
            {
                Debug.Log("Get Current Social List");
                var socialListReply = new NetReply();
                yield return StartCoroutine(G.Net.ProcessGetSocialList(socialListReply));
                var socialList = socialListReply.GetCustomData<NetSocialList>();
                if (socialList.Ids.Length > 0)
                {
                    Debug.Log("Current Social List: " + string.Join(", ", socialList.Ids));
                }
                // Linked ids take the form type string, colon, user id. A match means this exact
                // platform account is already on the server account, so it counts as Success
                // without a link request.
                if (socialList.Ids.Contains(socialAuthResult.AuthType.GetTypeString() + ":" + socialAuthResult.UserId))
                {
                    authResult = AuthResult.Success;
                    Debug.Log("Already social linked");
                }
                else if(IsGuestOnly() || !socialList.SocialTypes.Contains(socialAuthResult.AuthType))
                {
                    // Reached when only Guest is on, or when the server account has no id of this
                    // type yet. A refused link, reported as AlreadyLink, becomes NeedToLogout.
                    Debug.Log("Start Link");
                    yield return StartCoroutine(ProcessStartLink(socialAuthResult, p => { authResult = p; }));
                    if (authResult == AuthResult.AlreadyLink)
                    {
                        authResult = AuthResult.NeedToLogout;
                    }
                }
                else
                {
                    // The server account already holds a different id of this type, so this
                    // platform account can only be used after logging out.
                    authResult = AuthResult.NeedToLogout;
                }
            }
            else
            {
                // Social types always try login. Guest tries login only when a login id is already
                // saved, and otherwise goes straight to join.
                if (socialAuthResult.AuthType != AuthType.Guest || !string.IsNullOrEmpty(G.PlayerDataInfo.LoginId))
                {
                    Debug.Log("Start Login");
                    yield return StartCoroutine(ProcessStartLogin(socialAuthResult, p => { authResult = p; }));
                }
                else
                {
                    authResult = AuthResult.NeedToJoin;
                }
                if (authResult != AuthResult.Success)
                {
                    if (authResult == AuthResult.NeedToJoin)
                    {
                        // After a successful join, a social type logs in as guest and then links
                        // its id to the new account, so the final result is the link result. Guest
                        // simply logs in.
                        yield return StartCoroutine(ProcessStartJoin(socialAuthResult, p => { authResult = p; }));
                        if (authResult == AuthResult.Success)
                        {
                            if (socialAuthResult.AuthType != AuthType.Guest)
                            {
                                yield return StartCoroutine(ProcessStartLoginGuest(p => { authResult = p; }));
                                Debug.Log("Start Link");
                                yield return StartCoroutine(ProcessStartLink(socialAuthResult, p => { authResult = p; }));
                            }
                            else
                            {
                                yield return StartCoroutine(ProcessStartLogin(socialAuthResult, p => { authResult = p; }));
                            }
                        }
                    }
                    else
                    {
                        // TokenFail also signs out of the platform. Any result here other than
                        // NeedToJoin is reported at once, skipping the flag updates below.
                        if (authResult == AuthResult.TokenFail)
                        {
                            MakeSocialLogout(socialAuthResult.AuthType);
                        }
                        __Call_FuncCheckNull(resultCallback, authResult);
                        yield break;
                    }
                }

                if (authResult == AuthResult.Success)
                {
                    // After a fresh login, other platforms that the server lists and the device
                    // remembers are signed in as well.
                    yield return StartCoroutine(ProcessStartAnotherAuth(socialAuthResult));
                }
            }
            if (authResult == AuthResult.Success)
            {
                if (socialAuthResult.AuthType == AuthType.Facebook)
                {
                    FacebookId = socialAuthResult.UserId;
                }
                SetLogin(socialAuthResult.AuthType, true);
                LastLoginType = socialAuthResult.AuthType;
            }
            else if (authResult == AuthResult.NeedToLogout)
            {
                SetLogin(socialAuthResult.AuthType, false);
            }
            else
            {
                SetLogin(socialAuthResult.AuthType, false);
                MakeSocialLogout(socialAuthResult.AuthType);
            }
        }

        // Any type that ends up logged in also turns the guest flag on, in both session and saved
        // state.
        if (IsLogined(socialAuthResult.AuthType))
        {
            SetLogin(AuthType.Guest, true);
        }
        __Call_FuncCheckNull(resultCallback, authResult);
    }

    /// <summary>
    /// Asks the server to create an account for this store. A JOIN reply or an already-used-value
    /// reply both count as Success, and any other reply is JoinFail. The user id is used only for
    /// logging.
    /// </summary>
    public IEnumerator ProcessStartJoin(SocialAuthResult socialAuthResult, Action<AuthResult> resultCallback = null)
    {
        var id = socialAuthResult.UserId;
        var reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessJoin(reply, PlatformStoreName));
        Debug.Log(reply.NetData.Type);
        if (reply.NetData.Type == MSG_TYPE.JOIN || reply.NetData.Type == MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL)
        {
            Debug.Log(id + " - 가입 완료");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.Success);    
            }
        }
        else
        {
            Debug.Log(id + " - 가입 실패");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.JoinFail);    
            }
        }
    }

    /// <summary>
    /// Asks the platform SDK directly for Facebook and Google, and falls back to the session flag
    /// for every other type.
    /// </summary>
    public bool CheckClientAuth(AuthType authType)
    {
        if (authType == AuthType.Facebook)
        {
            return FBManager.IsLoginedFacebook;
        }
        else if (authType == AuthType.Google)
        {
            return GooglePlayConnection.Instance.IsConnected;
        }
        else
        {
            return IsLogined(authType);
        }
    }

    /// <summary>
    /// Routes Guest to the guest login and every other type to the social login.
    /// </summary>
    public IEnumerator ProcessStartLogin(SocialAuthResult socialAuthResult, Action<AuthResult> resultCallback = null)
    {
        if (socialAuthResult.AuthType == AuthType.Guest)
        {
            yield return StartCoroutine(ProcessStartLoginGuest(resultCallback));
        }
        else
        {
            yield return StartCoroutine(ProcessStartLoginSocial(socialAuthResult, resultCallback));
        }
    }

    /// <summary>
    /// Maps the server reply to a result. LOGIN is Success and keeps the reply message in
    /// LoginResult, NOT_FOUND_ID is NeedToJoin, and anything else is Fail.
    /// </summary>
    public IEnumerator ProcessStartLoginGuest(Action<AuthResult> resultCallback = null)
    {
        var reply = new NetReply();
        Debug.Log("ProcessStartLoginGuest");
        yield return StartCoroutine(G.Net.ProcessLoginGuest(reply, PlatformStoreName));
        Debug.Log(reply.NetData.Type);
        if (reply.NetData.Type == MSG_TYPE.LOGIN)
        {
            LoginResult = reply.NetData.Message;
            Debug.Log(G.PlayerDataInfo.LoginId + " - 로그인 완료");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.Success);    
            }
        }
        else if (reply.NetData.Type == MSG_TYPE.SERVER_MSG_NOT_FOUND_ID)
        {
            Debug.Log(G.PlayerDataInfo.LoginId + " -가입 필요");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.NeedToJoin);    
            }
        }
        else
        {
            Debug.Log(G.PlayerDataInfo.LoginId + " - 로그인 실패");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.Fail);    
            }
        }
    }

    /// <summary>
    /// An empty token fails with TokenFail before any request, except for Google and GameCenter,
    /// which go ahead with an empty token. LOGIN_SOCIAL is Success and stores the message in
    /// LoginResult, a token-expired reply is TokenFail, and any other reply is treated as
    /// NeedToJoin.
    /// </summary>
    public IEnumerator ProcessStartLoginSocial(SocialAuthResult socialAuthResult, Action<AuthResult> resultCallback = null)
    {
        if (string.IsNullOrEmpty(socialAuthResult.TokenString) && socialAuthResult.AuthType != AuthType.Google && socialAuthResult.AuthType != AuthType.GameCenter)
        {
            Debug.LogError(socialAuthResult.UserId + " : id / token is NULL. Cannot Login.");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.TokenFail);    
            }
            yield break;
        }
        var id = socialAuthResult.UserId;
        var token = socialAuthResult.TokenString;
        var reply = new NetReply();
        Debug.Log("ProcessStartLoginSocial");
        yield return StartCoroutine(G.Net.ProcessLoginSocial(reply, socialAuthResult.AuthType, id, token, PlatformStoreName));
        Debug.Log(reply.NetData.Type);
        if (reply.NetData.Type == MSG_TYPE.LOGIN_SOCIAL)
        {
            LoginResult = reply.NetData.Message;
            Debug.Log(id + " - 로그인 완료");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.Success);    
            }
        }
        else if (reply.NetData.Type == MSG_TYPE.SERVER_MSG_SOCIAL_TOKENS_EXPIRE)
        {
            Debug.LogError(id + " - 실패 : 올바르지 않은 토큰값");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.TokenFail);    
            }
        }
        else
        {
            Debug.Log(id + " - 가입 필요");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.NeedToJoin);    
            }
        }
    }

    /// <summary>
    /// Fetches the server's social list. Each enabled type there, other than the one just used and
    /// saved as on for this device, gets its platform sign-in run and is then marked logged in once
    /// that coroutine ends.
    /// </summary>
    public IEnumerator ProcessStartAnotherAuth(SocialAuthResult socialAuthResult, Action<AuthResult> resultCallback = null)
    {
        Debug.Log("Start AnotherAuth");
        var reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessGetSocialList(reply));
        if (reply.IsSuccess)
        {
            var socialList = (NetSocialList)reply.CustomData;
            Debug.Log("SocialList.Count: " + socialList.SocialTypes.Length);
            foreach (var socialType in socialList.SocialTypes)
            {
                if (socialType.IsEnable() && socialAuthResult.AuthType != socialType && ClientAuths[(int) socialType])
                {
                    yield return StartCoroutine(ProcessStartSocialAuth(socialType));
                    SetLogin(socialType, true);
                }
            }
        }
    }

    /// <summary>
    /// Any reply other than SOCIAL_LINK is reported as AlreadyLink, which ProcessStartAuth turns
    /// into NeedToLogout.
    /// </summary>
    public IEnumerator ProcessStartLink(SocialAuthResult socialAuthResult, Action<AuthResult> resultCallback = null)
    {
        var id = socialAuthResult.UserId;
        var reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessLink(reply, socialAuthResult.AuthType, id));
        Debug.Log(reply.NetData.Type);
        if (reply.NetData.Type == MSG_TYPE.SOCIAL_LINK)
        {
            Debug.Log(id + " - 연결 성공");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.Success);    
            }
        }
        else
        {
            Debug.Log(id + " - 연결 실패");
            if (resultCallback != null)
            {
                resultCallback(AuthResult.AlreadyLink);    
            }
        }
    }

    /// <summary>
    /// For Facebook, waits for the sign-in callback, then queries the profile and copies the name
    /// and small picture URL into player data. For Google, runs the Play Games sign-in. Other types
    /// do nothing.
    /// </summary>
    public IEnumerator ProcessStartSocialAuth(AuthType authType)
    {
        Debug.Log("Start Social Auth: " + authType);
        if (authType == AuthType.Facebook)
        {
            var isEnd = false;
            yield return StartCoroutine(G.Net.ProcessWaitForCall(() =>
            {
                StartCoroutine(FBManager.ProcessStartAuth(result =>
                {
                    isEnd = true;
                }));
            }, false));

            while (isEnd == false)
            {
                yield return null;
            }

            var reply = new NetReply();
            yield return StartCoroutine(FBManager.ProcessCallFacebookApi(reply, FBManager.MyInformationQuery, result =>
            {
                if (result.Cancelled)
                {
                    Debug.LogWarning("CallFacebookAPI Cancelled");
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.LogError("CallFacebookAPI Error : " + result.Error);
                }
                // The raw result is parsed even after a cancel or an error; a null parse leaves
                // player data unchanged.
                var json = JSON.Parse(result.RawResult);
                if (json != null)
                {
                    G.PlayerDataInfo.Name = (string)json["name"];
                    G.PlayerDataInfo.ProfileUrl_Small = (string)json["picture"]["data"]["url"];
                }
            }));
        }
        else if(authType == AuthType.Google)
        {
            yield return StartCoroutine(PlayGameManager.ProcessStartAuth(null));
        }
    }

    /// <summary>
    /// Signs out of the platform. If this type was the last login, LastLoginType moves to the
    /// highest-index other type still on in the session, or to null if none is. For example, with
    /// Guest and Facebook on and Facebook last, logging out Facebook picks Guest.
    /// </summary>
    public void MakeServerLogout(AuthType type, Action resultCallback = null)
    {
        MakeSocialLogout(type);
        if (type == LastLoginType)
        {
            LastLoginType = null;
            for (int i = _currentAuths.Length - 1; i >= 0; i--)
            {
                if (_currentAuths[i] && i != (int) type)
                {
                    LastLoginType = (AuthType) i;
                    break;
                }
            }
        }
        if (resultCallback != null)
        {
            resultCallback();    
        }
    }

    /// <summary>
    /// Signs out of the platform SDK, then clears both flags for the type. Facebook also clears the
    /// stored id, player name and profile URLs, while GameCenter and Guest have no platform step.
    /// </summary>
    public void MakeSocialLogout(AuthType type)
    {
        switch (type)
        {
            case AuthType.Facebook:
                FBManager.FBLogout();
                FacebookId = string.Empty;
                G.PlayerDataInfo.Name = string.Empty;
                G.PlayerDataInfo.ProfileUrl_Large = string.Empty;
                G.PlayerDataInfo.ProfileUrl_Small = string.Empty;
                break;
            case AuthType.Google:
                PlayGamesPlatform.Instance.SignOut();
                break;
            case AuthType.GameCenter:
                break;
        }
        SetClientAuth(type, false);
    }

    /// <summary>
    /// Clears only the session flags; saved flags and LastLoginType are left unchanged.
    /// </summary>
    public void ClearLoginState()
    {
        for (int i = 0; i < _currentAuths.Length; i++)
        {
            _currentAuths[i] = false;
        }
    }
}
