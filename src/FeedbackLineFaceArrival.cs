/*
 * Shows a character face and a rank label through an Animator clip, then hides itself when the
 * clip's wait completes.
 */
using System;
using System.Collections;
using UnityEngine;

public class FeedbackLineFaceArrival : MonoBehaviour
{
    public Animator Animator;
    public SpriteRenderer Face;

    public TextMesh Text;

    private void Awake()
    {
        // Shifts the object left as the screen becomes wider than a 720:1280 shape; for example,
        // at 1080x1920 the scaled width is 1080, there is no extra width, and x = 0.71.
        gameObject.transform.SetLocalPositionX( 0.71f - ( Screen.width - 720f * (Screen.height / 1280f ) ) * 0.005f );
    }

    public void Initialize(int characterId)
    {
        Face.sprite = AssetBundleManager.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character).Bundle.LoadAsset<Sprite>( string.Format( "{0}", Character.Table[characterId].Filename ) );
    }

    public void Play(FeedbackLineData feedbackLineData)
    {
        Text.text = feedbackLineData.Type.ToLocaleString();

        StartCoroutine(ProcessPlay());
    }

    private IEnumerator ProcessPlay()
    {
        yield return new WaitForAnimationPlay(Animator, "skillcut");

        gameObject.SetActive(false);
    }
}
