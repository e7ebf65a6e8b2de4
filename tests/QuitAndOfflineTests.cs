using System;
using Xunit;

/// <summary>
/// Jobs that need a fresh game or the server down, run through the start program as a child process
/// with its own server stand-in: quitting with the back key, and playing offline.
/// </summary>
public class QuitAndOfflineTests
{
    [Fact]
    public void BackKeyAsksToQuitAndYesEndsTheProgramAtOnce()
    {
        string dataPath = HostProcess.NewDataPath();
        // A first run in Korean: during the intro the back key asks to quit, the back key again closes
        // the question, and "yes" ends the program before the lines after it.
        string first = HostProcess.Run(dataPath, 0, "wait 3|ChangeLang 1|wait 2|Escape|wait 1|show|Escape|wait 1|show|Escape|wait 1|OnButtonClicked 1|wait 5|show|quit", out int code);
        Assert.Contains("scene 03_Intro, popups: Popup_IsOpenedNewSomething, gold 0, jewels 0, hearts 0\n  예 | 아니오 | 게임을 끝낼까요?", first);
        Assert.Contains("scene 03_Intro, gold", first);
        Assert.DoesNotContain("Application.Quit", first);
        Assert.NotEqual(0, code);

        // The next run keeps the language chosen: no language popup, and in the login scene the
        // question is Korean again; "no" keeps the game on.
        string second = HostProcess.Run(dataPath, 0, "wait 15|Escape|wait 1|show|OnButtonClicked 2|wait 1|show|quit", out code);
        Assert.DoesNotContain("Popup_LangSelect", second);
        Assert.Contains("scene LoginScene, popups: Popup_IsOpenedNewSomething, gold 0, jewels 0, hearts 0\n  예 | 아니오 | 게임을 끝낼까요?", second);
        Assert.Contains("scene LoginScene, gold", second);
        Assert.Equal(0, code);
    }

    [Fact]
    public void WithTheServerDownTheGameGoesOfflineAndReportsTheOfflinePlaysOnceBackOnline()
    {
        string output = HostProcess.Run(HostProcess.NewDataPath(), 0,
            // A first start with the server down: the login's version check fails and the player
            // chooses to play offline; a run ends in the result scene.
            "server stop|wait 3|ChangeLang 2|wait 12|show|OnButtonClicked 2|wait 10|show|" +
            "GameStart 1|wait 8|OnPauseButtonClick|OnExitButtonClick|wait 15|show|GotoMainScene|wait 10|" +
            // Reconnecting while the server is still down fails and stays offline.
            "ReConnect|OnButtonClicked 1|wait 3|show|OnButtonClicked 2|wait 1|" +
            // Once the server is back (and the game's socket has found it again), reconnecting goes to
            // the login, and the guest login reports the offline play.
            "server start|wait 8|ReConnect|OnButtonClicked 1|wait 5|show|OnButtonClicked 0|wait 5|" +
            "OnGuestLoginButtonClick|wait 15|show|quit", out int code);
        Assert.Equal(0, code);
        Assert.Contains("scene LoginScene, popups: Popup_IsOpenedNewSomething, gold 0, jewels 0, hearts 0\n  Yes | No | The network is unstable. / Connect again? / Cancel to play offline.", output);
        Assert.Contains("Login:: MainScene StartScene", output);
        Assert.Contains("> OfflineModeController.GameStart", output);
        Assert.Contains("scene 02_GameEndScene, gold", output);
        string reconnecting = output.Substring(output.IndexOf("> OfflineModeController.ReConnect", StringComparison.Ordinal));
        Assert.Contains("\n  Yes | No | The network is unstable. / Connect again? / Cancel to play offline.", reconnecting);
        Assert.DoesNotContain("Exception", output);
        string reconnected = output.Substring(output.IndexOf("Connected to the network.", StringComparison.Ordinal));
        Assert.Contains("> LoginScene.OnGuestLoginButtonClick", reconnected);
        Assert.Contains("플레이_오프라인|1", reconnected);
        Assert.Contains("scene 01_MainMenuScene", reconnected);
    }
}
