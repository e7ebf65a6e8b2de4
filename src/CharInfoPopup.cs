/*
 * Popup for one character in Character.Table. It shows the character's Spine animation, name,
 * description text sized to fit, level gauge, stats, and one of four action states: maxed, buy
 * with jewels, buy with gold, or level up. Init sets the index and fills the view, while Update
 * keeps the text height and the upgrade notification marker in step every frame. Button presses go
 * to CharacterScreenScript, and a successful result refreshes this popup and then the screen's
 * list. A native ad is shown on Init and hidden on close or after any button result.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CharInfoPopup : PopupBase
{
	[SerializeField]
	private Text charName;
	[SerializeField]
	private SkeletonGraphic charSpine;
	[SerializeField]
	private Text charInfoText;
	[SerializeField]
	private Text charLevel;
	[SerializeField]
	private Image charLevelGague;
	[SerializeField]
	private Text charHPText;
	[SerializeField]
	private Text charJumpText;
	[SerializeField]
	private Text charSkillText;
	[SerializeField]
	private GameObject levelUpButton;
	[SerializeField]
	private Text levelUpGold;
	[SerializeField]
	private Text levelUpCharHpText;
	[SerializeField]
	private Text levelUpCharJumpText;
	[SerializeField]
	private Text levelUpCharSkillText;
	[SerializeField]
	private GameObject buyJewelButton;
	[SerializeField]
	private Text buyJewelText;
	[SerializeField]
	private GameObject buyGoldButton;
	[SerializeField]
	private Text buyGoldText;
	[SerializeField]
	private GameObject upgradeEndObject;
	[SerializeField]
	private GameObject CharNoti;
	[SerializeField]
	private NativeAdsView nativeAdsView;

	/// <summary>
	/// -1 until Init; Update checks for -1 before using it for the marker.
	/// </summary>
	private int _ID = -1;

	private void Update()
	{
		// Resizes only when the text's preferred height differs from its current height, e.g.
		// after Init sets new text.
		if (charInfoText.GetComponent<RectTransform>().sizeDelta.y != charInfoText.preferredHeight)
		{
			TextResizeing();
		}


		if (!G.IsOfflineMode)
		{
			// Marker shows only online, for a level from 0 up to but not at MaxLevel, when gold
			// covers PriceG at level 0 or CalcCurrentUpgradePrice above it.
			CharNoti.SetActive(_ID != -1 &&
				(int)Character.Table[_ID].GetCharLevel() != -1 &&
				(int)Character.Table[_ID].GetCharLevel() < Character.Table[_ID].MaxLevel &&
				(((int)Character.Table[_ID].GetCharLevel() == 0 && Character.Table[_ID].PriceG <= (int)G.PlayerDataInfo.Gold) ||
				((int)Character.Table[_ID].GetCharLevel() > 0 && Character.Table[_ID].CalcCurrentUpgradePrice <= (int)G.PlayerDataInfo.Gold)));
		}
		else
		{
			CharNoti.SetActive(false);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		TextResizeing();
	}

	private void TextResizeing()
	{
		Vector2 contentSize = charInfoText.GetComponent<RectTransform>().sizeDelta;
		contentSize.y = charInfoText.preferredHeight;
		charInfoText.GetComponent<RectTransform>().sizeDelta = contentSize;
		// Local position is reset to zero after every resize.
		charInfoText.GetComponent<RectTransform>().localPosition = Vector2.zero;
	}

	public void Init(int charID)
	{
		if (nativeAdsView != null)
		{
			nativeAdsView.Show(new NativeAdsType[] { NativeAdsType.Facebook }, "캐릭터정보팝업");
		}

		_ID = charID;
		SetCharImageAndName();
		charInfoText.text = Character.Table[charID].Explain;

		SetCharStatus();
	}

	/// <summary>
	/// 보상 받고 캐릭터 정보 갱신하는 코루틴
	/// </summary>
	/// <returns></returns>
	private IEnumerator ReloadCharacterData()
	{
		// Refreshes this popup's status one frame later, then the screen's list a frame after
		// that.
		yield return 0;
		this.SetCharStatus();

		yield return 0;
		FindObjectOfType<CharacterScreenScript>().ReloadCharInfoItems();
	}

	private void SetCharStatus()
	{
		// Levels -1 and 0 both show as Lv. 1 with the stats at index 0; -1 offers the jewel
		// purchase and 0 the gold purchase.
		switch ((int)Character.Table[_ID].GetCharLevel())
		{
			// 해금하기 전
			case -1:
			case 0:
				charLevel.text = string.Format("Lv. {0:D}", 1);
				SetLevelGague(0f);

				charHPText.text = Character.Table[_ID].UpgradeHp[0].ToString();
				charJumpText.text = Character.Table[_ID].UpgradeJump[0].ToString();
				charSkillText.text = string.Format(Character.Table[_ID].UpgradeSkillEx, Character.Table[_ID].UpgradeSkillPoint[0]);

				if ((int)Character.Table[_ID].GetCharLevel() == -1)
				{
					SetButtonActive(1);
					buyJewelText.text = Character.Table[_ID].PriceJ.ToString("N0");
				}
				else
				{
					SetButtonActive(2);
					buyGoldText.text = Character.Table[_ID].PriceG.ToString("N0");
				}
				break;

			// 해금 한 경우
			default:
				charLevel.text = string.Format("Lv. {0:D}", Character.Table[_ID].GetCharLevel());
				// Gauge is level over max, e.g. level 3 of 10 fills 0.3.
				SetLevelGague((int)Character.Table[_ID].GetCharLevel() / (float)Character.Table[_ID].MaxLevel);

				// Current stats use index level - 1. The next level's stats use index level and
				// are read only below max, so each stat array needs MaxLevel entries.
				charHPText.text = Character.Table[_ID].UpgradeHp[(int)Character.Table[_ID].GetCharLevel() - 1].ToString();
				charJumpText.text = Character.Table[_ID].UpgradeJump[(int)Character.Table[_ID].GetCharLevel() - 1].ToString();
				charSkillText.text = string.Format(Character.Table[_ID].UpgradeSkillEx, Character.Table[_ID].UpgradeSkillPoint[(int)Character.Table[_ID].GetCharLevel() - 1]);

				if ((int)Character.Table[_ID].GetCharLevel() < Character.Table[_ID].MaxLevel)
				{
					SetButtonActive(3);
					levelUpGold.text = Character.Table[_ID].CalcCurrentUpgradePrice.ToString("N0");
					levelUpCharHpText.text = Character.Table[_ID].UpgradeHp[(int)Character.Table[_ID].GetCharLevel()].ToString();
					levelUpCharJumpText.text = Character.Table[_ID].UpgradeJump[(int)Character.Table[_ID].GetCharLevel()].ToString();
					levelUpCharSkillText.text = string.Format(Character.Table[_ID].UpgradeSkillEx, Character.Table[_ID].UpgradeSkillPoint[(int)Character.Table[_ID].GetCharLevel()]);
				}
				else
				{
					SetButtonActive(0);
				}
				break;
		}
	}

	private void SetCharImageAndName()
	{
		charSpine.Clear();
		// Loads the asset named by the character's Filename with "character" replaced by
		// "Character" plus "_SkeletonData"; Clear runs first so the old skeleton is dropped before
		// the new one initializes.
		charSpine.skeletonDataAsset = AssetBundleManager.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine).Bundle.LoadAsset<SkeletonDataAsset>(Character.Table[_ID].Filename.Replace("character", "Character") + "_SkeletonData");
		charSpine.startingAnimation = "animation";
		charSpine.Initialize(true);
		charSpine.RecalculateClipping();
		charSpine.RecalculateMasking();

		charName.text = Character.Table[_ID].Name;
	}

	public void SetLevelGague(float NowLev_Div_MaxLev)
	{
		this.charLevelGague.fillAmount = NowLev_Div_MaxLev;
	}

	public void OnButtonDown(int idx)
	{
		// The result callback always hides the ad but reloads the data only when the action
		// succeeded.
		FindObjectOfType<CharacterScreenScript>().OnCharBuyOrSomethingButton(idx, _ID, (bool res) =>
		{
			if (nativeAdsView != null)
			{
				nativeAdsView.Hide();
			}

			if (res)
				this.StartCoroutine(ReloadCharacterData());
		});
	}

	/// <summary>
	/// 0 maxed, 1 jewel buy, 2 gold buy, 3 level up; one object is shown, except that in offline
	/// mode state 3 shows nothing.
	/// </summary>
	private void SetButtonActive(int val)
	{
		this.upgradeEndObject.SetActive(val == 0);
		this.buyJewelButton.SetActive(val == 1);
		this.buyGoldButton.SetActive(val == 2);
		this.levelUpButton.SetActive(val == 3 && !G.IsOfflineMode);
	}

	public override void OnClose()
	{
		if (nativeAdsView != null)
		{
			nativeAdsView.Hide();
		}

		base.OnClose();
	}
}
