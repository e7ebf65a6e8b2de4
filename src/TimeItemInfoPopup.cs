/*
 * Shows the remaining time of an active timed item and closes itself when that time runs out.
 * InitPopup sets the icon and title once, and Update rewrites the explanation every frame by
 * comparing the end time in G.PlayerDataInfo with ServerClock.Now.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeItemInfoPopup : PopupBase
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Sprite[] itemIcons;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text explain;

    private UsedItemType itemType;

    public void InitPopup(UsedItemType type)
    {    
        itemType = type;
        // ExpBooster uses icon 0 and table row 6; every other type uses icon 1 and row 4. The
        // title format receives the remaining whole minutes, truncated.
        icon.sprite = itemIcons[type == UsedItemType.ExpBooster ? 0 : 1];
        title.text = string.Format(TimeItemData.Table[type == UsedItemType.ExpBooster ? 6 : 4].Name, (int)(G.PlayerDataInfo.UsedItemEndDateTimes[(int)type] - ServerClock.Now).TotalMinutes);
    }

    private void Update()
    {
        if (G.PlayerDataInfo.UsedItemEndDateTimes[(int)itemType] > ServerClock.Now)
        {
            TimeSpan leftTS = G.PlayerDataInfo.UsedItemEndDateTimes[(int)itemType] - ServerClock.Now;

            // For example, 1 h 5 m 7 s left puts 65 minutes into the formatted text, followed by
            // "1:05:07".
            explain.text = string.Format(TimeItemData.Table[itemType == UsedItemType.ExpBooster ? 6 : 4].Explain, (int)leftTS.TotalMinutes)
                + "\n\n"
                + leftTS.Hours + ":"
                + leftTS.Minutes.ToString("D2") + ":"
                + leftTS.Seconds.ToString("D2");
        }
        else
        {
            OnClose();
        }
    }

}
