using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// A new player's money mistakes, through the start program with piped taps: too little gold to
/// upgrade a character, too few jewels to buy one. The popups say so and nothing is spent.
/// </summary>
public class EconomyHostTests
{
    [Fact]
    public void NewPlayerShortOfGoldOrJewelsIsOfferedTheShop()
    {
        var server = new GameServer.Server { Output = null };
        int port = server.Start(0);
        try
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " --speed 25")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "files");
            start.Environment["GAME_SERVER_HOST"] = "127.0.0.1";
            start.Environment["GAME_SERVER_PORT"] = port.ToString();
            string output;
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n",
                    "wait 3", "ChangeLang 2", "wait 10", "OnGuestLoginButtonClick", "wait 15", "Escape", "wait 1", "Escape", "wait 2",
                    // The first character upgraded with the 1000 gold a new player has, then once more.
                    "OnCharClicked 1", "wait 1", "OnButtonDown 0", "wait 1", "OnButtonClicked 1", "wait 2", "OnButtonClicked 0", "wait 1",
                    "OnButtonDown 0", "wait 1", "OnButtonClicked 1", "wait 2", "show", "OnButtonClicked 2", "wait 1", "Escape", "wait 1",
                    // The second character costs 60 jewels; a new player has 50. Yes opens the jewel shop.
                    "OnCharClicked 2", "wait 1", "OnButtonDown 1", "wait 1", "OnButtonClicked 1", "wait 2", "show", "OnButtonClicked 1", "wait 2",
                    "show", "quit") + "\n");
                process.StandardInput.Close();
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));
            }

            Assert.Contains("Not enough gold. Go to the shop?", output);
            Assert.Contains("Not enough jewels. Go to the shop?", output);
            Assert.Contains("popups: Popup_CharacterInfo, Popup_IsOpenedNewSomething, tutorial None, gold 0, jewels 50", output);
            Assert.Contains("popups: Popup_CharacterInfo, Popup_JewelShop, tutorial None, gold 0, jewels 50", output);
            Assert.DoesNotContain("[Exception]", output);
            Assert.Equal("0", server.Value("guest10001", "gold"));
            Assert.Equal("50", server.Value("guest10001", "gem"));
        }
        finally
        {
            server.Stop();
        }
    }
}
