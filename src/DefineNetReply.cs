using System;
using P31.NetworkLegacy;

/// <summary>
/// Purchase result; TreasureIds is meaningful only when ResultType is Success.
/// </summary>
public class NetBuyGacha
{
    /// <summary> 구매 완료 </summary>
    public D_Int32[] TreasureIds;
    public enum Type
    {
        Success,
        UseFail,
        LimitFail,
    }
    public Type ResultType;
}
/// <summary>
/// Parallel arrays: the entry at the same index in Ids, SocialTypes and SocialIds describes one
/// account.
/// </summary>
public class NetSocialList
{
    public string[] Ids = null;
    public AuthType[] SocialTypes = null;
    public string[] SocialIds = null;
}
/// <summary>
/// Result of reading mail; each failure value names the step that failed.
/// </summary>
public class NetReceivePosts
{
    public enum Type
    {
        Success,
        ReadFail,
        DeleteFail,
        UseFail,
        UpdateFail,
    }
    public Type ResultType;
}

public class NetRewardStackLogin
{
    public enum Type
    {
        /// <summary>
        /// 보상을 줍니다.
        /// 연속일자를 알려 주며, 그 날짜에 맞는 메세지도 전해줌.
        /// [ResultData]연속 일차 수
        /// </summary>
        Success,

        /// <summary>
        /// [True]에러 or [False]검증 실패 : 데이타 불러오기 실패
        /// </summary>
        GetFail,

        /// <summary>
        /// [True]에러 or [False]검증 실패 : 데이타 업데이트 실패
        /// </summary>
        SetFail,

        /// <summary>
        /// 검증 실패 : 보상 줄것이 없을 경우.
        /// Receive 패킷에 ResultCode로 판단 할 수 있음 [There is no Reward] 
        /// </summary>
        AddFail,

        /// <summary>
        /// 검증 실패 : 보상을 적용시키는데 문제가 생김.
        /// Receive 패킷에 ResultCode로 판단 할 수 있음 [Apply Fail] 
        /// </summary>
        ApplyItemFail,

        /// <summary>
        /// 검증 실패 : 보상을 인벤에 넣는데 문제가 생김.
        /// Receive 패킷에 ResultCode로 판단 할 수 있음 [Inven Fail] 
        /// </summary>
        InvenItemFail,

    }
    /// <summary>
    /// For Success, the consecutive day count comes with the reply.
    /// </summary>
    public Type ResultType;
}

/// <summary>
/// Result of using a booster.
/// </summary>
public class NetBoosterUse
{
    public enum Type
    {
        /// <summary>
        /// 사용 성공
        /// </summary>
        Success,
        /// <summary>
        /// 사용 실패 1. 랭킹 시즌 안에서만 사용 가능합니다.
        /// </summary>
        UseFail,
        /// <summary>
        /// 사용 실패 2. 이미 활성화됨
        /// </summary>
        SetFail
    }
    public Type ResultType;
};

/// <summary>
/// Coupon result; SubName travels alongside ResultType.
/// </summary>
public class NetCouponUse
{
    public enum Type
    {
        /// <summary>성공</summary>
        Success,
        /// <summary>입력한 쿠폰코드 불일치: 이름까지 맞으나 코드가 틀림</summary>
        Mismatch,
        /// <summary>쿠폰 사용기한 초과</summary>
        DateOver,
        /// <summary>이미 받았음</summary>
        AlreadyUsed,
        /// <summary>테이블에 있는 이름이 아님</summary>
        AlreadyName,
        /// <summary>이미 받았음. 타입 비교</summary>
        AlreadyType,
    }
    public Type ResultType;
    public string SubName;
}

/// <summary> 친구궈 확인 REsult</summary>
public class NetCheckFriend
{
    /// <summary>
    /// Holds one entry per id that was checked, in the same order.
    /// </summary>
    public bool[] ContainsResults;
}
/// <summary> 페북 초대완료됨 확인 </summary>
public class NetCheckFacebookInvite
{
    /// <summary>
    /// Items given for a completed invite.
    /// </summary>
    public Item[] Rewards;
}
/// <summary> 앱 업데이트 여부 확인 </summary>
public class NetCheckAppUpdate
{
    /// <summary>
    /// When HasUpdate is true, ServerVersion and StoreUrl describe the update to offer.
    /// </summary>
    public bool HasUpdate;
    public string ServerVersion;
    public string StoreUrl;
}
