using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class FriendInviteBox : MonoBehaviour
{
    [SerializeField]
    Image gaguePower = null;
    [SerializeField]
    Text gagueCount = null;
    [SerializeField]
    Transform boxes = null;
    [SerializeField]
    Sprite countOn = null;
    [SerializeField]
    Sprite countOff = null;

    public void InitBox()
    {
        // 게이지에 보너스 수령 횟수 / 보너스 제공 가능 횟수 전달
        SetGauge(G.PlayerDataInfo.FacebookInviteInfo.InviteCount, GameRule.Data.FacebookFriendInviteCounts.Last());

        // 보너스 수령 횟수 이내인 박스들은 밝은 스프라이트로, 그 이상인 박스들은 어두운 스프라이트로 설정
        SetCount(G.PlayerDataInfo.FacebookInviteInfo.RewardState);
    }

    public void SetGauge(int nowValue, int maxValue)
    {
        // 게이지 Fill amount를 (현재 초대한 친구 수 / 총 보너스 제공 가능한 친구 수)에 맞게 표기
        gaguePower.fillAmount = (float)nowValue / maxValue;      
        gagueCount.text = nowValue + "/" + maxValue;
    }

    public void SetCount(int value)
    {
        // The first value boxes get the on sprite, e.g. value 2 lights children 0 and 1.
        for (int i = 0; i < boxes.childCount; ++i)
        {
            if(i < value)
                boxes.GetChild(i).GetComponent<Image>().sprite = countOn;
            else
                boxes.GetChild(i).GetComponent<Image>().sprite = countOff;
        }
    }

    public void OnButtonClicked()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_FriendInvite).GetComponent<FriendInvitePopup>().InitInvitePopup();
    }
}
