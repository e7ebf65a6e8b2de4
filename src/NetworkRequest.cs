/*
 * Wraps game-server requests in Unity coroutines. Most public Process* methods take a NetReply and
 * call SendPrepare to show the blocking overlay. They then issue one or more Net_ST calls through
 * the inherited ProcessWaitForCall, read tokens from the MSG_paser left in reply.NetData, update
 * shared game state, and end with SendEnd. SendEnd records success, hides the overlay, runs the
 * reply's callback and may open ShowDefaultEventPopup for a failure. When IsSKipNetwork reports no
 * login, most methods skip the server and apply defaults or local changes only. Compound
 * operations start other Process* coroutines with fresh NetReply objects, often prepared through
 * CopyOptions, and check their IsSuccess. Fire-and-forget logging goes through three child sender
 * components created in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;

/// <summary>
/// Nested requests in this class are started with this component's StartCoroutine, so the
/// StopAllCoroutines calls in ShowDefaultEventPopup halt them; coroutines on the three child
/// senders belong to other components and are not stopped by that call.
/// </summary>
public class NetworkRequest : MonobehaviourCoroutineEvent
{
    /// <summary>
    /// SendPrepare passes each reply to Show and SendEnd passes the same reply to Hide, so every
    /// prepared reply needs its SendEnd.
    /// </summary>
    public NetworkBlockObject BlockObject;

    /// <summary>
    /// Written only through SetDbMaintenance; nothing in this class reads it.
    /// </summary>
    public string DbMaintenanceState { get; private set; }

    /// <summary>
    /// Child sender used only by Logout, so that call is not sent through this component.
    /// </summary>
    private MonobehaviourCoroutineEvent _etcBehaviour;
    /// <summary>
    /// Child sender shared by LogPurchase, LogAdd, LogMid, LogMax and LogPayAd.
    /// </summary>
    private MonobehaviourCoroutineEvent _logBehaviour;
    /// <summary>
    /// Child sender used only by LogPattern.
    /// </summary>
    private MonobehaviourCoroutineEvent _logPatternBehaviour;

    /// <summary>
    /// Runs once when Unity creates the component. The overlay is built first, then OnInitialized
    /// adds the three child senders used by Logout, the Log* methods and LogPattern.
    /// </summary>
    protected void Awake()
    {
        // Resources.Load returns null for a missing path, and Instantiate then throws, so the
        // prefab must stay at this path under a Resources folder; the cast requires the asset to
        // be a GameObject.
        var newGo = (GameObject)Instantiate(Resources.Load("Prefab/99_Global/NetworkBlockObject"));
        BlockObject = newGo.GetComponent<NetworkBlockObject>();
        // Keeps the overlay alive across scene loads, including the LoginScene loads started from
        // ShowDefaultEventPopup, so later SendPrepare calls still find it.
        DontDestroyOnLoad(newGo);
        // The overlay starts hidden and first appears when SendPrepare shows it for a reply.
        BlockObject.Hide(true, true, true);

        // Until this runs, Logout and every Log* method would hand Net_ST a null sender.
        OnInitialized();
    }

    /// <summary>
    /// Raises the inherited IsCheckNetFailed flag; nothing in this class clears it, and
    /// ProcessCheckAppUpdate calls this as soon as its version request returns.
    /// </summary>
    public void SetCheckNetFailed()
    {
        IsCheckNetFailed = true;
    }

    /// <summary>
    /// Stores the text in DbMaintenanceState; ShowDefaultEventPopup builds its maintenance popup
    /// from the message token instead and does not read this value.
    /// </summary>
    public void SetDbMaintenance(string message)
    {
        DbMaintenanceState = message;
    }

    /// <summary>
    /// Adds a new GameObject from gameObject.AddChild() and puts a plain
    /// MonobehaviourCoroutineEvent on it; the Log* and Logout methods pass these to Net_ST in place
    /// of this.
    /// </summary>
    private MonobehaviourCoroutineEvent MakeNetSender()
    {
        GameObject go = gameObject.AddChild();
        return go.AddComponent<MonobehaviourCoroutineEvent>();
    }

    /// <summary>
    /// Opens a request by marking the reply incomplete and showing the overlay for it. Every path
    /// after this in a Process* method has to reach SendEnd with the same reply, otherwise
    /// IsComplete stays false and BlockObject.Hide is never called for that reply.
    /// </summary>
    protected void SendPrepare(NetReply reply)
    {
        reply.IsComplete = false;
        BlockObject.Show(reply);

        // Test builds log the real time here and again in SendEnd, so the two lines give the
        // request's duration.
        if (BuildConfig.Build == BuildType.Test)
            Debug.LogWarning("SendPrepare: " + Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Closes a request in a fixed order: state first, then overlay, then the caller's
    /// SendCompleteCallback, then the default popup. The callback therefore already sees IsComplete
    /// and IsSuccess, and it runs before any failure popup opens.
    /// </summary>
    protected void SendEnd(NetReply reply, bool isSuccess)
    {
        reply.IsComplete = true;
        reply.IsSuccess = isSuccess;
        BlockObject.Hide(reply);

        if (reply.SendCompleteCallback != null)
            reply.SendCompleteCallback(reply);

        // Only failures on replies with IsShowDefaultPopup set reach the popup. It uses the type
        // and message of whatever call last wrote reply.NetData, and types without a case there
        // get no popup.
        if (!isSuccess && reply.IsShowDefaultPopup)
            ShowDefaultEventPopup(reply.NetData.Type, reply.NetData.Message);

        if (BuildConfig.Build == BuildType.Test)
            Debug.LogWarning("SendEnd: " + reply.NetData.Type + ": " + Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Shows the stock popup for a server message type and returns whether the type was handled.
    /// True means offline mode, a popup, or a recognised type with no popup manager. False means an
    /// unlisted type, also reported to popupEndCallback as false. popupEndCallback gets true only
    /// when the general popup closes.
    /// </summary>
    public bool ShowDefaultEventPopup(MSG_TYPE msgType, object message, Action<bool> popupEndCallback = null)
    {
        // Offline mode suppresses every popup and returns true without calling popupEndCallback.
        if (G.IsOfflineMode)
            return true;

        var defaultMessage = string.Empty;
        var isNeedLogout = false;
        // Each case only chooses the text and whether a logout follows; BAD_CHUNK,
        // DUPLICATE_LOGIN, LOGIN_FIRST, LOG_OUT_FIRST and DB_MAINTENANCE are the five that set
        // isNeedLogout.
        switch (msgType)
        {
            case MSG_TYPE.SERVER_MSG_BAD_CHUNK:
                // These texts show the enum's integer value rather than a localized string; only
                // the duplicate-login, block and maintenance cases use other text.
                defaultMessage = "Error Code: " + ((int)msgType) + " Goto Title";
                isNeedLogout = true;
                break;

            case MSG_TYPE.SERVER_MSG_TYPE_NOT_FOUND:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_EMPTY_PACKET:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_SERVER_BUSY:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_DUPLICATE_LOGIN:
                // Uses a localized string from GameStringManager, unlike the numeric error texts.
                defaultMessage = GameStringManager.GetString(GameStringEnum.str_ConnectedCatchedAnotherDevice_QuitGame);
                isNeedLogout = true;
                break;

            case MSG_TYPE.SERVER_MSG_BLOCK_USER:
                {
                    // The message must be an MSG_paser whose first token is a time in
                    // yyyy-MM-dd-HH form and whose second token is the reason. ParseExact throws
                    // FormatException for any other form, and the time is shown again as
                    // [yyyy-MM-dd HH].
                    var parser = (MSG_paser)message;
                    DateTime dateTime = DateTime.ParseExact(parser.NextToken(), "yyyy-MM-dd-HH", CultureInfo.InvariantCulture);
                    defaultMessage = "Block To" + dateTime.ToString("[yyyy-MM-dd HH]") + " Reason: " + parser.NextToken();
                }
                break;

            case MSG_TYPE.SERVER_MSG_FAIL:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_LOGIN_FIRST:
                defaultMessage = "Error Code: " + ((int)msgType) + " Goto Title";
                isNeedLogout = true;
                break;

            case MSG_TYPE.SERVER_MSG_REQ_INVALID_VAL:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_NOT_FOUND_ID:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_LOG_OUT_FIRST:
                defaultMessage = "Error Code: " + ((int)msgType) + " Goto Title";
                isNeedLogout = true;
                break;

            case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_NO_PUSH_ID:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_NO_OS_TYPE:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_PASSWORD_WRONG:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_NO_TASK_PERMISSION:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_SOCIAL_TOKENS_EXPIRE:
                defaultMessage = "Error Code: " + ((int)msgType);
                break;

            case MSG_TYPE.SERVER_MSG_DB_MAINTENANCE:
                // The first token of the maintenance message is the server's own text; it becomes
                // one line of the longer popup built below.
                defaultMessage = ((MSG_paser)message).NextToken();
                isNeedLogout = true;
                break;

            // Success types and every other unlisted type land here: no popup, and false goes to
            // both the callback and the caller.
            default:
                if (popupEndCallback != null)
                    popupEndCallback(false);
                return false;
        }

        Action popupEndAction = null;

        if (isNeedLogout)
        {
            // The logout goes out through G.Net before any popup opens, so it is sent even when no
            // popup manager exists or the player never answers.
            G.Net.Logout();

            if (msgType == MSG_TYPE.SERVER_MSG_DUPLICATE_LOGIN)
            {
                // For a duplicate login, closing the popup quits the app; no scene change is
                // queued.
                popupEndAction = () => G.DeviceManager.QuitApp();
            }
            else if (msgType == MSG_TYPE.SERVER_MSG_DB_MAINTENANCE)
            {
                // Popup text: network and maintenance labels on one line, the server text, the
                // quit notice, a blank line, then the hint that cancelling continues offline.
                StringBuilder sb = new StringBuilder();
                sb.Append(GameStringManager.GetString(GameStringEnum.str_Network));
                sb.Append(" ");
                sb.AppendLine(GameStringManager.GetString(GameStringEnum.str_MaintenanceServer));
                sb.AppendLine(defaultMessage);
                sb.AppendLine(GameStringManager.GetString(GameStringEnum.str_QuitTheGame));
                sb.AppendLine();
                sb.Append(GameStringManager.GetString(GameStringEnum.str_IfCancel_Then_Connect_By_Offline));

                // Without an active popup manager the method returns true having sent the logout
                // but showing nothing, and popupEndCallback is not called.
                if (G.ActivePopupManager == null)
                    return true;

                // IsConnectWaiting stays true until the player answers; the answer callback clears
                // it after acting.
                IsConnectWaiting = true;

                var openPopupObject = G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething);
                var popup = openPopupObject.GetComponent<NewSomethingPopup>();
                // This overload's callback takes a yes/no answer. Yes quits the app; no stops
                // running requests, switches to offline mode, clears the scene and loads
                // LoginScene.
                popup.InitSomethingPopup(sb.ToString(), isYes =>
                {
                    if (isYes)
                    {
                        G.DeviceManager.QuitApp();
                    }
                    else
                    {
                        ForceStop();
                        G.SetOffline();
                        G.ClearScene();
                        // StopAllCoroutines runs before LoadScene, so no coroutine started on this
                        // component carries on into LoginScene.
                        StopAllCoroutines();
                        SceneManager.LoadScene("LoginScene");
                    }
                    IsConnectWaiting = false;
                }, true);
                // Returns before the general popup below, so this branch never calls
                // popupEndCallback.
                return true;
            }
            else
            {
                // BAD_CHUNK, LOGIN_FIRST and LOG_OUT_FIRST return to LoginScene only after the
                // player closes the popup; without a popup manager this action never runs.
                popupEndAction = () =>
                {
                    ForceStop();
                    G.ClearScene();
                    StopAllCoroutines();
                    SceneManager.LoadScene("LoginScene");
                };
            }
        }

        // General popup for every handled type except maintenance. With no popup manager nothing
        // is shown and no callback runs, and the method still returns true.
        PopupManager popupManager = G.ActivePopupManager;
        if (popupManager != null)
        {
            // Marks a popup as pending until the close callback below clears it.
            IsConnectWaiting = true;

            var openPopupObject = popupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething);
            var popup = openPopupObject.GetComponent<NewSomethingPopup>();
            // On close, the logout scene change or quit action runs first, then
            // popupEndCallback(true), then IsConnectWaiting is cleared.
            popup.InitSomethingPopup(defaultMessage, () =>
            {
                if (popupEndAction != null)
                    popupEndAction();

                if (popupEndCallback != null)
                    popupEndCallback(true);

                IsConnectWaiting = false;
            }, true);
        }

        return true;
    }

    /// <summary>
    /// True when G.Auth reports no login. Most Process* methods test it to take a local-only path:
    /// they skip the server and either report success at once or apply their change to local state
    /// alone.
    /// </summary>
    public bool IsSKipNetwork()
    {
        return !G.Auth.IsLogined();
    }

    /// <summary>
    /// Applies one item by starting the G.Net coroutine for its type and never calls SendPrepare or
    /// SendEnd itself, so reply is completed by the inner coroutine. For gold, jewels and eggs from
    /// a post, unknown item types and inventory items outside the booster and character ranges, no
    /// coroutine runs and reply is left untouched.
    /// </summary>
    public IEnumerator ApplyItem(NetReply reply, Item item, string type, bool isSendPost = false, bool isFromPost = false)
    {
        if (isSendPost)
        {
            // With isSendPost the item is mailed to the player instead of applied, and type
            // becomes the mail title.
            yield return StartCoroutine(G.Net.ProcessSendPostMe(reply, new[] { item }, type));
        }
        else if (item.Type == ItemType.Gold)
        {
            // Gold and jewels from a post are only pattern-logged here; this method sends no gold
            // or gem request for them.
            if (isFromPost)
            {
                LogPattern_Gold(type, item.Value);
            }
            else
            {
                yield return StartCoroutine(G.Net.ProcessAddGold(reply, item.Value, type));
            }
        }
        else if (item.Type == ItemType.Jewel)
        {
            if (isFromPost)
            {
                LogPattern_Jewel(type, item.Value);
            }
            else
            {
                yield return StartCoroutine(G.Net.ProcessAddJewel(reply, item.Value, type));
            }
        }
        else if (item.Type == ItemType.Egg)
        {
            if (isFromPost)
            {
                // Nothing
            }
            else
            {
                yield return StartCoroutine(G.Net.ProcessAddEgg(reply, item.Value));
            }
        }
        else if (item.Type == ItemType.InvenItem)
        {
            // Booster durations are 30 * 60 = 1800 and 60 * 60 = 3600 seconds per item. item.Value
            // is passed on as the count, so two 30-minute boosters extend the timer by 3600
            // seconds.
            if (item.SubType == (int)ItemSubType.GoldBooster2X30)
            {
                yield return StartCoroutine(G.Net.ProcessUseTimeBooster(reply, UsedItemType.GoldBooster, item.SubType, 30 * 60, isFromPost, item.Value));
            }
            else if (item.SubType == (int)ItemSubType.GoldBooster2X60)
            {
                yield return StartCoroutine(G.Net.ProcessUseTimeBooster(reply, UsedItemType.GoldBooster, item.SubType, 60 * 60, isFromPost, item.Value));
            }
            else if (item.SubType == (int)ItemSubType.ExpBooster2X30)
            {
                yield return StartCoroutine(G.Net.ProcessUseTimeBooster(reply, UsedItemType.ExpBooster, item.SubType, 30 * 60, isFromPost, item.Value));
            }
            else if (item.SubType == (int)ItemSubType.ExpBooster2X60)
            {
                yield return StartCoroutine(G.Net.ProcessUseTimeBooster(reply, UsedItemType.ExpBooster, item.SubType, 60 * 60, isFromPost, item.Value));
            }
            else if (item.SubType >= (int)ItemSubType.CharacterStartIndex && item.SubType < ((int)ItemSubType.CharacterStartIndex) + Character.Table.Count)
            {
                yield return StartCoroutine(G.Net.ProcessUseCharacter(reply, item, isFromPost));
            }

            // Every inventory item is pattern-logged after its request finishes, whether or not
            // one of the branches above matched it.
            LogPattern_Item(type, item);
        }
    }

    /// <summary>
    /// Looks up the uid for G.PlayerDataInfo.LoginId and stores the first token of the reply as
    /// LoginUid. Success is reported without checking the reply type, so the cast and token read
    /// rely on the FIND_ID reply having arrived.
    /// </summary>
    public IEnumerator ProcessSetUid(NetReply reply)
    {
        SendPrepare(reply);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_Find_id(this, G.PlayerDataInfo.LoginId), new[] { MSG_TYPE.FIND_ID }, false));
        var parser = (MSG_paser)reply.NetData.Message;

        G.PlayerDataInfo.LoginUid = parser.NextToken();

        SendEnd(reply, true);
    }

    /// <summary>
    /// Writes the value "nick" from G.PlayerDataInfo.LoginId as it stands; success is reported
    /// without inspecting the reply type.
    /// </summary>
    public IEnumerator ProcessSetNickname(NetReply reply)
    {
        SendPrepare(reply);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "nick", G.PlayerDataInfo.LoginId), new[] { MSG_TYPE.VALUE_SET }, false));

        SendEnd(reply, true);
    }

    // 처리하지 않음 IsSKipNetwork()
    public IEnumerator ProcessSetFacebookId(NetReply reply, string facebookId)
    {
        // Stores facebookId under "fb_id"; ProcessLink calls this with its own reply after a
        // successful Facebook link.
        SendPrepare(reply);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "fb_id", facebookId), new[] { MSG_TYPE.VALUE_SET }, false));

        SendEnd(reply, true);
    }

    /// <summary>
    /// Logs in with the stored LoginUid and Password. LOGIN, wrong-password and unknown-id replies
    /// are all accepted and SendEnd reports success for each, so callers tell them apart by
    /// reply.NetData.Type.
    /// </summary>
    public IEnumerator ProcessLoginGuest(NetReply reply, string pushType)
    {
        SendPrepare(reply);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_Login(this, G.PlayerDataInfo.LoginUid, G.PlayerDataInfo.Password, pushType), new[] { MSG_TYPE.LOGIN, MSG_TYPE.SERVER_MSG_PASSWORD_WRONG, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID }, false));

        SendEnd(reply, true);
    }

    /// <summary>
    /// Same pattern as ProcessLoginGuest: an expired social token or an unknown id also ends as
    /// success, and reply.NetData.Type carries the real outcome.
    /// </summary>
    public IEnumerator ProcessLoginSocial(NetReply reply, AuthType authType, string id, string token, string pushType)
    {
        SendPrepare(reply);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_SocialLogin(this, authType.GetTypeString(), id, token, pushType), new[] { MSG_TYPE.LOGIN_SOCIAL, MSG_TYPE.SERVER_MSG_SOCIAL_TOKENS_EXPIRE, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID }, false));

        SendEnd(reply, true);
    }

    // 처리하지 않음 IsSKipNetwork()
    public IEnumerator ProcessLink(NetReply reply, AuthType authType, string id)
    {
        SendPrepare(reply);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_SocialLink(this, authType.GetTypeString(), id, false), new[] { MSG_TYPE.SOCIAL_LINK, MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL, MSG_TYPE.SERVER_MSG_SOCIAL_TOKENS_EXPIRE }, false));
        // Only a Facebook link that came back as SOCIAL_LINK also stores the id. The nested
        // request uses its own reply, so reply.NetData still holds the link result when the caller
        // inspects it.
        if (authType == AuthType.Facebook && reply.NetData.Type == MSG_TYPE.SOCIAL_LINK)
        {
            var reply2 = new NetReply();
            reply.CopyOptions(reply2);
            yield return StartCoroutine(ProcessSetFacebookId(reply2, id));
        }

        SendEnd(reply, true);
    }

    // 처리하지 않음 IsSKipNetwork()
    public IEnumerator ProcessUnlink(NetReply reply, AuthType authType)
    {
        SendPrepare(reply);

        // Unlinking sends an empty id with the last flag true, where ProcessLink sends the id with
        // false.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_SocialLink(this, authType.GetTypeString(), string.Empty, true), new[] { MSG_TYPE.SOCIAL_LINK, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID }, false));

        SendEnd(reply, true);
    }

    public IEnumerator ProcessJoin(NetReply reply, string pushType)
    {
        SendPrepare(reply);

        // The name lookup uses a separate reply, so reply.NetData ends up holding the join result
        // rather than this first step.
        var reply2 = new NetReply();
        reply.CopyOptions(reply2);
        // Reads the public value "pv||my_name" through FREE_SET; the first token of that reply
        // becomes LoginId, which the join below sends together with the stored Password.
        yield return StartCoroutine(ProcessWaitForCall(reply2.NetData, () => Net_ST.I.FREE_SET(this, "pv||my_name", MSG_TYPE.PUBLIC_VALUE), new[] { MSG_TYPE.PUBLIC_VALUE }, false));
        var parser = (MSG_paser)reply2.NetData.Message;
        G.PlayerDataInfo.LoginId = parser.NextToken();

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_Join(this, G.PlayerDataInfo.LoginId, G.PlayerDataInfo.Password, string.Empty, string.Empty, pushType, string.Empty), new[] { MSG_TYPE.JOIN, MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL }, false));
        parser = (MSG_paser)reply.NetData.Message;
        // The first token of the join reply becomes LoginUid, and success is reported without
        // inspecting the reply type.
        G.PlayerDataInfo.LoginUid = parser.NextToken();

        SendEnd(reply, true);
    }

    /// <summary>
    /// Sends a logout without waiting for a reply and without the overlay, through _etcBehaviour;
    /// ShowDefaultEventPopup calls G.Net.Logout() for its logout cases.
    /// </summary>
    public void Logout()
    {
        Net_ST.I.Call_Logout(_etcBehaviour);
    }

    /// <summary>
    /// Waiting counterpart of Logout, sent through this component and bracketed by SendPrepare and
    /// SendEnd.
    /// </summary>
    public IEnumerator ProcessLogout(NetReply reply)
    {
        SendPrepare(reply);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_Logout(this), new[] { MSG_TYPE.LOGOUT }, false));

        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetSocialList(NetReply reply)
    {
        SendPrepare(reply);

        // The request names the single key "social_list"; the reply's first token holds the whole
        // list.
        var serverSetString = new ServerSetMessageBuilder();
        serverSetString.Append("social_list");

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_GET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_GET)
        {
            var socialList = new NetSocialList();

            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var socialListString = parser.NextToken();

            var socialTypes = new List<AuthType>();
            var socialIds = new List<string>();

	        var ids = new List<string>();
	        // An empty value or the literal "0" means nothing is linked, leaving all three arrays
	        // empty.
	        if (!string.IsNullOrEmpty(socialListString) && socialListString != "0")
	        {
		        // Entries are comma-separated "type:id" pairs; each one is split at ':' and
		        // token[1] is read, so every entry must contain a colon.
		        var list = socialListString.Split(',');
		        foreach (var item in list)
		        {
			        // Ids keeps every raw entry in order, repeated types included.
			        ids.Add(item);

			        var token = item.Split(':');
			        var socialType = token[0].ParseAuthType();
			        // Only the first id per AuthType is kept in SocialTypes and SocialIds. For
			        // three entries where the first and third parse to the same type, Ids has
			        // three items and the other two arrays have two.
			        if (socialTypes.Contains(socialType) == false)
			        {
				        socialTypes.Add(socialType);
				        socialIds.Add(token[1]);
			        }
		        }
	        }

	        socialList.Ids = ids.ToArray();
            socialList.SocialTypes = socialTypes.ToArray();
            socialList.SocialIds = socialIds.ToArray();

            // The callback gets the parsed NetSocialList through CustomData; on failure CustomData
            // is left as it was.
            reply.CustomData = socialList;

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetSocialList(NetReply reply, string nick)
    {
        SendPrepare(reply);

        var serverSetString = new ServerSetMessageBuilder();
        serverSetString.Append("social_list");

        // Same as the overload above but for another player's nick, using VALUE_GET_NICK;
        // NetSocialList.Ids is not filled here.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet_Nick(this, serverSetString.GetText(), nick), new[] { MSG_TYPE.VALUE_GET_NICK }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_GET_NICK)
        {
            var socialList = new NetSocialList();

            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var socialListString = parser.NextToken();

            var socialTypes = new List<AuthType>();
            var socialIds = new List<string>();

            if (!string.IsNullOrEmpty(socialListString) && socialListString != "0")
            {
                var list = socialListString.Split(',');
                foreach (var item in list)
                {
                    var token = item.Split(':');
                    var socialType = token[0].ParseAuthType();
                    if (socialTypes.Contains(socialType) == false)
                    {
                        socialTypes.Add(socialType);
                        socialIds.Add(token[1]);
                    }
                }
            }

            socialList.SocialTypes = socialTypes.ToArray();
            socialList.SocialIds = socialIds.ToArray();

            reply.CustomData = socialList;

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    public IEnumerator ProcessChangePassword(NetReply reply)
    {
        SendPrepare(reply);

        // Sends G.PlayerDataInfo.Password as it currently stands, so the new password has to be
        // stored there before this runs; success is reported without checking the reply type.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "password", G.PlayerDataInfo.Password), new[] { MSG_TYPE.VALUE_SET }, false));

        SendEnd(reply, true);
    }

    public IEnumerator ProcessLoadNotices(NetReply reply)
    {
        SendPrepare(reply);

        // Logged-out players get an empty list, so readers of G.NoticeList see an empty list
        // rather than a stale one from this path.
        if (IsSKipNetwork())
        {
            G.NoticeList = new List<NoticeData>();
            SendEnd(reply, true);
            yield break;
        }

        // ClientSettings.LanguageCodeInternal is mapped to a SystemLanguage; the locale string
        // built from it selects which banner list the server returns.
        var language = LocaleManager.IntIndexToSystemLanguage(ClientSettings.LanguageCodeInternal);

        // At most two passes: the first in the client's language, a second in English only if the
        // first came back empty.
        for (var loop = 0; loop < 2; ++loop)
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "event_urls|a_big_" + LocaleManager.SystemLanguageToLocaleString(language)), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

            var noticeList = new List<NoticeData>();
            //선도착한 단말 배너이미지를 받은후 1번   EN 기본값을 받기 위해 2번 반복
            var parser = (MSG_paser)reply.NetData.Message;
            // Reply layout: a count, then title, image URL and click URL per notice; Int32.Parse
            // throws on a non-numeric count.
            var count = Int32.Parse(parser.NextToken());
            for (var i = 0; i < count; i++)
            {
                //타이틀	이미지URL	클릭URL
                var title = parser.NextToken();
                var url = parser.NextToken();
                var clickUrl = parser.NextToken();

                var sprReq = new SpriteRequest();
                // Each image load is started but not awaited; NoticeData keeps the SpriteRequest,
                // which may complete after SendEnd has already run.
                StartCoroutine(G.ResourceManager.ProcessLoadSpriteFromUrl(sprReq, url));

                noticeList.Add(new NoticeData { ImageUrl = url, ImageSprite = sprReq, ClickUrl = clickUrl, Title = title });
            }

            // Replaced on every pass, so an empty first-pass list is overwritten by the English
            // list.
            G.NoticeList = noticeList;

            //선도착한 단말 배너이미지를 받은후 빈 화면 이라면 EN default로 한번더 받를 받기위해 언어값 변경
            if (count == 0 && language != SystemLanguage.English)
            {
                // Example: Korean with zero notices switches to English and loops once more. If
                // English also returns zero, language is now English, so the else branch breaks.
                language = SystemLanguage.English;
            }
            else
            {
                break;
            }

        }

        // Reports success whatever the server returned, an empty list included.
        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetServerTime(NetReply reply)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        // Requests the public value "time"; its first token must parse as Int64.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "time"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var serverTime = Int64.Parse(parser.NextToken());

            // DateTime.Now.Ticks counts 100-nanosecond units, so dividing by 10000 gives local
            // milliseconds since 0001-01-01. The stored difference is the server value minus that
            // count, measured against local rather than UTC time.
            G.ServerTimeDiff = serverTime - DateTime.Now.Ticks / 10000L;
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetDataPath(NetReply reply)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "table_url"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var dataPathUrl = parser.NextToken();

            // The first token is passed to DataLoader as the data path URL without further checks.
            G.DataLoader.SetDataPathUrl(dataPathUrl);
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetDataVersion(NetReply reply)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "table_ver"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var dataVersionUrl = parser.NextToken();

            // The first token goes to DataLoader.SetDataVersion as is.
            G.DataLoader.SetDataVersion(dataVersionUrl);
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Has no IsSKipNetwork check, so it also runs before login. It reads the public value
    /// "ver_and" and, only when an update is reported, "google_url" as the store link.
    /// </summary>
    public IEnumerator ProcessCheckAppUpdate(NetReply reply)
    {
        SendPrepare(reply);
        
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "ver_and"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));
        // Raises IsCheckNetFailed as soon as the first request returns, before its reply is read.
        SetCheckNetFailed();

        var parser = (MSG_paser)reply.NetData.Message;
        var serverVersion = parser.NextToken();
        // When DataLoader.VersionCompare of the server value against the literal "1.1.9" returns
        // zero or more, the result is HasUpdate false and the store URL is not fetched.
        if (DataLoader.VersionCompare(serverVersion, "1.1.9") >= 0)
        {
            reply.CustomData = new NetCheckAppUpdate { HasUpdate = false };

            SendEnd(reply, true);
            yield break;
        }

        // This request reuses reply.NetData, so afterwards the reply holds the store URL answer
        // rather than the version.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "google_url"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        parser = (MSG_paser)reply.NetData.Message;
        var storeUrl = parser.NextToken();

        // CustomData carries the server version and store link; both branches report success.
        reply.CustomData = new NetCheckAppUpdate { HasUpdate = true, ServerVersion = serverVersion, StoreUrl = storeUrl };

        SendEnd(reply, true);
    }

    /// <summary>
    /// Checks the connection by requesting "ver_and". With waitTime above zero it first asks Net_ST
    /// to connect and waits that many real-time seconds, failing early if the socket drops to
    /// DISCONNECT. The wait runs to its full length even when the socket connects sooner.
    /// </summary>
    public IEnumerator ProcessCheckOnline(NetReply reply, float waitTime = 0.0f)
    {
        SendPrepare(reply);

        if (waitTime > 0.0f)
        {
            // 네트워크 체크전에 연결요청
            Net_ST.I.Connect();
            // realtimeSinceStartup is unaffected by Time.timeScale, so the wait also ends while
            // the game is paused; waitTime 3 waits until three real seconds have passed.
            var time = Time.realtimeSinceStartup + waitTime;
            while (time > Time.realtimeSinceStartup)
            {
                // 네트워크가 끊어졌다면 네트워크 체크로 넘어감
                if (Net_ST.I.Get_State() == SOCKET_STATE.DISCONNECT)
                {
                    // A drop to DISCONNECT during the wait ends the check as a failure without
                    // sending any request.
                    SendEnd(reply, false);
                    yield break;
                }

                // yield return null resumes on the next frame, so the socket state is polled once
                // per frame.
                yield return null;
            }
        }


        // Unlike the other calls this one passes true as the last argument and also accepts
        // SERVER_MSG_DB_MAINTENANCE, which then ends as a failure below.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "ver_and"), new[] { MSG_TYPE.PUBLIC_VALUE, MSG_TYPE.SERVER_MSG_DB_MAINTENANCE }, true));
        // Cleared before SendEnd so a failure after the request does not open the default error
        // popup; callers read reply.NetData.Type, which may be the maintenance type.
        reply.IsShowDefaultPopup = false;
        if (reply.NetData.Type != MSG_TYPE.PUBLIC_VALUE)
        {
            SendEnd(reply, false);
            yield break;
        }

        SendEnd(reply, true);
    }

    public IEnumerator ProcessLoadAdsStates(NetReply reply)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "ads_states"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var adsStateString = parser.NextToken();
            // The value is a comma list with one entry per NativeAdsType value in enum order;
            // extra entries are ignored, and the list needs at least as many entries as the enum
            // has values.
            var adsStatesString = adsStateString.Split(',');
            var nativeTypesCount = Enum.GetValues(typeof(NativeAdsType)).Length;
            G.AdsStates = new bool[nativeTypesCount];

            for (var i = 0; i < G.AdsStates.Length; i++)
            {
                // Only the exact string "1" enables a slot: with two enum values, "1,0" gives
                // [true, false].
                G.AdsStates[i] = adsStatesString[i] == "1";
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    public IEnumerator ProcessGetPatternLogState(NetReply reply)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        // Requests "pattern_log"; its first token decides whether the LogPattern_* helpers send
        // anything.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "pattern_log"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var stateString = parser.NextToken();

            // Only "1" turns pattern logging on; any other value, empty included, turns it off.
            G.IsSendPatternLog = stateString == "1";

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Computes the next weekly ranking reset. It first refreshes the server clock offset through
    /// ProcessGetServerTime, then reads "reset_time" as "hour,dayOfWeek" and walks forward from
    /// ServerClock.Now to the next matching weekday and hour.
    /// </summary>
    public IEnumerator ProcessGetRankResetTime(NetReply reply)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        // The clock refresh uses a fresh NetReply with default options, not one copied from reply;
        // its failure fails the whole call.
        var reply1 = new NetReply();
        yield return StartCoroutine(ProcessGetServerTime(reply1));
        if (reply1.IsSuccess == false)
        {
            SendEnd(reply, false);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "reset_time"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var timeString = parser.NextToken();
            var timeList = timeString.Split(',');

            // dayOfWeek is compared with the integer value of DateTime.DayOfWeek, where Sunday is
            // 0 and Saturday is 6.
            var hour = Int32.Parse(timeList[0]);
            var dayOfWeek = Int32.Parse(timeList[1]);

            G.RankingResetTime = ServerClock.Now;
            // If today is the reset day and the reset hour has already been reached, today no
            // longer counts. Example with "5,1": on a Monday at 10:00, 5 <= 10, so the date moves
            // to Tuesday and the loop below walks on to the next Monday; on a Monday at 03:00 the
            // date stays.
            if ((int)G.RankingResetTime.DayOfWeek == dayOfWeek && hour <= G.RankingResetTime.Hour)
            {
                G.RankingResetTime = G.RankingResetTime.AddDays(1);
            }
            while ((int)G.RankingResetTime.DayOfWeek != dayOfWeek)
            {
                G.RankingResetTime = G.RankingResetTime.AddDays(1);
            }
            // The result is the found day at hour:00:00, then shifted back nine hours; in the
            // example, Monday 05:00 becomes Sunday 20:00.
            G.RankingResetTime = new DateTime(G.RankingResetTime.Year, G.RankingResetTime.Month, G.RankingResetTime.Day, hour, 0, 0).AddHours(-9);

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Resets the player's saved progress. Every key below is written as zero or empty in one
    /// VALUE_SET, and PlayerPrefs is wiped only once the server accepted it or the player is
    /// offline.
    /// </summary>
    public IEnumerator ProcessClearUser(NetReply reply, int exp, int jackpot, int gold, int jewel)
    {
        SendPrepare(reply);

        // exp
        // jackpot
        // character upgrade
        // treasure clear
        // episode clear
        // treasure equip
        // achivement clear
        // play log clear
        // selected character clear
        // selected treasure clear
        var serverSetString = new ServerSetMessageBuilder();
        serverSetString.Append("exp", "0");
        serverSetString.Append("jackpot_value", "0");
        // One character key per Character.Table entry, numbered from 1 with two digits: i = 0
        // gives "ch_01", i = 11 gives "ch_12".
        for (var i = 0; i < Character.Table.Count; i++)
        {
            serverSetString.Append(string.Format("ch_{0:D2}", i + 1), string.Empty);
        }
        serverSetString.Append("treasures", string.Empty);
        serverSetString.Append("ep_index", "0");
        serverSetString.Append("ep_status", string.Empty);
        serverSetString.Append("used_item_01", string.Empty);
        serverSetString.Append("used_item_02", string.Empty);
        serverSetString.Append("used_item_03", string.Empty);
        serverSetString.Append("used_item_04", string.Empty);
        serverSetString.Append("achievements", string.Empty);
        serverSetString.Append("sel_char_id", string.Empty);
        serverSetString.Append("sel_treasures", string.Empty);
        serverSetString.Append("play_logs", string.Empty);
        // Best and today scores are reset for four episodes, written as numbers rather than
        // strings.
        serverSetString.Append("best_score_01", 0);
        serverSetString.Append("best_score_02", 0);
        serverSetString.Append("best_score_03", 0);
        serverSetString.Append("best_score_04", 0);
        serverSetString.Append("today_score_01", 0);
        serverSetString.Append("today_score_02", 0);
        serverSetString.Append("today_score_03", 0);
        serverSetString.Append("today_score_04", 0);

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        // Offline, no request is sent and the local wipe still happens; online,
        // PlayerPrefs.DeleteAll runs only after a VALUE_SET reply.
        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            // PlayerPrefs
            PlayerPrefs.DeleteAll();

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }

    }

    /// <summary>
    /// Joins the ids with '|' for the string overload and passes the array length as the count.
    /// </summary>
    public IEnumerator ProcessCheckFriends(NetReply reply, string[] friendIds)
    {
        yield return StartCoroutine(ProcessCheckFriends(reply, string.Join("|", friendIds), friendIds.Length));
    }

    /// <summary>
    /// Checks which of the '|'-separated ids are friends. Offline, every id is reported as a
    /// friend; online, the reply holds one character per id in request order, and only 'o' counts
    /// as a friend.
    /// </summary>
    public IEnumerator ProcessCheckFriends(NetReply reply, string friendIds, int count)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            // The offline array has one true per '|'-separated part, so "a|b|c" gives three trues.
            reply.CustomData = new NetCheckFriend { ContainsResults = friendIds.Split('|').Select(p => true).ToArray() };
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_SocialFriendCheck(this, friendIds), new[] { MSG_TYPE.FRIEND_CHECK }, false));

        if (reply.NetData.Type == MSG_TYPE.FRIEND_CHECK)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var resultString = parser.NextToken();

            var result = new NetCheckFriend();
            result.ContainsResults = new bool[friendIds.Length];
            // Reads count characters of the result string: "oxo" for three ids gives [true, false,
            // true]. The string must have at least count characters.
            for (var i = 0; i < count; i++)
            {
                if (resultString[i] == 'o')
                    result.ContainsResults[i] = true;
                else
                    result.ContainsResults[i] = false;
            }

            reply.CustomData = result;

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessCheckFriendRecords(NetReply reply)
    {
        // Builds G.FriendRankDatas and keeps only the entries the server confirms as friends;
        // offline it becomes an empty array.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.FriendRankDatas = new RankData[0];
            SendEnd(reply, true);
            yield break;
        }

        // RankData 작성
        yield return StartCoroutine(G.ProcessLoadFriendRankDatas(reply));

        // 실제 친구 여부 확인
        var serverSetString = new ServerSetMessageBuilder();
        // Each rank entry is checked as "facebook:" plus its Id, in array order, so the result
        // string lines up with G.FriendRankDatas by index.
        foreach (var p in G.FriendRankDatas)
        {
            serverSetString.Append("facebook:" + p.Id);
        }
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_SocialFriendCheck(this, serverSetString.GetText()), new[] { MSG_TYPE.FRIEND_CHECK }, false));

        if (reply.NetData.Type == MSG_TYPE.FRIEND_CHECK)
        {
            // parser
            if (reply.NetData.Message != null)
            {
                // With no message, every entry loaded above is kept.
                var parser = (MSG_paser)reply.NetData.Message;
                var resultString = parser.NextToken();
                for (var i = 0; i < G.FriendRankDatas.Length; i++)
                {
                    // Non-friends are set to null here and removed after the loop, so indexes stay
                    // aligned with the result string while it is read.
                    if (resultString[i] != 'o')
                        G.FriendRankDatas[i] = null;
                }
            }

            // Compacts the array by dropping the nulled entries.
            G.FriendRankDatas = G.FriendRankDatas.Where(p => p != null).ToArray();
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetFriendRecords(NetReply reply, int episodeIndex)
    {
        // Loads friend best scores and record details for one episode. It runs
        // ProcessCheckFriendRecords first so G.FriendRankDatas holds only confirmed friends, then
        // reads two values per friend with VALUE_GET_SOCIAL.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.FriendRankDatas = new RankData[0];
            SendEnd(reply, true);
            yield break;
        }

        // The friend check gets its own reply so reply.NetData stays free for the score requests.
        var reply2 = new NetReply();
        reply.CopyOptions(reply2);

        // 친구 목록만 불러옴 얻음(기록처리x), 미리 예외처리
        yield return StartCoroutine(ProcessCheckFriendRecords(reply2));
        if (reply2.IsSuccess == false)
        {
            SendEnd(reply, false);
            yield break;
        }
        // No friends means nothing to read; the call ends as success with the empty array.
        if (G.FriendRankDatas.Length == 0)
        {
            SendEnd(reply, true);
            yield break;
        }

        // 친구 기록 읽기
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet_S(this, string.Format("best_score_{0:D2}", episodeIndex + 1)), new[] { MSG_TYPE.VALUE_GET_SOCIAL }, false));
        // The score request sends only the key, e.g. "best_score_01" for episodeIndex 0; the reply
        // is read as one token per entry of G.FriendRankDatas in array order, and empty tokens
        // become 0.
        if (reply.NetData.Message != null)
        {
            var parser = (MSG_paser)reply.NetData.Message;

            foreach (var p in G.FriendRankDatas)
            {
                var record = parser.NextToken();

                // Int32.Parse throws for a non-empty, non-numeric token.
                if (string.IsNullOrEmpty(record) == false)
                {
                    p.Records[episodeIndex] = Int32.Parse(record);
                }
                else
                {
                    p.Records[episodeIndex] = 0;
                }
            }
        }

        // The second pass reads "best_score_NN_info" the same way; an empty token clears the
        // entry's record info.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet_S(this, string.Format("best_score_{0:D2}_info", episodeIndex + 1)), new[] { MSG_TYPE.VALUE_GET_SOCIAL }, false));
        if (reply.NetData.Message != null)
        {
            var parser = (MSG_paser)reply.NetData.Message;

            foreach (var p in G.FriendRankDatas)
            {
                var recordInfo = parser.NextToken();

                if (string.IsNullOrEmpty(recordInfo) == false)
                {
                    p.RecordInfos[episodeIndex] = RecordInfoData.Deserialize(recordInfo);
                }
                else
                {
                    p.RecordInfos[episodeIndex] = null;
                }
            }
        }

        // Neither score request's reply type is checked; the method reports success once both have
        // returned.
        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetWorldRecords(NetReply reply, int episodeIndex, int recordCount = 1)
    {
        // Fetches the top recordCount players for an episode together with the player's own rank.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            // Offline every episode, not only episodeIndex, gets a fresh array of recordCount null
            // slots.
            for (var i = 0; i < GameRule.Data.EpisodeCount; i++)
                G.WorldRankDatas[i] = new RankData[recordCount];
            SendEnd(reply, true);
            yield break;
        }

        // RANK_MY from position 0 for recordCount players, asking for the info key and "fb_id" as
        // extra fields, so each player brings four tokens: login id, best score, score info and
        // Facebook id.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_RankMy(this,
                string.Format("best_score_{0:D2}", episodeIndex + 1), 0, recordCount,
                string.Format("best_score_{0:D2}_info|fb_id", episodeIndex + 1)), new[] { MSG_TYPE.RANK_MY }, false));

        if (reply.NetData.Type == MSG_TYPE.RANK_MY)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            // Reply header: the player's rank, a score that is skipped, then how many ranked
            // players follow.
            var myRank = Int32.Parse(parser.NextToken());
            parser.NextToken(); // ignore Score
            var rankUserCount = Int32.Parse(parser.NextToken());

            G.PlayerDataInfo.MyRanks[episodeIndex] = myRank;
            // The cached array is created or resized to the returned count; Array.Resize keeps
            // existing entries up to the new length, and every slot is overwritten below.
            if (G.WorldRankDatas[episodeIndex] == null)
            {
                G.WorldRankDatas[episodeIndex] = new RankData[rankUserCount];
            }
            else if (G.WorldRankDatas[episodeIndex].Length != rankUserCount)
            {
                Array.Resize(ref G.WorldRankDatas[episodeIndex], rankUserCount);
            }

            for (var i = 0; i < rankUserCount; ++i)
            {
                var loginId = parser.NextToken();
                var bestRecord = parser.NextToken();
                var bestRecordInfo = parser.NextToken();
                var fbId = parser.NextToken();

                // A row with no score, or the player's own row, is filled from local player data
                // instead of the reply, so its name, profile picture and record come from
                // G.PlayerDataInfo.
                if (string.IsNullOrEmpty(bestRecord) || (string.IsNullOrEmpty(loginId) == false && loginId == G.PlayerDataInfo.LoginId))
                {
                    G.WorldRankDatas[episodeIndex][i] = new RankData
                    {
                        Name = string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name,
                        ProfileUrl = G.PlayerDataInfo.ProfileUrl_Small,
                        Records = new int[GameRule.Data.EpisodeCount],
                    };
                    G.WorldRankDatas[episodeIndex][i].LoginId = loginId;
                    G.WorldRankDatas[episodeIndex][i].Records[episodeIndex] = G.PlayerDataInfo.BestRecords[episodeIndex];
                    G.WorldRankDatas[episodeIndex][i].RecordInfos[episodeIndex] = G.PlayerDataInfo.BestRecordInfos[episodeIndex];
                    G.WorldRankDatas[episodeIndex][i].Id = fbId;
                }
                else
                {
                    G.WorldRankDatas[episodeIndex][i] = new RankData
                    {
                        LoginId = loginId,
                        Name = loginId,                             // default
                        ProfileUrl = string.Empty,
                        Records = new int[GameRule.Data.EpisodeCount],
                        RecordInfos = new RecordInfoData[GameRule.Data.EpisodeCount],
                    };
                    G.WorldRankDatas[episodeIndex][i].Records[episodeIndex] = Int32.Parse(bestRecord);
                    G.WorldRankDatas[episodeIndex][i].RecordInfos[episodeIndex] = RecordInfoData.Deserialize(bestRecordInfo);
                    G.WorldRankDatas[episodeIndex][i].Id = fbId;
                }
            }

            // Names and pictures from Facebook replace the login ids only when the player is
            // signed in with Facebook, and only for rows carrying a Facebook id.
            if (G.Auth.IsLogined(AuthType.Facebook))
            {
                yield return StartCoroutine(GetFacebookInfo(reply, G.WorldRankDatas[episodeIndex]));
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetNearWorldRecords(NetReply reply, int episodeIndex, int recordCount = 1)
    {
        // Fetches the players just above the player in an episode's ranking. Offline, or with no
        // best score in that episode, the cache is set to null and success is reported.
        SendPrepare(reply);

        if (IsSKipNetwork() || G.PlayerDataInfo.BestRecords[episodeIndex] <= 0)
        {
            G.WorldRankNearDatas[episodeIndex] = null;
            SendEnd(reply, true);
            yield break;
        }

        // 내 랭킹 요청
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_RankMy(this, string.Format("best_score_{0:D2}", episodeIndex + 1), 0, 0, null), new[] { MSG_TYPE.RANK_MY }, false));
        // The first request asks for zero rows only to learn the player's rank.
        var parser = (MSG_paser)reply.NetData.Message;
        var myRank = Int32.Parse(parser.NextToken());
        parser.NextToken(); // ignore Score
        parser.NextToken(); // ignore Count

        // 랭킹 요청
        var startIndex = Mathf.Max(0, myRank - recordCount - 1);
        // startIndex = max(0, myRank - recordCount - 1), and one extra row is requested to leave
        // room for the player's own row. Example: myRank 10 with recordCount 5 gives startIndex 4
        // and 6 rows; myRank 3 gives startIndex 0.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_RankMy(this, string.Format("best_score_{0:D2}", episodeIndex + 1), startIndex, recordCount + 1, string.Format("best_score_{0:D2}_info", episodeIndex + 1)), new[] { MSG_TYPE.RANK_MY }, false));

        parser = (MSG_paser)reply.NetData.Message;
        parser.NextToken(); // ignore Rank
        parser.NextToken(); // ignore Score
        var rankUserCount = Int32.Parse(parser.NextToken());
        // At most recordCount other players are kept, even when more rows arrive.
        var count = Mathf.Min(rankUserCount, recordCount);

        var rankDataList = new List<RankData>();
        G.PlayerDataInfo.MyRanks[episodeIndex] = myRank;

        var myIndex = -1;
        var index = 0;
        // Rows are read in order; the player's row is remembered by position and skipped, and
        // reading stops once count other rows are collected.
        for (var i = 0; i < rankUserCount && index < count; ++i)
        {
            var name = parser.NextToken();
            var bestRecord = parser.NextToken();
            var recordInfo = parser.NextToken();

            if (name == G.PlayerDataInfo.LoginId)
            {
                myIndex = i;
            }
            else
            {
                var rankData = new RankData
                {
                    LoginId = name,
                    Name = name,                             // default
                    ProfileUrl = string.Empty,
                    Records = new int[GameRule.Data.EpisodeCount],
                    RecordInfos = new RecordInfoData[GameRule.Data.EpisodeCount],
                };
                rankData.Records[episodeIndex] = Int32.Parse(bestRecord);
                rankData.RecordInfos[episodeIndex] = RecordInfoData.Deserialize(recordInfo);

                rankData.LoginId = name;            // 임시
                rankDataList.Add(rankData);
                ++index;
            }
        }

        // Rank numbering starts at 1 when myRank is below 6, otherwise at myRank - count; with
        // myRank 10 and count 5, startRank is 5.
        var startRank = myRank < 6 ? 1 : myRank - count;

        index = 0;
        for (var i = 0; i < rankUserCount && index < count; ++i)
        {
            if (myIndex == i)
                continue;

            // Each kept row gets startRank plus its position in the server list. In the example,
            // if the player's row is at position 5, rows 0 to 4 become ranks 5 to 9.
            rankDataList[index].Rank = startRank + i;
            ++index;
        }
        // Unlike the world list, no Facebook lookup runs for these rows.
        G.WorldRankNearDatas[episodeIndex] = rankDataList.ToArray();

        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetWorldAccumRecords(NetReply reply, int episodeIndex, int recordCount = 1)
    {
        // Same as ProcessGetWorldRecords for accumulated scores; rows carry three tokens (login
        // id, accumulated score, Facebook id) and no record info.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            for (var i = 0; i < GameRule.Data.EpisodeCount; i++)
                G.WorldAccumRankDatas[i] = new RankData[recordCount];
            SendEnd(reply, true);
            yield break;
        }


        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_RankMy(this, string.Format("accum_score_{0:D2}", episodeIndex + 1), 0, recordCount, "fb_id"), new[] { MSG_TYPE.RANK_MY }, false));

        if (reply.NetData.Type == MSG_TYPE.RANK_MY)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var myRank = Int32.Parse(parser.NextToken());
            // Here the second header token is kept as G.WorldAccumRankUsersCount instead of being
            // skipped.
            G.WorldAccumRankUsersCount = Int32.Parse(parser.NextToken());
            var rankUserCount = Int32.Parse(parser.NextToken());

            G.PlayerDataInfo.MyAccumRanks[episodeIndex] = myRank;
            if (G.WorldAccumRankDatas[episodeIndex] == null)
            {
                G.WorldAccumRankDatas[episodeIndex] = new RankData[rankUserCount];
            }
            else if (G.WorldAccumRankDatas[episodeIndex].Length != rankUserCount)
            {
                Array.Resize(ref G.WorldAccumRankDatas[episodeIndex], rankUserCount);
            }

            for (var i = 0; i < rankUserCount; ++i)
            {
                var loginId = parser.NextToken();
                var accumRecord = parser.NextToken();
                var fbId = parser.NextToken();

                // An empty score or the player's own row is built from local data, using the local
                // accumulated record for the episode.
                if (string.IsNullOrEmpty(accumRecord) || (string.IsNullOrEmpty(loginId) == false && loginId == G.PlayerDataInfo.LoginId))
                {
                    G.WorldAccumRankDatas[episodeIndex][i] = new RankData
                    {
                        Name = string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name,
                        ProfileUrl = G.PlayerDataInfo.ProfileUrl_Small,
                        Records = new int[GameRule.Data.EpisodeCount],
                    };
                    G.WorldAccumRankDatas[episodeIndex][i].LoginId = loginId;
                    G.WorldAccumRankDatas[episodeIndex][i].Records[episodeIndex] = G.PlayerDataInfo.AccumRecords[episodeIndex];
                    G.WorldAccumRankDatas[episodeIndex][i].Id = fbId;
                }
                else
                {
                    G.WorldAccumRankDatas[episodeIndex][i] = new RankData
                    {
                        LoginId = loginId,
                        Name = loginId,                             // default
                        ProfileUrl = string.Empty,
                        Records = new int[GameRule.Data.EpisodeCount],
                    };
                    G.WorldAccumRankDatas[episodeIndex][i].Records[episodeIndex] = Int32.Parse(accumRecord);
                    G.WorldAccumRankDatas[episodeIndex][i].Id = fbId;
                }
            }

            if (G.Auth.IsLogined(AuthType.Facebook))
            {
                yield return StartCoroutine(GetFacebookInfo(reply, G.WorldAccumRankDatas[episodeIndex]));
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetWorldAccumRecordUnderMe(NetReply reply, int episodeIndex)
    {
        // Fetches the single row at the player's accumulated rank position into G.LowUserData; it
        // starts from G.PlayerDataInfo.MyAccumRanks, which ProcessGetWorldAccumRecords sets.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.LowUserData = null;
            SendEnd(reply, true);
            yield break;
        }


        // Asks for one row, starting at the stored accumulated rank, with "fb_id" as the extra
        // field.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_RankMy(this, string.Format("accum_score_{0:D2}", episodeIndex + 1), G.PlayerDataInfo.MyAccumRanks[episodeIndex], 1, "fb_id"), new[] { MSG_TYPE.RANK_MY }, false));

        if (reply.NetData.Type == MSG_TYPE.RANK_MY)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var myRank = Int32.Parse(parser.NextToken());
            parser.NextToken(); // ignore Score
            var rankUserCount = Int32.Parse(parser.NextToken());

            G.PlayerDataInfo.MyAccumRanks[episodeIndex] = myRank;

            // With no rows, G.LowUserData is set to null rather than left from a previous call.
            if (rankUserCount > 0)
            {
                var worldRankerNickName = parser.NextToken();
                var worldRankerRecordString = parser.NextToken();
                var facebookId = parser.NextToken();

                // Same rule as the ranking lists: an empty score or the player's own login id
                // makes the row use local data.
                if (string.IsNullOrEmpty(worldRankerRecordString) || (string.IsNullOrEmpty(worldRankerNickName) == false && worldRankerNickName == G.PlayerDataInfo.LoginId))
                {
                    G.LowUserData = new RankData
                    {
                        Name = string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name,
                        ProfileUrl = G.PlayerDataInfo.ProfileUrl_Small,
                        Records = new int[GameRule.Data.EpisodeCount],
                    };
                    G.LowUserData.LoginId = worldRankerNickName;
                    G.LowUserData.Records[episodeIndex] = G.PlayerDataInfo.AccumRecords[episodeIndex];
                    G.LowUserData.Id = facebookId;
                }
                else
                {
                    G.LowUserData = new RankData
                    {
                        LoginId = worldRankerNickName,
                        Name = worldRankerNickName,                             // default
                        ProfileUrl = string.Empty,
                        Records = new int[GameRule.Data.EpisodeCount],
                    };
                    G.LowUserData.Records[episodeIndex] = Int32.Parse(worldRankerRecordString);
                    G.LowUserData.Id = facebookId;
                }

                if (G.Auth.IsLogined(AuthType.Facebook))
                {
                    // The single row is wrapped in an array so GetFacebookInfo can update it in
                    // place.
                    yield return StartCoroutine(GetFacebookInfo(reply, new[] { G.LowUserData }));
                }
            }
            else
            {
                G.LowUserData = null;
            }
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Replaces Id, Name and ProfileUrl on every row that has a Facebook id, using one FBManager
    /// query for all of them. It does not call SendPrepare or SendEnd; the caller's reply only
    /// lends its options to the inner request.
    /// </summary>
    private IEnumerator GetFacebookInfo(NetReply reply, RankData[] rankDatas)
    {
        // RankData rows are objects, so changes made through targets write through to the array
        // the caller passed.
        var targets = rankDatas.Where(p => string.IsNullOrEmpty(p.Id) == false).ToArray();
        var facebookIds = targets.Select(p => p.Id).ToArray();
        if (facebookIds.Length > 0)
        {
            var reply2 = new NetReply();
            reply.CopyOptions(reply2);

            // The callback logs a cancellation or an error but still goes on to parse RawResult.
            yield return StartCoroutine(FBManager.ProcessCallFacebookApi(reply2, FBManager.GetFriendInfoQuery(facebookIds), result =>
            {
                if (result.Cancelled == true)
                {
                    Debug.LogWarning("GetFriendInfoQuery CallFacebookAPI Cancelled");
                }
                else if (string.IsNullOrEmpty(result.Error) == false)
                {
                    Debug.LogError("GetFriendInfoQuery CallFacebookAPI Error : " + result.Error);
                }

                // The JSON is indexed by each Facebook id; that node's "id", "name" and
                // "picture"/"data"/"url" fields overwrite the row, matched to targets by position.
                var json = SimpleJSON.JSONNode.Parse(result.RawResult);
                if (json != null)
                {
                    for (var i = 0; i < facebookIds.Length; i++)
                    {
                        var rankData = targets[i];
                        var friendInfoNode = json[facebookIds[i]];
                        rankData.Id = friendInfoNode["id"];
                        rankData.Name = friendInfoNode["name"];
                        rankData.ProfileUrl = friendInfoNode["picture"]["data"]["url"];
                    }
                }
            }));
        }
    }

    // IsSKipNetwork
    public IEnumerator ProcessCheckFacebookInviteInfo(NetReply reply, string[] facebookIds)
    {
        // Grants Facebook invite rewards. It works on a copy of the stored invite info, adds newly
        // invited ids, collects the rewards, mails them to the player and saves the info under
        // "fb_invites"; only then does the copy replace G.PlayerDataInfo.FacebookInviteInfo.
        SendPrepare(reply);

        // Changes go to this copy, so the stored invite info stays as it was until near the end of
        // the method.
        var facebookInfo = G.PlayerDataInfo.FacebookInviteInfo.Copy();

        var rewards = facebookInfo.GetRewards();

        // Offline, or with no pending rewards and no new ids, there is nothing to save, and
        // CustomData gets null Rewards.
        if (IsSKipNetwork() || (rewards.Length == 0 && facebookIds.Length == 0))
        {
            reply.CustomData = new NetCheckFacebookInvite { Rewards = null };
            SendEnd(reply, true);
            yield break;
        }

        var isApplyInviteInfo = false;

        // 신규초대자가 있으면
        if (facebookIds.Length > 0)
        {
            // 신규초대자 추가
            facebookInfo.Add(facebookIds);

            // 보상
            rewards = rewards.Concat(facebookInfo.GetRewards()).ToArray();

            // New ids alone mark the info for saving, even when they bring no reward; the reward
            // list is the earlier result followed by what GetRewards returns after the ids were
            // added.
            isApplyInviteInfo = true;
        }

        if (rewards.Length > 0)
        {
            // 캐릭터 보상을 받을 경우 이미 500렙일 경우에는 다른 아이템으로 대체한다.
            for (var i = 0; i < rewards.Length; i++)
            {
                var item = rewards[i];
                // Character rewards are recognised by a SubType in the character range;
                // characterId = SubType - CharacterStartIndex + 1, so the first SubType in the
                // range is character 1.
                if (item.Type == ItemType.InvenItem && item.SubType >= (int)ItemSubType.CharacterStartIndex && item.SubType < (int)ItemSubType.CharacterStartIndex + Character.Table.Count)
                {
                    var characterId = item.SubType - (int)ItemSubType.CharacterStartIndex + 1;
                    var character = Character.Table[characterId];

                    // 500렙 초과할 경우에는 다른 아이템으로 대체한다.
                    if (character.GetCharLevel() >= character.MaxLevel)
                    {
                        // A character already at MaxLevel is swapped for
                        // GameRule.Data.NoCharacterReward in the array itself, so the swap also
                        // reaches the mail and CustomData.
                        rewards[i] = Item.Parse(GameRule.Data.NoCharacterReward);
                    }
                }

                // Logs the final reward, after any swap, with the invite count after the new ids
                // were added.
                LogPattern_Invite(facebookInfo.InviteCount, rewards[i]);
            }

            var reply2 = new NetReply();
            reply.CopyOptions(reply2);
            // Rewards are mailed to the player with isPost true; the nested request's result is
            // not checked.
            yield return StartCoroutine(ProcessAddItems(reply2, rewards, "페북 친구초대 보상", true));

            isApplyInviteInfo = true;
        }

        if (isApplyInviteInfo)
        {
            // The reply type of this save is not checked; the copy is committed and
            // OnFacebookInviteChanged fires either way.
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "fb_invites", facebookInfo.Serialize()), new[] { MSG_TYPE.VALUE_SET }, false));

            reply.CustomData = new NetCheckFacebookInvite { Rewards = rewards };

            G.PlayerDataInfo.FacebookInviteInfo = facebookInfo;
            G.EventSystem.Trigger(new OnFacebookInviteChanged());
        }
        else
        {
            reply.CustomData = new NetCheckFacebookInvite { Rewards = null };
        }

        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessStartGame(NetReply reply)
    {
        // Prepares a game start. Inventory counts set the three start flags even offline; online
        // it spends one heart and, if an HP booster is owned, uses one.
        SendPrepare(reply);

        // Hearts change by adding this value, so -1 spends one.
        var spendEgg = -1;

        // HP 아이템 유무 적용
        G.GameStartInfo.IsHpBooster = Net_ST.I.GetInvenItemCount((int)ItemSubType.GameHp20) > 0;

        // 게임 컨티뉴 유무 적용
        G.GameStartInfo.IsGameContinue = Net_ST.I.GetInvenItemCount((int)ItemSubType.GameContinue) > 0;

        // 패스트 스타트
        G.GameStartInfo.IsFastStart = Net_ST.I.GetInvenItemCount((int)ItemSubType.GameFastStart) > 0;

        // The continue and fast-start flags only record ownership here; ProcessEndGame uses those
        // items later through ProcessContinueGame and ProcessAdvantageGame.
        if (!IsSKipNetwork())
        {
            // Any reply type other than VALUE_ADD fails the start before the HP booster is
            // touched.
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValAdd(this, "heart", spendEgg.ToString()), new[] { MSG_TYPE.VALUE_ADD }, false));

            if (reply.NetData.Type != MSG_TYPE.VALUE_ADD)
            {
                SendEnd(reply, false);
                yield break;
            }

            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            // The heart token is read as two values, the heart count and a seconds value, stored
            // as INVEN_HEART and INVEN_HEART_SEC.
            var vals = NetParser.ParseHeart(parser.NextToken());

            Net_ST.I.INVEN_HEART = vals[0];
            Net_ST.I.INVEN_HEART_SEC = vals[1];

            if (G.GameStartInfo.IsHpBooster)
            {
                var reply2 = new NetReply();
                reply.CopyOptions(reply2);
                // Uses one GameHp20 through G.Net; a failure there fails the start after the heart
                // has been spent.
                yield return StartCoroutine(G.Net.ProcessUseInvenItem(reply2, (int)ItemSubType.GameHp20));
                if (reply2.IsSuccess == false)
                {
                    SendEnd(reply, false);
                    yield break;
                }
            }
        }

        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessEndGame(NetReply reply, int exp, int jackpot, int gold, int jewel)
    {
        // Saves a finished game. It builds one VALUE_SET payload from G.GameEndDataInfo (play
        // logs, achievements, exp, jackpot, records and the character). It sends gold, jewels and
        // used items first, then the payload, then the accumulated score, and applies the same
        // changes locally only if that last request succeeds or the player is offline.
        SendPrepare(reply);

        var endData = G.GameEndDataInfo;
        var episodeIndex = endData.EpisodeIndex;
        // The character chosen from endData.CharacterId supplies the copy whose quest count is
        // written below.
        var character = Character.Table[endData.CharacterId];

        // exp
        // jackpot
        // episode clear
        // treasure equip
        // achivement clear
        // play log clear
        // selected character clear
        // selected treasure clear
        var serverSetString = new ServerSetMessageBuilder();

        // 플레이 로그
        var playLogs = G.PlayerDataInfo.PlayLogs.Copy();
        // Achievements are loaded as a working copy; they reach the client only through
        // ApplyByUserAchivements after success.
        var achivements = AchievementData.GetUserAchivements();
        var userCharacter = character.ToUserCharacter();

        RecordInfoData bestRecordInfo = null;
        var bestRecord = 0;
        var todayBestRecord = 0;

        // 플레이 로그에 기록
        playLogs.SetMaxCombo(episodeIndex, (int)endData.MaxCombo);
        // The play-log copy gets this game's max combo and distance before being serialised with
        // Json.NET; G.PlayerDataInfo.PlayLogs is replaced with it only after success.
        playLogs.AddRecord(episodeIndex, (int)endData.Meter);
        serverSetString.Append("play_logs", JsonConvert.SerializeObject(playLogs));

        // 업적 - 누적: 미터
        if (achivements.GetCount(16) < playLogs.BestRecords[episodeIndex])
        {
            // Achievement 16 is raised to the episode's best distance from the updated play logs
            // and never lowered here.
            achivements.Set(16, playLogs.BestRecords[episodeIndex]);
        }

        // 업적
        if (endData.GainedItems != null)
        {
            // Block and coin counts come from GainedItems indexed by GameItem.Type; when
            // GainedItems is null those two achievements are left alone.
            achivements.Add((int)Achievement.AchivementId.GainBlock, endData.GainedItems[(int)GameItem.Type.BigGold]);
            achivements.Add((int)Achievement.AchivementId.GainCoin, endData.GainedItems[(int)GameItem.Type.Gold]);
        }
        // A used continue counts as 1, otherwise 0.
        achivements.Add((int)Achievement.AchivementId.GetCombo, (int)endData.DoubleBlocks);
        achivements.Add((int)Achievement.AchivementId.UseContinue, endData.IsUseGameContinue ? 1 : 0);
        serverSetString.Append("achivements", JsonConvert.SerializeObject(achivements));

        // exp
        serverSetString.Append("exp", (G.PlayerDataInfo.Exp + exp).ToString());

        // jackpot
        serverSetString.Append("jackpot_value", (G.PlayerDataInfo.JackpotValue + jackpot).ToString());

        // best record check
        if (G.PlayerDataInfo.BestRecords[episodeIndex] < (int)endData.Meter)
        {
            // Only a distance above the stored best writes best_score_NN and its info: a best of
            // 1200 and 1500 meters in episode 0 writes best_score_01 = 1500.
            bestRecord = (int)endData.Meter;
            serverSetString.Append(string.Format("best_score_{0:D2}", episodeIndex + 1), (int)endData.Meter);
            // The info records the character and the play time in whole seconds.
            bestRecordInfo = new RecordInfoData
            {
                CharacterId = endData.CharacterId,
                TimeSeconds = (int)endData.PlayTime.TotalSeconds
            };
            serverSetString.Append(string.Format("best_score_{0:D2}_info", episodeIndex + 1), bestRecordInfo.Serialize());
        }

        // today best record check
        if (G.PlayerDataInfo.TodayBestRecords[episodeIndex] < (int)endData.Meter)
        {
            // todayBestRecord stays 0 unless beaten, and the local update below tests it against
            // 0.
            todayBestRecord = (int)endData.Meter;
            serverSetString.Append(string.Format("today_score_{0:D2}", episodeIndex + 1), (int)endData.Meter);
        }

        // 캐릭터 퀘스트 카운트
        if (QuestManager.IsQuestExist)
        {
            // The quest count is taken from the game and capped at QuestManager.QuestCount;
            // without a quest it keeps the stored value.
            userCharacter.QuestCount = endData.QuestCount;
            if (userCharacter.QuestCount > QuestManager.QuestCount)
            {
                userCharacter.QuestCount = QuestManager.QuestCount;
            }
        }
        serverSetString.Append(string.Format("ch_{0:D2}", G.PlayerDataInfo.EquipedCharID), userCharacter.ToServerString());

        if (!IsSKipNetwork())
        {
            // Each side request gets its own reply marked with SetNoLoading; a failure there is
            // only logged and the save goes on.
            var rep = new NetReply();

            // gold
            if (gold != 0)
            {
                rep.SetNoLoading();
                yield return StartCoroutine(ProcessAddGold(rep, gold, "게임플레이"));
                if (rep.IsSuccess == false)
                    Debug.LogError("ProcessEndGame::ProcessAddGold Error");
            }

            // jewel
            if (jewel != 0)
            {
                rep = new NetReply();
                rep.SetNoLoading();
                yield return StartCoroutine(ProcessAddJewel(rep, jewel, "게임플레이"));
                if (rep.IsSuccess == false)
                    Debug.LogError("ProcessEndGame::ProcessAddJewel Error");
            }

            // fast starter
            if (G.GameEndDataInfo.IsUseFastStarter)
            {
                rep = new NetReply();
                rep.SetNoLoading();
                // The fast-start and continue items are used here, after the game, according to
                // the GameEndDataInfo flags.
                yield return StartCoroutine(ProcessAdvantageGame(rep));
                if (rep.IsSuccess == false)
                    Debug.LogError("ProcessEndGame::ProcessAdvantageGame Error");
            }

            // continue
            if (G.GameEndDataInfo.IsUseGameContinue)
            {
                rep = new NetReply();
                rep.SetNoLoading();
                yield return StartCoroutine(ProcessContinueGame(rep));
                if (rep.IsSuccess == false)
                    Debug.LogError("ProcessEndGame::ProcessContinueGame Error");
            }

            // The payload and the accumulated score share reply.NetData, so only the second result
            // survives; the first reply's type is not checked.
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
            // The accumulated score is added on the server with VALUE_ADD, and the success test
            // below looks at this reply only.
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValAdd(this, string.Format("accum_score_{0:D2}", episodeIndex + 1), endData.Meter.ToString()), new[] { MSG_TYPE.VALUE_ADD }, false));

            // Both the plain play log and the pattern log are sent before the success test.
            G.Net.LogAdd("플레이_온라인모드");
            // 심리패턴 게임플레이
            LogPattern_GamePlay(endData.GameMode, endData.CharacterId, endData.IsUseGameContinue, (int)endData.Meter, (int)endData.MaxCombo, exp, gold);

        }

        // Offline, the local update runs without any request; online, only a VALUE_ADD reply from
        // the accumulated-score call counts as success.
        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_ADD)
        {
            // 게임 끝날 때 저장한 데이터 정리
            G.FlushGameEndData();

            // 레벨 업적 로그
            var beforeLevel = LevelCalculator.GetLevelByExpSum(G.PlayerDataInfo.Exp);
            // beforeLevel has to read Exp before the increase further down; with 100 Exp and exp
            // 50, the levels for 100 and 150 are compared.
            var afterLevel = LevelCalculator.GetLevelByExpSum(G.PlayerDataInfo.Exp + exp);
            if (beforeLevel < afterLevel)
            {
                // Reports an activity named UserLevel plus three digits, so level 5 gives
                // "UserLevel005".
                IgawHelper.SetInAppActivity(string.Format("UserLevel{0:D3}", afterLevel));
            }

            // 업적 클라 적용
            achivements.ApplyByUserAchivements();

            // 캐릭터 클라 적용
            character.ApplyByUserCharacter(userCharacter);

            // 퀘스트 정보 업데이트
            QuestManager.LoadCurrentQuestInfo();

            // Exp and jackpot are added locally only now, after the server accepted the payload
            // that already holds the new totals.
            if (exp != 0)
                G.PlayerDataInfo.Exp += exp;

            if (jackpot != 0)
                G.PlayerDataInfo.JackpotValue += jackpot;

            // 플레이로그 저장
            G.PlayerDataInfo.PlayLogs = playLogs;

            // best record
            if (bestRecordInfo != null)
            {
                G.PlayerDataInfo.BestRecordInfos[episodeIndex] = bestRecordInfo;
                G.PlayerDataInfo.BestRecords[episodeIndex] = bestRecord;
            }

            // today best record
            if (todayBestRecord > 0)
            {
                G.PlayerDataInfo.TodayBestRecords[episodeIndex] = todayBestRecord;
            }

            // accum record
            G.PlayerDataInfo.AccumRecords[episodeIndex] += (int)endData.Meter;

            SendEnd(reply, true);
        }
        else
            SendEnd(reply, false);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessContinueGame(NetReply reply)
    {
        // Uses one GameContinue item through ProcessUseInvenItem; offline it succeeds without
        // using anything.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        var reply2 = new NetReply();
        reply.CopyOptions(reply2);
        yield return StartCoroutine(G.Net.ProcessUseInvenItem(reply2, (int)ItemSubType.GameContinue));
        if (reply2.IsSuccess == false)
        {
            SendEnd(reply, false);
            yield break;
        }

        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessAdvantageGame(NetReply reply)
    {
        // Same as ProcessContinueGame for the GameFastStart item.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }


        var reply2 = new NetReply();
        reply.CopyOptions(reply2);
        yield return StartCoroutine(G.Net.ProcessUseInvenItem(reply2, (int)ItemSubType.GameFastStart));
        if (reply2.IsSuccess == false)
        {
            SendEnd(reply, false);
            yield break;
        }

        SendEnd(reply, true);
    }

    /// <summary>
    /// Creates the three child senders; Awake calls it after building the overlay.
    /// </summary>
    private void OnInitialized()
    {
        _etcBehaviour = MakeNetSender();
        _logBehaviour = MakeNetSender();
        _logPatternBehaviour = MakeNetSender();
    }

    /// <summary>
    /// Sends the purchase log through _logBehaviour without waiting, adding the platform store name
    /// from G.Auth.
    /// </summary>
    public void LogPurchase(string productName, int price, string signature, string payLog, string payLoad)
    {
        Net_ST.I.Call_PayLog(_logBehaviour, productName, price, signature, payLog, payLoad, G.Auth.PlatformStoreName);
    }

    /// <summary>
    /// Fire-and-forget counter log; addValue defaults to 1, so LogAdd(name) counts one event.
    /// </summary>
    public void LogAdd(string logName, int addValue = 1)
    {
        Net_ST.I.Call_LogAdd(_logBehaviour, logName, addValue);
    }

    /// <summary>
    /// Like LogAdd but through Call_LogMid with the given value.
    /// </summary>
    public void LogMid(string logName, int midValue)
    {
        Net_ST.I.Call_LogMid(_logBehaviour, logName, midValue);
    }

    /// <summary>
    /// Like LogAdd but through Call_LogMax with the given value.
    /// </summary>
    public void LogMax(string logName, int maxValue)
    {
        Net_ST.I.Call_LogMax(_logBehaviour, logName, maxValue);
    }

    /// <summary>
    /// Logs an ad event with its position string; the banner and reward-ad helpers below build that
    /// string.
    /// </summary>
    public void LogPayAd(AD_TYPE adType, string adPosition)
    {
        Net_ST.I.Call_PayAdLog(_logBehaviour, adType, adPosition);

    }

    #region LogPattern
    /// <summary>
    /// Like every LogPattern_* method, does nothing unless G.IsSendPatternLog is set, which
    /// ProcessGetPatternLogState reads from the server.
    /// </summary>
    public void LogPattern_Gold(string type, int gold)
    {
        if (!G.IsSendPatternLog)
            return;

        // A zero change is not logged; negative values, which ProcessAddGold receives when gold is
        // spent, are.
        if (gold == 0)
            return;
        var message = new ServerSetMessageBuilder();
        message.Append("type", type);
        message.Append("add_val", gold);

        LogPattern("골드 변화", message.GetText());
    }

    public void LogPattern_Jewel(string type, int jewel)
    {
        if (!G.IsSendPatternLog)
            return;

        if (jewel == 0)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("type", type);
        message.Append("add_val", jewel);

        LogPattern("보석 변화", message.GetText());
    }

    /// <summary>
    /// Routes each item to the gold, jewel or item log with the same type label.
    /// </summary>
    public void LogPattern_Items(string type, Item[] items)
    {
        if (!G.IsSendPatternLog)
            return;

        foreach (var item in items)
        {
            if (item.Type == ItemType.Gold)
                LogPattern_Gold(type, item.Value);
            else if (item.Type == ItemType.Jewel)
                LogPattern_Jewel(type, item.Value);
            else
                LogPattern_Item(type, item);
        }
    }

    /// <summary>
    /// Logs the item id, the change and the inventory count of its SubType as Net_ST reports it at
    /// call time.
    /// </summary>
    public void LogPattern_Item(string type, Item item)
    {
        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("type", type);
        message.Append("item_id", item.GetId());
        message.Append("add_val", item.Value);
        message.Append("changed_count", Net_ST.I.GetInvenItemCount(item.SubType));

        LogPattern("아이템 변화", message.GetText());
    }

    /// <summary>
    /// Sends one play record; the mode is turned into text and the character id into its name from
    /// the price table.
    /// </summary>
    public void LogPattern_GamePlay(int gameMode, int characterId, bool isContinue, int score, int bestCombo, int exp, int gold)
    {
        //•	Key:게임플레이, 게임모드(어려움, 쉬움),사용캐릭터, 진행거리, 최고콤보, 획득경험치, 획득골드, 이어하기 사용 여부x
        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("type", GetGameModeString(gameMode));
        message.Append("character", GetCharacterNameString(characterId));
        message.Append("is_continue", isContinue);
        message.Append("score", score);
        message.Append("best_combo", bestCombo);
        message.Append("exp", exp);
        message.Append("gain_gold", gold);

        LogPattern("게임 플레이", message.GetText());
    }

    /// <summary>
    /// Records a start-up step together with the language; the trailing comment lists the step
    /// values used.
    /// </summary>
    public void LogPattern_NRU(string language, string step)
    {
        //•	Key:게임시작,시스템언어,게임시작 단계 (전체치)
        //•	Key:게임시작,시스템언어,게임시작 단계 (20레벨 이상)
        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("language", language);
        message.Append("step", step);     //TITLE, LOGIN, TOUCH, REACH

        LogPattern("NRU", message.GetText());
    }

    /// <summary>
    /// Logs an attendance reward's id and value under the given type.
    /// </summary>
    public void LogPattern_Attendance(string type, Item item)
    {
        //•	Key:출석, 보상종류, 보상갯수 : 정상 출석한 경우에만 지급되는 보상임
        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("type", type);
        message.Append("reward_id", item.GetId());
        message.Append("reward_value", item.Value);

        LogPattern("출석", message.GetText());
    }

    /// <summary>
    /// Logs a quest reward with the character's name and the quest level passed in.
    /// </summary>
    public void LogPattern_Quest(int characterId, int questLevel, Item item)
    {
        //•	Key:퀘스트, 캐릭터, 몇 단계 보상인지 단계(전체치)
        //     보상종류, 보상갯수
        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("character", GetCharacterNameString(characterId));
        message.Append("quest_level", questLevel);
        message.Append("reward_id", item.GetId());
        message.Append("reward_value", item.Value);

        LogPattern("퀘스트", message.GetText());
    }

    /// <summary>
    /// Logs an achievement reward with its id and level.
    /// </summary>
    public void LogPattern_Achievement(int achivementId, int achivementLevel, Item item)
    {
        //•	Key:업적, 업적종류, 몇 단계 보상인지 단계(전체치)
        //     보상종류, 보상갯수

        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("achivement", achivementId);
        message.Append("achivement_level", achivementLevel);
        message.Append("reward_id", item.GetId());
        message.Append("reward_value", item.Value);

        LogPattern("업적", message.GetText());
    }

    /// <summary>
    /// Logs an invite reward with the invite count passed in.
    /// </summary>
    public void LogPattern_Invite(int currentInviteCount, Item item)
    {
        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("invite_count", currentInviteCount);
        message.Append("reward_id", item.GetId());
        message.Append("reward_value", item.Value);

        LogPattern("SNS 초대 이벤트", message.GetText());
    }

    /// <summary>
    /// Logs each drawn treasure separately, each carrying the size of the whole draw; D_Int32
    /// values are passed where an int parameter is expected, relying on D_Int32 converting
    /// implicitly to int.
    /// </summary>
    public void LogPattern_TreasureBox(D_Int32[] treasureIds)
    {
        if (!G.IsSendPatternLog)
            return;

        foreach (var id in treasureIds)
        {
            LogPattern_TreasureBox(treasureIds.Length, id);
        }
    }

    public void LogPattern_TreasureBox(int count, int treasureId)
    {
        if (!G.IsSendPatternLog)
            return;

        var message = new ServerSetMessageBuilder();
        message.Append("count", count);
        message.Append("id", treasureId);

        LogPattern("보물상자", message.GetText());
    }

    /// <summary>
    /// The ad position is the network name from GetNativeAdNameString and the place joined by an
    /// underscore.
    /// </summary>
    public void Log_BannerAdClick(NativeAdsType type, string place)
    {
        LogPayAd(AD_TYPE.band, $"{GetNativeAdNameString(type)}_{place}");
    }

    /// <summary>
    /// Reward-ad start is logged as movie_s with the bare place.
    /// </summary>
    public void Log_RewardAdStart(string place)
    {
        LogPayAd(AD_TYPE.movie_s, $"{place}");
    }

    /// <summary>
    /// Reward-ad success is logged as movie_e with the bare place.
    /// </summary>
    public void Log_RewardAdSuccess(string place)
    {
        LogPayAd(AD_TYPE.movie_e, $"{place}");
    }

    private string GetItemNameString(Item item)
    {
        return item.GetName();
    }

    /// <summary>
    /// Modes 0 and 1 map to the two mode labels; any other value gives an empty string.
    /// </summary>
    private string GetGameModeString(int gameMode)
    {
        switch (gameMode)
        {
            case 0:
                return "어려운 게임";
            case 1:
                return "쉬운 게임";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Admob and Facebook get names; other ad types give an empty string.
    /// </summary>
    private string GetNativeAdNameString(NativeAdsType type)
    {
        switch (type)
        {
            case NativeAdsType.Admob:
                return "애드몹";
            case NativeAdsType.Facebook:
                return "페이스북";
            default:
                return string.Empty;
        }
    }

    private string GetCharacterNameString(int characterId)
    {
        // Character names come from the price table entry at 101 + characterId - 1, so character 1
        // reads entry 101 and character 3 reads 103.
        return Net_ST.I.DIC_JSON_PRICE_DB[101 + characterId - 1]["name"].ToString();
    }
    #endregion


    /// <summary>
    /// Sends a pattern log through _logPatternBehaviour without waiting; unlike the LogPattern_*
    /// helpers it does not check G.IsSendPatternLog.
    /// </summary>
    public void LogPattern(string logName, string desc)
    {
        Net_ST.I.Call_LogPattern(_logPatternBehaviour, logName, desc);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessReportError(NetReply reply, string message)
    {
        // Sends message to "error_receiver" through Call_MailSand_Nick, with the server clock time
        // formatted yyyy-MM-dd HH:mm:ss in the slot ProcessSendPostMe fills with a mail title.
        // Offline it succeeds without sending, and online success does not depend on the reply.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        // 메일 보내기
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_MailSand_Nick(this, "error_receiver", G.PlayerDataInfo.LoginId, ServerClock.Now.ToString("yyyy-MM-dd HH:mm:ss"), message, string.Empty), new[] { MSG_TYPE.MAIL_SAND }, false));

        SendEnd(reply, true);
    }

    /// <summary>
    /// Saves the tutorial step as its integer value; offline it is set locally only, online only
    /// after a VALUE_SET reply.
    /// </summary>
    public IEnumerator ProcessSetTutorial(NetReply reply, TutorialType tutorialType)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.PlayerDataInfo.TutorialState = tutorialType;
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "tutorial_state", ((int)tutorialType).ToString()), new[] { MSG_TYPE.VALUE_SET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            G.PlayerDataInfo.TutorialState = tutorialType;
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessUpgradeCharacter(NetReply reply, int characterId)
    {
        // Raises a character one level. The gold price is taken first, then the new character
        // string and achievements are saved in one VALUE_SET, and the client copies are updated
        // only after success.
        SendPrepare(reply);

        var character = Character.Table[characterId];
        // A character already at MaxLevel fails at once without any request.
        if (character.GetCharLevel() >= character.MaxLevel)
        {
            SendEnd(reply, false);
            yield break;
        }

        var serverSetString = new ServerSetMessageBuilder();
        var userCharacter = character.ToUserCharacter();
        var userAchivements = AchievementData.GetUserAchivements();

        // The level change is made on a copy; the table entry keeps the old level until
        // ApplyByUserCharacter below.
        userCharacter.Level += 1;

        serverSetString.Append(string.Format("ch_{0:D2}", characterId), userCharacter.ToServerString());

        // 업적 - 최대 레벨 달성
        userAchivements.Add((int)Achievement.AchivementId.UpgradeCharacter, 1);
        // GetCharLevel still returns the level before this upgrade, so a character going from 9 to
        // 10 also counts toward UpgradeCharacter10.
        if ((int)character.GetCharLevel() == 9)
        {
            userAchivements.Add((int)Achievement.AchivementId.UpgradeCharacter10, 1);
        }

        if (!IsSKipNetwork())
        {
            // gold
            var rep = new NetReply();
            // The price goes out as a negative gold add before the save, and a failed charge stops
            // the upgrade.
            yield return StartCoroutine(ProcessAddGold(rep, -character.CalcCurrentUpgradePrice, "캐릭터 레벨업"));
            if (rep.IsSuccess == false)
            {
                Debug.LogError("ProcessAddGold Failed.");
                SendEnd(reply, false);
                yield break;
            }
            // 업적 - 골드
            userAchivements.Set(3, (int)Net_ST.I.INVEN_GOLD);

            // Achievement 3 takes the gold total after the charge; achievements join the payload
            // only on the online path.
            serverSetString.Append("achivements", JsonConvert.SerializeObject(userAchivements));

            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            IgawHelper.SetInAppActivityCharacter(userCharacter);

            // 업적 클라 적용
            userAchivements.ApplyByUserAchivements();

            // 캐릭터 클라 적용
            character.ApplyByUserCharacter(userCharacter);

            G.EventSystem.Trigger(new OnCharacterChanged { Ids = characterId.Yield().ToArray() });
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessBuyCharacter(NetReply reply, int characterId, bool isJewel)
    {
        // Unlocks a character by buying it with jewels or gold; the flow matches
        // ProcessUpgradeCharacter with the character reset to level 1, quest level 1 and quest
        // count 0.
        SendPrepare(reply);

        var character = Character.Table[characterId];

        var serverSetString = new ServerSetMessageBuilder();
        var userCharacter = character.ToUserCharacter();
        var userAchivements = AchievementData.GetUserAchivements();

        userCharacter.Level = 1;
        userCharacter.QuestLevel = 1;
        userCharacter.QuestCount = 0;

        serverSetString.Append(string.Format("ch_{0:D2}", characterId), userCharacter.ToServerString());

        // 업적
        userAchivements.Add((int)Achievement.AchivementId.UnlockCharacter, 1);

        if (!IsSKipNetwork())
        {
            var rep = new NetReply();
            // isJewel selects the jewel price PriceJ or the gold price PriceG, charged as a
            // negative add.
            if (isJewel)
            {
                yield return StartCoroutine(ProcessAddJewel(rep, -character.PriceJ, "캐릭터 구매"));
            }
            else
            {
                yield return StartCoroutine(ProcessAddGold(rep, -character.PriceG, "캐릭터 구매"));
            }
            if (rep.IsSuccess == false)
            {
                Debug.LogError("ProcessAdd" + (isJewel ? "Jewel" : "Gold") + " Failed.");
                SendEnd(reply, false);
                yield break;
            }

            // 업적 - 골드 or 젬
            if (isJewel)
                userAchivements.Set(4, (int)Net_ST.I.INVEN_GEM);
            else
                userAchivements.Set(3, (int)Net_ST.I.INVEN_GOLD);

            // Achievement 4 or 3 is set to the jewel or gold total after the charge, matching the
            // currency spent.
            serverSetString.Append("achivements", JsonConvert.SerializeObject(userAchivements));

            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            IgawHelper.SetInAppActivityCharacter(userCharacter);

            // 업적 클라 적용
            userAchivements.ApplyByUserAchivements();

            // 캐릭터 클라 적용
            character.ApplyByUserCharacter(userCharacter);

            G.EventSystem.Trigger(new OnCharacterChanged { Ids = characterId.Yield().ToArray() });
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessSelectCharacter(NetReply reply, int characterId)
    {
        // Saves the selected character id; the local selection and quest info change only after a
        // VALUE_SET reply or offline.
        SendPrepare(reply);

        // ServerSetMessageBuilder
        var serverSetString = new ServerSetMessageBuilder();

        serverSetString.Append("sel_char_id", characterId.ToString());

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            G.PlayerDataInfo.EquipedCharID = characterId;

            // 퀘스트 정보 업데이트
            QuestManager.LoadCurrentQuestInfo();

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessSelectEpisode(NetReply reply, int episodeIndex)
    {
        // Saves the selected episode index; the local value is set whatever the reply, and success
        // is reported in every case.
        SendPrepare(reply);

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "ep_index", episodeIndex.ToString()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        G.PlayerDataInfo.SelectedEpisodeIndex = episodeIndex;
        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessAddGold(NetReply reply, int gold, string type)
    {
        // Adds gold, possibly negative, on the server and stores the returned total in
        // Net_ST.I.INVEN_GOLD. Offline it reports success without changing the total. Either way
        // the HoldGold achievement is then set from INVEN_GOLD.
        SendPrepare(reply);

        var result = false;
        if (IsSKipNetwork())
        {
            result = true;
        }
        else
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValAdd(this, "gold", gold.ToString()), new[] { MSG_TYPE.VALUE_ADD }, false));

            if (reply.NetData.Type == MSG_TYPE.VALUE_ADD)
            {
                // An empty or null type skips the pattern log, so callers pass a label when the
                // change should be logged.
                if (!string.IsNullOrEmpty(type))
                    G.Net.LogPattern_Gold(type, gold);
                // parser
                var parser = (MSG_paser)reply.NetData.Message;
                var serverMoneyString = parser.NextToken();
                // The reply's first token is the new gold total; if it does not parse, the error
                // is logged and the old total stays, but the call still counts as successful.
                try
                {
                    Net_ST.I.INVEN_GOLD = Int32.Parse(serverMoneyString);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
                result = true;

            }
        }
        // 업적
        yield return StartCoroutine(AchievementData.AchivementSetValue(Net_ST.I.INVEN_GOLD, (int)Achievement.AchivementId.HoldGold, _ => { }));

        // Runs after the achievement coroutine has finished on both paths, and reports false only
        // when the server reply was not VALUE_ADD.
        SendEnd(reply, result);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessAddJewel(NetReply reply, int jewel, string type)
    {
        // Same as ProcessAddGold for jewels, using the "gem" value, INVEN_GEM and the HoldJewel
        // achievement.
        SendPrepare(reply);

        var result = false;
        if (IsSKipNetwork())
        {
            result = true;
        }
        else
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValAdd(this, "gem", jewel.ToString()), new[] { MSG_TYPE.VALUE_ADD }, false));

            if (reply.NetData.Type == MSG_TYPE.VALUE_ADD)
            {
                if (!string.IsNullOrEmpty(type))
                    G.Net.LogPattern_Jewel(type, jewel);

                // parser
                var parser = (MSG_paser)reply.NetData.Message;
                var serverMoneyString = parser.NextToken();
                try
                {
                    Net_ST.I.INVEN_GEM = Int32.Parse(serverMoneyString);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
                result = true;
            }
        }
        // 업적
        yield return StartCoroutine(AchievementData.AchivementSetValue(Net_ST.I.INVEN_GEM, (int)Achievement.AchivementId.HoldJewel, _ => { }));
        SendEnd(reply, result);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessAddEgg(NetReply reply, int egg)
    {
        // Adds hearts, possibly negative, and stores the count and seconds the reply returns;
        // there is no pattern log and no achievement update.
        SendPrepare(reply);

        var result = false;
        if (IsSKipNetwork())
        {
            result = true;
        }
        else
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValAdd(this, "heart", egg.ToString()), new[] { MSG_TYPE.VALUE_ADD }, false));

            if (reply.NetData.Type == MSG_TYPE.VALUE_ADD)
            {
                // parser
                var parser = (MSG_paser)reply.NetData.Message;
                var vals = NetParser.ParseHeart(parser.NextToken());

                Net_ST.I.INVEN_HEART = vals[0];
                Net_ST.I.INVEN_HEART_SEC = vals[1];
                result = true;
            }
        }
        SendEnd(reply, result);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessOpenCharacter(NetReply reply, int characterId)
    {
        // Moves a character one step along its unlock path: level -1 becomes 0 and 0 becomes 1.
        // Any higher level is already open and ends as success with no request.
        SendPrepare(reply);
        var character = Character.Table[characterId];
        var serverSetString = new ServerSetMessageBuilder();
        var userCharacter = character.ToUserCharacter();

        if (userCharacter.Level == -1)
        {
            userCharacter.Level = 0;
        }
        else if (userCharacter.Level == 0)
        {
            userCharacter.Level = 1;
        }
        else
        {
            SendEnd(reply, true);
            yield break;
        }

        serverSetString.Append(string.Format("ch_{0:D2}", characterId), userCharacter.ToServerString());

        // Writes the payload text to the Unity console before sending.
        Debug.Log(serverSetString.GetText());

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            character.ApplyByUserCharacter(userCharacter);
            G.EventSystem.Trigger(new OnCharacterChanged { Ids = characterId.Yield().ToArray() });
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessOpenEpisode(NetReply reply, int episodeNum)
    {
        // Unlocks an episode; episodeNum is 1-based, so 1 clears UserEpisodes[0].
        SendPrepare(reply);

        // The lock flag is cleared locally before the request, so it stays cleared whatever the
        // reply; the whole episode list is then sent under "ep_states".
        G.PlayerDataInfo.UserEpisodes[episodeNum - 1].IsLocked = false;

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "ep_states", G.PlayerDataInfo.UserEpisodes.Serialize()), new[] { MSG_TYPE.VALUE_SET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_SET)
            SendEnd(reply, true);
        else
            SendEnd(reply, false);
    }

    /// <summary>
    /// Adds value to one achievement's count and saves the full achievement set; the client copy is
    /// updated only after a VALUE_SET reply or offline.
    /// </summary>
    public IEnumerator ProcessAchivementAdd(NetReply reply, int achivementId, int value)
    {
        SendPrepare(reply);

        var serverSetString = new ServerSetMessageBuilder();
        var userAchivements = AchievementData.GetUserAchivements();

        userAchivements.Add(achivementId, value);
        serverSetString.Append("achivements", JsonConvert.SerializeObject(userAchivements));

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            userAchivements.ApplyByUserAchivements();
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Like ProcessAchivementAdd but overwrites the count with value.
    /// </summary>
    public IEnumerator ProcessAchivementSet(NetReply reply, int achivementId, int value)
    {
        SendPrepare(reply);

        var serverSetString = new ServerSetMessageBuilder();
        var userAchivements = AchievementData.GetUserAchivements();

        userAchivements.Set(achivementId, value);
        serverSetString.Append("achivements", JsonConvert.SerializeObject(userAchivements));

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            userAchivements.ApplyByUserAchivements();
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Claims an achievement reward. The reward is marked received on a copy, the count is
    /// recalculated for some achievement types, the jewels are added, and the achievement set is
    /// saved.
    /// </summary>
    public IEnumerator ProcessRewardAchievement(NetReply reply, int achivementId, int achievementLevel, int jewelCount)
    {
        SendPrepare(reply);

        // 업적 클라 체크
        var serverSetString = new ServerSetMessageBuilder();
        var userAchivements = AchievementData.GetUserAchivements();
        userAchivements.ReceiveReward(achivementId);

        var achiNewValue = userAchivements.GetCount(achivementId);
        // For these types the count is rebuilt from current game data rather than taken from the
        // stored count; other types keep GetCount's value.
        switch (achivementId)
        {
            case (int)Achievement.AchivementId.UnlockAllCharacter:
                achiNewValue = Character.Table.Values.Count(x => x.GetCharLevel() > 0); break;
            case (int)Achievement.AchivementId.UpgradeAllCharacter:
                achiNewValue = Character.Table.Values.Count(x => x.GetCharLevel() >= 10); break;
            case (int)Achievement.AchivementId.UnlockAllTreasure:
                achiNewValue = TreasureData.Table.Values.Count(x => x.UserLevel >= 0); break;
            case (int)Achievement.AchivementId.UpgradeAllTreasure:
                achiNewValue = TreasureData.Table.Values.Count(x => x.UserLevel >= 9); break;
            case (int)Achievement.AchivementId.BestRecord:
                // BestRecord uses the highest best record over all episodes: bests of 300, 900 and
                // 450 give 900.
                var rank = 0;
                for (var i = 0; i < G.PlayerDataInfo.BestRecords.Length; i++)
                {
                    if (rank < G.PlayerDataInfo.BestRecords[i])
                        rank = G.PlayerDataInfo.BestRecords[i];
                }
                achiNewValue = rank;
                break;
            case (int)Achievement.AchivementId.HoldGold:
                achiNewValue = (int)G.PlayerDataInfo.Gold; break;
            case (int)Achievement.AchivementId.HoldJewel:
                // HoldJewel includes jewelCount because the reward jewels are added only after
                // this count is computed.
                achiNewValue = (int)G.PlayerDataInfo.Jewel + jewelCount; break;
            case (int)Achievement.AchivementId.CompleteQuest:
                achiNewValue = QuestManager.AllQuestClearCount(); break;
        }
        userAchivements.Set(achivementId, achiNewValue);
        serverSetString.Append("achivements", JsonConvert.SerializeObject(userAchivements));

        if (!IsSKipNetwork())
        {
            var rep = new NetReply();
            // The jewels are added first; if that fails nothing is saved and the copy with the
            // reward mark is never applied.
            yield return StartCoroutine(ProcessAddJewel(rep, jewelCount, "업적 보상"));
            if (rep.IsSuccess == false)
            {
                Debug.LogError("ProcessRewardAchievement::ProcessAddJewel Error");
                SendEnd(reply, false);
                yield break;
            }

            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            G.Net.LogPattern_Achievement(achivementId, achievementLevel, new Item(ItemType.Jewel, jewelCount));

            G.OnAchievementValueChanged(achivementId);

            userAchivements.ApplyByUserAchivements();
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork
    public IEnumerator ProcessQuestAdd(NetReply reply, int value, bool ignoreTemporary)
    {
        // Updates the equipped character's quest count by the current quest's counting rule, caps
        // it at QuestManager.QuestCount and saves the character string.
        SendPrepare(reply);

        // ServerSetMessageBuilder
        var character = Character.Table[G.PlayerDataInfo.EquipedCharID];
        var serverSetString = new ServerSetMessageBuilder();
        var userCharacter = Character.Table[G.PlayerDataInfo.EquipedCharID].ToUserCharacter();
        // Temporary quests replace the count with value unless ignoreTemporary is set, in which
        // case value is added; cumulative quests add. Any other type leaves the count unchanged.
        switch (QuestManager.CurrentQuestCountType)
        {
            case QuestManager.QuestCountType.Temporary:
                {
                    if (ignoreTemporary)
                    {
                        userCharacter.QuestCount += value;
                    }
                    else
                    {
                        userCharacter.QuestCount = value;
                    }
                }
                break;

            case QuestManager.QuestCountType.Cumulative:
                userCharacter.QuestCount += value;
                break;
        }

        // Example: a Temporary quest with value 7 and QuestCount 5 stores 5.
        if (userCharacter.QuestCount > QuestManager.QuestCount)
        {
            userCharacter.QuestCount = QuestManager.QuestCount;
        }

        serverSetString.Append(string.Format("ch_{0:D2}", G.PlayerDataInfo.EquipedCharID), userCharacter.ToServerString());
        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            character.ApplyByUserCharacter(userCharacter);
            QuestManager.LoadCurrentQuestInfo();

            G.EventSystem.Trigger(new OnCharacterChanged { Ids = character.Id.Yield().ToArray() });
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork
    public IEnumerator ProcessQuestSet(NetReply reply, int value)
    {
        // Sets the equipped character's quest count to value, capped at QuestManager.QuestCount.
        SendPrepare(reply);

        // ServerSetMessageBuilder
        var character = Character.Table[G.PlayerDataInfo.EquipedCharID];
        var serverSetString = new ServerSetMessageBuilder();
        var userCharacter = Character.Table[G.PlayerDataInfo.EquipedCharID].ToUserCharacter();

        userCharacter.QuestCount = value;
        if (userCharacter.QuestCount > QuestManager.QuestCount)
        {
            userCharacter.QuestCount = QuestManager.QuestCount;
        }

        serverSetString.Append(string.Format("ch_{0:D2}", G.PlayerDataInfo.EquipedCharID), userCharacter.ToServerString());
        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            character.ApplyByUserCharacter(userCharacter);
            QuestManager.LoadCurrentQuestInfo();

            G.EventSystem.Trigger(new OnCharacterChanged { Ids = character.Id.Yield().ToArray() });
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork
    public IEnumerator ProcessRewardQuest(NetReply reply, int reward)
    {
        // Claims the current quest reward for the equipped character: the jewel reward is added,
        // then quest level goes up by one and the count resets to 0.
        SendPrepare(reply);
        // Refuses when QuestManager reports the quest not cleared; nothing is sent.
        if (QuestManager.IsQuestCleared == false)
        {
            Debug.LogError("ProcessRewardQuest:: Is Not Cleard");
            SendEnd(reply, false);
            yield break;
        }

        // ServerSetMessageBuilder
        var serverSetString = new ServerSetMessageBuilder();
        var userCharacter = Character.Table[G.PlayerDataInfo.EquipedCharID].ToUserCharacter();

        userCharacter.QuestLevel += 1;
        userCharacter.QuestCount = 0;

        serverSetString.Append(string.Format("ch_{0:D2}", G.PlayerDataInfo.EquipedCharID), userCharacter.ToServerString());
        if (!IsSKipNetwork())
        {//퀘스트 캐릭터별 보상 젬
            var rep = new NetReply();
            yield return StartCoroutine(ProcessAddJewel(rep, reward, "퀘스트 보상"));
            if (rep.IsSuccess == false)
            {
                Debug.LogError("ProcessRewardQuest::ProcessAddJewel Error");
                SendEnd(reply, false);
                yield break;
            }
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            G.Net.LogPattern_Quest(userCharacter.Id, userCharacter.Level, new Item(ItemType.Jewel, reward));

            Character.Table[G.PlayerDataInfo.EquipedCharID].ApplyByUserCharacter(userCharacter);
            // 다음 보상에 설정
            QuestManager.LoadCurrentQuestInfo();

            G.EventSystem.Trigger(new OnCharacterChanged { Ids = G.PlayerDataInfo.EquipedCharID.Yield().ToArray() });
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessSelectTreasure(NetReply reply, int index, int treasureId)
    {
        // Equips treasureId in slot index and clears any other slot that held it, so a treasure
        // sits in at most one slot. Example: [3, -1, 5] with index 1 and treasure 5 becomes [3, 5,
        // -1].
        SendPrepare(reply);

        // ServerSetMessageBuilder
        var serverSetString = new ServerSetMessageBuilder();

        // The local array changes before the request and is not restored on failure.
        var prevIndex = Array.FindIndex(G.PlayerDataInfo.EquipedTreasureIDArray, x => x == treasureId);
        if (prevIndex != -1)
        {
            G.PlayerDataInfo.EquipedTreasureIDArray[prevIndex] = -1;
        }
        G.PlayerDataInfo.EquipedTreasureIDArray[index] = treasureId;

        // The whole slot array is sent as a comma list, "3,5,-1" in the example.
        serverSetString.Append("sel_treasures", string.Join(",", G.PlayerDataInfo.EquipedTreasureIDArray.Select(p => p.ToString()).ToArray()));

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork
    public IEnumerator ProcessAddItems(NetReply reply, Item[] items, string type, bool isPost = false)
    {
        // Grants items. With isPost they are mailed to the player in one mail; otherwise each
        // entry from Item.Sum is applied at once through ApplyItem. Success is reported without
        // checking the nested requests.
        SendPrepare(reply);
        var sumItems = Item.Sum(items);
        if (isPost)
        {
            var reply2 = new NetReply();
            reply.CopyOptions(reply2);
            yield return StartCoroutine(G.Net.ProcessSendPostMe(reply2, sumItems, type));
        }
        else
        {
            foreach (var item in sumItems)
            {
                var reply2 = new NetReply();
                reply.CopyOptions(reply2);
                yield return StartCoroutine(ApplyItem(reply2, item, type));
            }
        }

        SendEnd(reply, true);
    }

    /// <summary>
    /// Applies items that arrived by mail through ApplyItem with isFromPost, so gold and jewels are
    /// only logged and inventory items go through their use requests.
    /// </summary>
    public IEnumerator ProcessAddItemsFromPost(NetReply reply, Item[] items, string type)
    {
        SendPrepare(reply);

        var sumItems = Item.Sum(items);

        foreach (var item in sumItems)
        {
            var reply2 = new NetReply();
            reply.CopyOptions(reply2);
            yield return StartCoroutine(ApplyItem(reply2, item, type, isFromPost: true));
        }

        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessBuyGacha(NetReply reply, int price, int count)
    {
        // Buys treasure boxes for jewels. It draws count treasures locally, charges -price jewels,
        // then saves the new treasure levels and achievements; local levels change only after a
        // VALUE_SET reply or offline.
        SendPrepare(reply);

        // ServerSetMessageBuilder
        var serverSetString = new ServerSetMessageBuilder();
        var userAchivements = AchievementData.GetUserAchivements();

        // OpenTreasure raises the levels in this array and adds achievement counts as it draws,
        // before anything is paid.
        var treasureLevels = TreasureData.GetTreasureLevels();
        var treasures = OpenTreasure(count, treasureLevels, userAchivements);
        // Null means fewer upgrade steps remain than count; CustomData reports LimitFail and
        // nothing is charged.
        if (treasures == null)
        {
            reply.CustomData = new NetBuyGacha { ResultType = NetBuyGacha.Type.LimitFail };
            SendEnd(reply, false);
            yield break;
        }
        // Treasure levels are sent as a comma list in the order GetTreasureLevels returned them.
        serverSetString.Append("treasures", String.Join(",", treasureLevels.Select(p => p.ToString()).ToArray()));

        reply.CustomData = new NetBuyGacha { ResultType = NetBuyGacha.Type.Success, TreasureIds = treasures };

        if (!IsSKipNetwork())
        {
            var rep = new NetReply();
            yield return StartCoroutine(ProcessAddJewel(rep, -price, "보물상자 구매"));
            if (rep.IsSuccess == false)
            {
                Debug.LogError("ProcessBuyGacha::ProcessAddJewel Error");
                SendEnd(reply, false);
                yield break;
            }

            // 업적 - 젬
            userAchivements.Set(4, (int)Net_ST.I.INVEN_GEM);
            // Achievement 4 is set to the jewel total after the charge.
            serverSetString.Append("achivements", JsonConvert.SerializeObject(userAchivements));

            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            // Each drawn treasure is pattern-logged before the levels are applied.
            G.Net.LogPattern_TreasureBox(treasures);

            // 업적 클라 적용
            userAchivements.ApplyByUserAchivements();

            // 캐릭터 클라 적용
            TreasureData.ApplyTreasureLevels(treasureLevels);

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessBuyGacha_Ticket(NetReply reply, int count)
    {
        // Same draw as ProcessBuyGacha, paid with gacha tickets: one INVEN_USE of "ticketId:count"
        // replaces the jewel charge, and a failure there reports UseFail.
        SendPrepare(reply);

        // ServerSetMessageBuilder
        var serverSetString = new ServerSetMessageBuilder();
        var userAchivements = AchievementData.GetUserAchivements();

        var treasureLevels = TreasureData.GetTreasureLevels();
        var treasures = OpenTreasure(count, treasureLevels, userAchivements);
        if (treasures == null)
        {
            reply.CustomData = new NetBuyGacha { ResultType = NetBuyGacha.Type.LimitFail };
            SendEnd(reply, false);
            yield break;
        }
        serverSetString.Append("treasures", string.Join(",", treasureLevels.Select(p => p.ToString()).ToArray()));
        reply.CustomData = new NetBuyGacha { ResultType = NetBuyGacha.Type.Success, TreasureIds = treasures };

        if (!IsSKipNetwork())
        {
            // inven use
            var netData = new NetEventData();
            yield return StartCoroutine(ProcessWaitForCall(netData, () => Net_ST.I.Call_InvenUse(this, string.Format("{0}:{1}", (int)ItemSubType.GachaTicket, count)), new[] { MSG_TYPE.INVEN_USE }, false));
            if (netData.Type != MSG_TYPE.INVEN_USE)
            {
                reply.CustomData = new NetBuyGacha { ResultType = NetBuyGacha.Type.UseFail };
                SendEnd(reply, false);
                yield break;
            }

            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            // 업적 클라 적용
            userAchivements.ApplyByUserAchivements();

            // 캐릭터 클라 적용
            TreasureData.ApplyTreasureLevels(treasureLevels);

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Reloads today's best score for every episode with one VALUE_GET of the keys "today_score_01"
    /// onward.
    /// </summary>
    public IEnumerator ProcessRefreshTodayBestRecord(NetReply reply)
    {
        SendPrepare(reply);

        // ServerSetMessageBuilder
        var serverSetString = new ServerSetMessageBuilder();
        for (var i = 0; i < GameRule.Data.EpisodeCount; i++)
            serverSetString.Append(string.Format("today_score_{0:D2}", i + 1));

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_GET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_GET)
        {
            // Values are parsed only when the reply has a message; tokens follow the key order,
            // one per episode, and must be numeric.
            if (reply.NetData.Message != null)
            {
                // parser
                var parser = (MSG_paser)reply.NetData.Message;
                for (var i = 0; i < GameRule.Data.EpisodeCount; i++)
                    G.PlayerDataInfo.TodayBestRecords[i] = Int32.Parse(parser.NextToken());
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Asks the server for the inventory item table; nothing is read from the reply here, and only
    /// its type decides success.
    /// </summary>
    public IEnumerator ProcessGetItemDb(NetReply reply)
    {
        SendPrepare(reply);

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_InvenDB(this), new[] { MSG_TYPE.INVEN_DB }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.INVEN_DB)
        {
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Same for the current inventory with INVEN_NOW; the post methods call this after granting
    /// items.
    /// </summary>
    public IEnumerator ProcessGetInvenNow(NetReply reply)
    {
        SendPrepare(reply);

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_InvenNow(this), new[] { MSG_TYPE.INVEN_NOW }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.INVEN_NOW)
        {
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork
    public IEnumerator ProcessDeleteInvenItems(NetReply reply, Item[] items, string type)
    {
        // Deletes inventory items in one INVEN_DEL, sent as "subType:count" entries built from
        // Item.Sum, then runs ApplyItem for each original item with a fresh reply.
        SendPrepare(reply);

        var sumItems = Item.Sum(items);
        var serverSetString = new ServerSetMessageBuilder();
        foreach (var item in sumItems)
        {
            // Example: SubType 7 with Value 3 is sent as "7:3".
            serverSetString.Append(string.Format("{0}:{1}", item.SubType, item.Value));
        }

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_InvenDel(this, serverSetString.GetText()), new[] { MSG_TYPE.INVEN_DEL }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.INVEN_DEL)
        {
            // This loop walks the items as passed in, not the summed list, each with a reply that
            // has default options.
            foreach (var item in items)
            {
                var reply2 = new NetReply();
                yield return StartCoroutine(ApplyItem(reply2, item, type));
            }
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    public IEnumerator ProcessDeleteInvenItem(NetReply reply, int id, int count, string type)
    {
        // Wraps one inventory item of the given id and count in an array.
        yield return StartCoroutine(ProcessDeleteInvenItems(reply, new Item(ItemType.InvenItem, id, count).Yield().ToArray(), type));
    }

    /// <summary>
    /// Loads the mailbox page by page into G.PostList, which is cleared first; a failed page clears
    /// it again and fails the call.
    /// </summary>
    public IEnumerator ProcessGetAllPosts(NetReply reply)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        // 목록 확인
        G.PostList.Clear();
        // Pages are GameRule.Data.PostSplitCount wide. Example: split 20 and total 45 request 0,
        // 20 and 40, then i is 60 and the loop stops; a total of 0 still makes one request.
        for (var i = 0; ; )
        {
            // Per-iteration copy of i for the lambda, so the request keeps this page's start even
            // if it runs after i has advanced.
            var current_i = i;

            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_MailList(this, current_i, current_i + GameRule.Data.PostSplitCount), new[] { MSG_TYPE.MAIL_LIST }, false));
            if (reply.NetData.Type == MSG_TYPE.MAIL_LIST)
            {
                // parser
                var parser = (MSG_paser)reply.NetData.Message;
                // Each page begins with the total mail count, re-read on every page.
                var totalCount = Int32.Parse(parser.NextToken());

                for (var j = 0; j < GameRule.Data.PostSplitCount; j++)
                {
                    // Up to PostSplitCount groups per page; each group is an ids token plus six
                    // more tokens for PostData.ParseMultipleDatas, and an empty ids token ends the
                    // page early.
                    var ids = parser.NextToken();
                    if (string.IsNullOrEmpty(ids))
                        break;

                    G.PostList.AddRange(PostData.ParseMultipleDatas(ids, parser.NextToken(),
                        parser.NextToken(), parser.NextToken(), parser.NextToken(), parser.NextToken(),
                        parser.NextToken()));
                }

                i += GameRule.Data.PostSplitCount;

                if (i >= totalCount)
                    break;
            }
            else
            {
                G.PostList.Clear();
                SendEnd(reply, false);
                yield break;
            }
        }

        SendEnd(reply, true);
    }

    /// <summary>
    /// Receives one mail: reads its item on the server when it has one, deletes it, removes it
    /// locally, applies the item as post content and refreshes the inventory. CustomData names the
    /// step that failed.
    /// </summary>
    public IEnumerator ProcessReceivePost(NetReply reply, PostData post)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.Success };
            SendEnd(reply, true);
            yield break;
        }

        // Mails without an item skip the read and item steps and are only deleted.
        if (post.Item != null)
        {
            // 우편물 정보 읽기
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_MailGetPart(this, post.Id, post.Item.ToSerialize()), new[] { MSG_TYPE.MAIL_GET_PART }, false));
            var parser = (MSG_paser)reply.NetData.Message;
            var result = parser.NextToken();
            // A first token of "fail" means the item could not be read; nothing is deleted then.
            if (result == "fail")
            {
                reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.ReadFail };
                SendEnd(reply, false);
                yield break;
            }
        }

        // 우편물 삭제
        if (G.PostList.Count(p => p.Id == post.Id) == 1)
        {
            // The delete is sent only when exactly one listed post has this id; when several
            // entries share an id, none is deleted here, though this entry is still removed
            // locally.
            var netData = new NetEventData();
            yield return StartCoroutine(ProcessWaitForCall(netData, () => Net_ST.I.Call_MailDel(this, post.Id), new[] { MSG_TYPE.MAIL_DEL }, false));
            reply.NetData = netData;
        }

        // Removed locally before the item is applied, so a later failure does not put it back.
        G.PostList.Remove(post);

        if (post.Item != null)
        {
            var reply2 = new NetReply();
            reply.CopyOptions(reply2);
            yield return StartCoroutine(ProcessAddItemsFromPost(reply2, post.Item.Yield().ToArray(), post.Title));
            // reply.NetData is replaced after each step so the caller sees the last request's
            // reply.
            reply.NetData = reply2.NetData;
            if (reply2.IsSuccess == false)
            {
                reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.UseFail };
                SendEnd(reply, false);
                yield break;
            }

            var reply3 = new NetReply();
            reply.CopyOptions(reply3);
            yield return StartCoroutine(ProcessGetInvenNow(reply3));
            reply.NetData = reply3.NetData;
            if (reply3.IsSuccess == false)
            {
                reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.UpdateFail };
                SendEnd(reply, false);
                yield break;
            }
        }

        reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.Success };
        SendEnd(reply, true);
    }

    /// <summary>
    /// Sends the items to the player's own mailbox with the given title, then reloads the mailbox;
    /// success is reported without checking either request.
    /// </summary>
    public IEnumerator ProcessSendPostMe(NetReply reply, Item[] items, string title)
    {
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        var sumItems = Item.Sum(items);
        // The summed items are serialised and comma-joined into one item string.
        var itemString = string.Join(",", sumItems.Select(p => p.ToSerialize()).ToArray());

        // 우편물 보내기
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_MailSand_Nick(this, G.PlayerDataInfo.LoginId, G.PlayerDataInfo.LoginId, title, string.Empty, itemString), new[] { MSG_TYPE.MAIL_SAND }, false));

        // 우편물 목록 불러오기
        var reply2 = new NetReply();
        reply.CopyOptions(reply2);
        // Reloads G.PostList so the new mail appears; this result is not checked.
        yield return StartCoroutine(ProcessGetAllPosts(reply2));

        SendEnd(reply, true);
    }

    // IsSKipNetwork
    public IEnumerator ProcessReceiveAllPost(NetReply reply)
    {
        // Receives every mail: reads and deletes all distinct ids in one request each, then
        // applies each post's item and refreshes the inventory. CustomData names the failing step
        // as ReadFail, DeleteFail, UseFail or UpdateFail.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.Success };
            SendEnd(reply, true);
            yield break;
        }

        // Distinct ids, since several listed posts can share one.
        var postIds = G.PostList.Select(p => p.Id).Distinct();
        var serverSetString = new ServerSetMessageBuilder();
        foreach (var id in postIds)
        {
            serverSetString.Append(id);
        }
        // 우편물 읽기
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_MailRead(this, serverSetString.GetText()), new[] { MSG_TYPE.MAIL_READ }, false));
        if (reply.NetData.Type == MSG_TYPE.MAIL_READ)
        {
            // 우편물 삭제
            var netData = new NetEventData();
            yield return StartCoroutine(ProcessWaitForCall(netData, () => Net_ST.I.Call_MailDel(this, serverSetString.GetText()), new[] { MSG_TYPE.MAIL_DEL }, false));
            reply.NetData = netData;

            if (netData.Type == MSG_TYPE.MAIL_DEL)
            {
                // Items are applied per listed post, entries sharing an id included, after the
                // server delete.
                foreach (var post in G.PostList)
                {
                    var reply2 = new NetReply();
                    reply.CopyOptions(reply2);
                    yield return StartCoroutine(ProcessAddItemsFromPost(reply2, post.Item.Yield().ToArray(), post.Title));
                    reply.NetData = reply2.NetData;

                    if (reply2.IsSuccess == false)
                    {
                        reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.UseFail };
                        SendEnd(reply, false);
                        yield break;
                    }
                }

                // A non-empty list is cleared and the inventory reloaded; with an empty one no
                // refresh is made.
                if (G.PostList.Count > 0)
                {
                    G.PostList.Clear();
                    var reply3 = new NetReply();
                    reply.CopyOptions(reply3);
                    yield return StartCoroutine(ProcessGetInvenNow(reply3));
                    reply.NetData = reply3.NetData;
                    if (reply3.IsSuccess == false)
                    {
                        reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.UpdateFail };
                        SendEnd(reply, false);
                        yield break;
                    }
                }

                reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.Success };
                SendEnd(reply, true);
            }
            else
            {
                reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.DeleteFail };
                SendEnd(reply, false);
            }
        }
        else
        {
            reply.CustomData = new NetReceivePosts { ResultType = NetReceivePosts.Type.ReadFail };
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessLoadMainSceneInfoPrivate(NetReply reply)
    {
        // Reads the four login counters in one VALUE_GET; offline they are reset to -1, 0, 0 and
        // 0.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.PlayerDataInfo.LoginComboCount = -1;
            G.PlayerDataInfo.LoginStackCount = 0;
            G.PlayerDataInfo.LoginStackRewardCount = 0;
            G.PlayerDataInfo.LoginComboRewardDay = 0;
            SendEnd(reply, true);
            yield break;
        }

        // Tokens come back in key order: login_combo, login_days, login_stack, login_combo_reward,
        // mapped to LoginComboCount, LoginStackCount, LoginStackRewardCount and
        // LoginComboRewardDay; the single-value methods below use the same mapping.
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, "login_combo|login_days|login_stack|login_combo_reward"), new[] { MSG_TYPE.VALUE_GET }, false));

        var parser = (MSG_paser)reply.NetData.Message;
        var loginComboCountString = parser.NextToken();
        var loginStackCountString = parser.NextToken();
        var loginStackRewardCountString = parser.NextToken();
        var loginComboRewardCountString = parser.NextToken();

        // The second argument of each GetData call matches the offline defaults above: -1 for the
        // combo count, 0 for the others.
        G.PlayerDataInfo.LoginComboCount = NetParser.GetData<int>(loginComboCountString, -1);
        G.PlayerDataInfo.LoginStackCount = NetParser.GetData<int>(loginStackCountString, 0);
        G.PlayerDataInfo.LoginStackRewardCount = NetParser.GetData<int>(loginStackRewardCountString, 0);
        G.PlayerDataInfo.LoginComboRewardDay = NetParser.GetData<int>(loginComboRewardCountString, 0);

        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetLoginComboCount(NetReply reply)
    {
        // Reads login_combo alone; an empty value becomes -1, as offline.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.PlayerDataInfo.LoginComboCount = -1;
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, "login_combo"), new[] { MSG_TYPE.VALUE_GET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_GET)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var loginComboCountString = parser.NextToken();

            if (string.IsNullOrEmpty(loginComboCountString))
            {
                G.PlayerDataInfo.LoginComboCount = -1;
            }
            else
            {
                G.PlayerDataInfo.LoginComboCount = Int32.Parse(loginComboCountString);
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetLoginStackCount(NetReply reply)
    {
        // Reads login_days into LoginStackCount; an empty value becomes 0.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.PlayerDataInfo.LoginStackCount = 0;
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, "login_days"), new[] { MSG_TYPE.VALUE_GET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_GET)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var loginStackCountString = parser.NextToken();

            if (string.IsNullOrEmpty(loginStackCountString))
            {
                G.PlayerDataInfo.LoginStackCount = 0;
            }
            else
            {
                G.PlayerDataInfo.LoginStackCount = Int32.Parse(loginStackCountString);
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetLoginStackRewardCount(NetReply reply)
    {
        // Reads login_stack into LoginStackRewardCount; an empty value becomes 0.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.PlayerDataInfo.LoginStackRewardCount = 0;
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, "login_stack"), new[] { MSG_TYPE.VALUE_GET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_GET)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var loginStackRewardCountString = parser.NextToken();

            if (string.IsNullOrEmpty(loginStackRewardCountString))
            {
                G.PlayerDataInfo.LoginStackRewardCount = 0;
            }
            else
            {
                G.PlayerDataInfo.LoginStackRewardCount = Int32.Parse(loginStackRewardCountString);
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetLoginComboRewardCount(NetReply reply)
    {
        // Reads login_combo_reward into LoginComboRewardDay; an empty value becomes 0.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            G.PlayerDataInfo.LoginComboRewardDay = 0;
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, "login_combo_reward"), new[] { MSG_TYPE.VALUE_GET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_GET)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var loginStackRewardCountString = parser.NextToken();

            if (string.IsNullOrEmpty(loginStackRewardCountString))
            {
                G.PlayerDataInfo.LoginComboRewardDay = 0;
            }
            else
            {
                G.PlayerDataInfo.LoginComboRewardDay = Int32.Parse(loginStackRewardCountString);
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetLoginStackItems(NetReply reply)
    {
        // Loads the stacked-login reward table from the public value login_goods and appends one
        // Item array per reward step to G.LoginStackItemsList.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }


        //--public value login_goods, data : REWARD_COUNT:AD_COUNT:REWARD,AD_COUNT:REWARD
        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "login_goods"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            // A count comes first, then per step a day token, which is read past, and a comma list
            // of item strings.
            var rewardLen = Int32.Parse(parser.NextToken());
            for (var i = 0; i < rewardLen; ++i)
            {
                var dayCount = parser.NextToken();
                var rewardString = parser.NextToken();
                var itemList = new List<Item>();
                var rewards = rewardString.Split(',');
                foreach (var reward in rewards)
                {
                    // Each entry is trimmed before Item.Parse, so spaces after commas are
                    // accepted.
                    itemList.Add(Item.Parse(reward.Trim()));
                }
                // The list is appended to and not cleared here, so loading twice leaves both sets
                // in it.
                G.LoginStackItemsList.Add(itemList.ToArray());
            }

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetLoginComboItems(NetReply reply)
    {
        // Loads the combo reward items from the public value stack_reward as one comma list,
        // replacing G.LoginComboItems.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PublicValue(this, "stack_reward"), new[] { MSG_TYPE.PUBLIC_VALUE }, false));

        if (reply.NetData.Type == MSG_TYPE.PUBLIC_VALUE)
        {
            // parser
            var parser = (MSG_paser)reply.NetData.Message;
            var rewardString = parser.NextToken();
            var itemList = new List<Item>();
            var rewards = rewardString.Split(',');
            foreach (var reward in rewards)
            {
                itemList.Add(Item.Parse(reward.Trim()));
            }

            // Replaces the whole array, unlike the stacked-login table above.
            G.LoginComboItems = itemList.ToArray();

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessSendAttendComboReward(NetReply reply, int comboCount, int reward_value, Item[] rewards)
    {
        // Grants the consecutive-login reward. It saves reward_value as login_combo_reward,
        // multiplies each reward by comboCount and mails the result to the player; CustomData
        // reports SetFail, ApplyItemFail or Success.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        // value set
        var netData = new NetEventData();
        // The save uses its own NetEventData so a failure can be reported before reply.NetData is
        // replaced.
        yield return StartCoroutine(ProcessWaitForCall(netData, () => Net_ST.I.Call_PrivateValSet(this, "login_combo_reward", reward_value.ToString()), new[] { MSG_TYPE.VALUE_SET }, false));
        if (netData.Type != MSG_TYPE.VALUE_SET)
        {
            reply.CustomData = new NetRewardStackLogin { ResultType = NetRewardStackLogin.Type.SetFail };
            SendEnd(reply, false);
            yield break;
        }

        reply.NetData = netData;
        G.PlayerDataInfo.LoginComboRewardDay = reward_value;

        // 일수만큼 추가
        var items = new List<Item>();
        foreach (var item in rewards)
        {
            // Items that land in the inventory keep their SubType; others are rebuilt from type
            // and value only. Example: 100 gold with comboCount 3 becomes 300 gold.
            if (item.IsPostReceiveToInven() == false)
            {
                items.Add(new Item(item.Type, item.Value * comboCount));
            }
            else
            {
                items.Add(new Item(item.Type, item.SubType, item.Value * comboCount));
            }
        }

        // 보상 지급
        if (items.Count > 0)
        {
            var reply2 = new NetReply();
            reply.CopyOptions(reply2);
            yield return StartCoroutine(ProcessSendPostMe(reply2, items.ToArray(), "연속로그인 보상"));
            // Only the first item is pattern-logged, and this happens before the mail result is
            // checked.
            LogPattern_Attendance("연속로그인", items.ToArray()[0]);
            reply.NetData = reply2.NetData;
            if (reply2.IsSuccess == false)
            {
                reply.CustomData = new NetRewardStackLogin { ResultType = NetRewardStackLogin.Type.ApplyItemFail };
                SendEnd(reply, false);
                yield break;
            }
        }

        reply.CustomData = new NetRewardStackLogin { ResultType = NetRewardStackLogin.Type.Success };
        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessSendAttendStackReward(NetReply reply, int stack_date, Item[] rewards)
    {
        // Marks a stacked-login reward as taken by saving stack_date + 1 under login_stack:
        // stack_date 4 stores 5 and sets LoginStackRewardCount to 5.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        // value set
        var netData = new NetEventData();
        yield return StartCoroutine(ProcessWaitForCall(netData, () => Net_ST.I.Call_PrivateValSet(this, "login_stack", (stack_date + 1).ToString()), new[] { MSG_TYPE.VALUE_SET }, false));
        if (netData.Type != MSG_TYPE.VALUE_SET)
        {
            reply.CustomData = new NetRewardStackLogin { ResultType = NetRewardStackLogin.Type.SetFail };
            SendEnd(reply, false);
            yield break;
        }

        reply.NetData = netData;
        G.PlayerDataInfo.LoginStackRewardCount = stack_date + 1;

        reply.CustomData = new NetRewardStackLogin { ResultType = NetRewardStackLogin.Type.Success };
        SendEnd(reply, true);
    }

    // IsSKipNetwork()
    public IEnumerator ProcessBuyInvenItem(NetReply reply, int uid, int count = 1)
    {
        // Buys count of item uid with one INVEN_BUY of "uid:count"; a reply message of exactly
        // "low_gold" counts as failure.
        SendPrepare(reply);

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_InvenBuy(this,
                string.Format("{0}:{1}", uid, count)), new[] { MSG_TYPE.INVEN_BUY }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.INVEN_BUY)
        {
            // parser
            if (string.Compare("low_gold", reply.NetData.Message as string) == 0)
            {
                // string.Compare with a null second argument returns non-zero, so a missing or
                // non-string message counts as success.
                SendEnd(reply, false);
            }
            else
            {
                SendEnd(reply, true);
            }
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessUseInvenItem(NetReply reply, int uid, int count = 1)
    {
        // Uses count of item uid by deleting it with INVEN_DEL "uid:count"; offline it succeeds
        // without any change.
        SendPrepare(reply);

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_InvenDel(this,
                string.Format("{0}:{1}", uid, count)), new[] { MSG_TYPE.INVEN_DEL }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.INVEN_DEL)
        {
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessUseTimeBooster(NetReply reply, UsedItemType type, int itemUid, int seconds, bool isFromPost,
        int count = 1)
    {
        // Starts or extends a timed booster. When the stored end is already past, the new window
        // starts now; otherwise the end is pushed out. Start and end are saved as one "start,end"
        // value under used_item_NN.
        SendPrepare(reply);

        // Offline these stored times are written back unchanged, so nothing is extended.
        var targetStartDateTime = G.PlayerDataInfo.UsedItemStartDateTimes[(int)type];
        var targetEndDateTime = G.PlayerDataInfo.UsedItemEndDateTimes[(int)type];

        if (!IsSKipNetwork())
        {
            // inven use
            var netData = new NetEventData();

            // Boosters taken from a post are used from the inventory first; a failure reports
            // UseFail and nothing is saved.
            if (isFromPost)
            {
                yield return StartCoroutine(ProcessWaitForCall(netData, () => Net_ST.I.Call_InvenUse(this,
                    string.Format("{0}:{1}", itemUid, count)), new[] { MSG_TYPE.INVEN_USE }, false));
                if (netData.Type != MSG_TYPE.INVEN_USE)
                {
                    reply.CustomData = new NetBoosterUse { ResultType = NetBoosterUse.Type.UseFail };
                    SendEnd(reply, false);
                    yield break;
                }

                reply.NetData = netData;
            }

            var now = ServerClock.Now;

            // Example: an 1800-second booster with count 2 adds 3600 seconds; if the stored end is
            // ten minutes ahead, the end moves 3600 seconds later and the start stays.
            if (targetEndDateTime < now)
            {
                targetStartDateTime = now;
                targetEndDateTime = now + TimeSpan.FromSeconds(seconds * count);
            }
            else
            {
                targetEndDateTime += TimeSpan.FromSeconds(seconds * count);
            }

            netData = new NetEventData();
            // The key index is type.GetUsedItemIndex() + 1 with two digits, and both times use the
            // invariant culture so the string does not depend on the device locale.
            yield return StartCoroutine(ProcessWaitForCall(netData,
                () => Net_ST.I.Call_PrivateValSet(this, string.Format("used_item_{0:D2}", type.GetUsedItemIndex() + 1),
                    string.Format("{0},{1}", targetStartDateTime.ToString(CultureInfo.InvariantCulture),
                        targetEndDateTime.ToString(CultureInfo.InvariantCulture))), new[] { MSG_TYPE.VALUE_SET }, false));

            reply.NetData = netData;

            if (netData.Type != MSG_TYPE.VALUE_SET)
            {
                reply.CustomData = new NetBoosterUse { ResultType = NetBoosterUse.Type.SetFail };
                SendEnd(reply, false);
                yield break;
            }
        }

        // The local times change only after a VALUE_SET reply or offline.
        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            G.PlayerDataInfo.UsedItemStartDateTimes[(int)type] = targetStartDateTime;
            G.PlayerDataInfo.UsedItemEndDateTimes[(int)type] = targetEndDateTime;

            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessUseCoupon(NetReply reply, string couponSerial)
    {
        // Redeems a coupon and maps the server's first token to a NetCouponUse result; SendEnd
        // reports success on both paths, and the outcome is carried in CustomData.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            reply.CustomData = new NetCouponUse { ResultType = NetCouponUse.Type.AlreadyUsed };
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_UseCoupon(this, couponSerial), new[] { MSG_TYPE.COUPON }, false));

        var parser = (MSG_paser)reply.NetData.Message;
        var resultType = parser.NextToken();

        var result = new NetCouponUse();
        // An unlisted token leaves ResultType at its default value.
        switch (resultType)
        {
            case "fake":
                result.ResultType = NetCouponUse.Type.Mismatch;
                break;

            case "dateover":
                result.ResultType = NetCouponUse.Type.DateOver;
                break;

            case "used":
                result.ResultType = NetCouponUse.Type.AlreadyUsed;
                break;

            // already_pre carries one more token, stored as SubName.
            case "already_pre":
                result.ResultType = NetCouponUse.Type.AlreadyName;
                result.SubName = parser.NextToken();
                break;

            case "already_etc":
                result.ResultType = NetCouponUse.Type.AlreadyType;
                break;

            case "success":
                result.ResultType = NetCouponUse.Type.Success;
                break;
        }

        reply.CustomData = result;

        SendEnd(reply, true);
    }

    public IEnumerator ProcessUseCharacter(NetReply reply, Item item, bool isFromPost)
    {
        // Applies a character item: unlocks the character at level 1 or raises it one level,
        // updates achievements, uses the item from the inventory when it came from a post, and
        // saves the character and achievements in one VALUE_SET.
        SendPrepare(reply);

        var serverSetString = new ServerSetMessageBuilder();

        // characterId = SubType - CharacterStartIndex + 1, the same mapping as in
        // ProcessCheckFacebookInviteInfo.
        var characterId = item.SubType - (int)ItemSubType.CharacterStartIndex + 1;
        var character = Character.Table[characterId];
        var userCharacter = character.ToUserCharacter();
        var userAchivements = AchievementData.GetUserAchivements();

        // A character at MaxLevel fails at once, before any item is used.
        if (userCharacter.Level >= character.MaxLevel)
        {
            SendEnd(reply, false);
            yield break;
        }

        // A locked character (level below 1) is reset to 0 with quest level 1 and count 0, so the
        // increment below unlocks it at level 1; level -1 also ends at 1.
        if (userCharacter.Level < 1)
        {
            userCharacter.Level = 0;
            userCharacter.QuestLevel = 1;
            userCharacter.QuestCount = 0;
        }

        userCharacter.Level += 1;

        serverSetString.Append(string.Format("ch_{0:D2}", characterId), userCharacter.ToServerString());

        // 업적 - 캐릭터 레벨업
        userAchivements.Add((int)Achievement.AchivementId.UpgradeCharacter, 1);
        // 업적 - 캐릭터 달성 판정
        if ((int)character.GetCharLevel() >= character.MaxLevel)
        {
            userAchivements.Add((int)Achievement.AchivementId.UpgradeCharacter10, 1);
        }

        serverSetString.Append("achivements", JsonConvert.SerializeObject(userAchivements));

        // The inventory use here is not gated by IsSKipNetwork, unlike the save below.
        if (isFromPost)
        {
            // inven use
            var netData = new NetEventData();
            yield return StartCoroutine(ProcessWaitForCall(netData, () => Net_ST.I.Call_InvenUse(this,
                string.Format("{0}:{1}", item.SubType, item.Value)), new[] { MSG_TYPE.INVEN_USE }, false));
            if (netData.Type != MSG_TYPE.INVEN_USE)
            {
                // A failed use is reported with NetBoosterUse.UseFail, the same result type the
                // booster path uses.
                reply.CustomData = new NetBoosterUse { ResultType = NetBoosterUse.Type.UseFail };
                SendEnd(reply, false);
                yield break;
            }
        }

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, serverSetString.GetText()), new[] { MSG_TYPE.VALUE_SET }, false));
        }

        if (IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            IgawHelper.SetInAppActivityCharacter(userCharacter);

            // 업적 클라 적용
            userAchivements.ApplyByUserAchivements();

            // 캐릭터 클라 적용
            character.ApplyByUserCharacter(userCharacter);

            G.EventSystem.Trigger(new OnCharacterChanged { Ids = character.Id.Yield().ToArray() });
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    public IEnumerator ProcessReportCs(NetReply reply, string title, string message, string type)
    {
        // Sends a support message with title and type through MAIL_ADMIN; offline it succeeds
        // without sending, and online success does not depend on the reply.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }


        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_MailAdmin(this, title, message, type), new[] { MSG_TYPE.MAIL_ADMIN }, false));

        SendEnd(reply, true);
    }

    /// <summary>
    /// Draws count treasure ids at random among treasures with upgrade steps left, without changing
    /// any data; returns null when fewer than count steps remain overall.
    /// </summary>
    public D_Int32[] GetTreasureGacha(int count)
    {
        // Remaining steps per treasure in Id order are MaxLevel - 1 - UserLevel: a locked treasure
        // at -1 with MaxLevel 10 has 10 steps, one at level 9 has none.
        var treasureLeft = TreasureData.Table.Values.OrderBy(p => p.Id).Select(data => data.MaxLevel - 1 - (int)data.UserLevel).ToArray();

        if (treasureLeft.Sum(p => p) < count)
            return null;

        var treasures = new D_Int32[count];
        for (var i = 0; i < count; ++i)
        {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so rand is
            // always a valid index.
            var rand = UnityEngine.Random.Range(0, treasureLeft.Length);
            for (var j = 0; j < treasureLeft.Length; ++j)
            {
                // From the random start, the scan wraps around to the first treasure with steps
                // left, so each draw finds one while the checked total covers count. Example: left
                // [0, 2, 1] with rand 0 picks index 1.
                var index = (rand + j) % treasureLeft.Length;
                if (treasureLeft[index] > 0)
                {
                    --treasureLeft[index];
                    // Ids are 1-based positions in the Id-ordered list, so index 1 returns 2.
                    treasures[i] = index + 1;
                    break;
                }
            }
        }

        return treasures;
    }

    // IsSKipNetwork()
    public IEnumerator ProcessGetNextFreeRandomBoxTime(NetReply reply)
    {
        // Reads the next free box time, stored as DateTime ticks; an empty value gives tick 0,
        // DateTime.MinValue, which is earlier than any real time.
        SendPrepare(reply);

        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValGet(this, "free_randbox_time"), new[] { MSG_TYPE.VALUE_GET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_GET)
        {
            var parser = (MSG_paser)reply.NetData.Message;
            var time = parser.NextToken();
            // Int64.Parse throws for a non-empty, non-numeric value.
            G.PlayerDataInfo.FreeRandomBoxTime = new DateTime(string.IsNullOrEmpty(time) ? 0 : Int64.Parse(time));
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    // IsSKipNetwork()
    public IEnumerator ProcessOpenFreeRandomBox(NetReply reply)
    {
        // Opens the free box by saving the next free time, ten hours after the server clock, as
        // ticks; the local time changes only after a VALUE_SET reply.
        SendPrepare(reply);
        if (IsSKipNetwork())
        {
            SendEnd(reply, true);
            yield break;
        }

        var targetTime = ServerClock.Now.AddHours(10);

        yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "free_randbox_time", targetTime.Ticks.ToString()), new[] { MSG_TYPE.VALUE_SET }, false));

        if (reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            G.PlayerDataInfo.FreeRandomBoxTime = targetTime;
            SendEnd(reply, true);
        }
        else
        {
            SendEnd(reply, false);
        }
    }

    /// <summary>
    /// Saves the jackpot value; the local value is set and success reported whatever the reply.
    /// </summary>
    public IEnumerator ProcessSetJackpotValue(NetReply reply, int jackpotValue)
    {
        SendPrepare(reply);

        if (!IsSKipNetwork())
        {
            yield return StartCoroutine(ProcessWaitForCall(reply.NetData, () => Net_ST.I.Call_PrivateValSet(this, "jackpot_value", jackpotValue.ToString()), new[] { MSG_TYPE.VALUE_SET }, false));
        }
        G.PlayerDataInfo.JackpotValue = jackpotValue;
        SendEnd(reply, true);
    }

    /// <summary>
    /// Draws treasures with GetTreasureGacha and raises each drawn treasure's level in
    /// treasureLevels by one, counting achievements first when userAchievements is given; a
    /// treasure drawn twice is raised twice.
    /// </summary>
    public D_Int32[] OpenTreasure(int count, D_Int32[] treasureLevels, UserAchievements userAchievements = null)
    {
        var treasures = GetTreasureGacha(count);
        if (treasures == null)
            return null;

        foreach (var treasureId in treasures)
        {
            if (userAchievements != null)
            {
                // The achievement depends on the level before the raise: -1 counts as an unlock, 8
                // or more as an upgrade, anything else toward UnknownTreasure. Example: level 8
                // adds UpgradeTreasure and becomes 9.
                if (treasureLevels[treasureId - 1] == -1)
                {
                    userAchievements.Add((int)Achievement.AchivementId.UnlockTreasure, 1);
                }
                else if (treasureLevels[treasureId - 1] >= 8)
                {
                    userAchievements.Add((int)Achievement.AchivementId.UpgradeTreasure, 1);
                }
                else
                {
                    userAchievements.Add((int)Achievement.AchivementId.UnknownTreasure, 1);
                }
            }
            // treasureId is 1-based, so id 1 updates treasureLevels[0]; the array is changed in
            // place for the caller to save.
            treasureLevels[treasureId - 1] += 1;
        }

        return treasures;
    }
}
