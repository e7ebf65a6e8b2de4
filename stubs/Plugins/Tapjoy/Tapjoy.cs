// Stand-in for the Tapjoy SDK for Unity (TapjoyUnity). Not the real plug-in: a plain .NET replacement
// written from the game's calls. Nothing goes to Tapjoy: connecting succeeds, placements have
// content at once, the offer wall is "shown" and dismissed without anything drawn, and no currency
// is ever earned (the balance stays 0). Events come on the next frame of the engine loop.
using System;
using UnityEngine;
using UnityStubs.Plugins;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        const string CurrencyName = "currency";

        static Tapjoy() { Engine.OnReset += () => IsConnected = false; }

        public static event Action OnConnectSuccess;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action<string, int> OnEarnedCurrency;
        public static event Action<string, int> OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;

        public static bool IsConnected { get; private set; }

        public static void Connect() { Connect(null); }

        public static void Connect(string sdkKey)
        {
            PluginLoop.NextFrame(() =>
            {
                IsConnected = true;
                OnConnectSuccess?.Invoke();
            });
        }

        public static void GetCurrencyBalance()
        {
            PluginLoop.NextFrame(() =>
            {
                if (IsConnected) OnGetCurrencyBalanceResponse?.Invoke(CurrencyName, 0);
                else OnGetCurrencyBalanceResponseFailure?.Invoke("Tapjoy is not connected.");
            });
        }

        /// <summary>Only 0 can be spent: there is never any balance.</summary>
        public static void SpendCurrency(int amount)
        {
            PluginLoop.NextFrame(() =>
            {
                if (IsConnected && amount <= 0) OnSpendCurrencyResponse?.Invoke(CurrencyName, 0);
                else OnSpendCurrencyResponseFailure?.Invoke(IsConnected ? "Balance too low." : "Tapjoy is not connected.");
            });
        }
    }

    public class TJPlacement
    {
        bool m_Requested;

        TJPlacement(string name) { Name = name; }

        public static event Action<TJPlacement> OnContentDismiss;

        public string Name { get; private set; }

        public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

        public void RequestContent() { m_Requested = true; }
        public bool IsContentAvailable() { return m_Requested; }
        public bool IsContentReady() { return m_Requested; }

        /// <summary>Shown at once with nothing drawn; dismissed on the next frame, nothing earned.</summary>
        public void ShowContent()
        {
            if (!m_Requested) return;
            m_Requested = false;
            Debug.Log("TJPlacement.ShowContent " + Name);
            PluginLoop.NextFrame(() => OnContentDismiss?.Invoke(this));
        }
    }
}
