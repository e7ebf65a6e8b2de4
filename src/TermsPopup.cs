/*
 * Shows a terms of use or privacy policy text split into pages that fit the body Text box. Init
 * picks the resource by type and language, CalcTextLines measures text with the Text's generator
 * and cuts it into page strings, and SetPage, GoNext and GoPrev move through that list. The
 * callback given to Init runs after the base close.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TermsPopup : PopupBase
{
    [SerializeField]
    private GameStringSetter titleSetter;
    [SerializeField]
    private Text bodyText;
    [SerializeField]
    private Text pageText;

    private List<string> strDatas;
    /// <summary>
    /// This stays -1 until Init shows the first page.
    /// </summary>
    private int page = -1;

    private System.Action callbackFunc;

    /// <summary>
    /// Type 1 is the terms of use and type 2 the privacy policy. The resource name gets _ko when
    /// the language setting is Korean and _en otherwise; for example, type 2 with German selected
    /// loads PrivacyPolicy_en.
    /// </summary>
    public void Init(int termType, System.Action callback)
    {
        callbackFunc = callback;
        string path = string.Empty;
        switch (termType)
        {
            case 1:
                titleSetter.TargetStr = GameStringEnum.str_TermsOfUse;
                path += "TermsOfUse";
                break;
            case 2:
                titleSetter.TargetStr = GameStringEnum.str_PrivacyPolicy;
                path += "PrivacyPolicy";
                break;
            default:
                break;
        }

        if (ClientSettings.LanguageCode == LocaleManager.SystemLanguageToIntIndex(SystemLanguage.Korean))
        {
            path += "_ko";
        }
        else
        {
            path += "_en";
        }

        // Page breaks come from the body rect's current height, so the rect must already have its
        // layout size when Init runs.
        CalcTextLines(G.ResourceManager.LoadText(path));
        SetPage(0);
    }

    public override void OnClose()
    {
        base.OnClose();

        if (callbackFunc != null)
        {
            callbackFunc();
        }
    }

    /// <summary>
    /// Lines are packed greedily: a line is added while the measured height of the page so far plus
    /// that line stays below the box height. A line too tall on its own is split at spaces across
    /// several pages. When a line overflows a page that already has text, that page is closed and
    /// the same line is retried on a fresh one.
    /// </summary>
    private void CalcTextLines(string strData)
    {
        // 폰트와 크기에 의한 생성된 문자열 길이를 계산하기 위한 용도
        TextGenerator temp = new TextGenerator();
        TextGenerationSettings setting = bodyText.GetGenerationSettings(bodyText.rectTransform.rect.size);

        // 문자열 영역 길이 
        float areaHeight = bodyText.rectTransform.rect.size.y;

        // 줄 단위로 나눈 문자열
        string[] lines = strData.Split('\n');

        // 페이지 단위로 가공된 텍스트
        StringBuilder sb = new StringBuilder();

        // 페이지 단위로 만들어진 문자열 모음
        strDatas = new List<string>();

        int lineIndex = 0;
        bool isBreak = false;
        while (lineIndex < lines.Length)
        {
            if (isBreak)
            {
                break;
            }

            // 폰트크기를 가지고 생성된 문자열의 실제 길이
            float currentLength = bodyText.cachedTextGenerator.GetPreferredHeight(sb.ToString() + lines[lineIndex], setting);
            if (areaHeight > currentLength)
            {
                // 문단 단위를 따로 자르지 않고 이 줄만 자른다.
                sb.AppendLine(lines[lineIndex]);
                ++lineIndex;    // 다음 문단으로 넘어감
            }
            else if (sb.Length == 0)
            {
                // 문단단위를 자른다
                string[] paras = lines[lineIndex].Split(' ');
                for (int j = 0; j < paras.Length; ++j)
                {
                    currentLength = bodyText.cachedTextGenerator.GetPreferredHeight(sb.ToString() + paras[j], setting);
                    if (areaHeight > currentLength)
                    {
                        sb.Append(paras[j]);
                        sb.Append(' ');
                    }
                    else
                    {
                        // When even the first word does not fit, the whole line is kept as one
                        // overflowing page instead of being split.
                        if (j == 0)
                        {
                            Debug.LogError("Split Error!!");
                            sb.AppendLine(lines[lineIndex]);
                            ++lineIndex;
                            break;
                        }
                        // The page filled up mid-line: it is stored, and the next page starts with
                        // the word that did not fit.
                        strDatas.Add(sb.ToString());
                        sb.Length = 0;
                        sb.Append(paras[j]);
                        sb.Append(' ');
                    }
                }

                // 아직 집어 넣지 않았고 문단이 끝났을 경우
                // 안 넣어도 되는 경우가 있으나 안전빵으로 항상 넣어줌
                if (sb.Length > 0)
                {
                    strDatas.Add(sb.ToString());
                    sb.Length = 0;
                }
                ++lineIndex;    // 다음 문단으로 넘어감
            }
            else
            {
                // 이미 전 문단에서 넘쳐서 필요없는 문단은 다시 집어 넣고 처리한다
                strDatas.Add(sb.ToString());
                sb.Length = 0;
            }
        }

        // 마지막에 아직 넣지 못한 경우
        if (sb.Length > 0)
        {
            strDatas.Add(sb.ToString());
        }

        // 메모리 해제
        System.GC.Collect();
    }

    public void SetPage(int _page)
    {
        // Out-of-range requests are ignored, so GoNext on the last page and GoPrev on the first do
        // nothing.
        if (_page < 0 || _page >= strDatas.Count)
        {
            return;
        }

        page = _page;
        // The label is 1-based; for example, index 2 of 5 pages shows "3 / 5".
        pageText.text = (page + 1) + " / " + strDatas.Count;
        bodyText.text = strDatas[page];
    }

    public void GoNext()
    {
        SetPage(page + 1);
    }

    public void GoPrev()
    {
        SetPage(page - 1);
    }

}
