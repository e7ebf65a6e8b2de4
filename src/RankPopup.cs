/*
 * Fills a ranking popup for the selected episode with one of three lists: accumulated world scores
 * with rewards (tab 0), world best records (tab 1) and Facebook friends' best records (tab 2).
 * SetTabIndex marks the chosen tab, stops any running load coroutine and starts the matching
 * loader. Each loader requests data through G.Net, reads the results from G, writes rows through
 * GetItem and hides leftover rows with DisableItems. Rows are children of content that are reused
 * across tabs and cloned from itemObject on demand, while myInfo holds the local player's own
 * entry. Update redraws the reset countdown on tab 0 every frame and hides the invite button after
 * SetInviteButtonDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json;
using SA.Common.Models;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class RankPopup : PopupBase
{
    [SerializeField] private Text title;
    [SerializeField] private GameObject itemObject;
    [SerializeField] private Transform content;
    /// <summary>
    /// Separate row for the local player, outside content; every loader fills it independently of
    /// the list rows.
    /// </summary>
    [SerializeField] private RankPopupItem myInfo;
    /// <summary>
    /// On each tab transform, the second child (GetChild(1)) is shown when the tab is unselected
    /// and hidden when it is selected, so each tab needs at least two children.
    /// </summary>
    [SerializeField] private Transform[] tabItems;
    [SerializeField] private GameObject fbLoginObj;
    [SerializeField] private GameObject fbInvitebj;
    [SerializeField] private Text rankingResetText;
    [SerializeField] private GameObject googleLeaderboardButton;
    [SerializeField] private GameObject gameCenterLeaderboardButton;

    System.Action callbackCloseFunc;

    private StringBuilder timeStrBuilder = new StringBuilder();

    /// <summary>
    /// -1 means no tab is loaded yet. SetTabIndex skips reloading when it is asked for the current
    /// index, so this value is what forces the first load.
    /// </summary>
    private int currentTabIndex = -1;

    /// <summary>
    /// Handle of the running loader, kept so that a tab switch can stop it.
    /// </summary>
    private Coroutine loadCoroutine;

    /// <summary>
    /// Cleared by SetInviteButtonDisable and set back to true by InitRankPopup. While it is false,
    /// Update hides the invite object and the friend loader does not show it.
    /// </summary>
    private bool inviteBtnSetting = true;

    private void Awake()
    {
        googleLeaderboardButton.SetActive(true);
        gameCenterLeaderboardButton.SetActive(false);
    }

    public RankPopup InitRankPopup(int tabIdx, System.Action callbackClose = null)
    {
        callbackCloseFunc = callbackClose;
        // The title looks up EpisodeData.Table at SelectedEpisodeIndex + 1, whereas the
        // per-episode arrays on G are indexed with SelectedEpisodeIndex directly.
        title.text = EpisodeData.Table[G.PlayerDataInfo.SelectedEpisodeIndex + 1].Name;
        // Both the template that GetItem clones and the player's own row start out with
        // placeholder dashes.
        itemObject.GetComponent<RankPopupItem>().ResetItemInfo();
        myInfo.ResetItemInfo();

        inviteBtnSetting = true;

        // Resetting to -1 makes SetTabIndex reload even when tabIdx equals the tab that was shown
        // the last time the popup was used.
        currentTabIndex = -1;
        SetTabIndex(tabIdx);

        return this;
    }

    private void Update()
    {
        // Checked every frame, so an invite button that the friend loader showed before
        // SetInviteButtonDisable was called still gets hidden on the next frame.
        if (inviteBtnSetting == false && fbInvitebj.activeSelf == true)
        {
            fbInvitebj.SetActive(inviteBtnSetting);
        }

        if (currentTabIndex == 0 && rankingResetText.gameObject.activeSelf == true)
        {
            // Setting Length to 0 empties the reused builder, so the per-frame text build does not
            // allocate a new builder.
            timeStrBuilder.Length = 0;
            // Example: with the reset 2 days, 3 hours and 5 minutes away, the text is the reset
            // label, " : ", the day string formatted with 2, then " 03:05".
            TimeSpan temp = G.RankingResetTime - DateTime.UtcNow;
            timeStrBuilder.Append(GameStringManager.GetString(GameStringEnum.str_Time_To_Reset_Ranking_Text));
            timeStrBuilder.Append(" : ");
            timeStrBuilder.Append(string.Format(GameStringManager.GetString(GameStringEnum.str_Day), temp.Days));
            timeStrBuilder.Append(" ");
            timeStrBuilder.Append(temp.Hours.ToString("D2"));
            timeStrBuilder.Append(":");
            timeStrBuilder.Append(temp.Minutes.ToString("D2"));
            rankingResetText.text = timeStrBuilder.ToString();
        }
    }

    public void SetInviteButtonDisable()
    {
        inviteBtnSetting = false;
    }

    /// <summary>
    /// Loads the top 100 accumulated-score entries. Each non-null entry i becomes rank i + 1, with
    /// -1 as the character id so no character image shows. The reward comes from
    /// RankingBonus.GetRankBonus for that rank and G.WorldAccumRankUsersCount. countVal also grows
    /// for null slots, so DisableItems starts after the whole array length.
    /// </summary>
    IEnumerator LoadRanking_SumScore()
    {
        fbLoginObj.SetActive(false);
        fbInvitebj.SetActive(false);

        int countVal = 0;

        {
            NetReply reply = new NetReply();
            // The reply only reports success; the entries themselves are read from
            // G.WorldAccumRankDatas afterwards.
            yield return StartCoroutine(G.Net.ProcessGetWorldAccumRecords(reply, G.PlayerDataInfo.SelectedEpisodeIndex, 100));

            if (reply.IsSuccess == true && G.WorldAccumRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex] != null)
            {
                for (int i = 0; i < G.WorldAccumRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex].Length; i++)
                {
                    if (G.WorldAccumRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i] != null)
                    {
                        GetItem(i).SetItemInfo(i + 1, -1, G.WorldAccumRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i].ProfileUrl, G.WorldAccumRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i].Name, G.WorldAccumRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i].Records[G.PlayerDataInfo.SelectedEpisodeIndex]).SetRewardMode(true).SetRewardValue(RankingBonus.GetRankBonus(i + 1, G.WorldAccumRankUsersCount));
                    }
                    countVal++;
                }
            }
        }
        // The player's row is filled whether or not the request succeeded, from the cached
        // accumulated rank and record. The reward column shows only when that record is above
        // zero.
        myInfo.SetItemInfo(G.PlayerDataInfo.MyAccumRanks[G.PlayerDataInfo.SelectedEpisodeIndex], -1, G.PlayerDataInfo.ProfileUrl_Small, string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name, G.PlayerDataInfo.AccumRecords[G.PlayerDataInfo.SelectedEpisodeIndex]).SetRewardMode(G.PlayerDataInfo.AccumRecords[G.PlayerDataInfo.SelectedEpisodeIndex] > 0).SetRewardValue(RankingBonus.GetRankBonus(G.PlayerDataInfo.MyAccumRanks[G.PlayerDataInfo.SelectedEpisodeIndex], G.WorldAccumRankUsersCount));

        // If the request fails, countVal stays 0 and every list row is hidden.
        DisableItems(countVal);

        NetReply lastUpdateTimeReply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessGetRankResetTime(lastUpdateTimeReply));
    }

    /// <summary>
    /// Same flow as the accumulated tab, but against G.WorldRankDatas. Rows show the character from
    /// each entry's RecordInfos for this episode and never the reward column. The player's row uses
    /// the cached world rank and the best record from PlayLogs.
    /// </summary>
    IEnumerator LoadRanking_World()
    {
        fbLoginObj.SetActive(false);
        fbInvitebj.SetActive(false);

        int countVal = 0;

        {
            NetReply reply = new NetReply();
            yield return StartCoroutine(G.Net.ProcessGetWorldRecords(reply, G.PlayerDataInfo.SelectedEpisodeIndex, 100));

            if (reply.IsSuccess == true && G.WorldRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex] != null)
            {
                for (int i = 0; i < G.WorldRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex].Length; i++)
                {
                    if (G.WorldRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i] != null)
                    {
                        GetItem(i).SetItemInfo(i + 1, G.WorldRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i].RecordInfos[G.PlayerDataInfo.SelectedEpisodeIndex].CharacterId, G.WorldRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i].ProfileUrl, G.WorldRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i].Name, G.WorldRankDatas[G.PlayerDataInfo.SelectedEpisodeIndex][i].Records[G.PlayerDataInfo.SelectedEpisodeIndex]).SetRewardMode(false);
                    }
                    countVal++;
                }
            }
        }

        myInfo.SetItemInfo(G.PlayerDataInfo.MyRanks[G.PlayerDataInfo.SelectedEpisodeIndex], G.PlayerDataInfo.BestRecordInfos[G.PlayerDataInfo.SelectedEpisodeIndex].CharacterId, G.PlayerDataInfo.ProfileUrl_Small, string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name, G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex]).SetRewardMode(false);

        DisableItems(countVal);
    }

    /// <summary>
    /// Needs a Facebook login. Without one, only the login prompt and the player's own row at rank
    /// 1 are shown, and every list row is hidden.
    /// </summary>
    IEnumerator LoadRanking_Friend()
    {
        int countVal = 0;

        if (G.Auth.IsLogined(AuthType.Facebook))
        {
            fbLoginObj.SetActive(false);

            if (inviteBtnSetting == true)
                fbInvitebj.SetActive(true);

            NetReply reply = new NetReply();
            yield return StartCoroutine(G.Net.ProcessGetFriendRecords(reply, G.PlayerDataInfo.SelectedEpisodeIndex));
            // A failed request ends the coroutine here, so the row updates and DisableItems below
            // are skipped.
            if (reply.IsSuccess == false)
            {
                yield break;
            }
            // Friends with no record above zero for this episode are dropped from the list.
            List<RankData> rankListData = G.GetFriendRanksByEpisode(G.PlayerDataInfo.SelectedEpisodeIndex).Where(x => { return x.Records[G.PlayerDataInfo.SelectedEpisodeIndex] > 0; }).ToList();

            // The player's index is the number of entries in G.FriendRankDatas with a higher
            // record for this episode, so on a tie the player comes first. Example: friend records
            // 900, 500 and 0 with a player best of 500 give rankVal 1, and the player shows as
            // rank 2.
            int rankVal = G.FriendRankDatas.Select(p => p.Records[G.PlayerDataInfo.SelectedEpisodeIndex]).Count(x => x > G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex]);

            // The player's entry is built from local profile and best-record data, so the loop
            // below can treat it like any friend entry.
            rankListData.Insert(rankVal, new RankData
            {
                Name = string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name,
                ProfileUrl = G.PlayerDataInfo.ProfileUrl_Small,
                Records = G.PlayerDataInfo.PlayLogs.BestRecords,
                RecordInfos = G.PlayerDataInfo.BestRecordInfos
            });

            for (int i = 0; i < rankListData.Count; i++)
            {
                GetItem(i).SetItemInfo(i + 1, rankListData[i].RecordInfos[G.PlayerDataInfo.SelectedEpisodeIndex].CharacterId, rankListData[i].ProfileUrl, rankListData[i].Name, rankListData[i].Records[G.PlayerDataInfo.SelectedEpisodeIndex]).SetRewardMode(false);
                countVal++;
            }

            // rankVal + 1 matches the one-based rank numbers used for the list rows.
            myInfo.SetItemInfo(rankVal + 1, G.PlayerDataInfo.BestRecordInfos[G.PlayerDataInfo.SelectedEpisodeIndex].CharacterId, G.PlayerDataInfo.ProfileUrl_Small, string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name, G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex]).SetRewardMode(false);
        }
        else
        {
            fbLoginObj.SetActive(true);
            fbInvitebj.SetActive(false);
            // When logged out, the player's row shows rank 1 and the login id rather than the
            // profile name.
            myInfo.SetItemInfo(1, G.PlayerDataInfo.BestRecordInfos[G.PlayerDataInfo.SelectedEpisodeIndex].CharacterId, G.PlayerDataInfo.ProfileUrl_Small, G.PlayerDataInfo.LoginId, G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex]).SetRewardMode(false);
        }

        // On the logged-out path countVal is 0, which hides every list row.
        DisableItems(countVal);
    }

    /// <summary>
    /// Returns the row at child index i and reactivates it if it was hidden, or clones itemObject
    /// under content when there are not that many children. A clone is appended as the last child,
    /// reset to placeholders and kept for later loads.
    /// </summary>
    private RankPopupItem GetItem(int i)
    {
        if (content.childCount > i)
        {
            var t = content.GetChild(i);
            t.gameObject.SetActive(true);
            return t.GetComponent<RankPopupItem>();
        }
        else
        {
            var go = Instantiate(itemObject, content);
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            go.transform.SetAsLastSibling();
            return go.GetComponent<RankPopupItem>().ResetItemInfo();
        }
    }

    /// <summary>
    /// Hides every child from startIdx onward and leaves earlier rows as the loader set them.
    /// Loaders pass the number of rows they wrote, so a shorter list does not show rows left over
    /// from a longer one.
    /// </summary>
    private void DisableItems(int startIdx = 0)
    {
        for (int i = startIdx; i < content.childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tab visuals are updated on every call, but the list reloads only when idx differs from
    /// currentTabIndex. An idx other than 0, 1 or 2 still stops the running load and hides the
    /// reset text, but starts no loader.
    /// </summary>
    public void SetTabIndex(int idx)
    {
        for (int i = 0; i < tabItems.Length; i++)
        {
            tabItems[i].GetChild(1).gameObject.SetActive(!(i == idx));
        }

        if (currentTabIndex == idx)
        {
            return;
        }
        currentTabIndex = idx;


        // The countdown exists only on the accumulated tab. Update also checks that this text is
        // active before redrawing it.
        rankingResetText.gameObject.SetActive(idx == 0);

        if (loadCoroutine != null)
            StopCoroutine(loadCoroutine);

        switch (idx)
        {
            case 0:
                {
                    // The earlier load coroutine is stopped above, so a slower reply from a
                    // previous tab does not write into the shared rows.
                    loadCoroutine = StartCoroutine(LoadRanking_SumScore());
                }
                break;
            case 1:
                {
                    loadCoroutine = StartCoroutine(LoadRanking_World());
                }
                break;
            case 2:
                {
                    loadCoroutine = StartCoroutine(LoadRanking_Friend());
                }
                break;
        }
    }

    public void OnGoogleLeaderboardButtonClick()
    {
        // When the player is not signed in to Google, sign-in starts through a popup and the
        // leaderboard opens in the callback, whatever the result value is.
        if (G.Auth.IsLogined(AuthType.Google) == false)
        {
            // 팝업창 생성하며 로그인 시도
            G.Auth.StartSocialAuthWithPopup(AuthType.Google, (result) =>
            {
                ShowLeaderboardUi();
            });
        }
        else
        {
            ShowLeaderboardUi();
        }
    }

    public void OnGameCenterLeaderboardButtonClick()
    {
        // Same sequence as the Google handler, but with Game Center sign-in; both paths end in
        // ShowLeaderboardUi.
        if (G.Auth.IsLogined(AuthType.GameCenter) == false)
        {
            // 팝업창 생성하며 로그인 시도
            G.Auth.StartSocialAuthWithPopup(AuthType.GameCenter, (result) =>
            {
                ShowLeaderboardUi();
            });
        }
        else
        {
            ShowLeaderboardUi();
        }
    }

    void ShowLeaderboardUi()
    {
        // Opens the Google Play Games leaderboard screen for the id in
        // GameRule.Data.ScoreLeaderboardIdGoogle.
        PlayGamesPlatform.Instance.ShowLeaderboardUI(GameRule.Data.ScoreLeaderboardIdGoogle);
    }

    void OnLeadrboardInfoLoaded(GK_LeaderboardResult gkLeaderboardResult)
    {
        // The handler unsubscribes on its first call, so each subscription handles a single result
        // before its fields are logged.
        GameCenterManager.OnLeadrboardInfoLoaded -= OnLeadrboardInfoLoaded;
        Debug.Log("OnLeadrboardInfoLoaded: " + gkLeaderboardResult.IsSucceeded);
        Debug.Log("OnLeadrboardInfoLoaded: Error: " + gkLeaderboardResult.Error);
        Debug.Log("OnLeadrboardInfoLoaded: Id: " + gkLeaderboardResult.Leaderboard.Id);
        Debug.Log("OnLeadrboardInfoLoaded: SocsialCollection.AllTimeScores.Count: " + gkLeaderboardResult.Leaderboard.SocsialCollection.AllTimeScores.Count);
        Debug.Log("OnLeadrboardInfoLoaded: SocsialCollection.TodayScores.Count: " + gkLeaderboardResult.Leaderboard.SocsialCollection.TodayScores.Count);
    }

    public void LoginToFB()
    {
        G.Auth.StartSocialAuthWithPopup(AuthType.Facebook, (res) =>
        {
            // Only AuthResult.Success reloads the friend list; any other result leaves the login
            // prompt in place.
            if (res == AuthResult.Success)
                StartCoroutine(LoadRanking_Friend());
        });
    }

    public void OnInviteButtonClicked()
    {
        StartCoroutine(ProcessInvite());
    }

    /// <summary>
    /// Opens the invite popup and finishes at once; it runs as a coroutine but never waits.
    /// </summary>
    IEnumerator ProcessInvite()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_FriendInvite).GetComponent<FriendInvitePopup>().InitInvitePopup();
        yield break;
    }

    public override void OnClose()
    {
        base.OnClose();
        // The close callback runs at most once per InitRankPopup, because it is cleared after it
        // is called.
        if (callbackCloseFunc != null)
        {
            callbackCloseFunc();
            callbackCloseFunc = null;
        }
    }
}
