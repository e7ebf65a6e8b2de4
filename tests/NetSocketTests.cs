using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's socket on a server of the test's own: a second NetSocket, kept inactive so that it
/// hands nothing to the running game, is connected by hand and its frame is run by the test.
/// </summary>
[Collection("Game")]
public class NetSocketTests
{
    readonly GameSession _game;

    public NetSocketTests(GameSession game)
    {
        _game = game;
    }

    static NetSocket NewSocket(int port)
    {
        var go = new GameObject("Test Net Socket");
        go.SetActive(false);
        var socket = go.AddComponent<NetSocket>();
        socket.m_URL = "127.0.0.1";
        socket.m_PORT = port;
        return socket;
    }

    static void Close(NetSocket socket)
    {
        socket.CloseSocket();
        Object.DestroyImmediate(socket.gameObject);
    }

    [Fact]
    public void MessagesSplitAcrossReadsArriveOnceAndWhole()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var socket = NewSocket(((IPEndPoint)listener.LocalEndpoint).Port);
        try
        {
            socket.Connect();
            using (var server = listener.AcceptTcpClient())
            {
                var messages = GameSession.Field<List<string>>(socket, "m_MSG");
                string[] Received() { lock (messages) return messages.ToArray(); }
                // Two messages and the start of a third in one read, the rest of the third in the next.
                server.GetStream().Write(Encoding.UTF8.GetBytes("CHUNK|1234\0ALERT|one\0ALERT|tw"));
                _game.RunUntil(() => Received().Length >= 2);
                server.GetStream().Write(Encoding.UTF8.GetBytes("o\0"));
                _game.RunUntil(() => Received().Contains("ALERT|two"));
                Assert.Equal(new[] { "CHUNK|1234", "ALERT|one", "ALERT|two" }, Received());
            }
        }
        finally
        {
            Close(socket);
            listener.Stop();
        }
    }

    [Fact]
    public void AConnectStillPendingStaysConnectingAndIsNotStartedAgain()
    {
        // A server whose accept queue is full drops new connection requests, so the next connect waits.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start(0);
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var queued = new List<TcpClient>();
        while (queued.Count < 8)
        {
            var client = new TcpClient();
            queued.Add(client);
            if (!client.BeginConnect(IPAddress.Loopback, port, null, null).AsyncWaitHandle.WaitOne(300))
                break;
        }
        var socket = NewSocket(port);
        try
        {
            socket.Connect();
            var pending = GameSession.Field<Socket>(socket, "Sock");
            var update = typeof(NetSocket).GetMethod("Update", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            for (int frame = 0; frame < 10; frame++)
            {
                update.Invoke(socket, null);
                Thread.Sleep(10);
            }
            Assert.False(pending.Connected);
            Assert.Equal(SOCKET_STATE.CONNECTING, socket.STATE);
            // A send while connecting asks for a connect, which leaves the pending one alone.
            socket.Send("me");
            Assert.Same(pending, GameSession.Field<Socket>(socket, "Sock"));
        }
        finally
        {
            Close(socket);
            queued.ForEach(c => c.Close());
            listener.Stop();
        }
    }
}
