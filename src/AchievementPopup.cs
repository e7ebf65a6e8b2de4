/*
 * Builds one list entry per achievement the first time the popup opens, keyed by achievement Id,
 * and on later openings only refreshes the existing entries. A reward button on an entry calls
 * GetRewardButton. That method checks that the achievement is cleared, rolls a possible doubling
 * from an equipped treasure, and sends the claim through G.Net. On success it plays a jewel-flight
 * animation from that entry's button and refreshes the entry. The platform achievement buttons
 * sign in first when needed, then open the Google Play Games achievements screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 업적 팝업
/// 열릴때마다 Update해줌.
/// </summary>
public class AchievementPopup : PopupBase
{
    /// <summary>
    /// 업적 아이템 프리팹
    /// </summary>
    [SerializeField]
    private GameObject itemObject = null;

    /// <summary>
    /// 호스팅될 아이템 리스트.
    /// </summary>
    [SerializeField]
    private RectTransform itemListContent = null;

    /// <summary>
    /// Animates jewels flying from a claimed entry's button; PlaySendAni sets the start of its
    /// path.
    /// </summary>
    [SerializeField]
    private AddResAnimationObject jewelMoveAniObj = null;

    [SerializeField]
    private GameObject googleAchievementButton = null;

    [SerializeField]
    private GameObject gameCenterAchievementButton = null;

    /// <summary>
    /// 컨텐츠 아이템 저장용
    /// </summary>
    Dictionary<int, AchievementPopupItem> itemList = new Dictionary<int, AchievementPopupItem>();

    /// <summary>
    /// Only the Google button is left visible; the Game Center one is hidden from the start.
    /// </summary>
    private void Awake()
    {
        googleAchievementButton.SetActive(true);
        gameCenterAchievementButton.SetActive(false);
    }

    public virtual void Init()
    {
        InitAchievementPopup();
    }

    /// <summary>
    /// 스크롤 관성 켜기.
    /// </summary>
    public override void AfterScale()
    {
        base.AfterScale();

        // The ScrollRect sits on the content's parent, so the lookup goes one level up.
        itemListContent.parent.GetComponent<ScrollRect>().inertia = true;
    }

    /// <summary>
    /// 팝업 초기화.
    /// </summary>
    public void InitAchievementPopup()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        //이미 생성 했다면 다시 업데이트 하지 말자.
        if (itemList.Count <= 0)
        {
            // An empty dictionary means entries were never built; running LoadAchievementItems
            // again would Add the same Ids a second time and throw.
            LoadAchievementItems();
        }
        else
        {
            List<AchievementPopupItem> itemListSort = itemList.Values.ToList();

            for (int i = 0; i < itemListSort.Count; i++)
            {
                itemListSort[i].UpdateState();
            }
        }

        // Moves the scroll content back to its starting position, so each opening begins at the
        // same place in the list.
        itemListContent.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// 업적 팝업 로드
    /// </summary>
    public void LoadAchievementItems()
    {
        // The template is activated so each Instantiate copy comes out active; it is hidden again
        // at the end so only the copies show.
        if (!itemObject.activeSelf)
        {
            itemObject.SetActive(true);
        }

        List<AchievementData> achievementDataSort = AchievementData.Table.Values.ToList();

        // Orders entries by ascending Id, so list order follows Id rather than the table's
        // enumeration order.
        achievementDataSort.Sort((AchievementData a, AchievementData b) =>
        {
            if (a.Id < b.Id)
            {
                return -1;
            }

            if (a.Id > b.Id)
            {
                return 1;
            }

            return 0;
        });

        for (int i = 0; i < achievementDataSort.Count; i++)
        {
            // ACH_HERO_GOLD gets no entry, so it is also absent from itemList.
            if (achievementDataSort[i].Id == (int)ACHIEVEMENT.ACH_HERO_GOLD)
            {
                //m 돈 모으기는 빼고 나올것이다.
                continue;
            }

            GameObject obj = Instantiate(itemObject, itemListContent);
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<AchievementPopupItem>().ItemInit(achievementDataSort[i].Id);

            // Dictionary.Add throws if the same Id comes up twice.
            itemList.Add(achievementDataSort[i].Id, obj.GetComponent<AchievementPopupItem>());
        }

        itemObject.SetActive(false);
    }

    #region 버튼 이벤트
    public void GetRewardButton(int id)
    {
        StartCoroutine(ProcessGetReward(id));
    }

    private IEnumerator ProcessGetReward(int id)
    {
        AchievementData achievement = AchievementData.Table[id];

        // An achievement that is not cleared only logs an error; nothing is sent.
        if (!achievement.IsCleared(false))
        {
            Debug.LogError("ProcessRewardAchievement:: Is Not Cleard");
            yield break;
        }

        // 기본 보상
        int reward = achievement.AchReward[achievement.UserLevel];

        // 군주의 주얼 : 2 배
        if (TreasureData.Table[(int)TreasureList.ReadySwitchCard].CheckTreasureEquiped())
        {
            // The doubling chance is CurrentSkillValue percent: with a value of 30, rolls 0–29 out
            // of 0–99 succeed, so a reward of 50 becomes 100.
            int rand = UnityEngine.Random.Range(0, 100);
            Debug.Log("rand : " + rand + " / targ : " + TreasureData.Table[(int)TreasureList.ReadySwitchCard].CurrentSkillValue + " / isSucc : " + (rand < TreasureData.Table[(int)TreasureList.ReadySwitchCard].CurrentSkillValue));
            if (rand < TreasureData.Table[(int)TreasureList.ReadySwitchCard].CurrentSkillValue) //일단 절대값
            {
                reward = reward * 2;
            }
        }

        NetReply reply = new NetReply();
        // The possibly doubled reward and the current UserLevel go to the server, and the
        // coroutine waits for the reply before going on.
        yield return StartCoroutine(G.Net.ProcessRewardAchievement(reply, id, achievement.UserLevel, reward));

        // When networking is skipped, the reply is not checked and the claim counts as successful.
        if (G.Net.IsSKipNetwork() || reply.NetData.Type == MSG_TYPE.VALUE_SET)
        {
            // 보상성공했으면.

            PlaySendAni(reward, itemList[id].GetBtnPos());
            itemList[id].UpdateState();

            // 업적 완료.
            StartCoroutine(AchievementData.AchivementSetValue((int)Net_ST.I.INVEN_GEM, (int)ACHIEVEMENT.ACH_HERO_EMPERORGEM, null));
        }
    }

    /// <summary>
    /// 애니메이션 실행시키는거.
    /// </summary>
    public void PlaySendAni(int jewelCount, Vector2 pos)
    {
        jewelMoveAniObj.SetDotPath(0, Camera.main.ViewportToWorldPoint(
            G.ActivePopupManager.GetComponent<Camera>().WorldToViewportPoint(pos)));

        // Caps the animated jewel count at 20: a reward of 35 animates 20 jewels, and a reward of
        // 7 animates 7.
        jewelMoveAniObj.StartAnimation(jewelCount >= 20 ? 20 : jewelCount % 20, 1.0f, 1.0f, false);
    }

    public void OnGoogleAchievementButtonClick()
    {
        if (G.Auth.IsLogined(AuthType.Google) == false)
        {
            // The callback ignores the sign-in result and opens the achievements screen either
            // way.
            G.Auth.StartSocialAuthWithPopup(AuthType.Google, result =>
            {
                ShowAchievementsUi();
            }, null);
        }
        else
        {
            ShowAchievementsUi();
        }
    }

    public void OnGameCenterAchievementButtonClick()
    {
        if (G.Auth.IsLogined(AuthType.GameCenter) == false)
        {
            // Signs in through GameCenter auth when needed, then calls the same
            // ShowAchievementsUi.
            G.Auth.StartSocialAuthWithPopup(AuthType.GameCenter, result =>
            {
                ShowAchievementsUi();
            }, null);
        }
        else
        {
            ShowAchievementsUi();
        }
    }

    private void ShowAchievementsUi()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
    }
    
    #endregion
}
