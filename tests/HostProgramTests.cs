using Xunit;

/// <summary>
/// The start program as the README runs it, twice on one machine: the first run shows the intro and
/// its language popup, a guest logs in; the second run skips the intro and logs in by itself.
/// </summary>
public class HostProgramTests
{
    [Fact]
    public void SecondRunSkipsTheIntroAndLogsInAgain()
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
        }
        finally
        {
            server.Stop();
        }
    }
}
