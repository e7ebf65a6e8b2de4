/*
 * Ties app lifecycle events to the game's services. Pause and resume are passed to IgawHelper and
 * LocalNotificationManager, and the first resume also sends a "Start" in-app activity. Quitting
 * tells Net_ST to exit and sends "End". QuitApp ends the process directly, and Vibrate follows the
 * player's vibration setting.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DeviceManager : MonoBehaviour
{
    /// <summary>
    /// 첫번째 실행 여부
    /// </summary>
    private bool _isFirst = true;

    public void Vibrate()
    {
        if (ClientSettings.Vibrate == true)
            Handheld.Vibrate();
    }

    /// <summary>
    /// pauseStatus true means the app went to the background and false means it returned.
    /// </summary>
    protected void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            Debug.Log("go to Background");
            IgawHelper.End();
            LocalNotificationManager.OnSuspendApp();
        }
        else
        {
            Debug.Log("go to Foreground");
            IgawHelper.Start();
            LocalNotificationManager.OnResumeApp();

            // 처음 실행 되었으면 Retention Start 전송.
            if (this._isFirst)
            {
                Debug.Log("FirstRun");
                IgawHelper.SetInAppActivity("Start", string.Empty);
                this._isFirst = false;
            }
        }
    }

    protected void OnApplicationQuit()
    {
        Net_ST.I.Exit();
        LocalNotificationManager.OnQuitApp();
        IgawHelper.SetInAppActivity("End", string.Empty);
    }

    /// <summary>
    /// Each thread object is disposed on its own, with errors logged so one failure doesn't stop
    /// the loop. Application.Quit runs only if Kill throws or returns.
    /// </summary>
    public void QuitApp()
	{
        ProcessThreadCollection pc = Process.GetCurrentProcess().Threads;
        foreach (ProcessThread p in pc)
        {
            try
            {
                p.Dispose();
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }

        try
        {
            Process.GetCurrentProcess().Kill();
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }

        Application.Quit();
    }
}
