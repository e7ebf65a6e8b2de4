/*
 * Lists every episode in ID order, with one EpisodeItem per entry and a line image between
 * neighbours, and builds that list only once. Later calls to InitEpisodePopup only refresh each
 * item's state. Opening the popup hides everything from the culling camera, and closing it
 * restores the Default layer. Buying an episode asks for confirmation and checks the jewel
 * balance, then deducts jewels and opens the episode through two requests in order. Selecting an
 * episode stores its zero-based index, sends it to the server, updates the info and equipment
 * views and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EpisodeSelectPopup : PopupBase {

    [SerializeField]
    private Camera cullingCamera = null;

    [SerializeField]
    private RectTransform listItemContent = null;

    [SerializeField]
    private GameObject epsodeItemObj = null;

    [SerializeField]
    private Sprite lineImage = null;

    /// <summary>
    /// Keyed by episode ID. LoadEpisodeItems fills it, and it is used to refresh all items or one
    /// item after a purchase.
    /// </summary>
    private Dictionary<int, EpisodeItem> itemList = new Dictionary<int, EpisodeItem>();

    private Vector2 normalizedListScrolledPos = Vector2.zero;

    public override void OnEnable() {
        base.OnEnable();
        cullingCamera.cullingMask = LayerMask.GetMask("Nothing");
    }

    public override void OnClose() {
        base.OnClose();
        cullingCamera.cullingMask = LayerMask.GetMask("Default");
    }

    public void InitEpisodePopup() {
        // An empty map means the list has not been built yet, so items are created only on the
        // first call.
        if(itemList.Count <= 0) {
            LoadEpisodeItems();    
        }
        else {
            // 리스트 업데이트
            var keys = itemList.Values.ToList();
            for(int i = 0; i < keys.Count; i++) {
                keys[i].UpdateState();
            }
        }

        // The content offset grows by 1006 units per index, so a selected index of 2 places it at
        // y 2012.
        normalizedListScrolledPos.y = G.PlayerDataInfo.SelectedEpisodeIndex * 1006f;
        listItemContent.anchoredPosition = normalizedListScrolledPos;

        // 다른 팝업 열기 
        if(CheckUnlockManager.CheckedOpenEpisodeID != -1) {
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_Ep_N_IsOpend, CheckUnlockManager.CheckedOpenEpisodeID),() => {
                // The pending unlock ID is cleared only in the notice's callback, after the user
                // dismisses it.
                CheckUnlockManager.CheckedOpenEpisodeID = -1;
            }, false);
        }
    }

    public override void AfterScale() {
        base.AfterScale();

        listItemContent.transform.parent.GetComponent<ScrollRect>().inertia = true;
    }

    public void LoadEpisodeItems() {
        if(!epsodeItemObj.activeSelf)
            epsodeItemObj.SetActive(true);
        
        var epData = EpisodeData.Table.Values.ToList();
        
        // Sorting by Id makes the list order independent of the order in which the table yields
        // its values.
        epData.Sort((EpisodeData a, EpisodeData b) => {
            if(a.Id < b.Id) return -1;
            if(a.Id > b.Id) return 1;
            else return 0;
        });

        for(int i = 0; i < epData.Count; i++) {
            GameObject go = GameObject.Instantiate(epsodeItemObj, listItemContent);
            go.transform.localScale = Vector3.one;
            go.GetComponent<EpisodeItem>().InitEpisodeItem(epData[i].Id);
            itemList.Add(epData[i].Id, go.GetComponent<EpisodeItem>());

            // Lines go only between items, so three episodes get two lines.
            if(i + 1 < epData.Count) {
                go = new GameObject("lineObject");
                go.transform.parent = listItemContent;
                go.transform.SetAsLastSibling();
                go.transform.localScale = Vector3.one;
                go.AddComponent<Image>().sprite = lineImage;
                go.GetComponent<Image>().SetNativeSize();
            }
        }

        // The template is hidden after the loop; the clones were made while it was active, so they
        // stay active.
        epsodeItemObj.SetActive(false);
    }

    public void BuyEpisode(int epNum) {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_Ep_N_BuyAsk, epNum), (bool result) => {
            if(result) {
                // The balance is checked on the client before any request; with too few jewels the
                // user is offered the jewel shop instead.
                if((int)G.PlayerDataInfo.Jewel >= EpisodeData.Table[epNum].Price)
                    StartCoroutine(BuyEpisodeCoroutine(epNum));
                else
                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NotEnoughJewel_AskGotoShop), (bool res) => {
                        if(res) {
                            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_JewelShop).GetComponent<ShopPopupBase>().InitShopPopup(0);
                        }
                    }, false);
            }
        }, false);
    }

    IEnumerator BuyEpisodeCoroutine(int episodeNum) {

        var rep = new NetReply();
        // Jewels are deducted first with a negative amount, and the episode is opened only if that
        // request succeeds.
        yield return StartCoroutine(G.Net.ProcessAddJewel(rep, -EpisodeData.Table[episodeNum].Price, "에피소드 구매"));
        if(rep.IsSuccess) {
            rep = new NetReply();
            yield return StartCoroutine(G.Net.ProcessOpenEpisode(rep, episodeNum));

            if(rep.IsSuccess) {
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_SuccBuy), () => {
                    // The card's lock state is refreshed after the success notice is dismissed,
                    // and then the episode-opened notice follows.
                    itemList[episodeNum].SetLockOption();
                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_Ep_N_IsOpend, episodeNum), (System.Action)null, false);
                }, false);
            }
            else {
                // If opening fails after the deduction, only an error is logged.
                Debug.LogError("EpiOpenFailed");
            }
        }
        else {
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_FailBuy), (System.Action)null, false);
        }
    }

    public void SelectEpisode(int epNum) {
        // Episode numbers start at one and the stored index at zero, so episode 4 is saved as 3.
        G.PlayerDataInfo.SelectedEpisodeIndex = epNum - 1;
        // The request runs on G.Net, so it is not tied to this popup, which closes right after.
        G.Net.StartCoroutine(G.Net.ProcessSelectEpisode(new NetReply(), G.PlayerDataInfo.SelectedEpisodeIndex));

        var episodeInfo = FindObjectOfType<EpisodeInfoSettingScript>();
        episodeInfo.SelectEpisode(epNum);

        var mainEquipedSetting = FindObjectOfType<MainEquipedSettingScript>();
        mainEquipedSetting.PlaySetAnimation();

        OnClose();
    }
}
