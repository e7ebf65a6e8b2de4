using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// New players on the start program, each on a machine of their own (a fresh data folder) and a
/// server stand-in of the test's own: the first day and the next, and the social logins.
/// </summary>
public class ProgressHostTests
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
            process.StandardInput.Write(input.Replace("|", "\n") + "\nquit\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000));
            return output;
        }
    }

    static string NewMachine()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "files");
    }

    /// <summary>The lines "show" printed, in order.</summary>
    static string[] Shown(string output)
    {
        return output.Split('\n').Where(l => l.StartsWith("scene ")).Select(l => l.TrimEnd()).ToArray();
    }

    static string LoginId(string output)
    {
        return Regex.Match(output, @"SerUserId: (\S+)").Groups[1].Value;
    }

    [Fact]
    public void TheNoticeAndAttendanceComeOnceADayAndTheirMailIsTaken()
    {
        var server = new GameServer.Server { Output = null };
        int port = server.Start(0);
        try
        {
            string machine = NewMachine();
            // First day: the server's notice (hidden for the rest of the day), then the attendance, whose
            // rewards (Config.StackReward, Config.LoginGoods[0]) are in the mailbox: one taken, then all.
            string first = Run(machine, port, "wait 3|ChangeLang 2|wait 10|OnGuestLoginButtonClick|wait 10|show|OnNoticeClicked|OnPointerClick Toggle|wait 1|show"
                + "|Escape|wait 1|OpenMailBox|wait 2|OnPointerClick ETCPopupItem 0|wait 3|show|Escape|wait 1|GetAllItems|wait 3|show");
            string id = LoginId(first);
            var shown = Shown(first);
            Assert.Contains("popups: Popup_FullScreenNotice,", shown[0]);
            Assert.Contains("Application.OpenURL: " + GameServer.Config.Banners["a_big_en"][0].ClickUrl, first);
            Assert.Contains("popups: Popup_Attend,", shown[1]);
            // One of the two (whichever mail came first) is credited.
            Assert.Contains(shown[2].Substring(shown[2].IndexOf("gold ")), new[] { "gold 1300, jewels 50, hearts 5", "gold 1000, jewels 55, hearts 5" });
            Assert.EndsWith("gold 1300, jewels 55, hearts 5", shown[3]);
            Assert.Equal("1300", server.Value(id, "gold"));
            Assert.Equal("55", server.Value(id, "gem"));

            // The same day again: neither the notice nor the attendance; taking all from the empty mailbox gives nothing.
            string second = Run(machine, port, "wait 20|show|OpenMailBox|wait 2|GetAllItems|wait 3|show");
            shown = Shown(second);
            Assert.Equal("scene 01_MainMenuScene, tutorial None, gold 1300, jewels 55, hearts 5", shown[0]);
            Assert.EndsWith("gold 1300, jewels 55, hearts 5", shown[1]);
            Assert.Equal("1300", server.Value(id, "gold"));
            Assert.Equal("55", server.Value(id, "gem"));
            Assert.DoesNotContain("[Exception]", first + second);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void FacebookAndGoogleLoginsFromTheLoginSceneJoinAndLinkAnAccount()
    {
        var server = new GameServer.Server { Output = null };
        int port = server.Start(0);
        try
        {
            // Facebook: a new account linked to the Facebook id; the next start logs in with Facebook by itself.
            string machine = NewMachine();
            string first = Run(machine, port, "wait 3|ChangeLang 2|wait 10|OnFacebookLoginButtonClick|wait 15");
            string id = LoginId(first);
            Assert.Contains("Login:: MainScene StartScene", first);
            Assert.StartsWith("facebook:", server.Value(id, "social_list"));
            string second = Run(machine, port, "wait 20");
            Assert.Contains("LOGIN_SOCIAL", second);
            Assert.Equal(id, LoginId(second));
            Assert.Contains("Login:: MainScene StartScene", second);

            // Google Play on another machine: another account, linked to the Play Games id.
            string google = Run(NewMachine(), port, "wait 3|ChangeLang 2|wait 10|OnGoogleLoginButtonClick|wait 15");
            Assert.Contains("Login:: MainScene StartScene", google);
            Assert.NotEqual(id, LoginId(google));
            Assert.StartsWith("google:g", server.Value(LoginId(google), "social_list"));
            Assert.DoesNotContain("[Exception]", first + second + google);
        }
        finally
        {
            server.Stop();
        }
    }
}
