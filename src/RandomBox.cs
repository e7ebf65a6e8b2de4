/*
 * Opens a given number of random boxes one at a time. Each opening draws an item by a weighted
 * roll, shows its icon and reward amount, then waits for a touch on the block object. The touch
 * sends the reward to the server through G.Net. It then either opens the next box or, once the
 * count is used up, calls the callback passed to StartOpen. lastItemID, lastCalcReward and
 * lastCount carry state from StartOpenBox to SendItemToServer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class RandomBox : MonoBehaviour
{
    [SerializeField] Text boxCountText;
    [SerializeField] Animator boxOpenAni;
    [SerializeField] SpriteRenderer boxItemSprite;
    [SerializeField] Text itemCountText;
    [SerializeField] GameObject blockObject;
    [SerializeField] List<Sprite> itemIconList;

    /// <summary>
    /// -1 means there is no unsent reward; SendItemToServer sets it back to -1 after sending.
    /// </summary>
    int lastItemID = -1;
    int lastCount;

    int lastCalcReward;

    Action callback;

    Coroutine onClickCoroutine;

    public void StartOpen(int count, Action endCallback)
    {
        callback = endCallback;

        lastCount = count;

        boxOpenAni.SetBool("Open", false);
        StartCoroutine(StartOpenBox());
    }

    int GetItem(int randVal)
    {
        // The order of the table's Values enumeration decides which part of the roll range each
        // row covers.
        List<RandomBoxData> randomBoxDataList = RandomBoxData.Table.Values.ToList();

        Debug.Log("randVal : " + randVal);
        for (int i = 0; i < randomBoxDataList.Count; i++)
        {
            // This is a weighted pick over thousandths. Each Probability is multiplied by 10 and
            // truncated, so 12.35 becomes 123. With weights 500, 300 and 200, a roll of 650 passes
            // the first row (650-500=150) and lands in the second (150-300<0).
            if (randVal - (int)(randomBoxDataList[i].Probability * 10f) < 0)
                return randomBoxDataList[i].Id;

            randVal = randVal - (int)(randomBoxDataList[i].Probability * 10f);
        }

        // A roll past the summed weights, possible when they total under 1000, falls to the last
        // row.
        return randomBoxDataList.Last().Id;
    }

    IEnumerator StartOpenBox()
    {
        // Shows the block object without rolling; touching it then sends nothing and ends the run
        // through the callback.
        if(lastCount <= 0)
        {
            //It's just timing delay.
            blockObject.SetActive(true);
            yield break;
        }

        lastCount--;

        boxCountText.text = lastCount.ToString();
        itemCountText.gameObject.SetActive(false);

        // Counts one opening toward ACH_HERO_BALELEU before the roll.
        yield return StartCoroutine(AchievementData.AchivementAddValue(1, (int)ACHIEVEMENT.ACH_HERO_BALELEU, null));

        lastItemID = GetItem(UnityEngine.Random.Range(0, 1000));

        // Setting Open to false, waiting one frame, then setting it to true lets the animator see
        // the change and replay the opening.
        boxOpenAni.SetBool("Open", false);
        SetItemImage(lastItemID);
        yield return null;
        boxOpenAni.SetBool("Open", true);

        // The reward, including any doubling, is fixed here and reused for both the display and
        // the send.
        lastCalcReward = SettingByItem(lastItemID);

        SoundManager.PlayEffectSound(SoundList.Sound_Effect_Upper, false);
        yield return new WaitForSeconds(1.5f);

        itemCountText.text = "×" + lastCalcReward;
        itemCountText.gameObject.SetActive(true);

        Debug.Log("RandomBox Item : " + lastItemID);
        // Showing the block object lets the player continue; blockObjTouched handles the touch.
        blockObject.SetActive(true);
    }

    public void blockObjTouched()
    {
        // A touch while a send is in progress is ignored.
        if (onClickCoroutine == null)
        {
            blockObject.SetActive(false);
            onClickCoroutine = StartCoroutine(SendItemToServer(() =>
                {
                    onClickCoroutine = null;
                    // Opens the next box if any remain; otherwise the caller's callback runs.
                    if (lastCount > 0)
                    {
                        StartCoroutine(StartOpenBox());
                    }
                    else if(callback != null)
                    {
                        callback();
                    }
                }
            ));
           
        }
    }

    void SetItemImage(int itemID)
    {
        // Picks the icon by item ID range; IDs outside 1–16 leave the previous sprite in place.
        switch(itemID)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                boxItemSprite.sprite = itemIconList[0];
                break;

            case 7:
            case 8:
            case 9:
                boxItemSprite.sprite = itemIconList[1];
                break;

            case 10:
            case 11:
            case 12:
                boxItemSprite.sprite = itemIconList[2];
                break;

            case 13:
            case 14:
                boxItemSprite.sprite = itemIconList[4];
                break;

            case 15:
            case 16:
                boxItemSprite.sprite = itemIconList[5];
                break;
        }
    }

    int SettingByItem(int itemID)
    {
        int randomBoxResult = RandomBoxData.Table[itemID].Reward;

        // When treasure 21 is equipped, the reward doubles with a CurrentSkillValue percent
        // chance: a value of 25 makes rolls 0–24 out of 0–99 double it.
        if (TreasureData.Table != null &&
            TreasureData.Table[21].CheckTreasureEquiped())
        {
            int rand = UnityEngine.Random.Range(0, 100);
            Debug.Log("SettingByItem Rand : " + rand + " / range : " + TreasureData.Table[21].CurrentSkillValue + " / result : " + (rand < TreasureData.Table[21].CurrentSkillValue));
            if (rand < TreasureData.Table[21].CurrentSkillValue) //일단 절대값
            {
                randomBoxResult = randomBoxResult * 2;
            }
        }

        return randomBoxResult;
    }

    IEnumerator SendItemToServer(Action callback)
    {
        // With no pending item there is nothing to send, so only the callback runs.
        if(lastItemID == -1)
        {
            if (callback != null)
            {
                callback(); 
            }

            yield break;
        }

        string itemType = RandomBoxData.Table[lastItemID].Type;

        NetReply rep = new NetReply();
        // The row's Type string picks the server call; the matches are exact and case-sensitive.
        if (string.Compare(itemType, "Gold") == 0)
        {
            yield return G.Net.StartCoroutine(G.Net.ProcessAddGold(rep, lastCalcReward, "랜덤상자 결과"));
        }
        else if (string.Compare(itemType, "Jewelry") == 0)
        {
            yield return G.Net.StartCoroutine(G.Net.ProcessAddJewel(rep, lastCalcReward, "랜덤상자 결과"));
        }
        else if (string.Compare(itemType, "Egg") == 0)
        {
            yield return G.Net.StartCoroutine(G.Net.ProcessAddEgg(rep, lastCalcReward));
        }
        else
        {
            // Other types are sent as booster inventory items, with lastCalcReward as the amount.
            Item item = null;

            if (string.Compare(itemType, "Goldx30") == 0)
            {
                item = new Item(ItemType.InvenItem, (int)ItemSubType.GoldBooster2X30, lastCalcReward);
            }
            else if (string.Compare(itemType, "Goldx60") == 0)
            {
                item = new Item(ItemType.InvenItem, (int)ItemSubType.GoldBooster2X60, lastCalcReward);
            }
            else if (string.Compare(itemType, "Exx30") == 0)
            {
                item = new Item(ItemType.InvenItem, (int)ItemSubType.ExpBooster2X30, lastCalcReward);
            }
            else if (string.Compare(itemType, "Exx60") == 0)
            {
                item = new Item(ItemType.InvenItem, (int)ItemSubType.ExpBooster2X60, lastCalcReward);
            }

            yield return G.Net.StartCoroutine(G.Net.ProcessAddItems(new NetReply(), new Item[] { item }, "랜덤상자 결과", false));
        }

        // Cleared so that a later send without a new roll takes the early-exit path.
        lastItemID = -1;
        lastCalcReward = 0;

        if (callback != null)
        {
            callback();
        }
    }
}
