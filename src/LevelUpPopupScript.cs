using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelUpPopupScript : MonoBehaviour
{
	[SerializeField]
	Animation LevelUpPopupAni;
	/// <summary>
	/// 레벨업 수치
	/// </summary>
	[SerializeField]
	Text levelText;
	/// <summary>
	/// 받은 보석
	/// </summary>
	[SerializeField]
	Text jewelText;
   /// <summary>
	/// 받은 골드
	/// </summary>
	[SerializeField]
    Text goldText;
	/// <summary>
	/// 레벨업으로 올라간 보너스 수치
	/// </summary>
	[SerializeField]
	Text bonusText;		
	/// <summary>
	/// 확인 버튼 콜백
	/// </summary>
	Action callback = null;
	
	/// <summary>
	/// 레벨업 팝업, 레벨업 체크에 따라 작동
	/// </summary>
	/// <param name="upgradedLevel"></param>
	/// <param name="jewel"></param>
	/// <param name="gold"></param>
	/// <param name="bonus"></param>
	/// <param name="__callback"></param>
	public void SetLevelUpPopup( int upgradedLevel, int jewel, int gold, int bonus, Action __callback)
	{
		// The values are shown as given. The stored callback replaces any earlier one.
		this.levelText.text = upgradedLevel.ToString();
		this.jewelText.text =  jewel.ToString();
		this.goldText.text = gold.ToString();
		this.bonusText.text = bonus + "%";
		
		this.callback = __callback;
	}

	/// <summary>
	/// 에니메이션 재생
	/// </summary>
	private void OnEnable()
	{
		// This runs on every activation, so each chained level-up replays the animation and sound.
		this.LevelUpPopupAni.Play();
		SoundManager.PlayEffectSound(SoundList.Sound_Effect_Upper, false);
	}

	public void Close()
	{
		// Deactivating before the callback lets a callback that reactivates this popup trigger
		// OnEnable again.
		this.gameObject.SetActive(false);
		if (this.callback != null)
			this.callback();
	}
}
