/*
 * Pause menu that reports the chosen action (Resume, Setting, Exit or Restart) through the
 * callback given to Show. Show must come before any button handler, because it creates the
 * Argument that each handler writes into. Restart is gated: offline it acts as Resume. With no
 * eggs and the network not skipped, it opens a popup offering the egg shop and leaves this dialog
 * open.
 */
using System;
using UnityEngine;

public class GamePauseDialog : MonoBehaviour
{
	public enum CloseType
	{
		Resume,
		Setting,
		Exit,
		Restart
	}

	public class Argument
	{
		public CloseType CloseType;
	}

	public GameObject RetryButton;

	private Action<Argument> _closeCallback;

	private Argument _argument;

	public void Show(Action<Argument> closeCallback)
	{
		_argument = new Argument();
		// Retry is shown only outside any tutorial and when online.
		RetryButton.SetActive(G.TutorialState == TutorialType.None && !G.IsOfflineMode);
		_closeCallback = closeCallback;
	}

	private void Close()
	{
		// Unlike GameEndDialog, this has no closed flag, so each button press invokes the callback
		// again. With no callback set, the press does nothing.
		if (_closeCallback != null)
		{
			_closeCallback(_argument);
		}
	}

	public void OnResumeButtonClick()
	{
		_argument.CloseType = CloseType.Resume;
		Close();
	}

	public void OnSettingButtonClick()
	{
		_argument.CloseType = CloseType.Setting;
		Close();
	}

	public void OnRestartButtonClick()
	{
		if (G.IsOfflineMode)
		{
			OnResumeButtonClick();
			return;
		}
		// Eggs < 1 blocks restart unless the network is skipped. The popup's callback opens the
		// shop only when the user agrees.
		if (G.PlayerDataInfo.Eggs < 1 && !G.Net.IsSKipNetwork())
		{
			G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NotEnoughEgg_AskGotoShop), delegate(bool res)
			{
				if (res)
				{
					G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_EggShop).GetComponent<ShopPopupBase>().InitShopPopup(2);
				}
			}, false);
		}
		else
		{
			_argument.CloseType = CloseType.Restart;
			Close();
		}
	}

	public void OnExitButtonClick()
	{
		_argument.CloseType = CloseType.Exit;
		Close();
	}
}
