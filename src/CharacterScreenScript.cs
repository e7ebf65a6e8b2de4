/*
 * Builds and runs the character list screen. Initialize creates one row per key of Character.Table
 * under the scroll content, in key-list order, and the rows call back into OnCharClicked and
 * OnCharBuyOrSomethingButton. The button handler confirms through popups, checks gold or jewels
 * locally, starts the matching network coroutine on G.Net and reports through a callback that rows
 * use to refresh. While enabled, the screen listens for OnCharacterChanged to refresh the affected
 * rows. It also owns a guard that lets only one new-character notice popup be open at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterScreenScript : MonoBehaviour
{
    [SerializeField]
    RectTransform scrollRectContent = null;
    [SerializeField]
    GameObject charItemPrefab = null;

    protected void OnEnable()
    {
        // Registering here and removing all of this object's listeners in OnDisable means a
        // disabled screen receives no change events.
        G.EventSystem.RegisterListener<OnCharacterChanged>(OnCharacterChanged);
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    void OnCharacterChanged(OnCharacterChanged e)
    {
        for (var i = 0; i < e.Ids.Length; i++)
        {
            // Treats id n as child n-1, so id 3 refreshes child 2. Ids past the last child are
            // skipped.
            var itemPos = e.Ids[i] - 1;
            if (scrollRectContent.childCount <= itemPos)
                continue;

            var comp = scrollRectContent.GetChild(itemPos).GetComponent<CharacterItemScript>();
            comp.SetCharData();
        }
    }

    void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        // Rows are created in the order of the table's key list, and that order is the child order
        // the other methods index into.
        var keyList = Character.Table.Keys.ToList();
        for (var i = 0; i < keyList.Count; i++)
        {
            // ID 적용해서 아이템 생성
            var obj = Instantiate(charItemPrefab);
            // Local scale is reset after parenting because SetParent keeps the world transform by
            // default, which can leave a different local scale.
            obj.transform.SetParent(scrollRectContent);
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);
            // 생성한 아이템을 ID에 맞게 설정
            obj.GetComponent<CharacterItemScript>().Init(keyList[i]);
        }
    }

    /// <summary>
    /// 상점에서 캐릭터를 구매했을떄 콜백으로 받아와서 갱신시켜주는 기능.
    /// </summary>
    public void ReloadCharInfoItems()
    {
        StartCoroutine(reloadCharInfoItems());
    }

    /// <summary>
    /// Refreshes one row per frame, spreading the work across frames; yielding 0 waits a frame just
    /// as null does.
    /// </summary>
    IEnumerator reloadCharInfoItems()
    {
        for (var i = 0; i < scrollRectContent.childCount; i++)
        {
            scrollRectContent.GetChild(i).GetComponent<CharacterItemScript>().SetCharData();
            yield return 0;
        }
    }

    #region 캐릭 정보 & 구매 선택 버튼 처리
    public void OnCharClicked(int charID)
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_CharacterInfo).GetComponent<CharInfoPopup>().Init(charID);
    }

    /// <summary>
    /// 강화, 선택, 구매 버튼을 누를 경우 발생하는 함수
    /// </summary>
    /// <param name="idx"> 0 : 강화버튼, 1 : 보석으로 구매, 2 : 골드로 구매,
    /// 3: 착용버튼 </param>
    public void OnCharBuyOrSomethingButton(int idx, int targetCharID, Action<bool> callback)
    {
        // idx 0 upgrades, 1 buys with jewels, 2 buys with gold and 3 equips. Any other value does
        // nothing and never invokes the callback.
        switch (idx)
        {
            case 0: // 고릴라 강화하기
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
                    GetComponent<NewSomethingPopup>().InitSomethingPopup(
                        GameStringManager.GetString(GameStringEnum.str_AskLevelUp),
                    (result) =>
                    {
                        if (result)
                        {
                            // Gold is checked locally before any request is sent. A shortfall
                            // opens a prompt offering the gold shop instead.
                            if (G.PlayerDataInfo.Gold >= Character.Table[targetCharID].CalcCurrentUpgradePrice)
                            {
                                var reply = new NetReply();
                                // 콜백을 설정하지 않으면 서버 처리 완료 이후의 처리를 누락하기 때문에
                                // 꼭 콜백을 설정해줘야 한다...
                                reply.SendCompleteCallback = (p) =>
                                {
                                    // Once the reply completes, a level-up message popup opens
                                    // whatever p.IsSuccess is. The callback gets p.IsSuccess only
                                    // after that popup closes.
                                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
                                    GetComponent<NewSomethingPopup>().InitSomethingPopup(
                                        GameStringManager.GetString(GameStringEnum.str_LevelUpSucc),
                                        () =>
                                        {
                                            if (callback != null)
                                                callback(p.IsSuccess);
                                        }, false);
                                };
                                // The request runs as a coroutine on G.Net, so disabling this
                                // screen does not stop it.
                                G.Net.StartCoroutine(
                                    G.Net.ProcessUpgradeCharacter(reply, targetCharID));
                            }
                            else
                            {
                                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
                                    GetComponent<NewSomethingPopup>().InitSomethingPopup(
                                        GameStringManager.GetString(GameStringEnum.str_NotEnoughGold_AskGotoShop),
                                        (res) =>
                                        {
                                            // The callback receives false before the shop opens,
                                            // whether the player accepts or declines the shop.
                                            if (callback != null)
                                                callback(false);

                                            // Yes라 대답하면 골드 상점으로 가줌
                                            if (res)
                                            {
                                                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_GoldShop)
                                                    .GetComponent<ShopPopupBase>().InitShopPopup(1);
                                            }
                                        }, false);
                            }
                        }
                    }, false);
                break;
            case 1: // 고릴라 구매 (보석)
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
                    GetComponent<NewSomethingPopup>().InitSomethingPopup(
                        GameStringManager.GetString(GameStringEnum.str_AskBuy),
                    (result) =>
                    {
                        if (result)
                        {
                            // Compares jewels with PriceJ. The purchase call passes true as its
                            // third argument here, while the gold path passes false.
                            if (G.PlayerDataInfo.Jewel >= Character.Table[targetCharID].PriceJ)
                            {
                                var reply = new NetReply();
                                reply.SendCompleteCallback = (p) =>
                                {
                                    // Reports true as soon as the reply completes.
                                    if (callback != null)
                                        callback(true);
                                };
                                G.Net.StartCoroutine(
                                    G.Net.ProcessBuyCharacter(reply, targetCharID, true));
                            }
                            else
                            {
                                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
                                    GetComponent<NewSomethingPopup>().InitSomethingPopup(
                                        GameStringManager.GetString(GameStringEnum.str_NotEnoughJewel_AskGotoShop),
                                        (res) =>
                                        {
                                            if (callback != null)
                                                callback(false);

                                            // Yes라 대답하면 보석 상점으로 가줌
                                            if (res)
                                            {
                                                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_JewelShop)
                                                    .GetComponent<ShopPopupBase>().InitShopPopup(0);
                                            }
                                        }, false);
                            }
                        }
                    }, false);
                break;
            case 2: // 고릴라 구매 (골드)
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
                    GetComponent<NewSomethingPopup>().InitSomethingPopup(
                        GameStringManager.GetString(GameStringEnum.str_AskBuy),
                        (result) =>
                        {
                            if (result)
                            {
                                if (G.PlayerDataInfo.Gold >= Character.Table[targetCharID].PriceG)
                                {
                                    var reply = new NetReply();
                                    reply.SendCompleteCallback = (p) =>
                                    {
                                        // After a gold purchase, the achievement value is set to
                                        // the number of characters with a level above 0, counted
                                        // when the reply completes; with three such characters, 3
                                        // is sent. The callback waits for the achievement
                                        // coroutine's own callback.
                                        G.Net.StartCoroutine(
                                            AchievementData.AchivementSetValue(
                                                Character.Table.Values.Count(x => x.GetCharLevel() > 0),
                                                (int)eAchievementID.CollectionChildren,
                                                (res) =>
                                                {
                                                    if (callback != null)
                                                        callback(true);
                                                }));
                                    };
                                    G.Net.StartCoroutine(
                                        G.Net.ProcessBuyCharacter(reply, targetCharID, false));
                                }
                                else
                                {
                                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
                                        GetComponent<NewSomethingPopup>().InitSomethingPopup(
                                            GameStringManager.GetString(GameStringEnum.str_NotEnoughGold_AskGotoShop),
                                            (res) =>
                                            {
                                                if (callback != null)
                                                    callback(false);

                                                // Yes라 대답하면 골드 상점으로 가줌
                                                if (res)
                                                {
                                                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_GoldShop)
                                                        .GetComponent<ShopPopupBase>().InitShopPopup(1);
                                                }
                                            }, false);
                                }
                            }
                        }, false);
                break;
            case 3: // 고릴라 선택
                {
                    // Scans the rows for the equipped one and the target, stopping once both are
                    // found. Because of the else-if, choosing the already equipped id leaves
                    // newObj null and takes the error path with callback(false).
                    CharacterItemScript orgObj = null;
                    CharacterItemScript newObj = null;
                    for (var i = 0; i < scrollRectContent.childCount; ++i)
                    {
                        if (scrollRectContent.GetChild(i).GetComponent<CharacterItemScript>().ItemID == G.PlayerDataInfo.EquipedCharID)
                        {
                            orgObj = scrollRectContent.GetChild(i).GetComponent<CharacterItemScript>();
                        }
                        else if (scrollRectContent.GetChild(i).GetComponent<CharacterItemScript>().ItemID == targetCharID)
                        {
                            newObj = scrollRectContent.GetChild(i).GetComponent<CharacterItemScript>();
                        }

                        if (orgObj != null && newObj != null)
                            break;
                    }

                    if (orgObj == null || newObj == null)
                    {
                        Debug.LogError("CharacterScreenScript.OnCharBuyOrSomethingButton Error : orgID or newID is not exist.");
                        if (callback != null)
                            callback(false);
                    }
                    else
                    {
                        // Offline, the equipped id is set directly and reported at once. Online, a
                        // select request is sent and the callback runs when the reply completes.
                        if (G.IsOfflineMode)
                        {
                            G.PlayerDataInfo.EquipedCharID = targetCharID;
                            if (callback != null)
                                callback(true);
                        }
                        else
                        {
                            var reply = new NetReply();
                            reply.SendCompleteCallback = (p) =>
                            {
                                if (callback != null)
                                    callback(true);
                            };
                            G.Net.StartCoroutine(G.Net.ProcessSelectCharacter(reply, targetCharID));
                        }

                        // The two rows swap buttons immediately, without waiting for the server
                        // reply.
                        orgObj.ControlBtnStatus(1);
                        newObj.ControlBtnStatus(2);
                    }
                }
                break;
        }
    }
    #endregion

    #region 새로운 캐릭 잠금해제시 처리
    /// <summary>
    /// Set while the new-character notice is open, so repeated calls to OpenNewCharNotiPopup return
    /// without stacking popups.
    /// </summary>
    bool isPopupOpened = false;

    public bool IsNewCharNotiPopupOpened { get { return isPopupOpened; } }

    public void OpenNewCharNotiPopup()
    {
        if (isPopupOpened)
            return;

        isPopupOpened = true;

        // When the popup closes, CheckUnlockManager.CheckedOpenCharID is reset to -1 and the guard
        // is released, so a later unlock can show a new notice.
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).
            GetComponent<NewSomethingPopup>().InitSomethingPopup(
                GameStringManager.GetString(GameStringEnum.str_MeetNewChildText), 1,
                GameStringManager.GetString(GameStringEnum.str_Ok), false,
            () =>
            {
                CheckUnlockManager.CheckedOpenCharID = -1;
                isPopupOpened = false;
            });
    }
    #endregion
}
