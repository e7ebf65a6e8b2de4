/*
 * Fills one statistics page for a single episode. The page holds a title, a bar graph of the
 * episode's recorded scores with two scale labels, the player's record texts, and world and friend
 * ranks fetched from the server. InitInfoItem must run first, because it sets the episode number
 * that every other method reads. episodeNum is 1-based and indexes EpisodeData.Table, while
 * episodeIdx is the 0-based index into the player data arrays. The graph's top value sets both the
 * number of background stripes and each bar's height ratio. Stripes and bars are pooled children
 * that are reused, created or hidden as needed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UserInfoItem : MonoBehaviour
{
    //======================================
    //Fields
    //======================================

    [SerializeField]
    private Text episodeName;
    [SerializeField]
    private GameObject leftArrow;
    [SerializeField]
    private GameObject rightArrow;

    [SerializeField]
    private Text graphTopPoint;
    [SerializeField]
    private Text graphBottomPoint;

    [SerializeField]
    private RectTransform graphBackgroundContent;
    [SerializeField]
    private List<Color> graphBackgroundColorList;

    [SerializeField]
    private GameObject graphBarObject;
    [SerializeField]
    private Transform graphBarContent;

    [SerializeField]
    private Text bestRecordText;
    [SerializeField]
    private Text todayBestRecordText;
    [SerializeField]
    private Text averageRecordText;
    [SerializeField]
    private Text playCountText;
    [SerializeField]
    private Text maxComboText;

    [SerializeField]
    private Text worldRankText;
    [SerializeField]
    private Text friendsRankText;

    private int episodeNum = -1;
    /// <summary>
    /// Holds the running rank request so that a newer SetRecordText can stop it before starting
    /// another.
    /// </summary>
    private IEnumerator coroutine;


    //======================================
    //Properties
    //======================================

    private int episodeIdx { get { return this.episodeNum - 1; } }


    //======================================
    //Methods
    //======================================

    public void InitInfoItem(int _episodeNum)
    {
        this.episodeNum = _episodeNum;
        // The part of the name before " - " is wrapped in a size 28 tag, and the rest moves to a
        // new line.
        episodeName.text = "<size=28>" + EpisodeData.Table[episodeNum].Name.Replace(" - ", "</size>\n");

        this.GraphInitalize();
        this.SetRecordText();
    }

    public void SetLeftArrow(bool enable)
    {
        leftArrow.SetActive(enable);
    }

    public void SetRightArrow(bool enable)
    {
        rightArrow.SetActive(enable);
    }

    public void GraphInitalize()
    {
        int topVal=0; 
        int sliceVal = 0;
        this.GetGraphMaxValueAndSliceCount(ref topVal, ref sliceVal);

        CreateBackground(sliceVal);

        // The labels sit at 80% and 20% of the top value, using integer division; a topVal of 4000
        // shows "3,200" and "800".
        this.graphTopPoint.text = (topVal * 4 / 5).ToString("N0");
        this.graphBottomPoint.text = (topVal / 5).ToString("N0");
        MakeBars(topVal);
    }

    /// <summary>
    /// A max below 10 uses topVal 10 and one slice, because Log10 of 0 or a single digit gives no
    /// usable band. Otherwise the max is rounded up to the next multiple of its leading power of
    /// ten. For example, 3450 gives powerOfTen 1000, topVal 4000 and slice count 3.
    /// </summary>
    private void GetGraphMaxValueAndSliceCount(ref int topVal, ref int sliceVal)
    {
        // Max throws on an empty record list, so each episode needs at least one record.
        int maxData = G.PlayerDataInfo.PlayLogs.RecordTable[this.episodeIdx].Max();

        if (maxData < 10)
        {
            topVal = 10;//나누면 0이 나오니 10으로
            sliceVal = 1;//1단계
        }
        else
        {
            sliceVal = (int)System.Math.Floor(System.Math.Log10(maxData));
            long powerOfTen = (long)Mathf.Pow(10, (int)System.Math.Truncate(System.Math.Log10(maxData)));
            // The integer division always lands above the max, even on an exact multiple: 3000
            // gives (3 + 1) × 1000, so topVal is 4000.
            topVal = ((int)(maxData / powerOfTen + 1)) * (int)powerOfTen;
        }
    }

    private void CreateBackground(int sliceCount)
    {
        int i = 0;
        int j = 0;
        for (; i < sliceCount; ++i)
        {
            // Colors wrap around the list: with two colors and three slices, the stripes get
            // colors 0, 1, 0.
            if (j >= graphBackgroundColorList.Count) j = 0;
            GetBackgroundObject(i).color = graphBackgroundColorList[j];
            j++;
        }

        // Stripes left over from an earlier, larger graph are hidden rather than destroyed.
        if (graphBackgroundContent.childCount > i)
        {
            for (; i < graphBackgroundContent.childCount; ++i)
            {
                graphBackgroundContent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    private Image GetBackgroundObject(int idx)
    {
        if (idx < graphBackgroundContent.childCount)
        {
            graphBackgroundContent.GetChild(idx).gameObject.SetActive(true);
            return graphBackgroundContent.GetChild(idx).GetComponent<Image>();
        }
        else
        {
            GameObject newObj = new GameObject("GraphBackGround");
            RectTransform newRectObj = newObj.gameObject.AddComponent<RectTransform>();
            newRectObj.SetParent(graphBackgroundContent);
            newRectObj.localScale = Vector3.one;
            newRectObj.gameObject.SetActive(true);
            newRectObj.SetAsLastSibling();
            return newObj.gameObject.AddComponent<Image>();
        }
    }

    private void MakeBars(int maxValue)
    {
        // Records are copied in reverse order, so bar 0 shows the last entry of the table.
        var valList = G.PlayerDataInfo.PlayLogs.RecordTable[episodeIdx].Reverse().ToList();

        int cnt = valList.Count();
        for (int i=0;i<cnt;++i)
        {
            Transform barObject = GetBarObject(i);
            barObject.GetComponent<UserInfoGraphTouch>().PointValue = valList[i];

            // The height ratio is the value over the graph's top value; with topVal 4000, a record
            // of 3450 fills 86.25% of the full bar height.
            StartCoroutine(ReScaleBar(barObject.GetChild(0).GetComponent<RectTransform>(), (float)valList[i] / (float)maxValue, 1f));
        }
    }

    Transform GetBarObject(int idx)
    {
        if(idx < graphBarContent.childCount)
        {
            graphBarContent.GetChild(idx).gameObject.SetActive(true);
            return graphBarContent.GetChild(idx);
        }
        else
        {
            Transform bar = Instantiate(graphBarObject, graphBarContent).transform;
            bar.gameObject.SetActive(true);
            bar.localScale = Vector3.one;
            bar.SetAsLastSibling();
            return bar;
        }
    }

    float GetBarMaxSize()
    {
        // Full bar height comes from the template prefab's height, not from the instance being
        // scaled.
        return graphBarObject.GetComponent<RectTransform>().sizeDelta.y;
    }

    IEnumerator ReScaleBar(RectTransform barObj, float targetPer, float time)
    {
        Vector2 OrgSize = barObj.sizeDelta;
        OrgSize.y = 0f;

        Vector2 TargetSize = new Vector2(OrgSize.x, this.GetBarMaxSize() * targetPer);

        float nowTime = 0f;

        while (nowTime < time)
        {
            nowTime += Time.deltaTime;
            // Lerp clamps its factor at 1. The assignment after the loop also sets the target when
            // time is zero or less and the loop never runs.
            barObj.sizeDelta = Vector2.Lerp(OrgSize, TargetSize, nowTime / time);
            yield return null;
        }

        barObj.sizeDelta = TargetSize;
    }

    public void SetRecordText()
    {
        bestRecordText.text = G.PlayerDataInfo.PlayLogs.BestRecords[this.episodeIdx].ToString("N0");
        todayBestRecordText.text = G.PlayerDataInfo.TodayBestRecords[this.episodeIdx].ToString("N0");
        averageRecordText.text = G.PlayerDataInfo.PlayLogs.AverageRecords[this.episodeIdx].ToString("N0");
        playCountText.text = G.PlayerDataInfo.PlayLogs.TotalRecordCounts[this.episodeIdx].ToString("N0");
        maxComboText.text = G.PlayerDataInfo.PlayLogs.MaxCombos[this.episodeIdx].ToString("N0");

        if(this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
        }
        coroutine = GetRecord();
        StartCoroutine(coroutine);
    }

    IEnumerator GetRecord()
    {
        NetReply reply = new NetReply();
        reply.SetNoLoading();

        yield return StartCoroutine(G.Net.ProcessGetWorldRecords(reply, episodeIdx));
        // A failed world request shows "-" for both ranks and skips the friend request.
        if(!reply.IsSuccess)
        {
            this.worldRankText.text = "-";
            this.friendsRankText.text = "-";
            yield break;
        }

        // A locked episode shows "-" for its world rank, but the friend rank is still fetched.
        if(EpisodeData.Table[episodeNum].IsLocked)
        {
            this.worldRankText.text = "-";
        }
        else
        {
            this.worldRankText.text = G.PlayerDataInfo.MyRanks[this.episodeIdx].ToString("N0");
        }

        // Friend ranks need a Facebook login; without one, the second request is never sent.
        if (!G.Auth.IsLogined(AuthType.Facebook))
        {
            this.friendsRankText.text = "-";
            yield break;
        }

        reply = new NetReply();
        reply.SetNoLoading();
        yield return StartCoroutine(G.Net.ProcessGetFriendRecords(reply, episodeIdx));
        if (!reply.IsSuccess)
        {
            this.friendsRankText.text = "-";
            yield break;
        }

        // Rank is one more than the number of friends with a strictly higher record, so ties share
        // a rank: friends at 500, 300 and 300 against a best of 300 give rank 2.
        int rankVal = G.FriendRankDatas.Select(p => p.Records[episodeIdx]).Count(x => x > G.PlayerDataInfo.PlayLogs.BestRecords[episodeIdx]);

        friendsRankText.text = (rankVal + 1).ToString("N0");
    }
}
