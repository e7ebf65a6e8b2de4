/*
 * Builds the player profile popup. It shows either the Facebook picture and name or a guest state,
 * plus the level and experience gauge, one UserInfoItem page per episode, and the total play and
 * quest-clear counts. InitUserPopup runs these four parts in order, and LoginFB re-runs only the
 * profile part after a successful Facebook login. The name and picture URL are cached in
 * G.PlayerDataInfo, so a Graph API call is made only while either one is still empty.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class UserInfoPopup : PopupBase
{
    //======================================
    //Fields
    //======================================

    [SerializeField]
    private GameObject fbLoginButton;
    [SerializeField]
    private Image profilePicture;
    [SerializeField]
    private Sprite guestProfileImg;
    [SerializeField]
    private Text profileName;

    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Image expGagueInfo;
    [SerializeField]
    private Text expPerText;

    [SerializeField]
    private Transform infoListContent;
    [SerializeField]
    private GameObject infoListItem;

    [SerializeField]
    private Text totalGameCount;
    [SerializeField]
    private Text questClearCount;



    //======================================
    //Methods
    //======================================

    public void InitUserPopup()
    {
        this.SetPlayerFBinfo();
        this.SetPlayerLevelInfo();
        this.CreateItems();
        this.SetCountInfo();
    }

    private void SetPlayerFBinfo()
    {
        if (G.Auth.IsLogined(AuthType.Facebook))
        {
            // If either cached value is missing, a single request asks for both the name and the
            // large picture.
            if (string.IsNullOrEmpty(G.PlayerDataInfo.ProfileUrl_Large) || string.IsNullOrEmpty(G.PlayerDataInfo.Name))
            {
                NetReply r = new NetReply();
                FBManager.CallFacebookApi(r, "me?fields=name,picture.type(large)", result =>
                {
                    if (result.Cancelled)
                    {
                        Debug.LogWarning("InitUserPopup CallFacebookAPI Cancelled");
                    }
                    else if (!string.IsNullOrEmpty(result.Error))
                    {
                        Debug.LogError("InitUserPopup CallFacebookAPI Error : " + result.Error);
                    }
                    Debug.Log(result.RawResult);
                    var profile = SimpleJSON.JSON.Parse(result.RawResult);
                    //img url
                    //원본 이미지
                    if (string.IsNullOrEmpty(G.PlayerDataInfo.ProfileUrl_Large))
                    {
                        // Only an empty cached URL takes the response's value, and the name below
                        // is handled the same way, so values already cached are kept.
                        G.PlayerDataInfo.ProfileUrl_Large = profile["picture"]["data"]["url"].Value;
                    }
                    StartCoroutine(LoadingPicture(G.PlayerDataInfo.ProfileUrl_Large));
                    //이름
                    if (string.IsNullOrEmpty(G.PlayerDataInfo.Name))
                    {
                        G.PlayerDataInfo.Name = profile["name"].Value;
                    }
                    this.profileName.text = G.PlayerDataInfo.Name;

                    this.fbLoginButton.SetActive(false);
                    profileName.GetComponent<Text>().enabled = true;
                });

            }
            else
            {
                StartCoroutine(LoadingPicture(G.PlayerDataInfo.ProfileUrl_Large));
                this.profileName.text = G.PlayerDataInfo.Name;

                this.fbLoginButton.SetActive(false);
                profileName.GetComponent<Text>().enabled = true;
            }
        }
        else
        {
            // When logged out, the guest sprite replaces the picture and the login button takes
            // the name's place.
            profilePicture.sprite = guestProfileImg;
            this.fbLoginButton.SetActive(true);
            profileName.GetComponent<Text>().enabled = false;
        }
    }

    private IEnumerator LoadingPicture(string imgURI)
    {
        Debug.Log("downloading... :: " + imgURI);
        WWW downloader = new WWW(imgURI);
        yield return downloader;

        // A download error leaves the texture null, and the current sprite stays in place.
        Texture2D texture = downloader.error == null ? downloader.texture : null;
        if (texture == null)
        {
            Debug.LogError(gameObject.name + " : LoadingPicture WWW ERROR :: " + downloader.error);
            yield break;
        }

        // The sprite covers the whole texture, with its pivot at the center.
        this.profilePicture.sprite = Sprite.Create(
            texture,
            new Rect(0, 0, texture.width, texture.height),
            new Vector2(0.5f, 0.5f));
    }

    private void SetPlayerLevelInfo()
    {
        this.levelText.text = G.PlayerDataInfo.Level.ToString();
        // Forces the size fitters and layout group to update now, so the parent resizes around the
        // new level text in this same frame.
        this.levelText.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        this.levelText.transform.parent.GetComponent<HorizontalLayoutGroup>().CalculateLayoutInputHorizontal();
        this.levelText.transform.parent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // A result of -1 from NonCumulativeExp for the next level marks the maximum level, which
        // shows a full gauge.
        if (LevelCalculator.NonCumulativeExp(G.PlayerDataInfo.Level + 1) == -1)
        {
            this.expGagueInfo.fillAmount = 1f;
        }
        else
        {
            // Progress through the current level's span: with cumulative 300 at level 3, exp 350
            // and 200 needed for level 4, per is 0.25 and the text reads "25%".
            float per = (float)(G.PlayerDataInfo.Exp - LevelCalculator.CumulativeExp(G.PlayerDataInfo.Level))
            / (float)LevelCalculator.NonCumulativeExp(G.PlayerDataInfo.Level + 1);

            this.expGagueInfo.fillAmount = per;

            // The cast truncates, so 0.999 shows "99%".
            this.expPerText.text = ((int)(per * 100)) + "%";
        }

    }

    private void CreateItems()
    {
        int i=0;
        for (; i<GameRule.Data.EpisodeCount;++i)
        {
            UserInfoItem newItem = GetUserInfoItem(i);
            // Pages take 1-based episode numbers; the first page hides its left arrow and the last
            // page hides its right arrow.
            newItem.InitInfoItem(i + 1);
            newItem.SetLeftArrow(i > 0);
            newItem.SetRightArrow(i < GameRule.Data.EpisodeCount - 1);
        }

        // Pages left over from a longer list are hidden rather than destroyed.
        if (infoListContent.childCount > i)
        {
            for (; i < infoListContent.childCount; ++i)
            {
                this.infoListContent.GetChild(i).gameObject.SetActive(false);
            }
        }

        // GetUserInfoItem activates each clone explicitly, so the template can be turned off here
        // without affecting the pages.
        if (this.infoListItem.activeSelf)
            this.infoListItem.SetActive(false);
    }

    private UserInfoItem GetUserInfoItem(int idx)
    {
        if (idx < infoListContent.childCount)
        {
            infoListContent.GetChild(idx).gameObject.SetActive(true);
            return infoListContent.GetChild(idx).GetComponent<UserInfoItem>();
        }
        else
        {
            GameObject newObj = Instantiate(infoListItem, infoListContent);
            newObj.SetActive(true);
            newObj.transform.localScale = Vector3.one;
            newObj.transform.SetAsLastSibling();
            return newObj.gameObject.GetComponent<UserInfoItem>();
        }
    }

    public void OnArrowOrder(bool isGoLeft)
    {
        // Paging is handed to the ScrollSnapRect on the parent of the list content.
        ScrollSnapRect scSnap = infoListContent.parent.GetComponent<ScrollSnapRect>();
        if (isGoLeft)
        {
            scSnap.PreviousScreen();
        }
        else
        {
            scSnap.NextScreen();
        }
    }

    private void SetCountInfo()
    {
        // Total games is the sum of play counts over all episodes.
        totalGameCount.text = G.PlayerDataInfo.PlayLogs.TotalRecordCounts.Sum().ToString();
        questClearCount.text = QuestManager.AllQuestClearCount().ToString();
    }

    public void LoginFB()
    {
        G.Auth.StartSocialAuthWithPopup(AuthType.Facebook, res =>
        {
            // Any other result leaves the guest state as it is.
            if(res == AuthResult.Success)
            {
                this.SetPlayerFBinfo();
            }
        });
    }
}
