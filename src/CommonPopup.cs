/*
 * Message popup with one button whose label defaults to the localized OK string, plus an optional
 * callback that runs when it closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonPopup : PopupBase
{
	protected System.Action callback = null;
	[SerializeField]
	private Text btnText;

	public void InitCommonPopup(string popupText, System.Action __callback = null)
	{
		InitCommonPopup(popupText, GameStringManager.GetString(GameStringEnum.str_Ok), __callback);
	}

	public void InitCommonPopup(string popupText, string __btnText, System.Action __callback = null)
	{
		Init(popupText, 34);
		btnText.text = __btnText;
		callback = __callback;
	}

	public override void OnClose()
	{
		// Unlike AttendRewardPopup, the callback runs before base.OnClose.
		if (callback != null)
			callback();

		base.OnClose();
	}
}
