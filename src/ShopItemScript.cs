/*
 * Sets up one shop entry from its JSON node: the amount text, an optional bonus label, and a
 * purchase style chosen by PurType, where 0 is an ad reward, 1 a cash price and 2 a jewel price.
 * For cash items, Update rewrites the price label whenever the language code changes, choosing the
 * won or dollar price by language. A buy click passes the stored item index and ads checker to the
 * callback given in Init.
 */
using System;
using Prime31;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemScript : MonoBehaviour {
    [SerializeField] Text itemAmountText;
    [SerializeField] Text bonusText;
    [SerializeField] Image adRewardImg;
    [SerializeField] Sprite[] adRewardSprites;
    [SerializeField] GameObject jewelBuyButtonObj;
    [SerializeField] GameObject cashBuyButtonObj;

    private Action<int, ShopAdsChecker> onBuyCallback;
    private ShopAdsChecker checker;

    int item_idx = -1;
    int purchaseType = -1;
    int purchaseKor = -1;
    float purchaseOther = -1f;
    float purchaseIos = -1f;

    /// <summary>
    /// -2 means Init has not run, which keeps Update idle; Init sets -1, so the next frame with any
    /// other language code writes the price label.
    /// </summary>
    int lastLoadedLang = -2;

    public void Init(JSONNode itemJSON, int itemIdx, Action<int, ShopAdsChecker> __onBuyCallback, ShopAdsChecker __checker) {
        item_idx = itemIdx;

        onBuyCallback = __onBuyCallback;
        checker = __checker;

        if (itemJSON["PlusProduct"] != null) {
            // With a bonus amount the label reads base plus bonus; for example, 1000 and 200 give
            // "1,000+200".
            itemAmountText.text = itemJSON["Product"].AsInt.ToString("N0") + "+" + itemJSON["PlusProduct"].AsInt.ToString("N0"); ;
        } else {
            itemAmountText.text = itemJSON["Product"].AsInt.ToString("N0");
        }
        if (itemJSON["Explain"] != null) {
            bonusText.transform.parent.gameObject.SetActive(true);
            bonusText.text = itemJSON["Explain"];
        } else if (bonusText != null) {
            bonusText.transform.parent.gameObject.SetActive(false);
        }


        purchaseType = itemJSON["PurType"].AsInt;
        switch (purchaseType) {
            case 0:
                if (adRewardImg != null) {
                    // ItemType 1, 2 and 3 pick sprites 0, 1 and 2; any other value keeps the
                    // current sprite.
                    switch (itemJSON["ItemType"].AsInt) {
                        case 1:
                            adRewardImg.sprite = adRewardSprites[0];
                            break;
                        case 2:
                            adRewardImg.sprite = adRewardSprites[1];
                            break;
                        case 3:
                            adRewardImg.sprite = adRewardSprites[2];
                            break;

                    }
                    adRewardImg.SetNativeSize();
                }
                // Layout is recalculated right away so the row width follows the new amount text.
                itemAmountText.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
                itemAmountText.transform.parent.GetComponent<HorizontalLayoutGroup>().CalculateLayoutInputHorizontal();

                break;
            case 1:
                jewelBuyButtonObj.SetActive(false);
                cashBuyButtonObj.SetActive(true);

                // Prices are kept for Update, which formats them for the current language.
                purchaseKor = itemJSON["Price_KRW"].AsInt;
                purchaseOther = itemJSON["Price_USD"].AsFloat;
                purchaseIos = itemJSON["Price_IOS"].AsFloat;
                break;
            case 2:
                jewelBuyButtonObj.SetActive(true);
                cashBuyButtonObj.SetActive(false);
                jewelBuyButtonObj.transform.GetChild(0).GetComponent<Text>().text = itemJSON["Price"].AsInt.ToString("N0");

                break;
            default:
                jewelBuyButtonObj.SetActive(false);
                cashBuyButtonObj.SetActive(false);
                // Unknown types hide both buy buttons, which leaves the entry with no purchase
                // control.
                Debug.LogError("NotImplementedException");
                break;
        }

        lastLoadedLang = -1;
    }

    void Update() {
        if (purchaseType == 1 && lastLoadedLang > -2 && lastLoadedLang != ClientSettings.LanguageCode) {
            lastLoadedLang = ClientSettings.LanguageCode;
            // Korean shows the KRW price with no decimals; any other language shows the USD price
            // with two decimals.
            if (ClientSettings.LanguageCode == LocaleManager.SystemLanguageToIntIndex(SystemLanguage.Korean)) {
                cashBuyButtonObj.transform.GetChild(0).GetComponent<Text>().text = "￦" + purchaseKor.ToString("N0");
            } else {
                cashBuyButtonObj.transform.GetChild(0).GetComponent<Text>().text = "＄" + purchaseOther.ToString("N2");
            }
        }
    }
    public void OnBuy() {
        if (onBuyCallback != null) {
            onBuyCallback(item_idx, checker);
        }
    }
}
