// Stand-in for the game's server (not the real one): TCP listener, framing and checksums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1, greets each connection with "CHUNK|key", and answers every request
    /// "tag|chk|body\0" with exactly one reply, in order. It never sends anything unasked.
    /// </summary>
    public sealed class Server
    {
        private readonly Game _game = new Game();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;
        private volatile bool _running;

        public int Port { get; private set; }

        /// <summary>Where logs and notices are printed; Console.Out unless set (null = silent).</summary>
        public TextWriter Output
        {
            get { return _game.Output; }
            set { _game.Output = value; }
        }

        /// <summary>A value the account of that login id holds (gold, gem, heart or a stored name), or null.</summary>
        public string Value(string loginId, string name)
        {
            return _game.ReadValue(loginId, name);
        }

        /// <summary>How many of an inventory item the account of that login id holds.</summary>
        public int ItemCount(string loginId, int uid)
        {
            return _game.ReadItemCount(loginId, uid);
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port. Returns the port.</summary>
        public int Start(int port)
        {
            if (_listener != null)
                throw new InvalidOperationException("The server is already started.");

            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer accept" }.Start();
            return Port;
        }

        /// <summary>Stops listening and closes every open connection. The state is kept.</summary>
        public void Stop()
        {
            _running = false;
            if (_listener != null)
            {
                _listener.Stop();
                _listener = null;
            }
            lock (_clients)
            {
                foreach (var client in _clients)
                    client.Close();
                _clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            var listener = _listener;
            while (_running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException) { break; }
                catch (ObjectDisposedException) { break; }
                catch (InvalidOperationException) { break; }

                lock (_clients)
                    _clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "GameServer client" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            // A key of at least two digits: the client mistakes "CHUNK|5" for a normal reply.
            var session = new Session((ushort)Random.Shared.Next(10, 65536));
            try
            {
                client.NoDelay = true;
                NetworkStream stream = client.GetStream();
                Send(stream, "CHUNK|" + session.Key);

                var pending = new List<byte>();
                var buffer = new byte[4096];
                while (true)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return;
                    for (int i = 0; i < read; i++)
                    {
                        if (buffer[i] != 0)
                        {
                            pending.Add(buffer[i]);
                            continue;
                        }
                        string message = Encoding.UTF8.GetString(pending.ToArray());
                        pending.Clear();
                        if (message.Length == 0 || message == "me")
                            continue; // heartbeat: no answer
                        if (message == "exit")
                            return;
                        Send(stream, Answer(session, message));
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            // Stop closed the connection before its thread began serving it.
            catch (Exception) when (!_running) { }
            finally
            {
                lock (_clients)
                    _clients.Remove(client);
                client.Close();
            }
        }

        private string Answer(Session session, string message)
        {
            int first = message.IndexOf('|');
            if (first <= 0)
                return "MSG|" + ErrorCode.TypeNotFound;
            int second = message.IndexOf('|', first + 1);
            if (second < 0)
                return "ERR|" + ErrorCode.BadChunk;

            string tag = message.Substring(0, first);
            string checksum = message.Substring(first + 1, second - first - 1);
            string body = message.Substring(second + 1);
            ushort value;
            if (!ushort.TryParse(checksum, out value) || value != Wire.Chunk8(session.Key, body))
                return "ERR|" + ErrorCode.BadChunk;

            try
            {
                return _game.Handle(session, tag, Wire.Split(body)).Format(tag, session.Key);
            }
            catch (Exception e)
            {
                // A fault in one handler must not end the process: the client gets FAIL.
                Console.Error.WriteLine("GameServer: " + tag + " failed: " + e);
                return "MSG|" + ErrorCode.Fail;
            }
        }

        private static void Send(NetworkStream stream, string message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message + "\0");
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>One connection: its checksum key, who is logged in, and the friends found by "fc".</summary>
    internal sealed class Session
    {
        public readonly ushort Key;
        public Account Account;
        public List<Account> Friends = new List<Account>();

        public Session(ushort key)
        {
            Key = key;
        }
    }
}
