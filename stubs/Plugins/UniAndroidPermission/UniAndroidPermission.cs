// Stand-in for UniAndroidPermission (runtime permissions on Android). Not the real plug-in: a plain
// .NET replacement written from the game's calls. Every permission is granted.
using System;
using UnityEngine;
using UnityStubs.Plugins;

public enum AndroidPermission { READ_EXTERNAL_STORAGE, WRITE_EXTERNAL_STORAGE }

public class UniAndroidPermission : MonoBehaviour
{
    public static bool IsPermitted(AndroidPermission permission) { return true; }

    /// <summary>Granted: onAllow runs on the next frame.</summary>
    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        Debug.Log("UniAndroidPermission.RequestPremission " + permission + ": granted");
        PluginLoop.NextFrame(() => onAllow?.Invoke());
    }
}
