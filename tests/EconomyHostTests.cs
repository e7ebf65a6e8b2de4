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
            string output = HostProcess.Run(HostProcess.NewDataPath(), port, string.Join("|",
                "wait 3", "ChangeLang 2", "wait 10", "OnGuestLoginButtonClick", "wait 15", "Escape", "wait 1", "Escape", "wait 2",
                // The first character upgraded with the 1000 gold a new player has, then once more.
                "OnCharClicked 1", "wait 1", "OnButtonDown 0", "wait 1", "OnButtonClicked 1", "wait 2", "OnButtonClicked 0", "wait 1",
                "OnButtonDown 0", "wait 1", "OnButtonClicked 1", "wait 2", "show", "OnButtonClicked 2", "wait 1", "Escape", "wait 1",
                // The second character costs 60 jewels; a new player has 50. Yes opens the jewel shop.
                "OnCharClicked 2", "wait 1", "OnButtonDown 1", "wait 1", "OnButtonClicked 1", "wait 2", "show", "OnButtonClicked 1", "wait 2",
                "show", "quit"));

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
