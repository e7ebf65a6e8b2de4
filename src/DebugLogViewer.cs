/*
 * Shows Unity log output in an on-screen panel. Awake subscribes HandleLog to
 * Application.logMessageReceived. Each message is put at the front of a buffer of at most
 * MaxLength characters, and the whole buffer is copied to TextLabel. Update watches for a gesture:
 * both mouse buttons in the editor, or exactly three touches on a device. Releasing it
 * ShowingToggleCount times, with gaps no longer than ShowingToogleTimeout, toggles Panel.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DebugLogViewer : MonoBehaviour
{
    public Image BackgroundImage;
    public Text TextLabel;
    public GameObject Panel;

    public int MaxLength = 10000;
    public int ShowingToggleCount = 3; // 몇개의 터치로 ~ShowingToogleTimeout초 동안 토글 할 것인지.
    public float ShowingToogleTimeout = 1f; // 몇초 동안 터치가 ShowingToggleCount개 이상인지 유지 할 것인지.

    private StringBuilder _stringBuilder = new StringBuilder();
    private bool _isShowing;

    /// <summary>
    /// Number of gesture releases counted so far toward ShowingToggleCount.
    /// </summary>
    private int _showingToggleValue;
    private int _showingToggleState; // 0 : 꺼진 상태 / 1 : 켜진 상태 / 2 : 토글이 완료된 상태
    /// <summary>
    /// Time.time of the last counted release, used to detect a gap that is too long.
    /// </summary>
    private float _lastShowingToggleTime;

    protected void Awake()
    {
        TextLabel.text = string.Empty;
        this._stringBuilder.EnsureCapacity(this.MaxLength);
        Application.logMessageReceived += this.HandleLog;
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Warnings and errors are framed by different separator lines. Every other log type,
        // exceptions included, is added without a frame.
        if (type == LogType.Warning)
        {
            var varyingText = logString + "\n" + stackTrace;
            this._stringBuilder.Insert(0, "-------------------------\n"
                                          + varyingText
                                          + "\n-------------------------\n\n");
        }
        else if (type == LogType.Error)
        {
            var varyingText = logString + "\n" + stackTrace;
            this._stringBuilder.Insert(0, "!-!-!-!-!-!-!-!-!-!-!-!-!\n"
                                          + varyingText
                                          + "\n!-!-!-!-!-!-!-!-!-!-!-!-!\n\n");
        }
        else
        {
            var formattedText = logString + "\n" + stackTrace;
            this._stringBuilder.Insert(0, formattedText + "\n\n");
        }

        // Removes the excess starting at index MaxLength-1. For example, with MaxLength 10000 and
        // length 10050, 50 characters at 9999..10048 go and the result is 10000 characters long.
        // Because new text is put at the front, the oldest entries are the ones cut.
        if (this._stringBuilder.Length >= this.MaxLength)
        {
            this._stringBuilder.Remove(this.MaxLength - 1, this._stringBuilder.Length - this.MaxLength);
        }

        TextLabel.text = this._stringBuilder.ToString();
    }

    private void LogException(System.Exception exception, Object context)
    {
        this.HandleLog(context.name + " ::: " + exception.Message, exception.StackTrace, LogType.Error);
    }

    private void LogFormat(LogType logType, Object context, string format, params object[] args)
    {
    }

    /// <summary>
    /// Partial input, such as one mouse button or one or two touches, leaves the state unchanged.
    /// </summary>
    private void Update()
    {
        if (Application.isEditor)
        {
            if (Input.GetMouseButton(0) && Input.GetMouseButton(1)) // 둘 다 누르는 경우
                this.PrepareShowingToggleCondition();
            else if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1)) // 둘 다 안 누르는 경우
                this.EndShowingToggleCondition();
        }
        else
        {
            if (Input.touchCount == 3)
                this.PrepareShowingToggleCondition();
            else if (Input.touchCount == 0)
                this.EndShowingToggleCondition();
        }
    }

    private void PrepareShowingToggleCondition()
    {
        this._showingToggleState = 1;
    }

    /// <summary>
    /// A release counts only when the gesture was armed (state 1). Setting state 2 stops idle
    /// frames with no input from counting again. With Count 3 and Timeout 1, releases at 0, 0.5 and
    /// 0.9 s toggle the panel. A release at 1.6 s after one at 0.5 s restarts the count at 1.
    /// </summary>
    private void EndShowingToggleCondition()
    {
        if (this._showingToggleState == 1)
        {
            // 시간이 벌어지면 토글 카운트 초기화.
            if (this._lastShowingToggleTime + this.ShowingToogleTimeout < Time.time)
                this._showingToggleValue = 0;
            this._lastShowingToggleTime = Time.time;
            this._showingToggleValue++;
            if (this._showingToggleValue >= this.ShowingToggleCount)
            {
                this.ToggleShowing();
                this._showingToggleValue = 0;
            }
        }
        this._showingToggleState = 2;
    }

    private void ToggleShowing()
    {
        if (this._isShowing == true)
            this.Hide();
        else
            this.Show();
    }

    private void Show()
    {
        this.Panel.gameObject.SetActive(true);
        this._isShowing = true;
    }

    private void Hide()
    {
        this.Panel.gameObject.SetActive(false);
        this._isShowing = false;
    }
}
