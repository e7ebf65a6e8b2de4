/*
 * Turns Tapjoy virtual currency into jewels credited through G.Net, and shows the offer placement.
 * Earning currency or dismissing placement content triggers a balance query. The balance reply
 * spends the whole balance and remembers the amount, and the spend reply credits that amount
 * through G.Net.ProcessAddJewel and resets it. Handlers are hooked in OnEnable and unhooked in
 * OnDisable, so only an enabled instance reacts. ShowPlacement covers the screen with G.Net's
 * block object while ShowPlacementInternal waits for connection and content.
 */
using UnityEngine;
using System.Collections;

public class TapjoyManager : MonoBehaviour
{
    public TapjoyUnity.TJPlacement TjPlacement { get; private set; }

    protected void OnEnable()
    {
        if (!TapjoyUnity.Tapjoy.IsConnected)
        {
            TapjoyUnity.Tapjoy.Connect("YOUR_TAPJOY_SDK_KEY");
        }

        // Add delegate event for reports which values are successful or failured
        //Connect Event
        TapjoyUnity.Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
        //GetCurrencyBalance Event
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
        //EarnedCurrency Event
        TapjoyUnity.Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
        //SpendCurrency Event
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;

        TapjoyUnity.TJPlacement.OnContentDismiss += HandleOnContentDismiss;
    }

    protected void OnDisable()
    {
        // Add delegate event for reports which values are successful or failured
        //Connect Event
        TapjoyUnity.Tapjoy.OnConnectSuccess -= HandleOnConnectSuccess;
        //GetCurrencyBalance Event
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
        //EarnedCurrency Event
        TapjoyUnity.Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
        //SpendCurrency Event
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;

        TapjoyUnity.TJPlacement.OnContentDismiss -= HandleOnContentDismiss;
    }

    /// <summary>
    /// Connects when not yet connected; otherwise asks for the balance, which starts the
    /// spend-and-credit chain below.
    /// </summary>
    public void Check()
    {

        if (!TapjoyUnity.Tapjoy.IsConnected)
        {
            TapjoyUnity.Tapjoy.Connect();
        }
        else
        {
            TapjoyUnity.Tapjoy.GetCurrencyBalance();
        }
    }

    /// <summary>
    /// Yields until ShowPlacementInternal has called back, whether content was shown or the wait
    /// was abandoned with Escape, then hides the block object.
    /// </summary>
    public IEnumerator ShowPlacement()
    {
        G.Net.BlockObject.Show(true, true, true);

        bool isShowPlacement = false;
        yield return G.Net.StartCoroutine(G.Net.ProcessWaitForCall(() => StartCoroutine(ShowPlacementInternal(() => { isShowPlacement = true; })), false));
        while (!isShowPlacement) yield return null;

        G.Net.BlockObject.Hide(true, true, true);
    }

    /// <summary>
    /// Both waits poll once per frame with no timeout, and Escape during either ends the routine
    /// without showing content. The placement is created once and reused, but content is requested
    /// anew on every call.
    /// </summary>
    private IEnumerator ShowPlacementInternal(System.Action endCallback)
    {
        while (!TapjoyUnity.Tapjoy.IsConnected)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                G.Net.BlockObject.Hide(true, true, true);
                endCallback();
                yield break;
            }

            yield return null;
        }


        if (TjPlacement == null)
        {
            TjPlacement = TapjoyUnity.TJPlacement.CreatePlacement("FreeCharging");
        }

        TjPlacement.RequestContent();

        while (!TjPlacement.IsContentAvailable() || !TjPlacement.IsContentReady())
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                G.Net.BlockObject.Hide(true, true, true);
                endCallback();
                yield break;
            }

            yield return null;
        }

        TjPlacement.ShowContent();

        endCallback();
    }

    void HandleOnConnectSuccess()
    {
        Debug.Log("C#: TapjoyConnectSuccess");
    }

    void HandleOnContentDismiss(TapjoyUnity.TJPlacement placement)
    {
        TapjoyUnity.Tapjoy.GetCurrencyBalance();
    }
    /// <summary>
    /// Amount spent by the last balance reply and still awaiting its spend response; zero means
    /// nothing is pending.
    /// </summary>
    int _spendJewel = 0;

    /// <summary>
    /// Spends the full balance so the game can grant the same amount: a balance of 50 sets this to
    /// 50 and spends 50.
    /// </summary>
    void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        TapjoyUnity.Tapjoy.SpendCurrency(balance);
        _spendJewel = balance;
        Debug.Log("C#: HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
    }

    void HandleGetCurrencyBalanceResponseFailure(string error)
    {
        Debug.Log("C#: HandleGetCurrencyBalanceResponseFailure: " + error);
    }

    void HandleEarnedCurrency(string currencyName, int amount)
    {
        TapjoyUnity.Tapjoy.GetCurrencyBalance();
        Debug.Log("C#: HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);
    }

    /// <summary>
    /// Credits the remembered amount once and clears it, so a repeated spend response or a zero
    /// balance grants nothing; with 50 pending, ProcessAddJewel adds 50 and the field returns to 0.
    /// </summary>
    void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
        if (_spendJewel == 0)
        {
            return;
        }
        var reply = new NetReply();
        StartCoroutine(G.Net.ProcessAddJewel(reply, _spendJewel, "탭조이"));
        _spendJewel = 0;
        Debug.Log("C#: HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);
    }

    void HandleSpendCurrencyResponseFailure(string error)
    {
        Debug.Log("C#: HandleSpendCurrencyResponseFailure: " + error);
    }
}
