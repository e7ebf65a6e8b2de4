/*
 * Runs the daily attendance flow and draws its popup. LoadAttendInfo fetches six login combo and
 * stack values from the server one after another, claims the combo reward when the combo reward
 * day differs from the stack count, then claims stack rewards one at a time until the reward count
 * catches up. Any failed request closes the popup and stops. It then shows the combo day with its
 * gold value and animates the new checkpoint marks, wrapping them onto the checkpoint children.
 * Bonus items rolled from treasure table entries are kept in a static list that
 * OpenAttendRewardPopup later shows one popup at a time and then empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AttendancePopup : PopupBase
{
	[SerializeField]
	private Text attendComboCount;
	[SerializeField]
	private RectTransform itemGroup;
	[SerializeField]
	private Text itemCount;
	[SerializeField]
	private Transform checkPointList;

	/// <summary>
	/// Entry point when the popup opens on its own: starts the full server load and reward claim.
	/// </summary>
	public void InitAttendPopup()
	{
		StartCoroutine(LoadAttendInfo());
	}

	/// <summary>
	/// For callers that already know the stack counts: shows the combo day as LoginComboCount + 1
	/// and animates only the difference between the two counts.
	/// </summary>
	public IEnumerator InitAttendPopup(int lastAttendStackCount, int nowAttendStackCount)
	{
		SetAttendCombo(G.PlayerDataInfo.LoginComboCount + 1);
		yield return SetAttendCheckCountInMap(lastAttendStackCount, nowAttendStackCount - lastAttendStackCount);
	}

	/// <summary>
	/// Record of one bonus item that the server granted, kept until it has been shown.
	/// </summary>
	struct AttendBonusItem
	{
		public ItemType type;
		public ItemSubType subType;
		public int count;
		public AttendBonusItem(ItemType _type, ItemSubType _subType, int _count)
		{
			type = _type;
			subType = _subType;
			count = _count;
		}
	}
	/// <summary>
	/// Static, so it outlives this popup; SendAttendBonusItem adds to it and OpenAttendRewardPopup
	/// empties it.
	/// </summary>
	private static List<AttendBonusItem> attendBonusItemList = new List<AttendBonusItem>();


	public IEnumerator LoadAttendInfo()
	{
		// Each request gets a fresh NetReply without a loading indicator, and every fetch must
		// succeed before the next one starts.
		NetReply reply = new NetReply();
		reply.SetNoLoading();
		yield return StartCoroutine(G.Net.ProcessGetLoginComboItems(reply));
		if (reply.IsSuccess == false)
		{
			OnClose();
			yield break;
		}

		reply = new NetReply();
		reply.SetNoLoading();
		yield return StartCoroutine(G.Net.ProcessGetLoginStackItems(reply));
		if (reply.IsSuccess == false)
		{
			OnClose();
			yield break;
		}

		reply = new NetReply();
		reply.SetNoLoading();
		yield return StartCoroutine(G.Net.ProcessGetLoginComboCount(reply));
		if (reply.IsSuccess == false)
		{
			OnClose();
			yield break;
		}

		reply = new NetReply();
		reply.SetNoLoading();
		yield return StartCoroutine(G.Net.ProcessGetLoginStackCount(reply));
		if (reply.IsSuccess == false)
		{
			OnClose();
			yield break;
		}

		reply = new NetReply();
		reply.SetNoLoading();
		yield return StartCoroutine(G.Net.ProcessGetLoginComboRewardCount(reply));
		if (reply.IsSuccess == false)
		{
			OnClose();
			yield break;
		}

		reply = new NetReply();
		reply.SetNoLoading();
		yield return StartCoroutine(G.Net.ProcessGetLoginStackRewardCount(reply));
		if (reply.IsSuccess == false)
		{
			OnClose();
			yield break;
		}

		// Saved before the stack rewards are claimed, so the animation knows where the marks
		// started.
		int savedPrevStackAttendCount = G.PlayerDataInfo.LoginStackRewardCount;

		// 연속 보상 계산
		if (G.PlayerDataInfo.LoginComboRewardDay != G.PlayerDataInfo.LoginStackCount)
		{
			// Runs only when LoginComboRewardDay differs from LoginStackCount; after a successful
			// claim the treasure bonuses are rolled.
			reply = new NetReply();
			reply.SetNoLoading();
			yield return StartCoroutine(G.Net.ProcessSendAttendComboReward(reply,
																		   G.PlayerDataInfo.LoginComboCount + 1,
																		   G.PlayerDataInfo.LoginStackCount,
																		   G.LoginComboItems));
			if (reply.IsSuccess == false)
			{
				OnClose();
				yield break;
			}

			yield return CheckAttendReward();
		}

		// 누적 보상 계산
		while (G.PlayerDataInfo.LoginStackRewardCount < G.PlayerDataInfo.LoginStackCount)
		{
			// The loop ends only when LoginStackRewardCount reaches LoginStackCount, which it
			// reads again on each pass. The item comes from a 15-entry cycle, so a reward count of
			// 17 uses index 2.
			reply = new NetReply();
			reply.SetNoLoading();
			yield return StartCoroutine(G.Net.ProcessSendAttendStackReward(reply,
																		   G.PlayerDataInfo.LoginStackRewardCount,
																		   G.LoginStackItemsList[G.PlayerDataInfo.LoginStackRewardCount % 15]));
			if (reply.IsSuccess == false)
			{
				OnClose();
				yield break;
			}
		}

		SetAttendCombo(G.PlayerDataInfo.LoginComboCount + 1);
		// E.g. a saved count of 4 and a new count of 6 animates two marks starting at index 4.
		yield return SetAttendCheckCountInMap(savedPrevStackAttendCount, G.PlayerDataInfo.LoginStackRewardCount - savedPrevStackAttendCount);
	}

	/// <summary>
	/// Opens one reward popup per queued bonus and waits each frame until its close callback sets
	/// the flag. The list is cleared only after all have been shown, and it is left untouched when
	/// no popup manager is active.
	/// </summary>
	public static IEnumerator OpenAttendRewardPopup()
	{
		var popupManager = G.ActivePopupManager;
		if (popupManager == null)
			yield break;

		for (int i = 0; i < attendBonusItemList.Count; i++)
		{
			var checkPopupClosed = false;
			popupManager.OpenPopup(PopupListEnum.Popup_AttendReward).GetComponent<AttendRewardPopup>().InitRewardPopup(attendBonusItemList[i].type, attendBonusItemList[i].subType, attendBonusItemList[i].count, () =>
			{
				checkPopupClosed = true;
			});
			while (!checkPopupClosed)
				yield return null;
		}
		attendBonusItemList.Clear();
	}

	public void SetAttendCombo(int comboCount)
	{
		SetAttendComboText(comboCount);
		SetAttendComboGoldValue(comboCount);
	}

	private void SetAttendComboText(int comboCount)
	{
		attendComboCount.text = GameStringManager.GetString(GameStringEnum.str_Day, comboCount);
	}

	private void SetAttendComboGoldValue(int comboCount)
	{
		// Gold shown is five per combo day, e.g. day 4 shows 20; the layout is rebuilt at once so
		// the group fits the new text.
		itemCount.text = (comboCount * 5).ToString();
		LayoutRebuilder.ForceRebuildLayoutImmediate(itemGroup);
	}

	/// <summary>
	/// Wraps counts onto the number of checkpoint children. With 15 children, last 32 and now 3: 32
	/// % 15 = 2, and 2 + 3 = 5 does not overflow, so marks 2 to 4 animate. With last 14 and now 3:
	/// 17 % 15 = 2 and last becomes 0, so all marks clear and marks 0 and 1 animate. A multiple
	/// such as 30 maps to 15, not 0.
	/// </summary>
	public IEnumerator SetAttendCheckCountInMap(int lastStackCount, int nowStackCount)
	{
		if (lastStackCount > checkPointList.childCount)
		{
			lastStackCount = lastStackCount % checkPointList.childCount;
			lastStackCount += lastStackCount == 0 ? checkPointList.childCount : 0;
		}

		if (lastStackCount + nowStackCount > checkPointList.childCount)
		{
			nowStackCount = (lastStackCount + nowStackCount) % checkPointList.childCount;
			nowStackCount += nowStackCount == 0 ? checkPointList.childCount : 0;
			lastStackCount = 0;
		}

		SetNowAttendStatus(lastStackCount);

		// StackValue Effect
		for (int i = 0; i < nowStackCount; i++)
		{
			yield return ShowAttendCheckObject(lastStackCount + i);
		}
	}

	/// <summary>
	/// Marks with an index below the count are shown and the rest hidden.
	/// </summary>
	private void SetNowAttendStatus(int _nowAttendCount)
	{
		for (int i = 0; i < checkPointList.childCount; i++)
		{
			checkPointList.GetChild(i).gameObject.SetActive(i < _nowAttendCount);
		}
	}

	public IEnumerator ShowAttendCheckObject(int checkIndex)
	{
		// An index past the end wraps around, and all marks before it are reset first.
		if (checkIndex >= checkPointList.childCount)
		{
			checkIndex = checkIndex % checkPointList.childCount;
			SetNowAttendStatus(checkIndex);
		}

		checkPointList.GetChild(checkIndex).gameObject.SetActive(true);
		// Fills the mark over 0.3 seconds, clamping the last step; the final assignment leaves it
		// fully filled.
		float changeTime = 0.3f;
		float countTime = 0f;
		while (countTime < changeTime)
		{
			countTime += Time.deltaTime;
			if (countTime > changeTime)
			{
				countTime = changeTime;
			}

			checkPointList.GetChild(checkIndex).GetComponent<Image>().fillAmount = countTime / changeTime;

			yield return null;
		}
		checkPointList.GetChild(checkIndex).GetComponent<Image>().fillAmount = 1f;
	}

	/// <summary>
	/// Returns at once when TreasureData.Table is null. Entries 22 to 30 each give a fixed item,
	/// and each one rolls its own CurrentSkillValue as a percent chance when its UserLevel is 0 or
	/// more. Several bonuses can be granted in one call.
	/// </summary>
	public static IEnumerator CheckAttendReward()
	{
		if (TreasureData.Table == null)
		{
			yield break;
		}

		if ((int)TreasureData.Table[22].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[22].CurrentSkillValue))
			{
				// A static method has no MonoBehaviour of its own, so the coroutine runs on G.Net.
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.Gold, 500)));
			}
		}

		if ((int)TreasureData.Table[23].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[23].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.Gold, 1000)));
			}
		}

		if ((int)TreasureData.Table[24].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[24].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.Jewel, 5)));
			}
		}

		if ((int)TreasureData.Table[25].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[25].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.Jewel, 10)));
			}
		}

		if ((int)TreasureData.Table[26].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[26].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.InvenItem, (int)ItemSubType.GachaTicket, 1)));
			}
		}

		if ((int)TreasureData.Table[27].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[27].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.InvenItem, (int)ItemSubType.ExpBooster2X30, 1)));
			}
		}

		if ((int)TreasureData.Table[28].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[28].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.InvenItem, (int)ItemSubType.ExpBooster2X60, 1)));
			}
		}

		if ((int)TreasureData.Table[29].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[29].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.InvenItem, (int)ItemSubType.GoldBooster2X30, 1)));
			}
		}

		if ((int)TreasureData.Table[30].UserLevel >= 0)
		{
			if (CheckPercent(TreasureData.Table[30].CurrentSkillValue))
			{
				yield return G.Net.StartCoroutine(SendAttendBonusItem(new Item(ItemType.InvenItem, (int)ItemSubType.GoldBooster2X60, 1)));
			}
		}
	}

	private static IEnumerator SendAttendBonusItem(Item bonusItem)
	{
		NetReply netRep = new NetReply();
		yield return G.Net.StartCoroutine(G.Net.ProcessAddItems(netRep,
																new Item[] { bonusItem },
																"보물 출석보상 보너스",
																true));
		// Only items the server confirms are queued for display; a failure is just logged.
		if (netRep.IsSuccess)
		{
			attendBonusItemList.Add(new AttendancePopup.AttendBonusItem(bonusItem.Type,
																		(ItemSubType)bonusItem.SubType,
																		bonusItem.Value));
		}
		else
		{
			Debug.LogError("SendAttendBonusFail");
		}
	}

	private static bool CheckPercent(float per)
	{
		// Draws a float from 0 to 100, so 25 passes about a quarter of the time and 0 or less
		// never passes.
		float rnd = UnityEngine.Random.Range(0f, 100f);
		return (rnd < per);
	}
}
