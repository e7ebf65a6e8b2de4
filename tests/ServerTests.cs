using UnityEngine;
using Xunit;

/// <summary>
/// The game's network code (NetworkRequest over Net_ST and NetSocket) against the server stand-in, for
/// the guest account the session joined and logged in with.
/// </summary>
[Collection("Game")]
public class ServerTests
{
    readonly GameSession _game;

    public ServerTests(GameSession game)
    {
        _game = game;
    }

    NetReply Call(System.Func<NetReply, System.Collections.IEnumerator> request)
    {
        var reply = new NetReply();
        G.Net.StartCoroutine(request(reply));
        _game.RunUntil(() => reply.IsComplete, 10f);
        return reply;
    }

    [Fact]
    public void GuestReadsItsMoneyAndBuysAnItemIntoTheInventory()
    {
        string loginId = G.PlayerDataInfo.LoginId;
        Assert.True(Call(r => G.Net.ProcessGetInvenNow(r)).IsSuccess);
        Assert.Equal(_game.Server.Value(loginId, "gold"), Net_ST.I.INVEN_GOLD.ToString());
        Assert.Equal(_game.Server.Value(loginId, "gem"), Net_ST.I.INVEN_GEM.ToString());

        int owned = Net_ST.I.GetInvenItemCount((int)ItemSubType.GameHp20);
        int gold = Net_ST.I.INVEN_GOLD;
        Assert.True(Call(r => G.Net.ProcessBuyInvenItem(r, (int)ItemSubType.GameHp20)).IsSuccess);
        Assert.Equal(owned + 1, Net_ST.I.GetInvenItemCount((int)ItemSubType.GameHp20));
        Assert.Equal(owned + 1, _game.Server.ItemCount(loginId, (int)ItemSubType.GameHp20));
        Assert.True(Net_ST.I.INVEN_GOLD < gold);
        Assert.Equal(_game.Server.Value(loginId, "gold"), Net_ST.I.INVEN_GOLD.ToString());
    }
}
