/*
 * Ties local notification scheduling to the app lifecycle. Starting or resuming cancels every
 * pending notification, and quitting or suspending schedules one for when eggs reach the inventory
 * maximum. Scheduling honours the ClientSettings push and vibration options. Failures from the
 * Android notification manager are logged as warnings, not thrown.
 */
using System;
using SA.Common.Pattern;
using SA.Common.Util;
using UnityEngine;

public static class LocalNotificationManager
{
	public static void RequestPermission()
	{
	}

	public static void OnStartApp()
	{
		CancelAllNotification();
		RequestPermission();
	}

	public static void OnResumeApp()
	{
		CancelAllNotification();
	}

	public static void OnQuitApp()
	{
		ReserveEggFullNotification();
	}

	public static void OnSuspendApp()
	{
		ReserveEggFullNotification();
	}

	public static void CancelAllNotification()
	{
		try
		{
			Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex.ToString());
		}
	}

	public static void ReserveNotification(string title, string message, int time)
	{
		if (!ClientSettings.PushNotice)
		{
			return;
		}
		AndroidNotificationBuilder androidNotificationBuilder = new AndroidNotificationBuilder(IdFactory.NextId, title, message, time);
		androidNotificationBuilder.SetIconName("ic_push");
		androidNotificationBuilder.SetLargeIcon("ic_push");
		androidNotificationBuilder.SetVibration(ClientSettings.Vibrate);
		try
		{
			Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(androidNotificationBuilder);
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex.ToString());
		}
	}

	private static void ReserveEggFullNotification()
	{
		if (G.PlayerDataInfo.Eggs >= Net_ST.I.INVEN_HEART_MAX)
		{
			return;
		}
		// With INVEN_HEART_MAX 5 and 2 eggs this gives (5 - 2 - 1) * 420 = 840, and then
		// INVEN_HEART_SEC is added. A full inventory returned above, so it schedules nothing.
		int timeInSec = (Net_ST.I.INVEN_HEART_MAX - G.PlayerDataInfo.Eggs - 1) * 420;
		timeInSec += Net_ST.I.INVEN_HEART_SEC;
		ReserveNotification(GameStringManager.GetString(GameStringEnum.str_Ready), GameStringManager.GetString(GameStringEnum.str_EggsAreFuil), timeInSec);
	}
}
