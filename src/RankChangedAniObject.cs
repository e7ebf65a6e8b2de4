/*
 * Fills two rank entries for the selected episode, each with its rank bonus: the player's own, and
 * the LowUserData user one rank below. It then plays a legacy Animation with a sound. OnClose,
 * wired from the animation, stops coroutines and runs the callback given to PlayAnimation once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RankChanged Animation Play와 Prize Ani 이펙트.
/// </summary>
public class RankChangedAniObject : MonoBehaviour {
    /// <summary>
    /// 제일 상위 유저
    /// </summary>
    [SerializeField] private RankPopupItem topUserInfoItem = null;

    /// <summary>
    /// 본인 정보
    /// </summary>
    [SerializeField] private RankPopupItem myInfoItem = null;

    // rankAni
    [SerializeField] private Animation animation = null;
    [SerializeField] private Button closeBtn = null;

    private System.Action endCallback = null;

    /// <summary>
    /// 데이터 초기화. UI세팅.
    /// </summary>
    public void InitializeData() {
        // Shows the LowUserData user at the player's rank plus one. A player at rank 4 sees that
        // user at rank 5, with GetRankBonus for rank 5 over G.WorldAccumRankUsersCount.
        topUserInfoItem.SetItemInfo(G.PlayerDataInfo.MyAccumRanks[G.PlayerDataInfo.SelectedEpisodeIndex] + 1,
            -1, G.LowUserData.ProfileUrl, G.LowUserData.Name, G.LowUserData.Records[G.PlayerDataInfo.SelectedEpisodeIndex])
            .SetRewardMode(true).SetRewardValue(
                RankingBonus.GetRankBonus(G.PlayerDataInfo.MyAccumRanks[G.PlayerDataInfo.SelectedEpisodeIndex] + 1, G.WorldAccumRankUsersCount));

        // Falls back to LoginId when the player has no name.
        myInfoItem.SetItemInfo(G.PlayerDataInfo.MyAccumRanks[G.PlayerDataInfo.SelectedEpisodeIndex],
            -1, G.PlayerDataInfo.ProfileUrl_Small, (string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name),
            G.PlayerDataInfo.AccumRecords[G.PlayerDataInfo.SelectedEpisodeIndex])
            .SetRewardMode(true).SetRewardValue(
                RankingBonus.GetRankBonus(G.PlayerDataInfo.MyAccumRanks[G.PlayerDataInfo.SelectedEpisodeIndex], G.WorldAccumRankUsersCount));

        // Drops any callback from an earlier run, and stops the animation so it waits for
        // PlayAnimation.
        endCallback = null;

        animation.Stop();
    }

    /// <summary>
    /// 애니메이션 돌림
    /// </summary>
    /// <param name="endCallbackFunc"></param>
    public void PlayAnimation(Action endCallbackFunc) {
        endCallback = endCallbackFunc;

        StartCoroutine(PlayAnimationCoroutine());
    }

    /// <summary>
    /// PlayAnimation Coroutine
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayAnimationCoroutine() {
        animation.Play();
        SoundManager.PlayEffectSound(SoundList.Sound_Effect_Upper, false);
        yield break;
    }

    /// <summary>
    /// OnClose :: OnClick은 애니메이션에서.
    /// </summary>
    public void OnClose() {
        //이것 중지.
        StopAllCoroutines();

        if (endCallback != null) {
            endCallback();
            // Cleared after the call, so a repeated close does not run it twice.
            endCallback = null;
        }
    }
}
