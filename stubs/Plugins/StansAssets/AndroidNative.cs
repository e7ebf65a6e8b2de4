// Stand-in for Stan's Assets Android Native's local notifications and runtime permissions
// (AndroidNotificationManager, AndroidNotificationBuilder, PermissionsManager, AN_Permission,
// AN_GrantPermissionsResult). Not the real plug-in: a plain .NET replacement written from the game's
// calls. Nothing is shown: a scheduled notification is logged, and every permission is granted.
using System;
using SA.Common.Models;
using UnityEngine;
using UnityStubs.Plugins;

public class AndroidNotificationBuilder
{
    public AndroidNotificationBuilder(int id, string title, string message, int time)
    {
        Id = id;
        Title = title;
        Time = time;
    }

    public int Id { get; private set; }
    public string Title { get; private set; }
    /// <summary>Seconds from scheduling until it is due.</summary>
    public int Time { get; private set; }

    public void SetIconName(string name) { }
    public void SetLargeIcon(string name) { }
    public void SetVibration(bool vibration) { }
}

public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
    public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
    {
        Debug.Log("AndroidNotificationManager: scheduled #" + builder.Id + " \"" + builder.Title + "\" in " + builder.Time + " s");
        return builder.Id;
    }

    public void CancelAllLocalNotifications()
    {
        Debug.Log("AndroidNotificationManager: all notifications cancelled");
    }
}

public enum AN_Permission { READ_EXTERNAL_STORAGE, WRITE_EXTERNAL_STORAGE }

public class AN_GrantPermissionsResult : Result
{
    internal AN_GrantPermissionsResult() { }
}

public class PermissionsManager : SA.Common.Pattern.Singleton<PermissionsManager>
{
    public static event Action<AN_GrantPermissionsResult> ActionPermissionsRequestCompleted;

    /// <summary>Every permission is granted on the stand-in.</summary>
    public static bool IsPermissionGranted(AN_Permission permission) { return true; }

    public void RequestPermissions(params AN_Permission[] permissions)
    {
        Debug.Log("PermissionsManager.RequestPermissions " + string.Join(", ", permissions) + ": granted");
        PluginLoop.NextFrame(() => ActionPermissionsRequestCompleted?.Invoke(new AN_GrantPermissionsResult()));
    }
}
