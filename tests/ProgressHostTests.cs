using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// New players on the start program, each on a machine of their own (a fresh data folder) and a
/// server stand-in of the test's own: the first day and the next, and the social logins.
/// </summary>
public class ProgressHostTests
{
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
            string machine = HostProcess.NewDataPath();
            // First day: the server's notice (hidden for the rest of the day), then the attendance, whose
            // rewards (Config.StackReward, Config.LoginGoods[0]) are in the mailbox: one taken, then all.
            // The mailbox's notices tab lists the notice; its row opens it.
            string first = HostProcess.Run(machine, port, "wait 3|ChangeLang 2|wait 10|OnGuestLoginButtonClick|wait 10|show|OnNoticeClicked|OnPointerClick Toggle|wait 1|show"
                + "|Escape|wait 1|OpenMailBox|wait 2|OnPointerClick ETCPopupItem 0|wait 3|show|Escape|wait 1|GetAllItems|wait 3|show"
                + "|Escape|wait 1|SelectTab 0|wait 3|show|OnPointerClick ETCPopupItem 0|wait 1|show|quit");
            string id = LoginId(first);
            var shown = Shown(first);
            Assert.Contains("popups: Popup_FullScreenNotice,", shown[0]);
            Assert.Contains("Application.OpenURL: " + GameServer.Config.Banners["a_big_en"][0].ClickUrl, first);
            Assert.Contains("popups: Popup_Attend,", shown[1]);
            // One of the two (whichever mail came first) is credited.
            Assert.Contains(shown[2].Substring(shown[2].IndexOf("gold ")), new[] { "gold 1300, jewels 50, hearts 5", "gold 1000, jewels 55, hearts 5" });
            Assert.EndsWith("gold 1300, jewels 55, hearts 5", shown[3]);
            Assert.Contains("popups: Popup_NoticeAndMail, tutorial None, gold 1300, jewels 55, hearts 5\n  " + GameServer.Config.Banners["a_big_en"][0].Title + " | View\n", first);
            Assert.Contains("popups: Popup_NoticeAndMail, Popup_FullScreenNotice,", shown[5]);
            Assert.Equal("1300", server.Value(id, "gold"));
            Assert.Equal("55", server.Value(id, "gem"));

            // The same day again: neither the notice nor the attendance; taking all from the empty mailbox gives nothing.
            string second = HostProcess.Run(machine, port, "wait 20|show|OpenMailBox|wait 2|GetAllItems|wait 3|show|quit");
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
            string machine = HostProcess.NewDataPath();
            string first = HostProcess.Run(machine, port, "wait 3|ChangeLang 2|wait 10|OnFacebookLoginButtonClick|wait 15|quit");
            string id = LoginId(first);
            Assert.Contains("Login:: MainScene StartScene", first);
            Assert.StartsWith("facebook:", server.Value(id, "social_list"));
            string second = HostProcess.Run(machine, port, "wait 20|quit");
            Assert.Contains("LOGIN_SOCIAL", second);
            Assert.Equal(id, LoginId(second));
            Assert.Contains("Login:: MainScene StartScene", second);

            // Google Play on another machine: another account, linked to the Play Games id.
            string google = HostProcess.Run(HostProcess.NewDataPath(), port, "wait 3|ChangeLang 2|wait 10|OnGoogleLoginButtonClick|wait 15|quit");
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
