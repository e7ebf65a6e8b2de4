/*
 * Shows the current quest's name, icon, progress count and completion state during a game, reading
 * and writing the quest held on G.GameStartInfo. Set initializes Count and the labels, or hides
 * the panel when there is no quest. UpdateQuest then adds to or replaces Count according to the
 * count type, writes it back to the quest, and returns true only on the update that reaches
 * MaxCount.
 */
using text = UnityEngine.UI.Text;
using image = UnityEngine.UI.Image;

using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameQuest : MonoBehaviour
{
    public int Count { get; private set; }

    public Text NameText;
    public Image IconImage;
    public Text CountText;
    public Image CompleteImage;

    public void Set()
    {
        if (G.GameStartInfo.Quest != null)
        {
            NameText.text = QuestManager.GetShortQuestName();
            IconImage.sprite = AssetBundleManager.LoadGameUi<Sprite>(string.Format("{0}_quest", Character.Table[(int)G.GameStartInfo.CharacterId].Filename));

            if (G.GameStartInfo.Quest.CountType == QuestManager.QuestCountType.Temporary)
            {
                // A temporary quest below its maximum restarts from zero each game; for example, a
                // stored 3 of 5 shows 0/5, while 5 of 5 stays 5/5.
                if (G.GameStartInfo.Quest.Count < G.GameStartInfo.Quest.MaxCount)
                {
                    Count = 0;
                }
                else
                {
                    Count = Mathf.Min(G.GameStartInfo.Quest.Count, G.GameStartInfo.Quest.MaxCount);
                }
            }
            else
            {
                // Clamped so that a stored count above the maximum shows as full; for example, 7
                // with a maximum of 5 gives 5.
                Count = Mathf.Min(G.GameStartInfo.Quest.Count, G.GameStartInfo.Quest.MaxCount);
            }

            CountText.text = string.Format("{0}/{1}", Count, G.GameStartInfo.Quest.MaxCount);
            SetComplete(Count >= G.GameStartInfo.Quest.MaxCount);

            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the width of message as NameText's font lays it out, summing each character's
    /// advance at NameText's font size.
    /// </summary>
    private int CalculateLengthOfMessage(string message)
    {
        int totalLength = 0;

        CharacterInfo characterInfo = new CharacterInfo();
        
        Font font = NameText.font;

        var charArray = message.ToCharArray();
        foreach (char c in charArray)
        {
            font.GetCharacterInfo(c, out characterInfo, NameText.fontSize);
            totalLength += characterInfo.advance;
        }

        return totalLength;
    }

    /// <summary>
    /// 퀘스트를 갱신한다.
    /// </summary>
    /// <param name="countType"></param>
    /// <param name="addedCount"></param>
    public bool UpdateQuest(QuestManager.QuestCountType countType, int addedCount)
    {
        if (G.GameStartInfo.Quest == null)
        {
            return false;
        }

        // A completed quest ignores further progress, which also limits the true result to the
        // single update that finishes it.
        if (Count >= G.GameStartInfo.Quest.MaxCount)
        {
            return false;
        }

        // Cumulative adds to the running count; Temporary replaces it with the value passed in.
        // Other types leave Count unchanged but still write it back.
        if (countType == QuestManager.QuestCountType.Cumulative)
        {
            Count += addedCount;
        }
        else if (countType == QuestManager.QuestCountType.Temporary)
        {
            Count = addedCount;
        }

        if (Count >= G.GameStartInfo.Quest.MaxCount)
        {
            // Clamps any overshoot; for example, 4 of 5 plus 3 stores 5, not 7, in both Count and
            // the quest.
            G.GameStartInfo.Quest.Count = Count = G.GameStartInfo.Quest.MaxCount;
            CountText.text = string.Format("{0}/{1}", Count, G.GameStartInfo.Quest.MaxCount);
            SetComplete(true);
            return true;
        }
        else
        {
            G.GameStartInfo.Quest.Count = Count;
            CountText.text = string.Format("{0}/{1}", Count, G.GameStartInfo.Quest.MaxCount);
            return false;
        }
    }

    /// <summary>
    /// The complete state tints both labels the same color and shows CompleteImage; otherwise the
    /// labels are white and the image is hidden.
    /// </summary>
    private void SetComplete(bool isComplete)
    {
        if( isComplete )
        {
            NameText.color = new Color(0.886f, 0.796f, 0.051f); ;
            CountText.color = new Color(0.886f, 0.796f, 0.051f);
            CompleteImage.gameObject.SetActive(true);
        }
        else
        {
            NameText.color = new Color(1f, 1f, 1f);
            CountText.color = new Color(1f, 1f, 1f);
            CompleteImage.gameObject.SetActive( false );
        }
    }
}
