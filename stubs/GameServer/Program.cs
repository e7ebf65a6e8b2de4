// Stand-in for the game's server (not the real one): command-line host.
using System;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// Port from "--port N", else the GAME_SERVER_PORT environment variable, else 22345. Runs
        /// until the process is killed or standard input reaches its end.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = Config.DefaultPort;
            string env = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(env) && !int.TryParse(env, out port))
            {
                Console.Error.WriteLine("GAME_SERVER_PORT is not a number: " + env);
                return 2;
            }
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                    continue;
                }
                Console.Error.WriteLine("usage: GameServer [--port N]   (or GAME_SERVER_PORT=N)");
                return 2;
            }

            var server = new Server();
            int actual = server.Start(port);
            Console.WriteLine("Game server stand-in listening on 127.0.0.1:" + actual);
            Console.Out.Flush();

            while (Console.In.ReadLine() != null)
            {
            }
            server.Stop();
            return 0;
        }
    }
}
