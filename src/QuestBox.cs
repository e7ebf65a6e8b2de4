/*
 * Fills one quest row: the short quest name, the character's quest icon and a clamped progress
 * count, highlighted once complete. A null quest hides the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestBox : MonoBehaviour
{
	public Text NameText;
	public Image IconImage;
	public Text CountText;

	public void Initialize(GameQuestInfo quest, int characterId)
	{
		if (quest != null)
		{
			this.NameText.text = QuestManager.GetShortQuestName();
			// The icon is loaded from the sprite named "<Filename>_quest" for the given character.
			this.IconImage.sprite = AssetBundleManager.LoadGameUi<Sprite>(string.Format("{0}_quest", Character.Table[characterId].Filename));
			// Clamped so that exceeding the goal shows, for example, 5/5 instead of 7/5 and still
			// counts as complete.
			int currentCount = Mathf.Min(quest.Count, quest.MaxCount);
			this.CountText.text = string.Format("{0}/{1}", currentCount, quest.MaxCount);

			SetComplete(currentCount >= quest.MaxCount);

			this.gameObject.SetActive(true);
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}

	private void SetComplete(bool isComplete)
	{
		if (isComplete)
		{
			this.NameText.color = new Color(0.886f, 0.796f, 0.051f);
			this.CountText.color = new Color(0.886f, 0.796f, 0.051f);
		}
		else
		{
			this.NameText.color = Color.white;
			this.CountText.color = Color.white;
		}
	}
}
