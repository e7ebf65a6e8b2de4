/*
 * Animates a bottom bar button between its on and off looks. The label is shown or hidden and the
 * sprite swapped at once. Then, over a quarter second, the button's rect size eases toward the
 * chosen sprite's pixel size and the icon scale eases toward 1 or 0.8. SetEnabled is the entry
 * point and stops any running animation first, so two transitions never drive the same rect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BottomButtonScript : MonoBehaviour
{
    [SerializeField]
    Sprite onImg = null;
    [SerializeField]
    Sprite offImg = null;
    [SerializeField]
    GameObject textObj = null;

    [SerializeField]
    Image buttonImage = null;
    [SerializeField]
    RectTransform iconSizer = null;

    public void SetEnabled(bool enable)
    {
        StopAllCoroutines();
        StartCoroutine(ChangeStatus(enable, 0.25f));
    }

    IEnumerator ChangeStatus(bool isEnabled, float time)
    {
        textObj.gameObject.SetActive(isEnabled);
        buttonImage.sprite = isEnabled ? onImg : offImg;

        float nowTime = 0f;
        var rectTS = GetComponent<RectTransform>();
        var targetSize = new Vector2(isEnabled ? onImg.rect.width : offImg.rect.width,
                          isEnabled ? onImg.rect.height : offImg.rect.height);
        // Starting from the current size and scale lets an interrupted transition continue
        // smoothly from wherever it stopped.
        var orgSize = rectTS.sizeDelta;
        var targetIconScale = isEnabled ? Vector2.one : new Vector2(0.8f, 0.8f);
        var nowIconScale = iconSizer.localScale;
        while (nowTime < time)
        {
            nowTime += Time.deltaTime;
            // Clamping makes the last pass use a fraction of exactly 1, and the loop then ends;
            // the assignments after the loop pin the final values.
            if (nowTime > time)
                nowTime = time;

            rectTS.sizeDelta = Vector2.Lerp(orgSize, targetSize, nowTime / time);
            iconSizer.localScale = Vector2.Lerp(nowIconScale, targetIconScale, nowTime / time);
            yield return null;
        }
        rectTS.sizeDelta = targetSize;
        iconSizer.localScale = targetIconScale;
    }
}
