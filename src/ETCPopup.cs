/*
 * Tabbed popup in which each button under TabListContent selects the TabBodyContent at the same
 * index. Only the selected body stays active, and it is rebuilt through CreateObject each time it
 * is selected. OpenWithTab must run first, since it hands each body this popup and binds the
 * buttons. OnEnable and AfterScale are forwarded to every body, and closing refreshes the mail
 * count and starts gold and jewel achievement updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ETCPopup : PopupBase
{
	[SerializeField]
	List<TabBodyContent> tabBodyList = null;
	[SerializeField]
	private Transform TabListContent = null;

	/// <summary>
	/// Base for tab bodies; Init must give it the parent before a body uses parent.
	/// </summary>
	public abstract class TabBodyContent : MonoBehaviour
	{
		[SerializeField]
		protected GameObject item;
		[SerializeField]
		protected Transform content;

		protected ETCPopup parent;

		public abstract void OnEnable();
		public abstract void AfterScale();

		public abstract void CreateObject();

		public void Init(ETCPopup _parent)
		{
			this.parent = _parent;
		}
	}

	int nowTab = -1;

	public void OpenWithTab(int tabIndex)
	{
		tabBodyList.ForEach((i) => i.Init(this));

		for (int i = 0; i < TabListContent.childCount; i++)
		{
			int tab = i;
			// Old listeners are removed so repeated opens do not stack handlers; the tab copy
			// keeps each lambda from seeing the loop's final i.
			TabListContent.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
			TabListContent.GetChild(i).GetComponent<Button>().onClick.AddListener(() => SelectTab(tab));
		}
		SelectTab(tabIndex, true);
	}

	/// <summary>
	/// 컨텐츠에 대해서 리스트 업데이트
	/// </summary>
	public override void OnEnable()
	{
		for (int i = 0; i < tabBodyList.Count; i++)
			tabBodyList[i].OnEnable();

		base.OnEnable();
	}

	public override void AfterScale()
	{
		for (int i = 0; i < tabBodyList.Count; i++)
			tabBodyList[i].AfterScale();

		base.AfterScale();
	}

	public void SelectTab(int index, bool isInit = false)
	{
		// Reselecting the current tab does nothing unless isInit, so OpenWithTab always rebuilds
		// the requested tab.
		if (nowTab == index && !isInit)
			return;

		if (nowTab != -1)
			tabBodyList[nowTab].gameObject.SetActive(false);

		nowTab = index;
		ReloadTabStatus();

		tabBodyList[index].gameObject.SetActive(true);
		tabBodyList[index].CreateObject();
	}

	private void ReloadTabStatus()
	{
		for (int i = 0; i < TabListContent.childCount; i++)
		{
			// Child 1 of each tab button is shown on unselected tabs and hidden on the selected
			// one.
			TabListContent.GetChild(i).GetChild(1).gameObject.SetActive(i != nowTab);
		}
	}

	public void OpenAttendPopup()
	{
		G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Attend).GetComponent<AttendancePopup>().InitAttendPopup();
	}

	public override void OnClose()
	{
		FindObjectOfType<TopMenuScript>().SetMailNotiCount(G.PostList.Count);
		StartCoroutine(AchievementData.AchivementSetValue((int)Net_ST.I.INVEN_GOLD, (int)Achievement.AchivementId.HoldGold, null));
		StartCoroutine(AchievementData.AchivementSetValue((int)Net_ST.I.INVEN_GEM, (int)Achievement.AchivementId.HoldJewel, null));
		base.OnClose();
	}
}
