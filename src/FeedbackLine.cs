/*
 * Displays one feedback marker, either a distance number or a localized rank label chosen by the
 * data's type, and later fades it out and destroys it. Initialize stores the data and picks which
 * text is visible. Hide starts a coroutine that fades all four renderers over HideDuration on the
 * fixed update and then destroys the object.
 */
using image = UnityEngine.UI.Image;
using text = UnityEngine.UI.Text;

using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class FeedbackLine : MonoBehaviour
{
    public SpriteRenderer BackgroundLeft;
    public SpriteRenderer BackgroundRight;

    public TextMesh TextNumberLabel;
    public TextMesh TextLabel;

    public FeedbackLineData Data;

    public bool IsArrival;

    public float HideDuration;

    public void Initialize( FeedbackLineData feedbackLineData )
    {
        Data = feedbackLineData;
        IsArrival = false;

        // Distance types show the numeric label; every other type shows the localized name of its
        // type.
        if (feedbackLineData.Type == RankType.Distance)
        {
            TextNumberLabel.gameObject.SetActive(true);
            TextLabel.gameObject.SetActive(false);

            TextNumberLabel.text = string.Format("{0}", feedbackLineData.Distance);

            // Puts the text mesh on the background sprite's sorting layer so that both draw on the
            // same layer.
            TextNumberLabel.GetComponent<MeshRenderer>().sortingLayerID = BackgroundLeft.sortingLayerID;
        }
        else
        {
            TextNumberLabel.gameObject.SetActive(false);
            TextLabel.gameObject.SetActive(true);

            TextLabel.GetComponent<MeshRenderer>().sortingLayerID = BackgroundLeft.sortingLayerID;

            TextLabel.text = feedbackLineData.Type.ToLocaleString();
        }
    }

    public void Hide()
    {
        StartCoroutine(ProcessHide());
    }

    private IEnumerator ProcessHide()
    {
        BackgroundLeft.DOFade(0, HideDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
        BackgroundRight.DOFade(0, HideDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
        TextNumberLabel.DOFade(0, HideDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
        TextLabel.DOFade(0, HideDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);

        // Waits HideDuration, the same length as the fades, so the object is destroyed only after
        // they finish.
        yield return new WaitForFixedSeconds( HideDuration );

        GameObject.DestroyImmediate(gameObject);
    }
}
