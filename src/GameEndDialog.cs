/*
 * Shows an end-of-game dialog that offers the continue item. A gauge drains over ExitDelayTime,
 * and if neither button ends the dialog first, it closes as Exit. Show resets the per-showing
 * state and starts ProcessShow. Both buttons write their choice into the shared Argument and go
 * through Close, which runs the callback at most once per Show.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameEndDialog : MonoBehaviour
{
	public enum CloseType
	{
		Continue,
		Exit
	}

	public class Argument
	{
		public CloseType CloseType;
	}

	public Button ContinueButton;

	public Text ItemName;

	public Slider TimeGauge;

	public float ExitDelayTime;

	private Action<Argument> _closeCallback;

	private float _currentTime;

	private bool _closed;

	private bool _isContinue;

	private Argument _argument;

	public void Show(Action<Argument> closeCallback)
	{
		_argument = new Argument();
		_closeCallback = closeCallback;
		_currentTime = 0f;
		_closed = false;
		_isContinue = false;
		// Shows the name of the table entry at the GameContinue index, which is the item that
		// continuing uses.
		ItemName.text = InvenItem.Table[(int)ItemSubType.GameContinue].Name;
		StartCoroutine(ProcessShow());
	}

	private IEnumerator ProcessShow()
	{
		TimeGauge.value = 1f;
		// The countdown uses unscaled time, so it keeps running even when Time.timeScale is 0.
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
			// The gauge goes from 1 down to 0. For example, with ExitDelayTime 5 and _currentTime
			// 2.5, the value is 1 - 2.5 / 5 = 0.5.
			TimeGauge.value = 1f - _currentTime / ExitDelayTime;
			_currentTime += Time.unscaledDeltaTime;
		}
		// This runs only if the loop finished without a close or continue, meaning the time ran
		// out.
		OnExitButtonClick();
	}

	private void Close()
	{
		if (_closed)
		{
			return;
		}
		_closed = true;
		_closeCallback(_argument);
	}

	public void OnContinueButtonClick()
	{
		StartCoroutine(ProcessContinueButtonClick());
	}

	private IEnumerator ProcessContinueButtonClick()
	{
		if (_isContinue || _closed)
		{
			yield break;
		}
		_isContinue = true;
		// The flag is set before Close, so the callback already sees that continue was used.
		G.GamePlayData.IsUseGameContinue = true;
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
