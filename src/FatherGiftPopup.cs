/*
 * Offers a reward for watching a video ad. InitPopup stores a callback and fills the text from
 * TimeItemData entry 4 formatted with 60. SeeMovie shows the ad. On success SeeMovieSucc grants a
 * gold booster item, adds achievement progress, refreshes the mail list and badge, resets
 * G.todayGameCount and reports true. Closing without that success reports false.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FatherGiftPopup : PopupBase {
    [SerializeField] private Image itemIcon;
    [SerializeField] private Text itemName;
    [SerializeField] private Text itemExplain;

    private Action<bool> __callback;

    public void InitPopup(Action<bool> callback) {
        __callback = callback;

        SetItemName(string.Format(TimeItemData.Table[4].Name, 60));
        SetItemExplain(string.Format(TimeItemData.Table[4].Explain, 60));
    }

    public void SetItemName(string name) {
        itemName.text = name;
    }

    public void SetItemExplain(string explain) {
        itemExplain.text = explain;
    }

    public void SetItemIcon(int iconIdx) {
        StartCoroutine(LoadIcon(iconIdx));
    }

    IEnumerator LoadIcon(int iconIdx) {
        // Polls once per frame until the treasure icon bundle is loaded, then sets the sprite.
        while(!AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon)) {
            yield return null;
        }
        itemIcon.sprite = AssetBundleManager.LoadSpriteFromAssetBundle(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon, Path.GetFileNameWithoutExtension(TreasureData.Table[iconIdx].Filename));
    }
    
    public void SeeMovie() {
        // The ad coroutine runs on G.Net, so it keeps going if this popup's object is disabled
        // while the ad plays.
        G.Net.StartCoroutine(G.Ads.ProcessShowRewardBasedVideo((bool success, GoogleMobileAds.Api.Reward reward) => {
            if(success) {
                StartCoroutine(SeeMovieSucc());
            }
            else {
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_CancelWatchVideo), (Action)null, false);
            }
        }, "아빠의선물", true));
    }

    IEnumerator SeeMovieSucc() {
        // 그리고 보상 계산 및 초기화를 서버로 요청한다.
        var reply = new NetReply();
        yield return G.Net.StartCoroutine(G.Net.ProcessAddItems(reply, new Item[] { new Item(ItemType.InvenItem, (int)ItemSubType.GoldBooster2X60, 1) }, "동영상 보상", true));
        if(reply.IsSuccess) {
            // Each achievement update is awaited in turn before the post list is fetched again.
            yield return StartCoroutine(AchievementData.AchivementAddValue(1, 8, null));
            yield return StartCoroutine(AchievementData.AchivementAddValue(1, 9, null));
            yield return StartCoroutine(G.Net.ProcessGetAllPosts(new NetReply()));
            FindObjectOfType<TopMenuScript>().SetMailNotiCount(G.PostList.Count);
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_VideoRewardSent), (Action)null, false);
            G.todayGameCount = 0;

            if(__callback != null) {
                __callback(true);
                // Clearing the callback stops the OnClose call below from also reporting false.
                __callback = null;
            }
            OnClose();
        }
    }

    public override void OnClose() {
        base.OnClose();
        // If no success came first, closing reports false; the callback is not cleared here.
        if(__callback != null) {
            __callback(false);
        }
    }
}
