/*
 * Fills the mailbox tab from G.PostList. CreateObject drops expired posts, records each post's Uid
 * by row position, then reuses or clones rows and hides any surplus ones. Clicking a row's button
 * runs the single receive request for that post, and GetAllItems runs the receive-all request. On
 * success the affected rows are hidden and a notice popup opens. OnEnable switches scroll inertia
 * off and AfterScale switches it back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ETCPopup_MailBox : ETCPopup.TabBodyContent {

    [SerializeField]
    private GameObject getAllMailBtnObj = null;

    private List<string> _postUidList = new List<string>();

    public override void CreateObject() {
        item.SetActive(true);
        
        // 기간 지난거 삭제  
        G.PostList.RemoveAll((x) => {
            // DateTime.Parse throws if the description is not a parsable date, which aborts the
            // RemoveAll call.
            var p_sendTime = DateTime.Parse(x.GetTimeDescription());
            if(p_sendTime.AddDays(GameRule.Data.MailAvailableDays) < DateTime.Now) {
                Debug.Log("Deleted mail : " + x.Id + " / Expd : " + p_sendTime.AddDays(GameRule.Data.MailAvailableDays));
            }
            return p_sendTime.AddDays(GameRule.Data.MailAvailableDays) < DateTime.Now;
        });

        // Row indices match positions in this snapshot, so receiving a post finds it by Uid even
        // if G.PostList changes later.
        _postUidList = G.PostList.Select(p => p.Uid).ToList();

        // 체인지
        for(int i = 0; i < G.PostList.Count; i++) {
            if(i < content.childCount) {
                content.GetChild(i).gameObject.SetActive(true);
                content.GetChild(i).GetComponent<ETCPopupItem>().initItem(i, G.PostList[i].GetItemDescription(), G.PostList[i].SendDateTime, 1, ItemClickedFunc);
                continue;
            }
            // The template is active at this point, so clones start active; it is switched off
            // again once the loop ends.
            var item = Instantiate(this.item, content);
            item.transform.SetAsLastSibling();
            item.GetComponent<ETCPopupItem>().initItem(i, G.PostList[i].GetItemDescription(), G.PostList[i].SendDateTime, 1, ItemClickedFunc);
        }
        
        this.item.SetActive(false);
        if(G.PostList.Count < content.childCount) {
            for(int i = G.PostList.Count; i < content.childCount; i++) {
                content.GetChild(i).gameObject.SetActive(false);
            }
        }

        getAllMailBtnObj.SetActive(G.PostList.Count > 0);
    }

    public override void OnEnable() {
        content.parent.GetComponent<ScrollRect>().inertia = false;
    }

    public override void AfterScale() {
        content.parent.GetComponent<ScrollRect>().inertia = true;
        // A normalized y of 1 puts the scroll at the top edge of the list.
        content.parent.GetComponent<ScrollRect>().normalizedPosition = Vector2.one;
    }

    void ItemClickedFunc(int idx) {
        for(int i = 0; i < content.childCount; i++) {
            Transform item = content.GetChild(i);
            if(item.GetComponent<ETCPopupItem>().Index == idx) {
                // Only a visible row is received, so a row already hidden by a successful receive
                // is not sent again.
                if(item.gameObject.activeSelf) {
                    StartCoroutine(ProcessReceiveItem(item.gameObject, idx));
                }
            }
        }
    }

    public void GetAllItems() {
        StartCoroutine(ProcessReceiveAllItems());
    }

    IEnumerator ProcessReceiveItem(GameObject go, int idx) {

        var reply = new NetReply();
        // The post is looked up by the Uid captured when the rows were built; the outcome is read
        // from reply after the request finishes.
        yield return StartCoroutine(G.Net.ProcessReceivePost(reply, G.PostList.Find(p => p.Uid == _postUidList[idx])));
        if(reply.IsSuccess) {
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_HaveReceivedGift));
            go.SetActive(false);
        }
    }
    
    IEnumerator ProcessReceiveAllItems() {
        var reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessReceiveAllPost(reply));
        if(reply.IsSuccess) {
            for(int i = 0; i < content.childCount; i++) {
                Transform item = content.GetChild(i);
                if(item.gameObject.activeSelf) {
                    item.gameObject.SetActive(false);
                }
            }

            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_HaveReceivedAllGift));
        }
    }
}
