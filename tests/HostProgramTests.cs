using System;
using Xunit;

/// <summary>
/// The start program as the README runs it, on one machine: the first run shows the intro and its
/// language popup, a guest logs in; later runs skip the intro and log in by themselves, unless cut or played offline.
/// </summary>
public class HostProgramTests
{
    [Fact]
    public void LaterRunsSkipTheIntroAndLogInAgainUnlessCutOrOffline()
    {
        var server = new GameServer.Server { Output = null };
        int port = server.Start(0);
        try
        {
            string dataPath = HostProcess.NewDataPath();
            string first = HostProcess.Run(dataPath, port, "wait 3|ChangeLang 2|wait 10|OnGuestLoginButtonClick|wait 15|quit");
            Assert.Contains("Login:: StartIntro", first);
            Assert.Contains("> LoginScene.OnGuestLoginButtonClick", first);
            Assert.Contains("Login:: MainScene StartScene", first);

            string second = HostProcess.Run(dataPath, port, "wait 20|quit");
            Assert.DoesNotContain("Login:: StartIntro", second);
            Assert.Contains("ProcessStartLoginGuest", second);
            Assert.Contains("Login:: MainScene StartScene", second);

            // A third start, at the real speed, cut while the main menu loads (from about 1.3 s to 1.95 s in):
            // the player stays on the login screen.
            string third = HostProcess.Run(dataPath, port, "wait 1.6|CutAutoLogin|wait 1.4|show|quit", out _, 1);
            int cut = third.IndexOf("> LoginScene.CutAutoLogin", StringComparison.Ordinal);
            Assert.InRange(third.IndexOf("Login:: Start MainScene Load", StringComparison.Ordinal), 0, cut);
            Assert.Contains("\nscene LoginScene,", third.Substring(cut));
            Assert.DoesNotContain("Login:: MainScene StartScene", third);

            // The login screen's offline button, tapped on a later start before the tables are loaded,
            // goes to the offline main menu, where a run starts.
            string output = HostProcess.Run(dataPath, port, "wait 0.5|OnOfflineButtonClick|wait 8|show|GameStart 1|wait 8|show|quit");
            string offline = output.Substring(output.IndexOf("> LoginScene.OnOfflineButtonClick", StringComparison.Ordinal));
            Assert.Contains("\nscene 01_MainMenuScene, gold 0, jewels 0, hearts 0\n", offline);
            Assert.Contains("\nscene GameScene, gold 0, jewels 0, hearts 0\nplayer row 0", offline.Substring(offline.IndexOf("> OfflineModeController.GameStart", StringComparison.Ordinal)));
            Assert.DoesNotContain("Exception", output);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AHigherServerVersionForcesTheUpdateAndNeverLogsIn()
    {
        string output = HostProcess.Run(HostProcess.NewDataPath(), 0, "wait 3|ChangeLang 2|wait 10|show|OnButtonClicked 0|wait 2|show|wait 5|quit", out _, appVersion: "1.2.0");
        Assert.Contains("popups: Popup_IsOpenedNewSomething, gold 0, jewels 0, hearts 0\n  OK | A new version is out. Please update. / 1.2.0\n", output);
        string closed = output.Substring(output.IndexOf("Application.OpenURL: https://", StringComparison.Ordinal));
        Assert.Contains("popups: Popup_IsOpenedNewSomething,", closed);
        Assert.DoesNotContain("Login:: StartSocialAuth", output);
    }
}
