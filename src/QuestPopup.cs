/*
 * Shows the equipped character's current quest and lets the player claim its reward.
 * InitQuestPopup shows the native ad view if one is assigned, reloads the quest info and calls
 * SetQuestData. SetQuestData switches the quest widgets on QuestManager.IsQuestExist and fills in
 * the title, character image, description, optional gauge and reward buttons. GetReward works out
 * the reward, which treasure 20 may double, and sends it to the server. When the send completes,
 * it redraws the quest and adds one to the complete-quest achievement, whose callback plays the
 * jewel animation.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestPopup : PopupBase
{
    [SerializeField]
    private Text questNumber;
    [SerializeField]
    private Text explain;
    [SerializeField]
    private Image charImage;

    [SerializeField]
    private GameObject gagueObject;
    [SerializeField]
    private Image gagueInfo;
    [SerializeField]
    private Text gagueText;

    [SerializeField]
    private Text rewardText;
    [SerializeField]
    private GameObject completeObject;
    [SerializeField]
    private GameObject getRewardButton_On;
    [SerializeField]
    private GameObject getRewardButton_Off;

    [SerializeField]
    private GameObject noQuestText;

    [SerializeField]
    private List<GameObject> questUIList;

    [SerializeField]
    private AddResAnimationObject jewelAddResObj;

    [SerializeField]
    private NativeAdsView nativeAdsView;

    public void InitQuestPopup()
    {
        // The ad view is optional. When it is assigned, it is asked for AdMob or Facebook ads with
        // a label string, and OnClose hides it again.
        if (this.nativeAdsView != null)
            this.nativeAdsView.Show(new NativeAdsType[]{ NativeAdsType.Admob, NativeAdsType.Facebook }, "퀘스트팝업");

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        QuestManager.LoadCurrentQuestInfo(false);
        SetQuestData();
    }

    public override void OnClose()
    {
        if (this.nativeAdsView != null)
            this.nativeAdsView.Hide();

        base.OnClose();
    }

    public void SetQuestData()
    {
        for(int i=0;i<questUIList.Count;i++)
        {
            // Each quest widget is shown only when a quest exists, and the no-quest text only when
            // there is none.
            questUIList[i].SetActive(QuestManager.IsQuestExist);
        }
        noQuestText.SetActive(!QuestManager.IsQuestExist);

        if (QuestManager.IsQuestExist)
        {
            // For level 3 of a character with 12 quests, the title ends in (03/12).
            questNumber.text = GameStringManager.GetString(GameStringEnum.str_Quest) + " - " + Character.Table[G.PlayerDataInfo.EquipedCharID].Name + " (" + QuestManager.QuestNowLevel.ToString("D2") + "/" + QuestManager.CharAllQuestCount + ")";
        }
        else
        {
            questNumber.text = GameStringManager.GetString(GameStringEnum.str_Quest) + " - " + Character.Table[G.PlayerDataInfo.EquipedCharID].Name;
        }

        this.SetCharImg();

        if (QuestManager.IsQuestExist)
        {
            explain.text = QuestManager.QuestExplainFormatted;

            // Only cumulative quests show the gauge, with a body height of 95; every other count
            // type uses 140.
            bool viewGuageBar = QuestManager.CurrentQuestCountType == QuestManager.QuestCountType.Cumulative;
            this.explain.GetComponent<RectTransform>().sizeDelta = new Vector2(this.explain.GetComponent<RectTransform>().sizeDelta.x, viewGuageBar ? 95 : 140);

            this.gagueObject.SetActive(viewGuageBar);
            if (viewGuageBar)
            {
                // The float cast keeps the fraction, so 3 of 10 fills 0.3 of the gauge.
                this.gagueInfo.fillAmount = (float)QuestManager.QuestNowCount / QuestManager.QuestCount;
                this.gagueText.text = QuestManager.QuestNowCount + " / " + QuestManager.QuestCount;
            }

            rewardText.text = QuestManager.QuestReward.ToString();
            completeObject.SetActive(QuestManager.IsQuestCleared);
            getRewardButton_On.SetActive(QuestManager.IsQuestCleared);
            getRewardButton_Off.SetActive(!QuestManager.IsQuestCleared);
        }
    }
    private void SetCharImg()
    {
        // The sprite comes from the "character" bundle and is looked up by the equipped
        // character's Filename. If it is not found, the error is logged and the previous image and
        // size stay.
        Sprite charSprite = AssetBundleManager.LoadSpriteFromAssetBundle("character", Character.Table[G.PlayerDataInfo.EquipedCharID].Filename);

        if (charSprite == null)
        {
            Debug.LogError("Character Load Error!!");
            return;
        }

        charImage.sprite = charSprite;
        charImage.GetComponent<RectTransform>().sizeDelta = G.RectResize(
            charImage.GetComponent<RectTransform>().sizeDelta, 
            new Vector2(
                charSprite.texture.width, 
                charSprite.texture.height
                )
            );
    }

    public void GetReward()
    {
        int reward = QuestManager.QuestReward;
        // With treasure 20 equipped, a roll from 0 to 99 that falls below its CurrentSkillValue
        // doubles the reward. For example, a skill value of 30 doubles on rolls 0 through 29,
        // which is a 30 percent chance.
        if (TreasureExtenstion.CheckTreasureEquiped(TreasureData.Table[20]))
        {
            int randValue = UnityEngine.Random.Range(0, 100);
            Debug.Log("rand : " + randValue + " / targ : " + TreasureData.Table[20].CurrentSkillValue +
                " / isSucc : " + (randValue < TreasureData.Table[20].CurrentSkillValue));

            if (randValue < TreasureData.Table[20].CurrentSkillValue)
                reward *= 2;
        }

        NetReply reply = new NetReply();
        // The callback captures reward, so both the server request and the animation use the value
        // after any doubling.
        reply.SendCompleteCallback = delegate (NetReply p)
        {
            SetQuestData();
            G.Net.StartCoroutine(AchievementData.AchivementAddValue(1, (int)Achievement.AchivementId.CompleteQuest, delegate (bool res) {
                // The animation amount is capped at 25: a reward of 40 plays 25, while a reward of
                // 10 plays 10, because 10 % 25 is 10.
                jewelAddResObj.StartAnimation(reward >= 25 ? 25 : reward % 25, 0.5f, 1.5f);
            }));
        };
        G.Net.StartCoroutine(G.Net.ProcessRewardQuest(reply, reward));
    }
}
