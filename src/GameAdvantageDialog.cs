/*
 * Runs a timed continue-or-exit prompt. Show resets the state and starts a coroutine that drains
 * TimeGauge over ExitDelayTime, and if time runs out the dialog closes as Exit. The continue
 * button sets the game data to use the fast starter and closes as Continue. Close calls the
 * callback at most once per Show, guarded by _closed, which the countdown also checks so that it
 * stops after the continue button closes the dialog.
 */
using text = UnityEngine.UI.Text;
using image = UnityEngine.UI.Image;
using button = UnityEngine.UI.Button;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 이어하기 다이얼로그
/// </summary>
public class GameAdvantageDialog : MonoBehaviour
{
    public CanvasGroup CanvasGroup;

    public button ContinueButton;
    
    public text ItemName;

    public Slider TimeGauge;

    /// <summary>
    /// 종료 시간 체크 (초단위)
    /// </summary>
    public float ExitDelayTime;
    
    private Action<Argument> _closeCallback;

    private float _currentTime;

    private bool _closed;

    private bool _isContinue;

    /// <summary>
    /// Created anew on each Show; its CloseType is set just before Close so the callback learns how
    /// the dialog ended.
    /// </summary>
    private Argument _argument;

    public class Argument
    {
        public CloseType CloseType;
    }

    public enum CloseType
    {
        Continue,
        Exit
    }

    public void Show( Action<Argument> closeCallback )
    {
        _argument = new Argument();
        _closeCallback = closeCallback;
        _currentTime = 0f;
        _closed = false;
        _isContinue = false;

        // The item name always comes from the fast-start inventory item.
        ItemName.text = InvenItem.Table[(int)ItemSubType.GameFastStart].Name;
        StartCoroutine(ProcessShow());
    }

    private IEnumerator ProcessShow()
    {
        TimeGauge.value = 1f;
        while (_currentTime < ExitDelayTime)
        {
            if (_closed)
            {
                yield break;
            }

            if (_isContinue)
            {
                yield break;
            }

            yield return null;

            // The gauge runs from 1 to 0; for example, 2 of 5 seconds gives 0.6. Time is counted
            // with unscaled delta, so the countdown continues while the time scale is zero.
            TimeGauge.value = 1f - (_currentTime / ExitDelayTime);
            _currentTime += Time.unscaledDeltaTime;
        }
        
        OnExitButtonClick();
    }

    private void Close()
    {
        if (_closed)
        {
            return;
        }
        _closed = true;
        _closeCallback( _argument );
    }

    public void OnContinueButtonClick()
    {
        StartCoroutine( ProcessContinueButtonClick() );
    }

    private IEnumerator ProcessContinueButtonClick()
    {
        // Ignores repeated taps while a continue is in progress and after the dialog has closed.
        if (_isContinue || _closed)
        {
            yield break;
        }

        _isContinue = true;
        G.GamePlayData.IsUseFastStarter = true;

        _argument.CloseType = CloseType.Continue;
        Close();
        _isContinue = false;
    }

    public void OnExitButtonClick()
    {
        _argument.CloseType = CloseType.Exit;
        Close();
    }
}
