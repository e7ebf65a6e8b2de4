/*
 * Keeps one ad time counter per named ad button, and each frame shows either the free views left
 * or a countdown to the next reload.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopAdsChecker : MonoBehaviour {
    [SerializeField] ScreenSetEnable[] checkers;
    [SerializeField] Button[] adButtons;
    [SerializeField] Text[] adButtonTexts;
    [SerializeField] string[] adNames;

    private int btnCount;
    private AdsTimeCounter[] adsCounters;

    public AdsTimeCounter GetAdsCounter(int idx) {
        return adsCounters[idx];
    }

    void Start() {
        btnCount = adButtons.Length;
        adsCounters = new AdsTimeCounter[btnCount];
        for (int i = 0; i < btnCount; i++) {
            // Buttons with an empty name get no counter; adNames must be at least as long as
            // adButtons.
            if (string.IsNullOrEmpty(adNames[i]) == false) {
                adsCounters[i] = new AdsTimeCounter(adNames[i]);
            }
        }
    }

    void Update() {
        for (int i = 0; i < btnCount; i++) {
            // Buttons whose checker reports them off screen skip the update for that frame.
            if (checkers.Length > i && checkers[i] != null && checkers[i].IsShow == false) {
                continue;
            }

            if (adButtons[i] != null && string.IsNullOrEmpty(adNames[i]) == false) {
                bool enabledAfter = (adsCounters[i].GetHaveCount() > 0);
                adButtons[i].interactable = enabledAfter;
                if (enabledAfter == false) {
                    // Remaining time is the saved tick plus the reload time minus now; with 12
                    // minutes 5 seconds left the label reads "12:05".
                    System.TimeSpan span = new System.DateTime(adsCounters[i].GetSavedTickTime()) + AdsTimeCounter.ReloadTime - System.DateTime.Now;
                    adButtonTexts[i].text = System.Math.Truncate(span.TotalMinutes) + ":" + span.Seconds.ToString("D2");
                } else {
                    adButtonTexts[i].text = "Free (" + adsCounters[i].GetHaveCount().ToString() + ")";
                }
            }
        }
    }
}
