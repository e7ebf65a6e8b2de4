using System;

/// <summary>
/// Options for one request: whether input is blocked, a loading object or a default popup is shown,
/// plus data handed back through SendCompleteCallback.
/// </summary>
public class NetReply
{
    /// <summary>
    ///  응답이 왔는지 확인.
    ///  IsComplete == False 일경우 프롬프트 막음.
    /// </summary>
    public bool IsComplete = false;

    /// <summary>
    /// 성공여부
    /// </summary>
    public bool IsSuccess = false;

    /// <summary>
    /// Parsing 에러 | SendMessage 에러 발생시.
    /// 재 전송 처리 및 에러 팝업은 Func에러 메세지에 넣는다.
    /// </summary>
    public bool IsRetry = false;

    /// <summary>
    /// 전송 끝남, 성공여부에 상관없이.
    /// </summary>
    public Action<NetReply> SendCompleteCallback;

    /// <summary>
    /// 전송시 특정 데이터 넘길 필요가 있을때 사용.
    /// </summary>
    public object CustomData;

    /// <summary>
    /// 1. Ignoric.BlockC 오브젝트가 활성화 된다.
    /// </summary>
    public bool IsBlockInput = true;

    /// <summary>
    /// 2. Ignoric.mprsLoading 이미지 백그라운드 + 3. Ignoric.LoadingObject 오브젝트가 활성화 된다.
    /// </summary>
    public bool IsShowLoadingObject = true;
    /// <summary>
    /// 4. NetResultVIewer 팝업창 생성 여부.
    /// 여기에서 기본 처리되는 팝업창. subType에 따라 다른 형볼 가질 수 있다.
    /// </summary>
    public bool IsShowDefaultPopup = true;

    /// <summary>
    ///  6. 팝업창 비출 예외 Condition이 있는 경우.
    ///  IsShowDefaultPopup이 False.
    /// </summary>
    public Func<bool> DefaultPopupExcludeCondition;

    public NetEventData NetData = new NetEventData();

    /// <summary>
    /// Copies only the four display and retry flags into the given reply; callbacks, CustomData and
    /// NetData stay as they are on the target.
    /// </summary>
    public void CopyOptions(NetReply reply)
    {
        reply.IsBlockInput = IsBlockInput;
        reply.IsRetry = IsRetry;
        reply.IsShowDefaultPopup = IsShowDefaultPopup;
        reply.IsShowLoadingObject = IsShowLoadingObject;
    }
    /// <summary>
    /// Turns off both input blocking and the loading object, so the request runs with no visible
    /// wait.
    /// </summary>
    public void SetNoLoading()
    {
        IsBlockInput = false;
        IsShowLoadingObject = false;
    }
    /// <summary>
    /// Blocks input but shows no loading object.
    /// </summary>
    public void SetBlockOnly()
    {
        IsBlockInput = true;
        IsShowLoadingObject = false;
    }
    /// <summary>
    /// A plain cast: it throws if CustomData holds another type, and for a value type it throws
    /// when CustomData is null.
    /// </summary>
    public T GetCustomData<T>() where T : new()
    {
        return (T)CustomData;
    }
}
