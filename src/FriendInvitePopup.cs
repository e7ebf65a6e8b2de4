/*
 * Shows Facebook friend-invite progress: a count label, a gauge scaled against the last threshold
 * in GameRule.Data.FacebookFriendInviteCounts, and four check marks for the first four thresholds.
 * While enabled, it listens for OnFacebookInviteChanged and redraws from G.PlayerDataInfo.
 * Disabling unregisters this popup's listeners. The invite button appears only when the user is
 * logged in to Facebook, and a successful login redraws everything.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FriendInvitePopup : PopupBase {

    [SerializeField]
    private Text inviteCount = null;

    [SerializeField]
    private RectTransform gaguePower = null;

    [SerializeField]
    private Button inviteButton = null;

    [SerializeField]
    private Button loginButton = null;

    [SerializeField]
    private Image[] checkMarks = null;


    public override void OnEnable() {
        // base.OnEnable runs first, and then the listener is registered each time the popup is
        // enabled.
        base.OnEnable();

        // 이벤트를 서버에서 진행하고, 해당 이벤트에 대한 반응을 통해 서버로 접속하며,
        // 값이 변화된 것에 대한 업데이트를 진행하는 시점이다.
        G.EventSystem.RegisterListener<OnFacebookInviteChanged>(OnFacebookInviteChanged);
    }

    protected void OnDisable() {
        G.EventSystem.UnregisterListenerAll(this);
    }

    void OnFacebookInviteChanged() {
        SetInviteCount(G.PlayerDataInfo.FacebookInviteInfo.InviteCount);
        SetGaguePower(G.PlayerDataInfo.FacebookInviteInfo.InviteCount, GameRule.Data.FacebookFriendInviteCounts.Last());
        SetCheckMark();
    }

    public void InitInvitePopup() {
        SetInitInfomations();
    }

    void SetInitInfomations() {

        SetInviteCount(G.PlayerDataInfo.FacebookInviteInfo.InviteCount);
        SetGaguePower(G.PlayerDataInfo.FacebookInviteInfo.InviteCount, GameRule.Data.FacebookFriendInviteCounts.Last());
        // G.Auth.IsLogined decides which of the two Facebook buttons shows.
        SetFacebookButton(G.Auth.IsLogined(AuthType.Facebook));
        SetCheckMark();
    }

    public void SetCheckMark() {
        // Each mark shows once the invite count reaches its matching threshold. For example, with
        // thresholds 1, 3, 5 and 10 and 4 invites, the first two marks show.
        checkMarks[0].gameObject.SetActive(G.PlayerDataInfo.FacebookInviteInfo.InviteCount >= GameRule.Data.FacebookFriendInviteCounts[0]);
        checkMarks[1].gameObject.SetActive(G.PlayerDataInfo.FacebookInviteInfo.InviteCount >= GameRule.Data.FacebookFriendInviteCounts[1]);
        checkMarks[2].gameObject.SetActive(G.PlayerDataInfo.FacebookInviteInfo.InviteCount >= GameRule.Data.FacebookFriendInviteCounts[2]);
        checkMarks[3].gameObject.SetActive(G.PlayerDataInfo.FacebookInviteInfo.InviteCount >= GameRule.Data.FacebookFriendInviteCounts[3]);
    }

    /// <summary>초대 수를 화면에 표시함</summary>
    public void SetInviteCount(int count) {
        inviteCount.text = GameStringManager.GetString(GameStringEnum.str_InvitedFriends_Colon, count.ToString("N0"));
    }

    /// <summary>초대 게이지 파워를 수정함</summary>
    public void SetGaguePower(int nowCount, int maxCount) {
        // Full width is 550 units at maxCount, so 3 of 10 invites gives a width of 165.
        gaguePower.sizeDelta = new Vector2((550f * nowCount) / maxCount, gaguePower.sizeDelta.y);
    }

    /// <summary>초대 버튼을 클릭하였을 때</summary>
    public void OnInviteButtonClicked() {
        StartCoroutine(ProcessInvite());
    }

    IEnumerator ProcessInvite() {
        yield return StartCoroutine(FBManager.ProcessFriendInvite());
    }

    /// <summary>페이스북 버튼의 로그인 상태 변경</summary>
    void SetFacebookButton(bool isLogined) {
        inviteButton.gameObject.SetActive(isLogined);
        loginButton.gameObject.SetActive(!isLogined);
    }

    /// <summary>페이스북 로그인 버튼을 클릭하였을 때</summary>
    public void OnFacebookLoginButtonClicked() {
        G.Auth.StartSocialAuthWithPopup(AuthType.Facebook, (res) => {
            // Only a Success result redraws the popup; any other result leaves it unchanged.
            if(res == AuthResult.Success)
                SetInitInfomations();
        }, null);
    }
}
