using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 이벤트를 통해 받아진 보너스(부스터) 아이템들을 표시하는 상자
/// </summary>
public class UsingItemBox : MonoBehaviour
{
    [SerializeField] private Transform itemBoxContent;

    // 각 버프 타입별 활성화 처리를 1회만 하기 위해 제어하는 변수
    private bool[] checkItemEnables;

    // 메인메뉴 객체
    private MainMenuSceneScript _mainMenu;

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="mainMenu">메인메뉴 객체</param>
    public void Initialize(MainMenuSceneScript mainMenu)
    {
        _mainMenu = mainMenu;

        // One flag per booster slot, indexed by ItemTypeToIndex: 0 is gold, 1 is experience.
        checkItemEnables = new bool[2];

        // 그동안 실행되던 코루틴 정지
        StopAllCoroutines();

        // StopAllCoroutines above runs first, so calling Initialize again leaves only one pair of
        // CheckTime loops running.
        StartCoroutine(LoadUsingItems());
    }

    /// <summary>
    /// 버프아이템을 판단해 활성화하는 함수
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadUsingItems()
    {
        // 골드 버프, 경험치 버프를 관찰하도록 코루틴 실행
        StartCoroutine(CheckTime(UsedItemType.ExpBooster));
        StartCoroutine(CheckTime(UsedItemType.GoldBooster));

        yield break;
    }

    /// <summary>
    /// 특정 종류의 타입을 받아 해당 타입의 부스터가 시간이 남아 있는지 판단해 UI 표기 및 비표기
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private IEnumerator CheckTime(UsedItemType type)
    {
        // This first call sets visibility right away, before the loop runs, but leaves the flag
        // false. So the first pass where the booster is active still counts as a change and calls
        // CheckShowPapaPopup.
        SetItemOnOff(ItemTypeToIndex(type),
            (G.PlayerDataInfo.UsedItemEndDateTimes[ItemTypeToIndex(type)] > ServerClock.Now));

        // 1회 계산의 딜레이
        WaitForSeconds waitForOneSec = new WaitForSeconds(1f);

        // This loop never ends by itself. It stops only when StopAllCoroutines runs or this object
        // is disabled or destroyed.
        while (true)
        {
            if (G.PlayerDataInfo.UsedItemEndDateTimes[ItemTypeToIndex(type)] > ServerClock.Now)
            {
                if (!checkItemEnables[ItemTypeToIndex(type)])
                {
                    // 활성화 상태 기록
                    checkItemEnables[ItemTypeToIndex(type)] = true;

                    // 버프 아이템 활성화
                    SetItemOnOff(ItemTypeToIndex(type), true);

                    // The main menu is told only when the state changes, not on every tick.
                    _mainMenu.CheckShowPapaPopup();
                }

                // 남은 시간 값으로 텍스트 수정
                SetItemTimeValue(ItemTypeToIndex(type),
                    (int) (G.PlayerDataInfo.UsedItemEndDateTimes[ItemTypeToIndex(type)] - ServerClock.Now)
                    .TotalSeconds);

                // 남은 시간 값으로 진행형 이미지 수정
                SetItemUseValue(ItemTypeToIndex(type),
                    (int) (G.PlayerDataInfo.UsedItemEndDateTimes[ItemTypeToIndex(type)] - ServerClock.Now)
                    .TotalSeconds,
                    (int) (G.PlayerDataInfo.UsedItemEndDateTimes[ItemTypeToIndex(type)] -
                           G.PlayerDataInfo.UsedItemStartDateTimes[ItemTypeToIndex(type)]).TotalSeconds);

                // While the booster is active, the text and bar refresh once per second. When it
                // is inactive, the check runs every frame, so a new booster shows without a
                // one-second delay.
                yield return waitForOneSec;
            }
            else
            {
                if (checkItemEnables[ItemTypeToIndex(type)])
                {
                    checkItemEnables[ItemTypeToIndex(type)] = false;

                    // 버프 아이템 비활성화
                    SetItemOnOff(ItemTypeToIndex(type), false);

                    _mainMenu.CheckShowPapaPopup();
                }

                yield return null;
            }
        }
    }

    /// <summary>
    /// 버프 타입을 인덱스거 변환함
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private int ItemTypeToIndex(UsedItemType type)
    {
        switch (type)
        {
            case UsedItemType.GoldBooster:
                // These indices must match the child order under itemBoxContent and the slots of
                // the UsedItem date-time arrays. Any other type gives -1, and using -1 as an index
                // throws.
                return 0;
            case UsedItemType.ExpBooster:
                return 1;
            default:
                return -1;
        }
    }

    /// <summary>
    /// 어떤 버프를 획득하고 있는지 종합 판단하고, 버프를 가지고 있을 시 true값 리턴
    /// </summary>
    /// <returns></returns>
    public bool CheckHasBuff()
    {
        return G.PlayerDataInfo.UsedItemEndDateTimes[ItemTypeToIndex(UsedItemType.ExpBooster)] > ServerClock.Now ||
               G.PlayerDataInfo.UsedItemEndDateTimes[ItemTypeToIndex(UsedItemType.GoldBooster)] > ServerClock.Now;
    }

    /// <summary>
    /// 특정 버프 타입 인덱스의 UI를 활성/비활성화
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="enable"></param>
    public void SetItemOnOff(int idx, bool enable)
    {
        // The child at idx is the booster slot itself. Its children 2 and 3 are the fill image and
        // the time text.
        itemBoxContent.GetChild(idx).gameObject.SetActive(enable);
    }

    /// <summary>
    /// 특정 버프 타입 인덱스의 이미지 수정
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="nowValue"></param>
    /// <param name="maxValue"></param>
    public void SetItemUseValue(int idx, int nowValue, int maxValue)
    {
        // This is remaining time over total time. For example, 1800 of 3600 seconds gives a fill
        // of 0.5. If the start and end times are equal, maxValue is 0 and the division is not
        // guarded.
        itemBoxContent.GetChild(idx).GetChild(2).GetComponent<Image>().fillAmount =
            (float) nowValue / (float) maxValue;
    }

    /// <summary>
    /// 특정 버프 타입 인덱스의 텍스트 수정
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="sec"></param>
    public void SetItemTimeValue(int idx, int sec)
    {
        string hourString = string.Empty;
        // Hours appear only above 3600 seconds. So exactly 3600 shows as "60:00", and 3725 shows
        // as "1:02:05".
        if (sec > 3600)
        {
            hourString += (sec / 3600) + ":";
            sec %= 3600;
        }

        hourString += (sec / 60).ToString("D2") + ":";
        sec %= 60;
        hourString += sec.ToString("D2");

        itemBoxContent.GetChild(idx).GetChild(3).GetComponent<Text>().text = hourString;
    }

    /// <summary>
    /// 아이템을 클릭할 시 설명 팝업을 열어줌
    /// </summary>
    /// <param name="itemType">아이템 타입</param>
    public void ItemClicked(int itemType)
    {
        // itemType is cast straight to UsedItemType, so the integer set on the button must match
        // that enum's values.
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_TimeItemInfo).GetComponent<TimeItemInfoPopup>()
            .InitPopup((UsedItemType) itemType);
    }
}
