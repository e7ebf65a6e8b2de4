/*
 * Slides a feedback marker from StartPosition to CenterPosition, holds it there, then slides it to
 * EndPosition and deactivates it, with every position shifted by the given offset. Initialize
 * picks the numeric or localized label, places Root at the shifted start, and starts the coroutine
 * that runs both moves on the fixed update.
 */
using text = UnityEngine.UI.Text;

using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class FeedbackLineArrival : MonoBehaviour
{
    public GameObject Root;

    public TextMesh DescText;
    public TextMesh DescNumberText;

    public Vector3 StartPosition;
    public Vector3 CenterPosition; 
    public Vector3 EndPosition;

    public Ease StartEase;
    public Ease EndEase;

    public float StartDuration;
    public float StopDuration;
    public float EndDuration;

    public FeedbackLineData Data;

    public Vector3 PositionOffset;

    public void Initialize( FeedbackLineData feedbackLineData, Vector3 positionOffset )
    {
        Data = feedbackLineData;
        PositionOffset = positionOffset;

        if( feedbackLineData.Type == RankType.Distance )
        {
            DescNumberText.gameObject.SetActive(true);
            DescText.gameObject.SetActive(false);

            DescNumberText.text = string.Format("{0}", feedbackLineData.Distance);
            // The number text takes the description text's sorting layer so that either label
            // draws on the same layer.
            DescNumberText.GetComponent<MeshRenderer>().sortingLayerID = DescText.GetComponent<MeshRenderer>().sortingLayerID;
        }
        else
        {
            DescNumberText.gameObject.SetActive(false);
            DescText.gameObject.SetActive(true);

            DescText.text = feedbackLineData.Type.ToLocaleString();
        }
   
        // The move tween starts from Root's current position, so Root must be at the shifted start
        // before the coroutine begins.
        Root.gameObject.transform.localPosition = StartPosition + PositionOffset;
        StartCoroutine( ProcessInitialize() );
    }

    private IEnumerator ProcessInitialize()
    {
        Root.gameObject.transform.DOLocalMove(CenterPosition + PositionOffset, StartDuration).SetUpdate(UpdateType.Fixed).SetEase(StartEase);
        // Waits through the move-in plus the hold; for example, StartDuration 0.3 and StopDuration
        // 1 wait 1.3 seconds before the move-out starts.
        yield return new WaitForFixedSeconds( StartDuration + StopDuration);

        Root.gameObject.transform.DOLocalMove(EndPosition + PositionOffset, EndDuration).SetUpdate(UpdateType.Fixed).SetEase(EndEase);
        yield return new WaitForFixedSeconds( EndDuration );

        // Deactivates the object rather than destroying it.
        gameObject.SetActive(false);
    }
}
