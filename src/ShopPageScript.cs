/*
 * Drives the shop page: it loads the shop item table into a static JSON node, binds eighteen
 * entries to it and scrolls to a section title on request. BuyFunc reads each item's PurType and
 * routes it to a rewarded video, an in-app purchase or a jewel spend. Each path talks to the
 * server through G.Net coroutines and reports the outcome in the shared popup. The table is static
 * so that the static purchase methods can read items by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ShopPageScript : MonoBehaviour {
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] RectTransform content;
    [SerializeField] List<Transform> jewelItemList = new List<Transform>();
    [SerializeField] List<Transform> goldItemList = new List<Transform>();
    [SerializeField] List<Transform> eggItemList = new List<Transform>();
    [SerializeField] List<RectTransform> titleList;

    /// <summary>
    /// Filled by Init and read by index in every static purchase method, so those methods depend on
    /// a page having started.
    /// </summary>
    static JSONNode itemListInfo = null;

    float orgPos;
    float targetPos;
    /// <summary>
    /// Scroll animation state: Update lerps toward targetPos while isLerpStart is set, and stops
    /// after endTime seconds.
    /// </summary>
    float endTime = 1f;
    float countTime = 0f;
    bool isLerpStart = false;

    void Start() {
        orgPos = content.anchoredPosition.y;
        Init();
    }

    void Init() {
        // Parsed again on each Start, which replaces the table shared by all pages.
        itemListInfo = JSONNode.Parse(G.ResourceManager.LoadText("Shop.json"));

        // Items map to JSON indices in order: jewel entries 0 to 5, gold 6 to 11, eggs 12 to 17;
        // each list needs six entries.
        int countIndex = 0;
        ShopAdsChecker checker = GetComponent<ShopAdsChecker>();

        for (int i = 0; i < 6; ++i) {
            jewelItemList[i].GetComponent<ShopItemScript>().Init(itemListInfo[countIndex], countIndex, BuyFunc, checker);
            ++countIndex;
        }

        for (int i = 0; i < 6; ++i) {
            goldItemList[i].GetComponent<ShopItemScript>().Init(itemListInfo[countIndex], countIndex, BuyFunc, checker);
            ++countIndex;
        }

        for (int i = 0; i < 6; ++i) {
            eggItemList[i].GetComponent<ShopItemScript>().Init(itemListInfo[countIndex], countIndex, BuyFunc, checker);
            ++countIndex;
        }

    }
    void Update() {
        if (isLerpStart) {
            Vector2 targetVector = content.anchoredPosition;
            targetVector.y = targetPos;
            countTime += Time.deltaTime;
            // Each frame lerps from the current position with a growing fraction, so the gap
            // closes faster over time, and the fraction reaches 1 at endTime.
            targetVector = Vector2.Lerp(content.anchoredPosition, targetVector, countTime / endTime);

            // The position is capped at content height minus 590; with a height of 1500, scrolling
            // stops at 910.
            if (targetVector.y > content.rect.height - 590f) {
                targetVector.y = content.rect.height - 590f;
                content.anchoredPosition = targetVector;
                isLerpStart = false;
                countTime = 0f;
                return;
            }

            content.anchoredPosition = targetVector;
            if (countTime >= endTime) {
                isLerpStart = false;
                countTime = 0f;
            } else if (Mathf.Abs(targetVector.y - targetPos) < 0.25f) {
                isLerpStart = false;
                countTime = 0f;
            }

            // Zeroing the velocity keeps the ScrollRect's own motion from fighting the animation.
            scrollRect.velocity = Vector2.zero;
        }
    }

    public void SetShopPageIndex(int idx) {
        Vector2 tragetVec = content.anchoredPosition;
        tragetVec.y = orgPos;
        // Adds the absolute value of the title's y to the start position: orgPos 0 and a title at
        // -400 give 400, and the target becomes 370.
        tragetVec.y += titleList[idx].anchoredPosition.y * (titleList[idx].anchoredPosition.y < 0 ? -1 : 1);
        targetPos = tragetVec.y - 30f;
        isLerpStart = true;
        // Resetting countTime restarts the animation even when one is already running.
        countTime = 0f;
    }

    static int lastPurchaseItemIndex;

    public static void BuyFunc(int itemIdx, ShopAdsChecker adsChecker) {
        Debug.Log("BuyItem : " + itemIdx);

        string tempStr = string.Empty;
        // PurType picks the path: 0 rewarded video, 1 in-app purchase, 2 jewel spend; 3 and
        // unknown values only log.
        switch (itemListInfo[itemIdx]["PurType"].AsInt) {
            case 0: {
                // Counters are indexed by ItemType minus one, so a gold item (type 2) uses counter
                // 1.
                AdsTimeCounter counter = adsChecker.GetAdsCounter(itemListInfo[itemIdx]["ItemType"].AsInt - 1);
                // With no free views left, nothing is granted.
                if (counter.GetHaveCount() <= 0) {
                    Debug.LogError("Check Here Pls");
                    break;
                }

                Item freeRewardItem;
                // The granted amount is Product plus PlusProduct when present; for example, 500
                // and 100 give 600.
                int addValue = itemListInfo[itemIdx]["Product"].AsInt + (itemListInfo[itemIdx]["PlusProduct"] != null ? itemListInfo[itemIdx]["PlusProduct"].AsInt : 0);

                switch (itemListInfo[itemIdx]["ItemType"].AsInt) {
                    case 1:
                        freeRewardItem = new Item(ItemType.Jewel, addValue);
                        break;
                    case 2:
                        freeRewardItem = new Item(ItemType.Gold, addValue);
                        break;
                    case 3:
                        freeRewardItem = new Item(ItemType.Egg, addValue);
                        break;
                    default:
                        freeRewardItem = new Item(ItemType.Gold, addValue);
                        break;
                }

                // The counter is used only in the completion callback, after the items were sent,
                // not when the video starts.
                G.Net.StartCoroutine(ProcessShowRewardBasedVideo(freeRewardItem.GetDescription(), new Item[1] { freeRewardItem }, itemIdx, () => { counter.UseCount(); }));
            }
            break;
            case 1: {
                StartInAppPurchase(itemIdx);
            }
            break;
            case 2: {
                int addValue = itemListInfo[itemIdx]["Product"].AsInt + (itemListInfo[itemIdx]["PlusProduct"] != null ? itemListInfo[itemIdx]["PlusProduct"].AsInt : 0);

                switch (itemListInfo[itemIdx]["ItemType"].AsInt) {
                    case 1:
                        Debug.LogError("Not Implemented Exception");
                        // The jewel-for-jewel case returns before any popup opens.
                        return;
                    case 2:
                        tempStr = GameStringManager.GetString(GameStringEnum.str_Ask_Buy_Gold_Count_To_Jewel_Count, itemListInfo[itemIdx]["Price"].Value, addValue);
                        break;
                    case 3:
                        tempStr = GameStringManager.GetString(GameStringEnum.str_Ask_Buy_Egg_Count_To_Jewel_Count, itemListInfo[itemIdx]["Price"].Value, addValue);
                        break;
                }
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(tempStr, (result) => {
                    if (result) {
                        // The balance is checked on the client before the server call; players who
                        // are short are offered the jewel shop instead.
                        if (G.PlayerDataInfo.Jewel >= itemListInfo[itemIdx]["Price"].AsInt) {
                            G.Net.StartCoroutine(ProcessBuyJewel(itemIdx));
                        } else {
                            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NotEnoughJewel_AskGotoShop), (res) => {
                                if (res) {
                                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_JewelShop).GetComponent<ShopPopupBase>().InitShopPopup(0);
                                }
                            });
                        }
                    }
                });
            }
            break;
            case 3: {
                Debug.LogError("Not Implemented Exception");
            }
            break;
            default:
                Debug.LogError("Not Implemented Exception");
                break;
        }
    }

    public static void StartInAppPurchase(int itemIdx) {
        Debug.Log("In-App Purchase Enter");

        // Handlers are added with += on every purchase, so earlier ones are cleared first.
        IAPControl.EventClear();
        IAPControl.purchaseSucceededEventCallback += InAppPurchaseSuccessCallback;
        IAPControl.purchaseFailedEventCallback += (string errorString, int responseCode) => {
            // Every failure, whatever its code, shows the same failure popup.
            string tempStr = GameStringManager.GetString(GameStringEnum.str_FailBuy);
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(tempStr, (Action)null);
        };

        Debug.Log("In-App Purchase Start");
        // The SKU comes from the KRW price, and the item index travels as the payload string,
        // which the success callback parses back.
        IAPControl.Purchase(G.PriceToSkuString(int.Parse(itemListInfo[itemIdx]["Price_KRW"].Value)), itemIdx.ToString());
    }

    static void InAppPurchaseSuccessCallback(GooglePurchase purchaseInfo) {
        // The purchase is consumed before anything is granted, and then the index is read back
        // from the payload.
        IAPControl.Consume(purchaseInfo.productId);
        PurchaseSuccessProcess(int.Parse(purchaseInfo.developerPayload), purchaseInfo);
    }

    static void PurchaseSuccessProcess(int boughtItemIdx, GooglePurchase purchaseInfo = null) {
        string skuId;
        // Real purchases are logged with the KRW price and receipt data; a null purchase uses the
        // SKU "Test" and skips logging.
        if (purchaseInfo != null) {
            int priceKor = int.Parse(itemListInfo[boughtItemIdx]["Price_KRW"].Value);
            skuId = G.PriceToSkuString(int.Parse(itemListInfo[boughtItemIdx]["Price_KRW"].Value));
            IgawHelper.Purchase(purchaseInfo.orderId, purchaseInfo.productId, skuId, priceKor, 1, string.Empty, string.Empty);
            G.Net.LogPurchase(skuId, priceKor, purchaseInfo.signature, purchaseInfo.originalJson, purchaseInfo.orderId);
        } else {
            skuId = "Test";
        }

        NetReply reply = new NetReply();
        reply.SendCompleteCallback = (p) => { G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_SuccBuy), (Action)null); };

        // Every item bought this way grants jewels, whatever its ItemType.
        int productCount = itemListInfo[boughtItemIdx]["Product"].AsInt + (itemListInfo[boughtItemIdx]["PlusProduct"] != null ? itemListInfo[boughtItemIdx]["PlusProduct"].AsInt : 0);

        G.Net.StartCoroutine(G.Net.ProcessAddItems(reply, new Item[] { new Item(ItemType.Jewel, productCount) }, skuId + " 구매"));
    }

    static IEnumerator ProcessBuyJewel(int itemIdx) {
        // The item's Id labels both server calls for this purchase.
        string productId = itemListInfo[itemIdx]["Id"].Value;
        NetReply rep = new NetReply();
        // Jewels are deducted first by adding the negative price, and the reward is granted only
        // if that call succeeds.
        yield return G.Net.StartCoroutine(G.Net.ProcessAddJewel(rep, -itemListInfo[itemIdx]["Price"].AsInt, productId + " 구매"));
        if (rep.IsSuccess) {
            Item rewardItem;
            int addValue = itemListInfo[itemIdx]["Product"].AsInt + (itemListInfo[itemIdx]["PlusProduct"] != null ? itemListInfo[itemIdx]["PlusProduct"].AsInt : 0);

            // ItemType 2 grants gold, 3 grants eggs, and unknown types fall back to gold.
            switch (itemListInfo[itemIdx]["ItemType"].AsInt) {
                case 1:
                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_FailBuy), (Action)null);
                    Debug.LogError("Not Implemented Exception");
                    yield break;
                case 2:
                    rewardItem = new Item(ItemType.Gold, addValue);
                    break;
                case 3:
                    rewardItem = new Item(ItemType.Egg, addValue);
                    break;
                default:
                    rewardItem = new Item(ItemType.Gold, addValue);
                    break;
            }

            NetReply reply = new NetReply();
            // The success popup opens only when the item grant completes.
            reply.SendCompleteCallback = (p) => { G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_SuccBuy), (Action)null); };

            IgawHelper.SetInAppActivityBuyItem(itemListInfo[itemIdx]);
            G.Net.StartCoroutine(G.Net.ProcessAddItems(reply, new Item[] { rewardItem }, productId + " 구매"));
        } else {
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_FailBuy), (Action)null);
        }
    }

    static IEnumerator ProcessShowRewardBasedVideo(string place, Item[] rewardItems, int itemIdx, Action callToSucc = null) {
        // Wraps the ads coroutine. On success it records the activity, calls AchivementAddValue
        // and grants the items; when success is false it shows the cancelled-video message.
        yield return G.Ads.StartCoroutine(G.Ads.ProcessShowRewardBasedVideo((bool success, GoogleMobileAds.Api.Reward reward) => {
            if (success) {
                NetReply memoryReply = new NetReply();
                memoryReply.SendCompleteCallback = (p) => {
                    if (callToSucc != null) {
                        callToSucc();
                    }
                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_VideoRewardSent), (Action)null);
                };
                IgawHelper.SetInAppActivityBuyItem(itemListInfo[itemIdx]);
                G.Net.StartCoroutine(AchievementData.AchivementAddValue(1, 9));
                G.Net.StartCoroutine(G.Net.ProcessAddItems(memoryReply, rewardItems, "동영상 보상"));
            } else {
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_CancelWatchVideo), (Action)null);
            }
        }, place, true));
    }
}
