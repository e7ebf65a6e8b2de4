/*
 * Fills the notice tab. CreateObject starts a network load, then the list is cleared and rebuilt
 * from G.NoticeList with one row per notice title. Rows get no send time, so their sub text stays
 * empty, and they use button mode 0. Clicking a row opens the full-screen notice popup for that
 * row's index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ETCPopup_Notice : ETCPopup.TabBodyContent {
    
	public override void CreateObject() {
        StartCoroutine(ProcessLoadNotices());
    }

    IEnumerator ProcessLoadNotices() {
        var reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessLoadNotices(reply));
        // The rebuild runs whatever the reply's outcome, using the notice list as it stands after
        // the request.
        content.DestroyAllChildren();
        item.SetActive(true);
        // 체인지
        for(int i = 0; i < G.NoticeList.Count; i++) {
            if(content.childCount < i) {
                content.GetChild(i).gameObject.SetActive(true);
                content.GetChild(i).GetComponent<ETCPopupItem>().initItem(i, G.NoticeList[i].Title, null, 0, ItemClickedFunc);
                continue;
            }
            var item = Instantiate(this.item, content);
            item.transform.SetAsLastSibling();
            item.GetComponent<ETCPopupItem>().initItem(i, G.NoticeList[i].Title, null, 0, ItemClickedFunc);
        }
        this.item.SetActive(false);
        if(G.NoticeList.Count < content.childCount) {
            for(int i = G.NoticeList.Count; i < content.childCount; i++) {
                content.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public override void OnEnable() {
        content.parent.GetComponent<ScrollRect>().inertia = false;
    }

    public override void AfterScale() {
        content.parent.GetComponent<ScrollRect>().inertia = true;
        content.parent.GetComponent<ScrollRect>().normalizedPosition = Vector2.one;
    }

    /// <summary>
    /// idx is the position in G.NoticeList that the row was built from.
    /// </summary>
    void ItemClickedFunc(int idx) {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_FullScreenNotice).GetComponent<FullScreenNoticePopup>().Init(idx, null);
    }
}
