/*
 * Wraps the Facebook Unity SDK for startup, login, token refresh, profile lookup, friend invites
 * and Graph API GET calls. Init must run first, because ProcessStartAuth waits until the SDK
 * reports it is initialized. ProcessStartAuth then either refreshes an existing token or falls
 * back to FBLogin, and on success stores the name and small picture URL in G.PlayerDataInfo before
 * calling the caller's callback. Login requests share one pending list: the first caller starts
 * the SDK login, and AuthCallback passes the result to every queued callback. Graph calls go
 * through ProcessCallFacebookApi, which shows G.Net.BlockObject for the reply while the call runs.
 */
using Facebook.Unity;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class FBManager
{
    /// <summary>
    /// Callbacks waiting on the single SDK login in progress; FBLogin fills it and AuthCallback
    /// empties it.
    /// </summary>
    static List<Action<ILoginResult>> callback_fbLogin = new List<Action<ILoginResult>>();

    /// <summary>
    /// The picture field comes back as a nested object, whose data.url is what
    /// GetFBNameAndProfilePicture reads.
    /// </summary>
    public static readonly string MyInformationQuery = "/me?fields=id,name,picture";
    public static readonly string NotInstalledFriendListQuery = "/me/invitable_friends?fields=id,name,picture&limit=20";
    public static readonly string FriendListQuery = "/me/friends?fields=id,name,picture";


    public static string ClientToken { get { return FB.ClientToken; } }
    /// <summary>
    /// The first call initializes the SDK with InitCallback and OnHideUnity. Later calls only log
    /// an app activation event.
    /// </summary>
    public static void Init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// If initialization failed, IsFBInitialized stays false, so ProcessStartAuth keeps waiting.
    /// </summary>
    static void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.LogError("Failed to Initialize the Facebook SDK");
        }
    }
    #region Facebook

    public static bool IsLoginedFacebook { get { return FB.IsLoggedIn; } }
    public static bool IsFBInitialized { get { return FB.IsInitialized; } }

    /// <summary>
    /// Called by the SDK when its UI hides or shows the game; a timeScale of 0 stops scaled time
    /// until it is set back to 1.
    /// </summary>
    static void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }



    public static void FBLogin(Action<ILoginResult> callback)
    {
        // Being logged in already is only logged, so a new login still starts.
        if (FB.IsLoggedIn)
        {
            Debug.LogError("FB :: Already Login!");
        }

        callback_fbLogin.Add(callback);
        // A login is already pending, so this callback only joins the queue and gets that login's
        // result. For example, two calls before AuthCallback give one SDK login and two callbacks
        // invoked.
        if (callback_fbLogin.Count > 1) return;

        List<string> permissions = new List<string>()
        {
            "public_profile",
            "email",
            "user_friends",
        };

        FB.LogInWithReadPermissions(permissions, AuthCallback);
    }

    public static void StartAuth(System.Action<SocialAuthResult> authResultCallback = null)
    {
        G.Auth.StartCoroutine(ProcessStartAuth(authResultCallback));
    }

    public static IEnumerator ProcessStartAuth(System.Action<SocialAuthResult> authResultCallback = null)
    {
        
        //=========Facebook 설정Start====================
        NetReply reply = new NetReply();
        // The online check is awaited before any Facebook step, but its reply is not read here.
        yield return G.Auth.StartCoroutine(G.Net.ProcessCheckOnline(reply));

        // authResult starts as a failure and only the refresh or login callbacks set it to
        // success, so every exit reports failure unless a token was obtained.
        SocialAuthResult authResult = new SocialAuthResult() { AuthType = AuthType.Facebook, IsSuccess = false };
        Debug.Log("Facebook Login Process Entered");

        bool loginResult = false;
        // Polls once per frame until InitCallback has seen a successful initialization.
        while (!IsFBInitialized)
        {
            yield return null;
        }
        Debug.Log("Facebook init ok");

        //전에 이미 로그인 되었다면
        if (IsLoginedFacebook)
        {
            Debug.Log("Facebook is already logined. get token...");

            bool callbackCalled = false;
            Debug.Log("Facebook RefreshToken called");
            // The lambda sets callbackCalled on every outcome, including an error or a cancel, so
            // the wait loop below can end.
            if (!RefreshToken((IAccessTokenRefreshResult result) => {
                Debug.Log("Facebook RefreshToken CallbackFunc called");
                //Access Token을 받아오는데 Cancel되지 않고 에러가 발생하지 않았다면
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {

                    Debug.Log("isNULL?? : " + (result.AccessToken == null));

                    // Renew Access Token
                    if (result.AccessToken != null)
                    {
                        authResult.IsSuccess = true;
                        authResult.UserId = result.AccessToken.UserId;
                        authResult.TokenString = result.AccessToken.TokenString;
                        loginResult = true;
                    }
                    //Access Token을 받아오는데 실패했으나 현재 Access Token이 등록되있다면
                    else if (AccessToken.CurrentAccessToken != null)
                    {
                        authResult.IsSuccess = true;
                        authResult.UserId = AccessToken.CurrentAccessToken.UserId;
                        authResult.TokenString = AccessToken.CurrentAccessToken.TokenString;
                        loginResult = true;
                    }
                    else
                    {
                        loginResult = false;
                    }
                }

                callbackCalled = true;
            }))
            {
                Debug.LogError("FBRefresh Failed!!!");
            }

            while (!callbackCalled)
            {
                yield return null;
            }

            //Access Token 얻어오는데 성공했다면
            if (loginResult)
            {
                Debug.Log("Facebook Login Success.");
                yield return FBManager.GetFBNameAndProfilePicture();
                if (authResultCallback != null) authResultCallback(authResult);
                yield break;
            }
            //재로그인 시도
            else
            {
                Debug.Log("Facebook Login Refresh Failed. Goto Re-Login...");
            }
        }

        //처음 로그인 시도하거나, 전에 로그인 되었으나 Token 얻어오기에 실패했을 경우.
        Debug.Log("Start Facebook Login Process");
        bool loginWait = false;
        // On a cancel or an error authResult stays a failure. loginWait is set on every branch so
        // the wait loop ends.
        FBLogin((ILoginResult result) =>
        {
            //취소했거나, 로그인 중에 에러났을 경우
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("Facebook Login Fail.");
                if (result.Cancelled)
                {
                    Debug.LogWarning("Facebook Login is Cancelled.");
                }
                else
                {
                    Debug.LogError("Facebook Login ERROR : " + result.Error);
                }
            }
            //에러 없고 취소 안하고, 근데 로그인 실패했을 경우
            else if (!IsLoginedFacebook)
            {
                Debug.LogError("Facebook Login is Succ but No Logined. Something is wrong...");
            }
            //로그인 성공
            else
            {
                authResult.IsSuccess = true;
                authResult.UserId = result.AccessToken.UserId;
                authResult.TokenString = result.AccessToken.TokenString;
                Debug.Log("Facebook Login Succ!!");
            }
            loginWait = true;
        });

        while (!loginWait) yield return null;

        //이름 및 프로필 이미지 가져온다.
        if (authResult.IsSuccess)
            yield return FBManager.GetFBNameAndProfilePicture();

        //=========Facebook 설정End====================

        if (authResultCallback != null) authResultCallback(authResult);
    }


    #region FacebookAPI

    public static IEnumerator GetFBNameAndProfilePicture(NetReply __reply = null)
    {
        // Uses the caller's reply when given, so the block overlay is tied to it. Otherwise a new
        // one is made.
        NetReply reply = (__reply != null) ? __reply : new NetReply();

        yield return G.Auth.StartCoroutine(ProcessCallFacebookApi(reply, MyInformationQuery, (IGraphResult result) => 
        {
            // On a cancel or an error the lambda returns early and leaves PlayerDataInfo
            // unchanged.
            if (result.Cancelled)
            {
                Debug.LogWarning("CallFacebookAPI Cancelled");
                return;
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("CallFacebookAPI Error : " + result.Error);
                return;
            }

            // For example, {"name":"A","picture":{"data":{"url":"u"}}} sets Name to "A" and
            // ProfileUrl_Small to "u". Nothing is written when parsing yields no node.
            JSONNode myInformation = JSON.Parse(result.RawResult);
            if (myInformation != null)
            {
                G.PlayerDataInfo.Name = (string)myInformation["name"];
                G.PlayerDataInfo.ProfileUrl_Small = (string)myInformation["picture"]["data"]["url"];
            }
        }));
    }

    public static void FBLogout()
    {
        FB.LogOut();
    }

    /// <summary>
    /// Facebook TOKEN을 갱신처리한다.
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static bool RefreshToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
    {
        // Returns false without calling the SDK when not logged in. True only means the request
        // was passed to FB.Mobile and the callback arrives later.
        if (!FB.IsLoggedIn)
        {
            Debug.Log("FB isn't Logined!!");
            return false;
        }

        FB.Mobile.RefreshCurrentAccessToken(callback);
        return true;
    }

    private static void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
        }
        else if (result.Cancelled)
        {
            Debug.Log("Cancelled Login");
        }
        else
        {
            Debug.Log(result.RawResult);
            Debug.Log("Login Failed");
        }

        // Callbacks run in the order they were queued. Clearing the list afterwards lets the next
        // FBLogin start a new SDK login.
        foreach (Action<ILoginResult> callback in callback_fbLogin)
        {
            callback(result);
        }
        callback_fbLogin.Clear();
    }

    public static IEnumerator ProcessFriendInvite()
    {
        // Starts empty, so a request that returns no recipients skips the server step at the end.
        string[] inviteIds = new string[0];

        if (Application.isEditor)
        {
            // In the editor no request dialog is shown and these three ids are used as the result.
            inviteIds = new string[] { "1", "2", "3" };
        }
        else
        {
            bool isLoaded = false;
            yield return G.Net.StartCoroutine(G.Net.ProcessWaitForCall(() =>
            {
                string invite_message = GameStringManager.GetString(GameStringEnum.str_Invite_Message_Text);
                // The app_non_users filter offers only people who don't use the app, and
                // excludeIds leaves out ids already recorded in FacebookInviteInfo.
                var filter = new List<object>() { "app_non_users" };

                FB.AppRequest(
                    message: invite_message,
                    to: null,
                    filters: filter,
                    excludeIds: G.PlayerDataInfo.FacebookInviteInfo.Ids,
                    maxRecipients: null,
                    data: null,
                    title: GameStringManager.GetString(GameStringEnum.str_GameTitleText),
                    callback: (IAppRequestResult result) =>
                    {
                        Debug.Log("RequestId: " + result.RequestID);
                        Debug.Log("Invite Raw Result: " + result.RawResult);
                        // When result.To is null, inviteIds stays empty.
                        if (result.To != null)
                        {
                            inviteIds = result.To.ToArray();
                        }
                        isLoaded = true;
                    });
            }, false));

            while (!isLoaded) yield return null;
        }

        // The ids go to the server only when at least one was returned.
        if (inviteIds.Length > 0)
        {
            NetReply reply = new NetReply();
            yield return G.Net.StartCoroutine(G.Net.ProcessCheckFacebookInviteInfo(reply, inviteIds));
        }
    }

    #endregion FacebookAPI


    /// <summary>
    /// For example, "123" gives "123?fields=id,name,picture".
    /// </summary>
    public static string GetFriendInfoQuery(string facebookId)
    {
        return facebookId + "?fields=id,name,picture";
    }

    /// <summary>
    /// For example, {"1","2"} gives "?ids=1,2&amp;fields=id,name,picture", and an empty array gives
    /// "?ids=&amp;fields=id,name,picture".
    /// </summary>
    public static string GetFriendInfoQuery(string[] facebookIds)
    {
        return "?ids=" + string.Join(",", facebookIds) + "&fields=id,name,picture";
    }

    /// <summary>
    /// Starts the call on G.Net without returning the coroutine, so the caller cannot wait for it
    /// the way it can with ProcessCallFacebookApi.
    /// </summary>
    public static void CallFacebookApi(NetReply reply, string uri, Action<IGraphResult> callback)
    {
        G.Net.StartCoroutine(ProcessCallFacebookApi(reply, uri, callback));
    }

    public static IEnumerator ProcessCallFacebookApi(NetReply reply, string uri, Action<IGraphResult> callback)
    {
        // The overlay stays shown for this reply until after the callback has run below.
        G.Net.BlockObject.Show(reply);

        bool isEnd = false;
        IGraphResult resultData = null;

        // FB.API answers asynchronously, so isEnd is set in its handler and polled after the
        // wrapper coroutine returns.
        yield return G.Net.StartCoroutine(G.Net.ProcessWaitForCall(() => {
            FB.API(uri, HttpMethod.GET, (IGraphResult result) =>
            {
                resultData = result;
                isEnd = true;
            });
        }, false));

        while (!isEnd) yield return null;

        // The callback gets the raw result, including a cancel or an error. Checking those is up
        // to the callback.
        callback(resultData);

        G.Net.BlockObject.Hide(reply);
    }

    #endregion Facebook
}
