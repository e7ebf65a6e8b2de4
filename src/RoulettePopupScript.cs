/*
 * Runs a gold-multiplier roulette shown after a game. A rewarded video must finish before the
 * spin. The spin resets the jackpot value on the server, picks a segment by weighted roll from
 * Roulette.json, rotates the wheel to it, and reports the multiplier to the end screen. The close
 * and reward buttons also act as state: the popup can close only before the spin or after the
 * result is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoulettePopupScript : PopupBase
{
    [SerializeField]
    private GameObject closeButton;
    [SerializeField]
    private Animator rouletteObject;
    [SerializeField]
    private RectTransform rouletteParent;

    /// <summary>
    /// Parsed once from Roulette.json and kept for later openings; each entry has a Probability and
    /// a Reward.
    /// </summary>
    SimpleJSON.JSONNode roulettePer;

    int randomVal = -1;

    [SerializeField]
    GameObject StartRouletteBtn;

    [SerializeField]
    GameObject GetRewardBtn;

    [SerializeField]
    GameObject rouletteRewardEffect;

    int saveNowGold = -1;
    [SerializeField]
    Text NowGold;
    [SerializeField]
    Text TargetGold;
    [SerializeField]
    Text ResultGold;

    public void InitRoulettePopup(int nowGold)
    {
        closeButton.SetActive(true);

        //회전 초기화
        rouletteParent.localRotation = Quaternion.Euler(0, 0, 0);
        rouletteObject.SetInteger("Status", 0);
        StartRouletteBtn.SetActive(true);
        rouletteRewardEffect.SetActive(false);
        GetRewardBtn.SetActive(false);

        TargetGold.text = "?";
        ResultGold.text = "?";

        if (roulettePer == null)
        {
            roulettePer = SimpleJSON.JSONNode.Parse(G.ResourceManager.LoadText("Roulette.json"));
        }

        SetNowGoldText(nowGold);
    }

    public void SetNowGoldText(int nowGold)
    {
        saveNowGold = nowGold;
        NowGold.text = nowGold.ToString();
    }

    public void TurnRouletteButton()
    {
        StartCoroutine(ShowAD());
    }

    IEnumerator ShowAD()
    {
        // The spin starts only when the video reports success; a failed or skipped video
        // re-enables the start button.
        yield return StartCoroutine(G.Ads.ProcessShowRewardBasedVideo((bool success, GoogleMobileAds.Api.Reward reward) =>
        {
            if (success)
            {
                StartRoulette();
                StartRouletteBtn.SetActive(false);

                // ACH_HERO_SHITIN is counted only after the ACH_HERO_SOIT update calls back.
                StartCoroutine(AchievementData.AchivementAddValue(1, (int)ACHIEVEMENT.ACH_HERO_SOIT, (bool res) =>
                {
                    G.Net.StartCoroutine(AchievementData.AchivementAddValue(1, (int)ACHIEVEMENT.ACH_HERO_SHITIN, null));
                }));
            }
            else
            {
                StartRouletteBtn.SetActive(true);
            }
        }, "룰렛", true));
    }

    void StartRoulette()
    {
        StartCoroutine(RouletteSpin());
        StartCoroutine(G.Net.ProcessSetJackpotValue(new NetReply(),0));
        // Hiding the close button here blocks closing until the reward button appears.
        closeButton.SetActive(false);
    }

    IEnumerator RouletteSpin()
    {
        int rand = Random.Range(0, 100);


        randomVal = 0;
        // Percentage roll: with Probabilities 30, 50 and 20, a roll of 45 skips the first entry
        // (45-30=15) and stops at index 1 because 15<50.
        while (randomVal < roulettePer.Count)
        {
            if (rand < roulettePer[randomVal]["Probability"].AsInt)
            {
                break;
            }
            else
            {
                rand -= roulettePer[randomVal]["Probability"].AsInt;
            }
            randomVal++;
        }

        rouletteObject.SetInteger("Status", 1);
        yield return new WaitForSeconds(2.5f);

        // Turns the wheel 60 degrees per segment index, so index 2 rests at 120 degrees.
        rouletteParent.localRotation = Quaternion.Euler(0, 0, 60 * randomVal);

        rouletteObject.SetInteger("Status", 2);
        yield return new WaitForSeconds(3.0f);
        SoundManager.PlayEffectSound(SoundList.Sound_Effect_Upper, false);
        GetRewardBtn.SetActive(true);

        EndRoulette();
        rouletteRewardEffect.SetActive(true);
    }

    public bool CheckCanClose()
    {
        // During the spin both buttons are hidden, so OnClose opens the quit popup instead of
        // closing.
        return closeButton.activeSelf || GetRewardBtn.activeSelf;
    }

    public override void OnClose()
    {
        if (CheckCanClose())
        {
            base.OnClose();
            if (rouletteRewardEffect.activeSelf)
            {
                rouletteRewardEffect.SetActive(false);
            }
        }
        else
        {
            G.ActivePopupManager.OpenAppQuitPopup();
        }

        
    }

    void EndRoulette()
    {
        FindObjectOfType<JackpotObjectScript>().SetJackpotGauge(G.PlayerDataInfo.JackpotValue, 100);
        FindObjectOfType<JackpotObjectScript>().SetStartRouletteButton(false);

        int reward = roulettePer[randomVal]["Reward"].AsInt;
        TargetGold.text  = reward.ToString();
        // Multiplies the saved gold by the segment's Reward: 150 gold with a reward of 3 shows
        // 450.
        ResultGold.text = (saveNowGold * reward).ToString();

        // The end screen receives the multiplier, not the product.
        FindObjectOfType<GameEndSceneScript>().Jackpot_SetGoldMore(reward);
    }
}
