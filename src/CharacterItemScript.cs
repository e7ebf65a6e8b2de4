/*
 * Drives one row of the character list. Init binds the row to a Character.Table entry by id,
 * starts a coroutine that loads the Spine skeleton once its asset bundle is ready, and fills
 * labels, gauge and buttons through SetCharData. SetCharData branches on the level: -1 shows the
 * lock overlay and jewel price, 0 the gold price, and higher levels show select or selected. A
 * level -1 row polls the unlock manager until it answers true and then refreshes. Update relights
 * the plus badge every frame, and button presses go to the scene's CharacterScreenScript, which
 * calls back so the row can refresh.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CharacterItemScript : MonoBehaviour
{
    [SerializeField]
    Text charName = null;
    [SerializeField]
    Image nameBall = null;
    [SerializeField]
    SkeletonGraphic charSpine = null;
    [SerializeField]
    Text levelText = null;
    [SerializeField]
    RectTransform levelGague = null;
    [SerializeField]
    Image plusBtn = null;
    [SerializeField]
    Sprite[] plusBtnSprites = null;
    [SerializeField]
    GameObject notiObj = null;
    [SerializeField]
    Text hpValue = null;
    [SerializeField]
    Text jumpValue = null;
    [SerializeField]
    Text skillValue = null;

    [SerializeField]
    CanvasGroup infoGroup = null;
    [SerializeField]
    GameObject lock_Object = null;
    [SerializeField]
    Sprite[] lock_NameballSprite = null;
    [SerializeField]
    Text lock_Text = null;

    [SerializeField]
    GameObject SelectBtn = null;
    [SerializeField]
    GameObject SelectedBtn = null;
    [SerializeField]
    GameObject Buy_GoldBtn = null;
    [SerializeField]
    Text BuyGoldText = null;
    [SerializeField]
    GameObject Buy_JewelBtn = null;
    [SerializeField]
    Text BuyJewelText = null;

    public Character Character = null;

    /// <summary>
    /// Holds the unlock-polling coroutine so that a repeated Init can stop the old one before
    /// starting a new one.
    /// </summary>
    IEnumerator coroutine = null;

    int _ID = -1;
    public int ItemID
    {
        get { return _ID; }
    }

    public void Init(int id)
    {
        Character = Character.Table[id];
        _ID = id;
        StartCoroutine(SetCharSpine());
        SetCharData();

        // Only rows at level -1 start polling; rows at any other level skip it.
        if (Character.Table[_ID].GetCharLevel() == -1)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            coroutine = CheckCharOpen();
            StartCoroutine(coroutine);
        }
    }

    IEnumerator SetCharSpine()
    {
        // Waits one frame at a time until the character spine bundle is loaded. The asset name is
        // Filename plus "_SkeletonData", so a Filename of X loads X_SkeletonData.
        while (!AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine))
        {
            yield return null;
        }

        // The graphic is cleared before the data asset is swapped. Initialize(true) then rebuilds
        // it, starting on the "animation" clip, and clipping and masking are recalculated for the
        // new mesh.
        charSpine.Clear();

        charSpine.skeletonDataAsset = AssetBundleManager.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine)
                                                        .Bundle
                                                        .LoadAsset<SkeletonDataAsset>(string.Format("{0}_SkeletonData", Character.Filename));

        charSpine.startingAnimation = "animation";
        charSpine.Initialize(true);
        charSpine.RecalculateClipping();
        charSpine.RecalculateMasking();
    }

    public void SetCharData()
    {
        charName.text = Character.Table[_ID].Name;

        switch (Character.Table[_ID].GetCharLevel())
        {
            // Level -1 shows level-1 stats, an empty gauge, the lock overlay with the table's Open
            // text, and the jewel purchase button priced at PriceJ.
            case -1:
                SetLevelText(1);
                SetLevelGague(0);
                SetHpValueText(Character.Table[_ID].UpgradeHp[0]);
                SetJumpValueText(Character.Table[_ID].UpgradeJump[0]);
                SetSkillText(Character.Table[_ID].UpgradeSkillEx, string.Format("{0}", Character.Table[_ID].UpgradeSkillPoint[0]));
                ControlBlockObject(true, Character.Table[_ID].Open);
                ControlBtnStatus(4, Character.Table[_ID].PriceJ);
                break;
            // Level 0 shows the same level-1 stats without the overlay, plus the gold purchase
            // button priced at PriceG.
            case 0:
                SetLevelText(1);
                SetLevelGague(0);
                SetHpValueText(Character.Table[_ID].UpgradeHp[0]);
                SetJumpValueText(Character.Table[_ID].UpgradeJump[0]);
                SetSkillText(Character.Table[_ID].UpgradeSkillEx, string.Format("{0}", Character.Table[_ID].UpgradeSkillPoint[0]));
                ControlBlockObject(false);
                ControlBtnStatus(3, Character.Table[_ID].PriceG);
                break;
            // Level n reads the upgrade arrays at index n-1, so level 1 uses element 0 like the
            // cases above. The gauge fraction is level over MaxLevel, so level 5 of 20 fills a
            // quarter.
            default:
                SetLevelText(Character.Table[_ID].GetCharLevel());
                SetLevelGague((float)Character.Table[_ID].GetCharLevel() / Character.Table[_ID].MaxLevel);
                SetHpValueText(Character.Table[_ID].UpgradeHp[Character.Table[_ID].GetCharLevel() - 1]);
                SetJumpValueText(Character.Table[_ID].UpgradeJump[Character.Table[_ID].GetCharLevel() - 1]);
                SetSkillText(Character.Table[_ID].UpgradeSkillEx, string.Format("{0}", Character.Table[_ID].UpgradeSkillPoint[Character.Table[_ID].GetCharLevel() - 1]));
                ControlBlockObject(false);
                // Only the equipped character gets option 2 (selected); every other owned
                // character gets option 1 (select).
                if (G.PlayerDataInfo.EquipedCharID == _ID)
                    ControlBtnStatus(2);
                else
                    ControlBtnStatus(1);
                break;
        }
    }

    /// <summary>
    /// Lights the badge only when online, an id is bound, and gold covers the next cost. That cost
    /// is the current upgrade price for levels 1 up to MaxLevel-1, or PriceG at level 0. Any other
    /// case falls through to the unlit state.
    /// </summary>
    void Update()
    {
        if (G.IsOfflineMode == false && _ID != -1)
        {
            // 만렙 전까지만 확인
            if (Character.GetCharLevel() > 0 && Character.GetCharLevel() < Character.MaxLevel)
            {
                // Gold is truncated to int before comparing, and the early return keeps the lit
                // state from being overwritten below.
                if (Character.CalcCurrentUpgradePrice <= (int)G.PlayerDataInfo.Gold)
                {
                    notiObj.SetActive(true);
                    plusBtn.sprite = plusBtnSprites[0];
                    return;
                }
            }
            else if (Character.GetCharLevel() == 0)
            {
                if (Character.PriceG <= (int)G.PlayerDataInfo.Gold)
                {
                    notiObj.SetActive(true);
                    plusBtn.sprite = plusBtnSprites[0];
                    return;
                }
            }
        }

        // 하나라도 해당하지 않으면
        notiObj.SetActive(false);
        plusBtn.sprite = plusBtnSprites[1];
        return;
    }

    public void OnClicked()
    {
        FindObjectOfType<CharacterScreenScript>().OnCharClicked(_ID);
    }

    /// <summary>
    /// 강화, 선택, 구매 버튼을 누를 경우 발생하는 함수
    /// </summary>
    /// <param name="idx"> 0 : 강화버튼, 1 : 보석으로 구매, 2 : 골드로 구매,
    /// 3: 착용버튼 </param>
    public void OnBuyOrSelectButton(int idx)
    {
        // The row refreshes only when the screen reports success; a false result leaves the
        // display as it was.
        FindObjectOfType<CharacterScreenScript>().OnCharBuyOrSomethingButton(idx, _ID, (res) =>
        {
            if (res)
                SetCharData();
        });
    }

    #region 내부 컨트롤러
    /// <summary>
    /// 캐릭터 레벨 텍스트 세팅
    /// </summary>
    /// <param name="level"> 표시될 캐릭터 레벨 </param>
    public void SetLevelText(int level)
    {
        // The "D" format prints the plain integer, so 7 becomes "Lv. 7".
        levelText.text = string.Format("Lv. {0:D}", level);
    }

    /// <summary>
    /// 캐릭터 레벨 게이지 세팅
    /// </summary>
    /// <param name="NowLev_Div_MaxLev"> (표시할 내 레벨 / 최대 레벨) Ex) (Lv.11 => 11/20) </param>
    public void SetLevelGague(float NowLev_Div_MaxLev)
    {
        // The full gauge is 194 units wide and 22 tall; a fraction of 0.5 gives a width of 97.
        levelGague.sizeDelta = new Vector2(194.0f * NowLev_Div_MaxLev, 22);
    }

    /// <summary>
    /// 캐릭터 Hp 텍스트 세팅
    /// </summary>
    /// <param name="hpVal"> 표시될 Hp 값 </param>
    public void SetHpValueText(int hpVal)
    {
        hpValue.text = hpVal.ToString();
    }

    /// <summary>
    /// 캐릭터 점프 파워 텍스트 세팅
    /// </summary>
    /// <param name="jumpVal"> 표시될 점프 파워 값 </param>
    public void SetJumpValueText(float jumpVal)
    {
        jumpValue.text = jumpVal.ToString();
    }

    /// <summary>
    /// 캐릭터 스킬 텍스트 세팅
    /// </summary>
    /// <param name="format"> 텍스트 Formating 형태 </param>
    /// <param name="value"> 텍스트 Formating할 내용 </param>
    public void SetSkillText(string format, string value)
    {
        // The format is the table's UpgradeSkillEx string, whose {0} placeholder receives the
        // value.
        skillValue.text = string.Format(format, value);
    }

    /// <summary>
    /// 캐릭테 블락 오브젝트 설정
    /// </summary>
    /// <param name="active" > Block 오브젝트 출력 여부 </param>
    /// <param name="text" > Unlock text 설정 </param>
    public void ControlBlockObject(bool active, string text = null)
    {
        lock_Object.SetActive(active);
        // An active overlay uses name-ball sprite 1 and hides the info group with alpha 0; an
        // inactive overlay uses sprite 0 and full alpha.
        nameBall.sprite = (!active) ? lock_NameballSprite[0] : lock_NameballSprite[1];
        infoGroup.alpha = (active) ? 0 : 1;

        // The lock text is only written while the overlay is shown, so hiding it keeps the
        // previous text.
        if (active)
        {
            lock_Text.text = text;
        }

    }

    /// <summary>
    /// 캐릭터 컨트롤 버튼 중에 원하는걸 활성화 시키는 컨트롤러
    /// </summary>
    /// <param name="option"> 1은 선택, 2는 선택됨, 3은 골드로 구매, 4는 보석으로 구매 </param>
    /// <param name="value"> 구매 버튼의 가격 情報 </param>
    public void ControlBtnStatus(int option, int value = 0)
    {
        // 원하는 옵션에 해당하는 버튼만 활성화
        SelectBtn.SetActive(option == 1);
        SelectedBtn.SetActive(option == 2);
        Buy_GoldBtn.SetActive(option == 3);
        // An option outside 1 to 4 hides all four buttons.
        Buy_JewelBtn.SetActive(option == 4);

        // 구매 버튼이면 가격 표시
        if (option == 3)
            BuyGoldText.text = value.ToString("N0");
        else if (option == 4)
            BuyJewelText.text = value.ToString("N0");
    }
    #endregion

    /// <summary>
    /// Keeps at most one CheckCharUnlock request in flight. The callback sets called back to false
    /// on a false answer, so the next frame asks again. A true answer refreshes the row and ends
    /// the loop, because the lambda shares the captured locals with the loop.
    /// </summary>
    IEnumerator CheckCharOpen()
    {
        bool loop = true;
        bool called = false;

        while (loop)
        {
            if (called == false)
            {
                called = true;
                CheckUnlockManager.CheckCharUnlock(_ID, (id, res) =>
                {
                    if (res)
                    {
                        SetCharData();
                        loop = false;
                    }
                    else
                    {
                        called = false;
                    }
                });
            }
            yield return null;
        }
    }
}
