/*
 * Runs network calls as coroutines, one at a time, and routes socket events to whichever call is
 * waiting. `Event` ignores connection progress messages, tracks the database maintenance state,
 * and forwards one message to a subscribed waiter, or else may show a default popup. The
 * `ProcessWaitForCall` overloads first wait for any earlier call to finish, then try to connect
 * for up to one second per attempt. When the connection fails, or the reply is not an accepted
 * type, they ask the player whether to retry or go offline. Going offline resets to the login
 * scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MonobehaviourCoroutineEvent : MonoBehaviour_Event
{
    /// <summary>
    /// When set, events that no waiter takes are shown through the default network popup.
    /// </summary>
    public bool IsCheckNetFailed;
    /// <summary>
    /// Set for the whole span of a call; together with a subscribed handler it blocks the next
    /// call.
    /// </summary>
    private bool IsNetworkWaiting;
    /// <summary>
    /// Makes `Event` hand exactly one message to the waiter; the handler also sets it so that the
    /// waiting loop can end.
    /// </summary>
    private bool IsMessageReceived;

    private event MonobehaviourCoroutineEvent.OnEvent OnEvents;

    /// <summary>
    /// True while a retry or offline question is on screen.
    /// </summary>
    public bool IsConnectWaiting { get; protected set; }

    public override void Event(MSG_TYPE msgType, object msg)
    {
        switch (msgType)
        {
            // These socket progress messages are dropped and never reach a waiter.
            case MSG_TYPE.SOCKET_CONNECTING:
            case MSG_TYPE.SOCKET_MSGREADY:
            case MSG_TYPE.SOCKET_MSGWAITING:
            case MSG_TYPE.SERVER_CONNECT:
                return;
            case MSG_TYPE.SOCKET_DISCONNECT:
                // A disconnect during pending maintenance is passed on as a maintenance message
                // carrying the stored state, so the waiter sees maintenance rather than a plain
                // disconnect.
                if (G.Net.DbMaintenanceState != null)
                {
                    msgType = MSG_TYPE.SERVER_MSG_DB_MAINTENANCE;
                    msg = new MSG_paser(G.Net.DbMaintenanceState, 0);
                    break;
                }
                break;
            case MSG_TYPE.SERVER_MSG_DB_MAINTENANCE:
                G.Net.SetDbMaintenance(((MSG_paser)msg).NextToken());
                break;
            default:
                // Any other message clears the maintenance state; a plain disconnect leaves it as
                // it is.
                G.Net.SetDbMaintenance(null);
                break;
        }
        // Only the first message after a call is forwarded; later ones go to the default popup
        // when `IsCheckNetFailed` is set.
        if (this.OnEvents != null && !IsMessageReceived)
        {
            this.OnEvents(msgType, msg);
            IsMessageReceived = true;
        }
        else if (IsCheckNetFailed)
            G.Net.ShowDefaultEventPopup(msgType, msg, null);
    }

    /// <summary>
    /// Sends the request, then subscribes a handler that stores the first reply into `reply`. It
    /// polls once per frame until that handler or `Event` sets the received flag.
    /// </summary>
    private IEnumerator ProcessWaitForServerCall(NetEventData reply, Action callAction)
    {
        callAction();
        IsMessageReceived = false;
        OnEvents += (type, msg) =>
        {
            IsMessageReceived = true;
            reply.Type = type;
            reply.Message = msg;
            Debug.Log("Message received: " + type.ToString());
        };
        while (!IsMessageReceived)
            yield return null;
        // All handlers are removed, so `IsContainsPreviousCall` no longer sees this call.
        OnEvents = null;
    }

    /// <summary>
    /// Fire-and-forget variant: it sends once connected and does not wait for any reply. In offline
    /// mode, unless told to ignore it, the action is never called.
    /// </summary>
    public IEnumerator ProcessWaitForCall(Action callAction, bool isIgnoreOffline = false)
    {
        if (G.IsOfflineMode && !isIgnoreOffline)
        {
            IsNetworkWaiting = false;
        }
        else
        {
            // Calls are serialised: this waits while another call is subscribed or waiting.
            while (IsContainsPreviousCall())
                yield return null;
            IsNetworkWaiting = true;
            while (true)
            {
                if (Net_ST.I.Get_State() == SOCKET_STATE.DISCONNECT)
                    Net_ST.I.Connect();
                // Each attempt waits at most one second of unscaled time, so paused game time does
                // not stall the connect.
                float endTime = Time.unscaledTime + 1f;
                while (Net_ST.I.Get_State() == SOCKET_STATE.DISCONNECT && endTime > Time.unscaledTime)
                    yield return null;
                if (Net_ST.I.Get_State() != SOCKET_STATE.DISCONNECT)
                {
                    callAction();
                    IsNetworkWaiting = false;
                    break;
                }
                PopupManager manager = G.ActivePopupManager;
                if ((UnityEngine.Object)manager != (UnityEngine.Object)null)
                {
                    // The loop parks on this nullable until the popup answers. Yes retries and, if
                    // the block overlay was hidden for the popup, shows it again; No switches to
                    // offline.
                    bool? isGoOffline = new bool?();
                    bool isBlockOff = G.Net.BlockObject.IsEnabled;
                    if (isBlockOff)
                        G.Net.BlockObject.Hide(true, true, true);
                    IsConnectWaiting = true;
                    NewSomethingPopup popup = manager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>();
                    System.Action<bool> action = isYes =>
                    {
                        if (isYes)
                        {
                            isGoOffline = new bool?(false);
                            if (isBlockOff)
                                G.Net.BlockObject.ShowRepair();
                        }
                        else
                            isGoOffline = new bool?(true);
                        IsConnectWaiting = false;
                    };
                    popup.InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NetworkIsUnstable) + "\n" + GameStringManager.GetString(GameStringEnum.str_Retry_Connect_Ask) + "\n" + GameStringManager.GetString(GameStringEnum.str_IfCancel_Then_Connect_By_Offline), action, true);
                    while (!isGoOffline.HasValue)
                        yield return null;
                    if (isGoOffline.Value)
                    {
                        // Going offline stops this object's coroutines and returns to the login
                        // scene. `IsNetworkWaiting` is cleared so that later calls are not
                        // blocked.
                        G.SetOffline();
                        StopAllCoroutines();
                        G.ClearScene();
                        SceneManager.LoadScene("LoginScene");
                        IsNetworkWaiting = false;
                        yield return null;
                        break;
                    }
                    // A short unscaled pause before the next connect attempt.
                    yield return new WaitForUnscaledSeconds(0.5f);
                }
                else
                {
                    // With no popup manager the call ends without running the action and without
                    // asking the player.
                    IsNetworkWaiting = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Request-and-reply variant: it waits for the server's answer and succeeds only when
    /// `reply.Type` is in `passTypes`. If the socket never connects, no request is sent and `reply`
    /// keeps the values it already had when `passTypes` is checked.
    /// </summary>
    public IEnumerator ProcessWaitForCall(NetEventData reply, Action callAction, MSG_TYPE[] passTypes, bool isIgnoreOffline = false)
    {
        if (G.IsOfflineMode && !isIgnoreOffline)
        {
            IsNetworkWaiting = false;
            yield break;
        }
        while (IsContainsPreviousCall())
            yield return null;
        IsNetworkWaiting = true;
        while (true)
        {
            if (Net_ST.I.Get_State() == SOCKET_STATE.DISCONNECT)
                Net_ST.I.Connect();
            float endTime = Time.unscaledTime + 1f;
            while (Net_ST.I.Get_State() == SOCKET_STATE.DISCONNECT && endTime > Time.unscaledTime)
                yield return null;
            if (Net_ST.I.Get_State() != SOCKET_STATE.DISCONNECT)
                yield return StartCoroutine(ProcessWaitForServerCall(reply, callAction));
            foreach (MSG_TYPE type in passTypes)
            {
                if (reply.Type == type)
                {
                    IsNetworkWaiting = false;
                    yield break;
                }
            }
            PopupManager manager = G.ActivePopupManager;
            if ((UnityEngine.Object)manager != (UnityEngine.Object)null)
            {
                bool? isGoOffline = new bool?();
                bool isBlockOff = G.Net.BlockObject.IsEnabled;
                if (isBlockOff)
                    G.Net.BlockObject.Hide(true, true, true);
                IsConnectWaiting = true;
                // Two-step question: the default popup for the failed reply comes first. Its
                // positive answer retries directly; otherwise a second popup asks whether to retry
                // or go offline.
                System.Action<bool> action = (result =>
                {
                    if (result)
                    {
                        isGoOffline = new bool?(false);
                        if (isBlockOff)
                            G.Net.BlockObject.ShowRepair();
                        IsConnectWaiting = false;
                    }
                    else
                    {
                        NewSomethingPopup popup = manager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>();
                        System.Action<bool> retryAction = (isYes =>
                        {
                            if (isYes)
                            {
                                isGoOffline = new bool?(false);
                                if (isBlockOff)
                                    G.Net.BlockObject.ShowRepair();
                            }
                            else
                                isGoOffline = new bool?(true);
                            IsConnectWaiting = false;
                        });
                        popup.InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NetworkIsUnstable) + "\n" + GameStringManager.GetString(GameStringEnum.str_Retry_Connect_Ask) + "\n" + GameStringManager.GetString(GameStringEnum.str_IfCancel_Then_Connect_By_Offline), retryAction, true);
                    }
                });
                // The default popup is built from the failed reply's type and message, so the
                // player sees what the server returned.
                G.Net.ShowDefaultEventPopup(reply.Type, reply.Message, action);
                while (!isGoOffline.HasValue)
                    yield return null;
                if (isGoOffline.Value)
                {
                    G.SetOffline();
                    StopAllCoroutines();
                    G.ClearScene();
                    SceneManager.LoadScene("LoginScene");
                    IsNetworkWaiting = false;
                    yield return null;
                    yield break;
                }
                yield return new WaitForUnscaledSeconds(0.5f);
            }
            else
            {
                IsNetworkWaiting = false;
                yield break;
            }
        }
    }

    /// <summary>
    /// True while an earlier call still has a reply handler subscribed or is still marked as
    /// waiting.
    /// </summary>
    protected bool IsContainsPreviousCall()
    {
        if (this.OnEvents == null)
            return this.IsNetworkWaiting;
        else
            return true;
    }

    /// <summary>
    /// Clears only the waiting flag; a handler that is still subscribed keeps blocking new calls.
    /// </summary>
    public void ForceStop()
    {
        this.IsNetworkWaiting = false;
    }

    public delegate void OnEvent(MSG_TYPE msgType, object msg);
}
