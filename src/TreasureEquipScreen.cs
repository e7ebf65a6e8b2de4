/*
 * Popup for placing a treasure into one of several slots. Init shows the treasure's icon, name and
 * description, resets the icon's rect and re-enables its idle animation. Clicking a slot stops
 * that animation, records the icon's current rect, sends the equip request, and then slides and
 * resizes the icon onto the slot before closing. On close the callback gets the chosen slot index,
 * and closing does nothing while the request is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TreasureEquipScreen : PopupBase
{
    [SerializeField]
    private Image treasureIcon;
    [SerializeField]
    private Text treasureName;
    [SerializeField]
    private Text treasureExplain;
    /// <summary>
    /// A slot position is taken from slotCamera's world space into viewport space and back into
    /// popupCamera's world space, so the icon can fly to a slot drawn by the other camera.
    /// </summary>
    [SerializeField]
    private Camera popupCamera;     // for icon
    [SerializeField]
    private Camera slotCamera;     // for icon
    [SerializeField]
    private List<RectTransform> targetIconPosList;

    private int itemIndex = -1;
    /// <summary>
    /// This stays -1 until a slot is clicked; OnClose calls the callback only once it is set.
    /// </summary>
    private int equipedSlotIndex = -1;
    /// <summary>
    /// These hold the icon position and size restored on each Init and used as the animation start;
    /// Awake captures them from the prefab layout.
    /// </summary>
    private Vector2 orgPosVec;
    private Vector2 orgSizVec;
    private System.Action<int> treasureEquipedCallbackFunc;
    /// <summary>
    /// This is true only while the equip request runs; OnClose does nothing during that time.
    /// </summary>
    private bool isNetworkSending = false;

    public override void OnEnable()
    {
        SoundManager.PlayEffectSound(SoundList.Sound_Effect_OpenPopup);
    }

    private void Awake()
    {
        SaveBeforeIconInfo();
    }

    public void Init(int itemIdx, System.Action<int> equipedCallbackFunc)
    {
        // An index of -1 is logged and ignored, leaving the previous state in place.
        if (itemIdx == -1)
        {
            Debug.LogError("Equip Item is NULL!!");
            return;
        }

        treasureEquipedCallbackFunc = equipedCallbackFunc;

        itemIndex = itemIdx;
        equipedSlotIndex = -1;   // 선택하기 전

        treasureIcon.sprite = AssetBundleManager.LoadSpriteFromAssetBundle(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon, Path.GetFileNameWithoutExtension(TreasureData.Table[itemIdx].Filename));
        treasureIcon.SetNativeSize();
        treasureName.text = TreasureData.Table[itemIdx].Name;
        treasureExplain.text = TreasureData.Table[itemIdx].FullExplainString(true, -1);

        RectTransform tempIconTrans = treasureIcon.GetComponent<RectTransform>();
        // The icon goes back to the saved rect in case an earlier equip animation left it over a
        // slot.
        tempIconTrans.position = orgPosVec;
        tempIconTrans.sizeDelta = orgSizVec;

        treasureIcon.transform.parent.GetComponent<Animation>().enabled = true;
    }

    public override void OnClose()
    {
        if (isNetworkSending == false)
        {
            SoundManager.PlayEffectSound(SoundList.Sound_Effect_ClosePopup);

            if (treasureEquipedCallbackFunc != null && equipedSlotIndex != -1)
            {
                treasureEquipedCallbackFunc(equipedSlotIndex);
                // The callback is cleared after one call, so it fires at most once per Init.
                treasureEquipedCallbackFunc = null;
            }

            StopAllCoroutines();

            gameObject.SetActive(false);
        }
    }

    public void OnEquipSlotClicked(int slotIdx)
    {
        treasureIcon.transform.parent.GetComponent<Animation>().enabled = false;
        // The rect is recaptured after the animation is disabled, so the flight starts where the
        // icon currently sits.
        SaveBeforeIconInfo();

        StartCoroutine(IconMoveAnimationTemp(slotIdx,
                                             popupCamera.ViewportToWorldPoint(slotCamera.WorldToViewportPoint(targetIconPosList[slotIdx].position)),
                                             new Vector2(targetIconPosList[slotIdx].rect.width, targetIconPosList[slotIdx].rect.height),
                                             0.35f));
    }

    private void SaveBeforeIconInfo()
    {
        orgPosVec = treasureIcon.GetComponent<RectTransform>().position;
        orgSizVec = treasureIcon.GetComponent<RectTransform>().sizeDelta;
    }

    private IEnumerator IconMoveAnimationTemp(int slotIdx, Vector2 targetPos, Vector2 targetSiz, float time)
    {
        // The slot is recorded before the request, and the reply is not inspected, so the icon
        // animates and the callback fires whatever the result.
        equipedSlotIndex = slotIdx;

        float nowTime = 0;
        RectTransform iconTS = treasureIcon.GetComponent<RectTransform>();

        NetReply reply = new NetReply();
        isNetworkSending = true;
        yield return StartCoroutine(G.Net.ProcessSelectTreasure(reply, slotIdx, itemIndex));
        isNetworkSending = false;

        while (nowTime < time)
        {
            nowTime += Time.deltaTime;

            // nowTime / time can pass 1 on the last frame, but Vector2.Lerp clamps t to [0, 1], so
            // the icon ends exactly on the target; with time 0.35 at 60 fps this takes about 21
            // frames.
            iconTS.position = Vector2.Lerp(orgPosVec, targetPos, nowTime / time);
            iconTS.sizeDelta = Vector2.Lerp(orgSizVec, targetSiz, nowTime / time);

            yield return null;
        }

        OnClose();
    }
}
