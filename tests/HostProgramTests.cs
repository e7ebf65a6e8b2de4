using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// The start program as the README runs it, twice on one machine: the first run shows the intro and
/// its language popup, a guest logs in; the second run skips the intro and logs in by itself.
/// </summary>
public class HostProgramTests
{
    static string Run(string dataPath, int port, string input)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " --speed 25")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
        start.Environment["GAME_SERVER_HOST"] = "127.0.0.1";
        start.Environment["GAME_SERVER_PORT"] = port.ToString();
        using (var process = Process.Start(start))
        {
            process.StandardInput.Write(input.Replace("|", "\n") + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000));
            return output;
        }
    }

    [Fact]
    public void SecondRunSkipsTheIntroAndLogsInAgain()
    {
        var server = new GameServer.Server { Output = null };
        int port = server.Start(0);
        try
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "files");
            string first = Run(dataPath, port, "wait 3|ChangeLang 2|wait 10|OnGuestLoginButtonClick|wait 15|quit");
            Assert.Contains("Login:: StartIntro", first);
            Assert.Contains("> LoginScene.OnGuestLoginButtonClick", first);
            Assert.Contains("Login:: MainScene StartScene", first);

            string second = Run(dataPath, port, "wait 20|quit");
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
