/*
 * Shows one ranking row: the rank number with a medal sprite for ranks 1 to 3, a character image,
 * a profile picture, the name, the score and an optional reward column. Each setter returns the
 * row itself, so RankPopup can chain SetItemInfo, SetRewardMode and SetRewardValue. The profile
 * picture is downloaded in a coroutine. The row owns the texture and sprite built from that
 * download and destroys them when they are replaced or when the row is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankPopupItem : MonoBehaviour
{
    [SerializeField] private Text rankNumber;
    [SerializeField] private Image charImg;
    [SerializeField] private Image profileImg;
    [SerializeField] private Text userName;
    [SerializeField] private Text userPoint;
    [SerializeField] private Image rankImage;
    [SerializeField] private RectTransform sortGroup;
    /// <summary>
    /// Indexed by rank minus one, so it needs an entry for each of the three medal ranks.
    /// </summary>
    [SerializeField] private Sprite[] rankSprites;
    /// <summary>
    /// Indexed by character id minus one, so valid ids run from 1 to its length.
    /// </summary>
    [SerializeField] private Sprite[] charSprites;
    [SerializeField] private Sprite guestProfileImg;
    [SerializeField] private HorizontalLayoutGroup leftGroup;
    [SerializeField] private RectTransform rightGroup;

    // Reward Object
    [SerializeField] private GameObject rewardObject;
    [SerializeField] private Image rewardImage;
    [SerializeField] private Sprite[] rewardSprites;
    [SerializeField] private Text rewardValueText;

    /// <summary>
    /// Position of rightGroup without a reward column; with the reward shown it sits at x 65
    /// instead of 175.
    /// </summary>
    private static readonly Vector2 NonRewardPos = new Vector2(175f, 0);
    private static readonly Vector2 BeRewardPos = new Vector2(65f, 0);

    private Coroutine loadingRoutine;
    /// <summary>
    /// The texture and sprite from the last finished download, kept so ReleasePicture can destroy
    /// them.
    /// </summary>
    private Texture2D loadedTexture;
    private Sprite loadedSprite;

    public RankPopupItem ResetItemInfo()
    {
        rankNumber.text = "-";
        userName.text = "-";
        userPoint.text = "-";
        charImg.sprite = null;
        profileImg.sprite = null;
        return this;
    }

    public RankPopupItem SetItemInfo(int rankNum,int charIdx,string profileImgStr, string name, int point)
    {
        // "N0" adds group separators, so 12345 shows as 12,345 under an English culture.
        rankNumber.text = rankNum.ToString("N0");
        userName.text = name;
        userPoint.text = point.ToString("N0");

        // A download still running for the previous entry is stopped, so that it cannot
        // overwrite the new picture.
        if (loadingRoutine != null)
        {
            StopCoroutine(loadingRoutine);
        }
        loadingRoutine = StartCoroutine(LoadingPicture(profileImgStr));

        // Example: rank 2 shows rankSprites[1], while rank 4 or rank 0 hides the medal.
        if(1 <= rankNum && rankNum <= 3)
        {
            rankImage.sprite = rankSprites[rankNum-1];
            rankImage.enabled = true;
        }
        else
        {
            rankImage.enabled = false;
        }
        // The accumulated-score rows pass -1 to hide the character. Any other id outside
        // 1..charSprites.Length is logged and also hidden.
        if(charIdx == -1)
        {
            charImg.enabled = false;
        }
        else if (charIdx < 1 || charIdx > charSprites.Length)
        {
            Debug.LogError("charIdx is Out of Range : " + rankNum + " / " + charIdx + " / " + name);
            charImg.enabled = false;
        }
        else
        {
            charImg.sprite = charSprites[charIdx - 1];
            charImg.enabled = true;
        }

        // The layout is rebuilt at once, so sortGroup fits the new text widths in the same frame.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(sortGroup);
        return this;
    }

    /// <summary>
    /// A null or empty address shows the guest picture and frees the previous download. On a
    /// download error the coroutine stops and the current sprite stays. On success, the new sprite
    /// is assigned before the old pair is destroyed, and only then is it stored for the next
    /// release.
    /// </summary>
    IEnumerator LoadingPicture(string imgURI)
    {
        if(string.IsNullOrEmpty(imgURI))
        {
            profileImg.sprite = guestProfileImg;
            ReleasePicture();
            yield break;
        }
        Debug.Log("downloading... :: " + imgURI);
        WWW downloader = new WWW(imgURI);
        yield return downloader;

        Texture2D texture = downloader.error == null ? downloader.texture : null;
        if (texture == null)
        {
            Debug.LogError(gameObject.name + " : LoadingPicture WWW ERROR :: " + downloader.error);
            yield break;
        }
        // The rect covers the whole texture, and the pivot (0.5, 0.5) centres the sprite.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        profileImg.sprite = sprite;
        // The old sprite is released only after profileImg points at the new one, so the image
        // never references a destroyed sprite.
        ReleasePicture();
        loadedTexture = texture;
        loadedSprite = sprite;
    }

    private void ReleasePicture()
    {
        if (loadedSprite != null) Destroy(loadedSprite);
        if (loadedTexture != null) Destroy(loadedTexture);
        loadedSprite = null;
        loadedTexture = null;
    }

    private void OnDestroy()
    {
        // Textures and sprites created at runtime are not freed with the GameObject, so the row
        // destroys them itself.
        ReleasePicture();
    }

    // 보상 모드로 엔트리 사용에 대한 세팅
    public RankPopupItem SetRewardMode(bool isRewardMode)
    {
        rightGroup.localPosition = isRewardMode ? BeRewardPos : NonRewardPos;
        rewardObject.SetActive(isRewardMode);
        return this;
    }

    public RankPopupItem SetRewardValue(Item item)
    {
        if (item != null)
        {
            // Jewel items use rewardSprites[0] and every other type uses rewardSprites[1]. A null
            // item leaves the previous reward image and value unchanged.
            rewardImage.sprite = item.Type == ItemType.Jewel ? rewardSprites[0] : rewardSprites[1];
            rewardValueText.text = item.Value.ToString();
        }

        return this;
    }
}
