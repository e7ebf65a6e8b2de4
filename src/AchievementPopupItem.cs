/*
 * Shows one row of the achievement list for the entry at item_ID in AchievementData.Table.
 * ItemInit stores the index and draws the row, and UpdateState can be called again to redraw it
 * after that entry's data changes. Below max level the row shows the current target, a progress
 * bar, the reward amount and a reward button that is enabled only once the target is reached; at
 * max level it shows a completed state instead. A star per level is lit up to the user's level,
 * and GetReward passes the stored index to the AchievementPopup in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopupItem : MonoBehaviour
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private GameObject gagueObject;
    [SerializeField]
    private RectTransform gagueInfo;
    [SerializeField]
    private Text gagueText;
    [SerializeField]
    private Transform starList;
    [SerializeField]
    private Sprite starOn;
    [SerializeField]
    private Sprite starOff;

    [SerializeField]
    private GameObject rewardButton;
    [SerializeField]
    private Sprite rewardButtonOnImage;
    [SerializeField]
    private Sprite rewardButtonOffImage;
    [SerializeField]
    private Text rewardText;
    [SerializeField]
    private GameObject completeText;

    /// <summary>
    /// Stays -1 until ItemInit runs; UpdateState and GetReward index the table with it, so neither
    /// may run before ItemInit.
    /// </summary>
    int item_ID = -1;

    public void ItemInit(int id)
    {
        item_ID = id;
        UpdateState();
    }

    public void UpdateState()
    {
        if (AchievementData.Table[item_ID].IsMaxLevel == false)
        {
            title.text = string.Format(AchievementData.Table[item_ID].AchEx, AchievementData.Table[item_ID].AchCount[AchievementData.Table[item_ID].UserLevel]);
            // Bar width scales to 280 units at the target, e.g. NowCount 3 of target 10 gives 84;
            // nothing clamps it, so a count above the target draws a bar wider than 280.
            gagueInfo.sizeDelta = new Vector2(280f * (AchievementData.Table[item_ID].NowCount / (float)AchievementData.Table[item_ID].AchCount[AchievementData.Table[item_ID].UserLevel]), gagueInfo.sizeDelta.y);
            gagueText.text = string.Format("{0}/{1}", AchievementData.Table[item_ID].NowCount, AchievementData.Table[item_ID].AchCount[AchievementData.Table[item_ID].UserLevel]);
            completeText.SetActive(false);
            rewardButton.SetActive(true);
            gagueObject.SetActive(true);
            rewardText.text = AchievementData.Table[item_ID].AchReward[AchievementData.Table[item_ID].UserLevel].ToString();
            // The reward button is enabled and shows the "on" sprite only when the count has
            // reached the target for the current level.
            if (AchievementData.Table[item_ID].NowCount >= AchievementData.Table[item_ID].AchCount[AchievementData.Table[item_ID].UserLevel])
            {
                rewardButton.GetComponent<Image>().sprite = rewardButtonOnImage;
                rewardButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                rewardButton.GetComponent<Image>().sprite = rewardButtonOffImage;
                rewardButton.GetComponent<Button>().interactable = false;
            }
        }
        else
        {
            // At max level the title is formatted with the last target, index MaxLevel - 1, rather
            // than indexing AchCount by UserLevel.
            title.text = string.Format(AchievementData.Table[item_ID].AchEx, AchievementData.Table[item_ID].AchCount[AchievementData.Table[item_ID].MaxLevel - 1]);
            completeText.SetActive(true);
            rewardButton.SetActive(false);
            gagueObject.SetActive(false);
        }

        for (int i = 0; i < starList.childCount; i++)
        {
            // Stars at or past MaxLevel are hidden and stars below UserLevel are lit; e.g.
            // MaxLevel 3 and UserLevel 1 gives one lit star, two unlit and the rest hidden.
            starList.GetChild(i).gameObject.SetActive(i < AchievementData.Table[item_ID].MaxLevel);

            if (i < AchievementData.Table[item_ID].UserLevel)
                starList.GetChild(i).GetComponent<Image>().sprite = starOn;
            else
                starList.GetChild(i).GetComponent<Image>().sprite = starOff;
        }
    }

    public void GetReward()
    {
        // The AchievementPopup is looked up in the scene on every click rather than stored.
        FindObjectOfType<AchievementPopup>().GetRewardButton(item_ID);
    }

    public Vector2 GetBtnPos()
    {
        // Returns the button's world position, not its local position.
        return rewardButton.transform.position;
    }
}
