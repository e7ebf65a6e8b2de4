/*
 * Runs the treasure screen: it lists every treasure in TreasureData.Table as an item button, fills
 * the equip slots, sells the draws defined in Draw.json and plays a reveal sequence for each
 * treasure drawn. TreasureScreenScript builds one TreasureItemScript per table entry at Start and
 * handles selection, list scrolling and equipping through popups. A purchase passes through
 * confirmation popups to G.Net. On success, OpenGachaObject receives a snapshot of the levels
 * taken before the purchase and the drawn ids, and reveals one treasure per NextGacha press. On
 * Close it refreshes the equip slots and the character screen, then calls back once per id so the
 * screen can update those items and the draw buttons. The classes share TreasureData.Table levels,
 * where -1 marks a locked treasure, and G.PlayerDataInfo.EquipedTreasureIDArray, where -1 marks an
 * empty slot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TemplateTable;

using SimpleJSON;

/// <summary>
/// Reveal popup for one batch of drawn treasures. StartOpen must be called first; each later
/// NextGacha press reveals the next id in order, and Close hands every id back to the caller.
/// </summary>
public class OpenGachaObject : MonoBehaviour
{
    [SerializeField] private Text treasureCounter;

    [SerializeField] private List<Sprite> boxSpriteList = null;
    [SerializeField] private List<Sprite> boxOpenSpriteList = null;

    [SerializeField] private Animator treasureOpenObject = null;
    [SerializeField] private SpriteRenderer boxSprite = null;
    [SerializeField] private SpriteRenderer boxOpenSprite = null;

    [SerializeField] private SpriteRenderer treasureIcon = null;

    [SerializeField] private Text title;
    [SerializeField] private Text explain;

    [SerializeField] private GameObject closeButton;
    [SerializeField] private GameObject nextGachaButton;
    [SerializeField] private GameObject skipButton;

    [SerializeField] private Text treasureState;

    /// <summary>
    /// Number of drawn treasures not yet revealed. It is -1 until StartOpen runs and is decremented
    /// just before each reveal.
    /// </summary>
    int gachaOpenCount = -1;
    System.Action<int> callback;

    /// <summary>
    /// Levels as they stood before the purchase, indexed by treasure id minus one. Each reveal
    /// raises the entry in place, so a treasure drawn twice in one batch is counted up twice.
    /// </summary>
    D_Int32[] prevTreasureLevels = null;
    D_Int32[] treasureIds = null;

    /// <summary>
    /// imgIdx picks matching closed and open box sprites, so both sprite lists need an entry at
    /// that index. The first reveal starts at once through NextGacha.
    /// </summary>
    public void StartOpen(D_Int32[] _prevTreasureLevels, D_Int32[] _treasureIds, int imgIdx, System.Action<int> endCallback)
    {
        skipButton.SetActive(false);

        prevTreasureLevels = _prevTreasureLevels;
        treasureIds = _treasureIds;
        gachaOpenCount = treasureIds.Length;
        callback = endCallback;

        boxSprite.sprite = boxSpriteList[imgIdx];
        boxOpenSprite.sprite = boxOpenSpriteList[imgIdx];

        NextGacha();
    }

    /// <summary>
    /// Shows one treasure: it hides the text, fills it, plays the box animation and then, after
    /// about two seconds of waits, shows the text and enables either the next button or the close
    /// button.
    /// </summary>
    IEnumerator OpenGacha()
    {
        closeButton.SetActive(false);

        treasureOpenObject.SetBool("Open", false);
        title.gameObject.SetActive(false);
        explain.gameObject.SetActive(false);
        treasureState.gameObject.SetActive(false);

        // NextGacha has already decremented the count, so with three ids the reads go to indices
        // 0, 1 and 2 as the count drops to 2, 1 and 0.
        D_Int32 treasure_id = treasureIds[treasureIds.Length - gachaOpenCount - 1];
        var data = TreasureData.Table[(int)treasure_id];
        // Bumps the stored level before it is displayed. A treasure at -1 (locked) becomes 0,
        // which the check below labels New!!, while 0 becomes 1 and is labelled Level Up!.
        prevTreasureLevels[(int)treasure_id-1] = (D_Int32)((int)prevTreasureLevels[(int)treasure_id-1] + 1);

        // 보물 아이콘 파일 불러오기.
        treasureIcon.sprite = AssetBundleManager.LoadSpriteFromAssetBundle(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon, Path.GetFileNameWithoutExtension(data.Filename));

        title.text = data.Name;
        explain.text = data.FullExplainString(false, (int)prevTreasureLevels[(int)treasure_id-1]);
        if((int)prevTreasureLevels[(int)treasure_id-1] == 0)
        {
            treasureState.GetComponent<Text>().text = "New!!";
        }
        else
        {
            treasureState.GetComponent<Text>().text = "Level Up!";
        }
        // Shows how many draws remain after this one, e.g. ×2 while the first of three is shown.
        treasureCounter.text = "×" + gachaOpenCount;
        // Waits one frame with Open false so the animator can see the parameter change to true
        // again on the next reveal.
        yield return null;

        treasureOpenObject.SetBool("Open", true);
        yield return new WaitForSeconds(0.9f);

        SoundManager.PlayEffectSound(SoundList.Sound_Effect_Upper, false);
        yield return new WaitForSeconds(0.6f);

        // 보물 이름, 설명 열기.
        title.gameObject.SetActive(true);
        explain.gameObject.SetActive(true);
        treasureState.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        // When the last treasure is showing, the next button stays disabled and only close is
        // offered. Otherwise close stays hidden until the batch ends.
        if(gachaOpenCount <= 0)
        {
            nextGachaButton.GetComponent<Button>().interactable = false;
            closeButton.SetActive(true);
        }
        else
        {
            nextGachaButton.GetComponent<Button>().interactable = true;
            closeButton.SetActive(false);
        }
    }

    public void NextGacha()
    {
        // Disabled at once so repeated presses cannot start overlapping reveal coroutines;
        // OpenGacha re-enables it when its sequence finishes.
        nextGachaButton.GetComponent<Button>().interactable = false;

        if(gachaOpenCount > 0)
        {
            --gachaOpenCount;
            StartCoroutine(OpenGacha());
        }
    }

    /// <summary>
    /// Hides the popup, then redraws every equip slot and the character info from player data.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        for (int i = 0; i < G.PlayerDataInfo.EquipedTreasureIDArray.Length; i++)
        {
            FindObjectOfType<TreasureScreenScript>().SetEquipSlot(i, G.PlayerDataInfo.EquipedTreasureIDArray[i]);
        }
        FindObjectOfType<CharacterScreenScript>().ReloadCharInfoItems();

        // The callback runs once per drawn id, so an id drawn twice triggers it twice.
        if(callback != null)
        {
            for(int i = 0; i < treasureIds.Length; i++)
            {
                callback((int)treasureIds[i]);
            }
        }
    }
}

/// <summary>
/// One cell in the treasure list. It shows the border tier, the icon, the +level, the lock and
/// in-use markers and a looping pump animation, and reports clicks to the screen.
/// </summary>
public class TreasureItemScript : MonoBehaviour
{
    // Inspector 에서 설정한 컴포넌트,  오브젝트
    [SerializeField] private Image treasureItemBorder;
    [SerializeField] private Sprite[] itemBorders;

    [SerializeField] private GameObject itemUsingObject;
    [SerializeField] private GameObject itemLockObject;

    [SerializeField] private GameObject selectEffect;

    // 보물 아이콘
    [SerializeField] private Image icon;

    // 강화 레벨
    [SerializeField] private Text upgradeLevelText;

    // 아이템 인덱스
    private int itemIndex = -1;
    /// <summary>
    /// Treasure id this cell stands for, used as the key into TreasureData.Table. It is -1 until
    /// SetItemInfo runs.
    /// </summary>
    public int ItemIndex
    {
        get { return itemIndex; }
    }

    /// <summary>
    /// Fills the cell from the table entry for itemIdx. A UserLevel of -1 shows the lock, 0 shows
    /// no +level, and e.g. 3 shows "+3". The cell shows as in use if any equip slot holds this id.
    /// </summary>
    public void SetItemInfo(int itemIdx)
    {
        itemIndex = itemIdx;

        // 보물 등급에 따른 테두리 설정
        if((22 <= itemIdx && itemIdx <= 30) || itemIdx == 18) // 고유 보물
            treasureItemBorder.sprite = itemBorders[1];
        else
            treasureItemBorder.sprite = itemBorders[0];

        // 아이콘 불러오기
        StartCoroutine(LoadIcon());

        // 강화 레벨에 따른 +레벨
        if((int)TreasureData.Table[itemIndex].UserLevel > 0)
            upgradeLevelText.text = "+" + TreasureData.Table[itemIndex].UserLevel;
        else
            upgradeLevelText.text = string.Empty;

        // 보물 개방여부에 따른 자물쇠
        if((int)TreasureData.Table[itemIndex].UserLevel == -1)
            SetLockStatus(true);
        else
            SetLockStatus(false);

        // 현재 사용중 아이템 인지 여부
        if(G.PlayerDataInfo.EquipedTreasureIDArray.Count(data => data == itemIdx) > 0)
            SetUsingStatus(true);
        else
            SetUsingStatus(false);
    }

    // 아이템 펌핑 효과
    [SerializeField] private float pumpTime = 2;
    /// <summary>
    /// Peak scale of the pump. The two rotation vectors are the Euler angles the icon sways
    /// between.
    /// </summary>
    [SerializeField] private Vector2 pumpMaxVec = new Vector2(1.05f, 1.05f);
    [SerializeField] private Vector3 pumpRotVec1 = new Vector3(0, 0, 2);
    [SerializeField] private Vector3 pumpRotVec2 = new Vector3(0, 0, -2);

    /// <summary>
    /// Handle to the running pump coroutine, kept so it can be stopped before a restart.
    /// </summary>
    IEnumerator coroutine = null;

    // 활성화 시 오브젝트 펌핑
    private void OnEnable()
    {
        // Stops any earlier pump so that only one coroutine drives the icon after each enable.
        if(coroutine != null)
            StopCoroutine(coroutine);

        coroutine = iconScalePump();
        StartCoroutine(coroutine);
    }

    // 아이콘 펌핑 코루틴
    IEnumerator iconScalePump()
    {
        float nowTime = 0;
        float quarter = pumpTime * 0.25f;

        while(true)
        {
            nowTime += Time.deltaTime;

            // Wraps time by subtracting one period instead of resetting, so the animation does not
            // jump when a frame crosses the end of the cycle.
            if(nowTime > pumpTime)
                nowTime -= pumpTime;

            if(nowTime < quarter)
                icon.transform.localScale = Vector2.Lerp(Vector2.one, pumpMaxVec, nowTime / quarter);
            else if(nowTime < quarter * 2)
                icon.transform.localScale = Vector2.Lerp(pumpMaxVec, Vector2.one, (nowTime - quarter) / quarter);
            else if(nowTime < quarter * 3)
                icon.transform.localScale = Vector2.Lerp(Vector2.one, pumpMaxVec, (nowTime - quarter * 2) / quarter);
            else
                icon.transform.localScale = Vector2.Lerp(pumpMaxVec, Vector2.one, (nowTime - quarter * 3) / quarter);

            if(nowTime < quarter)
                icon.transform.rotation = Quaternion.Euler(Vector3.Lerp(pumpRotVec1, Vector3.zero, (nowTime) / quarter));
            else if(nowTime < quarter * 2)
                icon.transform.rotation = Quaternion.Euler(Vector3.Lerp(Vector3.zero, pumpRotVec2, (nowTime - quarter) / quarter));
            else if(nowTime < quarter * 3)
                icon.transform.rotation = Quaternion.Euler(Vector3.Lerp(pumpRotVec2, Vector3.zero, (nowTime - quarter * 2) / quarter));
            else
                icon.transform.rotation = Quaternion.Euler(Vector3.Lerp(Vector3.zero, pumpRotVec1, (nowTime - quarter * 3) / quarter));

            yield return null;
        }
    }

    // 아이콘 불러오기
    IEnumerator LoadIcon()
    {
        // Polls once per frame until the treasure icon bundle is loaded.
        while(!AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon))
        {
            yield return null;
        }

        // 보물 아이콘 파일 불러오기.
        icon.sprite = AssetBundleManager.LoadSpriteFromAssetBundle(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon, Path.GetFileNameWithoutExtension(TreasureData.Table[itemIndex].Filename));
    }

    // 보물이 클릭되었음을 알림
    public void OnClick()
    {
        // Looks up the screen at click time rather than holding a reference, so a
        // TreasureScreenScript must exist in the scene.
        FindObjectOfType<TreasureScreenScript>().OnTreasureItemClicked(itemIndex);
    }

    // 선택 효과 처리
    public void SetSelectStatus(bool status)
    {
        // While selected, the cell gets its own Canvas with override sorting at order 1 so it
        // draws above its neighbours. Deselecting removes that Canvas again.
        selectEffect.SetActive(status);
        if(status)
        {
            Canvas topPriorityCanvas = gameObject.AddComponent<Canvas>();
            topPriorityCanvas.overrideSorting = true;
            topPriorityCanvas.sortingOrder = 1;
        }
        else
        {
            Canvas selectedDestroyCanvas = gameObject.GetComponent<Canvas>();
            if(selectedDestroyCanvas != null)
                Destroy(gameObject.GetComponent<Canvas>());
        }
    }

    // 사용중 이미지 처리
    public void SetUsingStatus(bool status)
    {
        itemUsingObject.SetActive(status);
    }

    // 사용중 이미지 상태 가져오기
    public bool GetUsingStatus()
    {
        return itemUsingObject.activeSelf;
    }

    // 잠금 이미지 처리
    public void SetLockStatus(bool status)
    {
        itemLockObject.SetActive(status);
    }

    // 잠금 이미지 상태 가져오기
    public bool GetLockStatus()
    {
        return itemLockObject.activeSelf;
    }
}

/// <summary>
/// Controller for the whole treasure screen: the item list, equip slots, draw buttons, item
/// selection and the tip popup.
/// </summary>
public class TreasureScreenScript : MonoBehaviour
{
    // 보물뽑기 슬롯리스트
    [SerializeField]
    List<GachaSlotItem> gachaSlotList = null;

    // 보물장착 슬롯 리스트
    [SerializeField]
    List<Transform> equipSlotList = null;

    /// <summary>
    /// Item cells keyed by treasure id, filled once in Init.
    /// </summary>
    Dictionary<int, TreasureItemScript> itemList = new Dictionary<int, TreasureItemScript>();

    [SerializeField]
    private Text treasureListTitleText;

    // 보물 리스트 컨텐츠
    [SerializeField] private RectTransform treasureItemListContent;

    // 보물 아이템 Prefab Object
    [SerializeField] private GameObject treasureItemObject;

    // 보물 선택 상태 오브젝트
    [SerializeField] private GameObject treasureItemSelectObject;

    // 보물 리스트 마스크
    [SerializeField] private RectTransform treasureListMaskSize;

    [SerializeField] private GameObject gachaOpenObject;

    /// <summary>
    /// Parsed Draw.json array. Each entry is read for Id, Product, Price and Explain, and entry i
    /// drives gachaSlotList[i].
    /// </summary>
    JSONNode gachaItemNode;  // draw

    /// <summary>
    /// -1 means no item is selected.
    /// </summary>
    int nowSelectedItemIdx = -1; // 현재 선택된 보물 아이템 번호

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Builds the list in ascending id order so the cells appear sorted regardless of the table's
    /// own order, then sets up the draw slots and equip slots.
    /// </summary>
    void Init()
    {
        // GmaeData 에서 보물 데이터를 가져옴
        var sortedDic = TreasureData.Table.ToList();
        sortedDic.Sort((a, b) =>
        {
            if(a.Key < b.Key) return -1;
            else if(a.Key > b.Key) return 1;
            else return 0;
        });

        for(int i = 0; i < sortedDic.Count; ++i)
        {
            // Prefab 에서 오브젝트 생성
            GameObject treasureItem = Instantiate(treasureItemObject, treasureItemListContent);
            treasureItem.SetActive(true);

            // 인덱스 및 초기화
            treasureItem.GetComponent<TreasureItemScript>().SetItemInfo(sortedDic[i].Key);

            // 딕셔너리에 생성한 오브젝트 등록
            itemList.Add(sortedDic[i].Key, treasureItem.GetComponent<TreasureItemScript>());
        }

        // 보물 아이템 표시 상태 리셋
        ResetTreasureItemStatus();

        // 보물 개방 개수 텍스트 설정
        SetTreasureCountText();

        gachaItemNode = JSONNode.Parse(G.ResourceManager.LoadText("Draw.json"));

        // Needs at least as many gacha slots as Draw.json has entries.
        for(int i = 0; i < gachaItemNode.Count; ++i)
        {
            gachaSlotList[i].Init(i, gachaItemNode[i]["Product"].AsInt, gachaItemNode[i]["Price"].AsInt, gachaItemNode[i]["Explain"].Value, 0);
        }

        SetGachaButtonsIsMax();

        for(int i = 0; i < G.PlayerDataInfo.EquipedTreasureIDArray.Length; ++i)
        {
            SetEquipSlot(i, G.PlayerDataInfo.EquipedTreasureIDArray[i]);
        }
    }

    /// <summary>
    /// Counts every treasure whose level is not -1. For example, 7 open out of 30 shows "(07/30)".
    /// </summary>
    public void SetTreasureCountText()
    {
        // 개방된 보물 수
        int openCount = System.Linq.Enumerable.Count(TreasureData.Table.Values, data => (int)data.UserLevel != -1);
        treasureListTitleText.text = string.Format("({0:D2}/{1})", openCount, TreasureData.Table.Count);
    }

    /// <summary>
    /// Treats each open treasure as level+1 draws received, with locked ones counting 0, and
    /// compares that against the sum of MaxLevel. A draw button stays enabled only if its Product
    /// still fits: with sum 40 and a max of 45, a Product of 1 is allowed but a Product of 10 is
    /// not.
    /// </summary>
    public void SetGachaButtonsIsMax()
    {
        int sum = System.Linq.Enumerable.Sum(TreasureData.Table.Values, data => (int)data.UserLevel < 0 ? 0 : (int)data.UserLevel+1);
        int maxSum = System.Linq.Enumerable.Sum(TreasureData.Table.Values, data => data.MaxLevel);

        for(int i = 0; i < gachaItemNode.Count; ++i)
        {
            gachaSlotList[i].SetButtonEnable(sum + gachaItemNode[i]["Product"].AsInt <= maxSum);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps the selection overlay on the selected cell every frame, so it follows the cell
        // while the list scrolls.
        if(nowSelectedItemIdx != -1 && treasureItemSelectObject.activeSelf)
            treasureItemSelectObject.transform.GetChild(0).GetComponent<RectTransform>().position = itemList[nowSelectedItemIdx].transform.position;
    }

    // 보물 장착 슬롯 설정
    public void SetEquipSlot(int slotIdx, int id)
    {
        equipSlotList[slotIdx].GetChild(0).GetChild(1).gameObject.SetActive(id == -1); // 추가 이미지
        equipSlotList[slotIdx].GetChild(0).GetChild(0).gameObject.SetActive(id != -1); // 보물 이미지
        if(id == -1)
        {
            equipSlotList[slotIdx].GetChild(0).GetChild(0).gameObject.SetActive(false);

            equipSlotList[slotIdx].Find("EquipExplain").GetComponent<GameStringSetter>().enabled = true;
        }
        else
        {
            equipSlotList[slotIdx].GetChild(0).GetChild(0).gameObject.SetActive(true);
            // 보물 아이콘 파일 설정
            // slot
            equipSlotList[slotIdx].GetChild(0).GetChild(0).GetComponent<Image>().sprite = AssetBundleManager.LoadSpriteFromAssetBundle(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon, Path.GetFileNameWithoutExtension(TreasureData.Table[id].Filename));
            // slot explain
            equipSlotList[slotIdx].Find("EquipExplain").GetComponent<GameStringSetter>().enabled = false;
            equipSlotList[slotIdx].Find("EquipExplain").GetComponent<Text>().text = TreasureData.Table[G.PlayerDataInfo.EquipedTreasureIDArray[slotIdx]].FullExplainString(false, -1);
        }
    }

    // 사용중/선택 상태 리셋
    public void ResetTreasureItemStatus()
    {
        // 사용중 및 선택중 상태 리셋
        for(int i = 0; i < itemList.Values.Count; ++i)
        {
            TreasureItemScript item = itemList.Values.ElementAt(i);

            // 사용중 이미지
            item.SetUsingStatus(G.PlayerDataInfo.EquipedTreasureIDArray.Count(data => data == item.ItemIndex) > 0);

            // 선택중 이미지
            item.SetSelectStatus(item.ItemIndex == nowSelectedItemIdx);

            // Lock -1 i
            item.SetLockStatus((int)TreasureData.Table[item.ItemIndex].UserLevel == -1);
        }
    }

    // 보물뽑기 팝업 오픈
    public void OnGachaPopupOn(int idx)
    {
        // Only Draw_1 can use the gacha ticket. With a ticket the price confirmation popup is
        // skipped.
        if(string.Compare(gachaItemNode[idx]["Id"].Value, "Draw_1") == 0 && NetExtension.GetInvenItemCount(Net_ST.I, (int)ItemSubType.GachaTicket) > 0)
        {
            OpenGacha_CallbackFunc(true, idx);
        }
        else
        {
            // The confirmation popup passes the player's choice on. A refusal reaches the callback
            // as false, which then does nothing.
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(
                GameStringManager.GetString(GameStringEnum.str_Jewel_Count_ToOpenThatBox, gachaItemNode[idx]["Price"].AsInt), (bool res) =>
                {
                    OpenGacha_CallbackFunc(res, idx);
                }, false);
        }
    }

    // 보물뽑기 Callback
    public void OpenGacha_CallbackFunc(bool result, int idx)
    {
        // 보물뽑기 네트워크
        if(result)
        {
            // The purchase is refused only when there is no ticket and the jewels fall short of
            // the price. In that case the player is offered the jewel shop instead.
            if(NetExtension.GetInvenItemCount(Net_ST.I, (int)ItemSubType.GachaTicket) <= 0 && (int)G.PlayerDataInfo.Jewel < gachaItemNode[idx]["Price"].AsInt)
            {
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(
                    GameStringManager.GetString(GameStringEnum.str_NotEnoughJewel_AskGotoShop), (bool res) =>
                    {
                        if(res)
                            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_JewelShop).GetComponent<ShopPopupBase>().InitShopPopup(0);
                    }, false);
            }
            else
            {
                // 현재 보물 정보 저장
                D_Int32[] prevTreasureIds = TreasureData.GetTreasureLevels();

                NetReply reply = new NetReply();
                // Runs when the request completes. A LimitFail result shows a failure popup, a
                // VALUE_SET reply or skipped networking starts the reveal, and any other reply
                // leaves the screen unchanged.
                reply.SendCompleteCallback = (p) =>
                {
                    NetBuyGacha gachaResult = (NetBuyGacha)reply.CustomData;

                    if(gachaResult.ResultType == NetBuyGacha.Type.LimitFail)
                    {
                        // 실패 팝업
                        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(
                            GameStringManager.GetString(GameStringEnum.str_FailBuy), (System.Action)null, false);
                    }
                    else if(G.Net.IsSKipNetwork() || p.NetData.Type == MSG_TYPE.VALUE_SET)
                    {
                        // 보물 개방 개수 텍스트 설정
                        SetTreasureCountText();

                        // The reveal popup is centred on this screen. Its callback refreshes each
                        // drawn cell and re-evaluates the draw buttons.
                        gachaOpenObject.SetActive(true);
                        gachaOpenObject.transform.position = transform.position;
                        gachaOpenObject.GetComponent<OpenGachaObject>().StartOpen(prevTreasureIds, gachaResult.TreasureIds, idx, (int res) =>
                        {
                            itemList[res].SetItemInfo(res);
                            SetGachaButtonsIsMax();
                        });
                    }
                };

                IgawHelper.SetInAppActivityBuyGacha(gachaItemNode[idx]);

                // 보물뽑기 1회용 티켓이 있으면?
                if(string.Compare(gachaItemNode[idx]["Id"].Value, "Draw_1") == 0 && NetExtension.GetInvenItemCount(Net_ST.I, (int)ItemSubType.GachaTicket) > 0)
                    G.Net.StartCoroutine(G.Net.ProcessBuyGacha_Ticket(reply, gachaItemNode[idx]["Product"].AsInt));
                else
                    G.Net.StartCoroutine(G.Net.ProcessBuyGacha(reply, gachaItemNode[idx]["Price"].AsInt, gachaItemNode[idx]["Product"].AsInt));
            }
        }
    }

    // 보물이 선택되었음을 알림
    public void OnTreasureItemClicked(int itemIdx)
    {
        // 전에 선택된 아이템은 선택 효과 끔
        if(nowSelectedItemIdx != -1)
            itemList[nowSelectedItemIdx].SetSelectStatus(false);

        // These are points half a cell height above and below the clicked cell's centre, used to
        // test whether either edge lies outside the visible mask.
        Vector2 bottomClickPos, topClickPos;
        bottomClickPos = topClickPos = itemList[itemIdx].transform.position;

        bottomClickPos.y += itemList[itemIdx].GetComponent<RectTransform>().sizeDelta.y * 0.5f;
        topClickPos.y -= itemList[itemIdx].GetComponent<RectTransform>().sizeDelta.y * 0.5f;

        // If the upper point is outside the mask, the content is moved so that point sits 10 units
        // below the mask's top edge. If the lower point is outside, it is moved so that point sits
        // 100 units above the bottom edge. The anchored x is then reset to 0.
        if(!RectTransformUtility.RectangleContainsScreenPoint(treasureListMaskSize, bottomClickPos))
        {
            treasureItemListContent.position = new Vector2(0, treasureItemListContent.position.y - bottomClickPos.y +
                 (treasureListMaskSize.position.y + treasureListMaskSize.GetComponent<RectTransform>().rect.height *0.5f) - 10);
            treasureItemListContent.anchoredPosition = new Vector2(0, treasureItemListContent.anchoredPosition.y);
        }
        else if(!RectTransformUtility.RectangleContainsScreenPoint(treasureListMaskSize, topClickPos))
        {
            treasureItemListContent.position = new Vector2(0, treasureItemListContent.position.y - topClickPos.y +
                (treasureListMaskSize.position.y - treasureListMaskSize.GetComponent<RectTransform>().rect.height * 0.5f) + 100);
            treasureItemListContent.anchoredPosition = new Vector2(0, treasureItemListContent.anchoredPosition.y);
        }
        // 저장
        nowSelectedItemIdx = itemIdx;

        // 선택 효과 처리
        itemList[nowSelectedItemIdx].SetSelectStatus(true);

        // 선택 오브젝트 켬
        treasureItemSelectObject.SetActive(true);

        // 오브젝트 위치 설정
        treasureItemSelectObject.transform.position = transform.position;
        treasureItemSelectObject.transform.GetChild(0).GetComponent<RectTransform>().position = itemList[itemIdx].transform.position;
        // The equip button on the overlay shows only for a cell that is unlocked and not in use,
        // and the next check also hides it when TreasureData.IsCanEquip refuses the treasure.
        treasureItemSelectObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(!(itemList[itemIdx].GetLockStatus() || itemList[itemIdx].GetUsingStatus()));

        if(!TreasureData.IsCanEquip(nowSelectedItemIdx))
            treasureItemSelectObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
    }

    // 클릭 해제
    public void UnClick()
    {
        // Calling this with nothing selected logs an error and changes nothing.
        if(nowSelectedItemIdx == -1)
        {
            Debug.LogError("Selected Object is NULL");
            return;
        }

        itemList[nowSelectedItemIdx].SetSelectStatus(false);
        treasureItemSelectObject.SetActive(false);
        nowSelectedItemIdx = -1;
    }

    // 선택 화면에서의 버튼 눌림
    public void SelectObjectButtonClicked(int idx)
    {
        // 0 opens the info popup and 1 opens the equip popup. For either value the selection is
        // cleared at the end.
        switch(idx)
        {
            case 0:
                // 보물 정보 팝업 띄움.
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_TreasureInfo).GetComponent<TreasureInfoPopup>().Init(nowSelectedItemIdx, TreasureData.IsCanEquip(nowSelectedItemIdx));
                break;
            case 1:
                // 저장
                int savedSelectedItemIdx = nowSelectedItemIdx;

                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_TreasureEquip).GetComponent<TreasureEquipScreen>().Init(nowSelectedItemIdx, (int slotIdx)=>
                {
                    // 현재 보물정보 변경 후 화면에 반영
                    G.PlayerDataInfo.EquipedTreasureIDArray[slotIdx] = savedSelectedItemIdx;
                    SetEquipSlot(slotIdx, savedSelectedItemIdx);
                    
                    // 사용중/선택 상태 리셋
                    ResetTreasureItemStatus();
                });
                break;
        }
        UnClick();
    }

    // 보물 뽑기 팁 박스 열기
    public void OpenTipBox()
    {
        // 팝업 열기
        StringBuilder stringBuilder = new StringBuilder();
        // Builds the tip text: a heading, a blank line and then four tip lines, the last without a
        // trailing newline.
        stringBuilder.AppendLine(GameStringManager.GetString(GameStringEnum.str_TreasureUpgradeTip));
        stringBuilder.AppendLine();
        stringBuilder.AppendLine(GameStringManager.GetString(GameStringEnum.str_TreasureUpgradeTip_1));
        stringBuilder.AppendLine(GameStringManager.GetString(GameStringEnum.str_TreasureUpgradeTip_2));
        stringBuilder.AppendLine(GameStringManager.GetString(GameStringEnum.str_TreasureUpgradeTip_3));
        stringBuilder.Append(GameStringManager.GetString(GameStringEnum.str_TreasureUpgradeTip_4));
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(stringBuilder.ToString(), (System.Action)null, false);
    }
}
