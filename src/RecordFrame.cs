/*
 * Shows one record entry: the rank label, a profile picture with a guest fallback, a user name
 * with a "NoName" fallback, and a distance. `SetClear` hides the next-record and rank parts;
 * `UpdateDistance` reformats the label only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordFrame : MonoBehaviour
{
    public Sprite GuestProfileSprite;
    public Image NextRecordImage;
    public Text NextRecordText;
    public Image ProfileImage;
    public Text RecordTypeText;
    public Text UserNameLabel;
    public Text RecordLabel;
    /// <summary>
    /// -1 means nothing has been shown yet, so the first update with any other distance always
    /// writes the label.
    /// </summary>
    private int _cachedDistance = -1;

    public void Initialize(RankType type, Sprite sprite, string userName)
    {
        // Only these five rank kinds get a visible label; every other kind hides it.
        if (type == RankType.MyBest || type == RankType.Rank1 || type == RankType.Rank2 || type == RankType.Rank3 || type == RankType.WorldBest)
        {
            RecordTypeText.gameObject.SetActive(true);
            RecordTypeText.text = type.ToLocaleString();
        }
        else
            RecordTypeText.gameObject.SetActive(false);
        if (sprite != null)
            ProfileImage.sprite = sprite;
        else
            ProfileImage.sprite = GuestProfileSprite;
        if (string.IsNullOrEmpty(userName))
            UserNameLabel.text = "NoName";
        else
            UserNameLabel.text = userName;
    }

    public void SetClear(Sprite sprite, string userName)
    {
        NextRecordImage.gameObject.SetActive(false);
        NextRecordText.gameObject.SetActive(false);
        RecordTypeText.gameObject.SetActive(false);
        if (sprite != null)
            ProfileImage.sprite = sprite;
        else
            ProfileImage.sprite = GuestProfileSprite;
        if (string.IsNullOrEmpty(userName))
            UserNameLabel.text = "NoName";
        else
            UserNameLabel.text = userName;
    }

    public void UpdateDistance(int distance)
    {
        if (_cachedDistance == distance)
            return;
        _cachedDistance = distance;
        // The custom format groups thousands, so 12345 shows as "12,345". Because the format has
        // only '#' digits, 0 shows as an empty string.
        RecordLabel.text = string.Format("{0:##,###}", distance);
    }
}
