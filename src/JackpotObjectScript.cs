using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 룰렛을 관리하는 [Object]
/// </summary>
public class JackpotObjectScript : MonoBehaviour
{
    /// <summary>
    /// 게이지 이미지
    /// </summary>
    [SerializeField]
    private Image jackpotGauge;

    /// <summary>
    /// 룰렛 Object -> 룰렛 Ready
    /// </summary>
    [SerializeField]
    private GameObject jackpotReadyObject;

    /// <summary>
    /// 룰렛 Start
    /// </summary>
    [SerializeField]
    private GameObject jackpotStartObject;

    /// <summary>
    /// 수치 텍스트
    /// </summary>
    [SerializeField]
    private Text jackpotValue;

    /// <summary>
    /// 룰렛 아이콘 에니메이션 (반짝반짝) -> 룰렛 버튼 피드백 애니메이션
    /// </summary>
    [SerializeField]
    private Animation btnFeedbackAni;

    /// <summary>
    /// 수치 지정하는 메서드 (Gauge in GameEndScene에서 호출)
    /// </summary>
    /// <param name="now"></param>
    /// <param name="max"></param>
    public void SetJackpotGauge(int now, int max = 100)
    {
        // max defaults to 100. Example: 37 gives fill 0.37 and the text "37%".
        jackpotGauge.fillAmount = (float)now / (float)max;
        jackpotValue.text = ((int)(((float)now / (float)max) * 100.0f)) + "%";
    }

    /// <summary>
    /// 수치 올리는 애니메이션 호출 메서드 (GameEndSceneScript에서 호출)
    /// </summary>
    public void UpdateGague()
    {
        StartCoroutine(this.UpdateGagueValue(G.PlayerDataInfo.JackpotValue, 2f));
    }

    /// <summary>
    /// 게이지 차는 에니메이션 코루틴
    /// </summary>
    /// <param name="targetVal">목표 수치</param>
    /// <param name="time">시간</param>
    /// <returns></returns>
    private IEnumerator UpdateGagueValue(int targetVal, float time)
    {
        // The animation starts from whatever is currently shown, so callers set the start value
        // first with SetJackpotGauge.
        int nowVal = Mathf.RoundToInt(jackpotGauge.fillAmount * 100.0f);
        float nowTime = 0.0f;
        Vector2 fromGauge = new Vector2(nowVal, 0.0f);
        Vector2 toGauge = new Vector2(targetVal, 0.0f);
        while (nowTime < time)
        {
            nowTime += Time.deltaTime;
            // Clamping makes the final frame land exactly on the target. Example: 40 to 70 over 2
            // seconds shows 55 at 1 second.
            if (nowTime > time)
                nowTime = time;

            this.SetJackpotGauge((int)Vector2.Lerp(fromGauge, toGauge, nowTime / time).x);
            yield return null;
        }

        // The button state comes from JackpotValue, not from targetVal.
        if (G.PlayerDataInfo.JackpotValue >= 100)
        {
            this.SetStartRouletteButton(true);
        }
        else
        {
            this.SetStartRouletteButton(false);
        }
    }

    /// <summary>
    /// 룰렛 버튼 활성화 UI 지정
    /// </summary>
    /// <param name="isEnable">활성화 여부</param>
    public void SetStartRouletteButton(bool isEnable)
    {
        // Exactly one of the ready and start objects is active.
        jackpotReadyObject.SetActive(!isEnable);
        jackpotStartObject.SetActive(isEnable);
    }

    /// <summary>
    /// 룰렛 버튼 에니메이션 재생
    /// </summary>
    public void PlayButtonFeedbackAnimation()
    {
        // Stop before Play restarts the animation from the beginning even if it is mid-play.
        btnFeedbackAni.Stop();
        btnFeedbackAni.Play();
    }
}
