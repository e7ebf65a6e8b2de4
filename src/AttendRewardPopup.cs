/*
 * Popup that shows a single reward item: a fixed title, an icon chosen from itemSprites by item
 * type and subtype, and the count. A callback given to InitRewardPopup runs when the popup closes,
 * which lets a caller wait for each popup in turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttendRewardPopup : PopupBase
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Sprite[] itemSprites;
	[SerializeField]
	private Image itemImg;
	[SerializeField]
	private Text itemCnt;

	private System.Action callbackFunc = null;

	public void InitRewardPopup(ItemType type, ItemSubType subType, int count, System.Action callback)
	{
		title.text = GameStringManager.GetString(GameStringEnum.str_Treasure) + " " + GameStringManager.GetString(GameStringEnum.str_Reward);

		// Icons by index: 0 gold, 1 jewel, 2 gacha ticket, 3 both gold boosters, 4 both exp
		// boosters; any other type or subtype leaves the sprite null.
		Sprite itemSprite = null;
		switch (type)
		{
			case ItemType.Gold:
				itemSprite = itemSprites[0];
				break;

			case ItemType.Jewel:
				itemSprite = itemSprites[1];
				break;

			case ItemType.InvenItem:
				switch (subType)
				{
					case ItemSubType.GachaTicket:
						itemSprite = itemSprites[2];
						break;
					case ItemSubType.GoldBooster2X30:
						itemSprite = itemSprites[3];
						break;
					case ItemSubType.GoldBooster2X60:
						itemSprite = itemSprites[3];
						break;
					case ItemSubType.ExpBooster2X30:
						itemSprite = itemSprites[4];
						break;
					case ItemSubType.ExpBooster2X60:
						itemSprite = itemSprites[4];
						break;
				}
				break;
		}

		itemImg.sprite = itemSprite;
		itemCnt.text = count.ToString();

		callbackFunc = callback;
	}

	public override void OnClose()
	{
		base.OnClose();

		// The callback runs after base.OnClose, and only if InitRewardPopup set one.
		if(callbackFunc != null)
		{
			callbackFunc();
		}
	}
}
