/*
 * Keeps a top-of-screen player panel in sync with player data: profile picture, level, experience
 * gauge, heart count with refill timer, gold, jewels and a mail badge. Start fills everything
 * once, then Update re-reads each value every frame unless its AutoReload flag is off. The
 * counting methods turn a flag off while an animation runs and back on when it ends. The profile
 * picture is guarded by FBProfileImgLoad, which is set before an asynchronous load starts and
 * cleared on failure or logout so that a later frame retries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TopMenuScript : MonoBehaviour
{
    [SerializeField]
    private Image profileImage;
    [SerializeField]
    private Sprite guestProfile;
    [SerializeField]
    private Text LevelText;
    [SerializeField]
    private Image GagueInfo;
    [SerializeField]
    private Text ExpText;
    [SerializeField]
    private GameObject EggValueObject;
    [SerializeField]
    private GameObject GoldValueObject;
    [SerializeField]
    private GameObject JewelValueObject;
    [SerializeField]
    private GameObject MailNotice;

    /// <summary>
    /// True while a profile load is pending or has succeeded; false makes the next Update call
    /// LoadProfilePicture again, so a guest gets the guest sprite reapplied every frame.
    /// </summary>
    bool FBProfileImgLoad = false;
    /// <summary>
    /// Each flag lets Update overwrite the matching display every frame; clear it to keep a shown
    /// value, as the counting methods do during their animation.
    /// </summary>
    public bool AutoReloadEggValue = true;
    public bool AutoReloadGoldValue = true;
    public bool AutoReloadJewelValue = true;
    public bool AutoReloadLevelValue = true;


    // Use this for initialization
    void Start()
    {
        ReloadAllPlayerDataInfo();
    }

    // Update is called once per frame
    void Update()
    {
        if (AutoReloadEggValue)
        {
            LoadEggValue();
        }
        if (AutoReloadGoldValue)
        {
            SetGoldValue((int)G.PlayerDataInfo.Gold);
        }
        if (AutoReloadJewelValue)
        {
            SetJewelValue((int)G.PlayerDataInfo.Jewel);
        }
        if (AutoReloadLevelValue)
        {
            ReloadLevelExpDataInfo();
        }

        if (FBProfileImgLoad == false)
        {
            LoadProfilePicture();
        }
        else
        {
            // After a successful load, a Facebook logout clears the picture and the flag, so the
            // next frame falls back to the guest sprite.
            if (G.Auth.IsLogined(AuthType.Facebook) == false)
            {
                profileImage.sprite = null;
                FBProfileImgLoad = false;
            }
        }
    }

    public void ReloadAllPlayerDataInfo()
    {
        LoadProfilePicture();
        ReloadLevelExpDataInfo();
        ReloadDataInfo();
    }

    public void ReloadDataInfo()
    {
        LoadEggValue();
        SetGoldValue((int)G.PlayerDataInfo.Gold);
        SetJewelValue((int)G.PlayerDataInfo.Jewel);
    }

    public void ReloadLevelExpDataInfo()
    {
        SetLevel(G.PlayerDataInfo.Level);
        SetGague();
    }

    public void SetLevel(int val)
    {
        LevelText.text = val.ToString();
        // Recomputes the parent layout right away so the fitter resizes around the new level text
        // width.
        LevelText.transform.parent.GetComponent<HorizontalLayoutGroup>().CalculateLayoutInputHorizontal();
        LevelText.transform.parent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
    }

    public void LoadProfilePicture()
    {
        if (FBProfileImgLoad == true)
        {
            return;
        }
        // Set before the request so Update cannot start a second load while this one is still
        // pending.
        FBProfileImgLoad = true;

        if (G.Auth.IsLogined(AuthType.Facebook) == true)
        {
            // The small profile URL is cached in player data; the Graph API is asked only when it
            // is missing.
            if (string.IsNullOrEmpty(G.PlayerDataInfo.ProfileUrl_Small))
            {
                NetReply reply = new NetReply();
                FBManager.CallFacebookApi(reply, "me?fields=picture", (Facebook.Unity.IGraphResult result) =>
                {
                    if (result.Cancelled == true)
                    {
                        Debug.LogWarning("LoadProfilePicture CallFacebookAPI Cancelled");
                        FBProfileImgLoad = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(result.Error) == false)
                    {
                        Debug.LogError("LoadProfilePicture CallFacebookAPI Error : " + result.Error);
                        FBProfileImgLoad = false;
                        return;
                    }

                    Debug.Log(result.RawResult);
                    SimpleJSON.JSONNode JSONData = SimpleJSON.JSON.Parse(result.RawResult);
                    // Reads picture.data.url from the Graph response and caches it so later loads
                    // skip the API call.
                    G.PlayerDataInfo.ProfileUrl_Small = JSONData["picture"]["data"]["url"].Value;

                    StartCoroutine(LoadingPicture(G.PlayerDataInfo.ProfileUrl_Small));
                });
            }
            else
            {
                StartCoroutine(LoadingPicture(G.PlayerDataInfo.ProfileUrl_Small));
            }
        }
        else
        {
            profileImage.sprite = guestProfile;
            FBProfileImgLoad = false;
        }
    }

    IEnumerator LoadingPicture(string imgURI)
    {
        Debug.Log("downloading... :: " + imgURI);
        WWW downloader = new WWW(imgURI);
        yield return downloader;

        // A download error or a missing texture both count as failure and reset the flag, so
        // Update retries on the next frame.
        Texture2D texture = downloader.error == null ? downloader.texture : null;
        if (texture == null)
        {
            Debug.LogError(gameObject.name + " : LoadingPicture WWW ERROR :: " + downloader.error);
            FBProfileImgLoad = false;
            yield break;
        }
        // The sprite covers the whole texture with its pivot at the centre.
        profileImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        FBProfileImgLoad = true;
    }

    public void SetGague()
    {
        // A next-level requirement of -1, or exp beyond that requirement, shows a full gauge.
        // Example: CumulativeExp(Level) 100, NonCumulativeExp(Level + 1) 50, Exp 125 gives current
        // 25, fill 0.5 and 50%.
        if (LevelCalculator.NonCumulativeExp(G.PlayerDataInfo.Level + 1) != -1
            && G.PlayerDataInfo.Exp - LevelCalculator.CumulativeExp(G.PlayerDataInfo.Level) <= LevelCalculator.NonCumulativeExp(G.PlayerDataInfo.Level + 1))
        {
            int currentExp = G.PlayerDataInfo.Exp - LevelCalculator.CumulativeExp(G.PlayerDataInfo.Level);

            GagueInfo.fillAmount = (float)currentExp / (float)LevelCalculator.NonCumulativeExp(G.PlayerDataInfo.Level + 1);
            // The int cast truncates, so a ratio of 0.499 shows 49%.
            ExpText.text = (int)(((float)currentExp / (float)LevelCalculator.NonCumulativeExp(G.PlayerDataInfo.Level + 1)) * 100) + "%";
        }
        else
        {
            GagueInfo.fillAmount = 1.0f;
            ExpText.text = "100%";
        }
    }

    public void LoadEggValue()
    {
        if ((int)Net_ST.I.INVEN_HEART_MAX < (int)Net_ST.I.INVEN_HEART) //  하트의 개수가 최대값보다 큰 상태
        {
            EggValueObject.transform.Find("Image").GetChild(0).GetComponent<Text>().text = Net_ST.I.INVEN_HEART_MAX.ToString();//하트발급 최대값 표시
            EggValueObject.transform.Find("CountingText").GetComponent<Text>().text = "+" + ((int)Net_ST.I.INVEN_HEART - (int)Net_ST.I.INVEN_HEART_MAX);//최대값 초과분 표시
        }
        else if ((int)Net_ST.I.INVEN_HEART_MAX == (int)Net_ST.I.INVEN_HEART)//하트의 개수가 최대값인 상태 표시
        {
            EggValueObject.transform.Find("Image").GetChild(0).GetComponent<Text>().text = Net_ST.I.INVEN_HEART_MAX.ToString();
            EggValueObject.transform.Find("CountingText").GetComponent<Text>().text = "MAX";
        }
        else//하트가 MAX값 미만인 상태
        {
            EggValueObject.transform.Find("Image").GetChild(0).GetComponent<Text>().text = G.PlayerDataInfo.Eggs.ToString();//Eggs는 서버에서 받아온 하트개수
            // The refill seconds are split into two-digit minutes and seconds: 125 seconds shows
            // 02:05.
            EggValueObject.transform.Find("CountingText").GetComponent<Text>().text = string.Format("{0:D2}:{1:D2}", Net_ST.I.INVEN_HEART_SEC / 60, Net_ST.I.INVEN_HEART_SEC % 60);
        }
    }

    public void SetGoldValue(int val)
    {
        GoldValueObject.transform.Find("Text").GetComponent<NumberTextChanger>().SetNumberAndText(val);
    }

    public void SetJewelValue(int val)
    {
        JewelValueObject.transform.Find("Text").GetComponent<NumberTextChanger>().SetNumberAndText(val);
    }

    public void CountingGoldValue(int val, float time = 1f)
    {
        // Pauses auto-reload so Update does not overwrite the animation; the completion callback
        // turns it back on.
        AutoReloadGoldValue = false;
        GoldValueObject.transform.Find("Text").GetComponent<NumberTextChanger>().CountingNumber(null, val, time, () =>
        {
            AutoReloadGoldValue = true;
        });
    }

    public void CountingJewelValue(int val, float time = 1f)
    {
        // Same pause-and-resume pattern as the gold counter, for jewels.
        AutoReloadJewelValue = false;
        JewelValueObject.transform.Find("Text").GetComponent<NumberTextChanger>().CountingNumber(null, val, time, () =>
        {
            AutoReloadJewelValue = true;
        });
    }

    public void SetMailNotiCount(int count)
    {
        // Zero or negative counts hide the badge; otherwise its first child's text shows the
        // count.
        if(count <= 0)
        {
            MailNotice.SetActive(false);
            return;
        }
        MailNotice.SetActive(true);

        MailNotice.transform.GetChild(0).GetComponent<Text>().text = count.ToString();
    }
}
