// Stand-in for the engine's player (not Unity): the program's start. It starts the stand-in game
// server (unless GAME_SERVER_HOST names another), registers the scenes, loads the first scene and runs
// frames at Application.targetFrameRate until Application.Quit. Each line typed (or piped) is a tap:
// a handler name with its arguments (see Taps), "Escape", "show" (the game's state), "wait <seconds>",
// "scene <name>", "server stop|start" or "quit".
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // --speed N runs the game N times faster than real time.
            int speedArg = Array.IndexOf(args, "--speed");
            if (speedArg >= 0 && speedArg + 1 < args.Length)
                Engine.Speed = double.Parse(args[speedArg + 1], CultureInfo.InvariantCulture);

            GameServer.Server server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_HOST")))
            {
                server = new GameServer.Server();
                int port = server.Start(0);
                Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
                Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString(CultureInfo.InvariantCulture));
            }

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
            }) { IsBackground = true };
            reader.Start();

            Scenes.Register();
            SceneManager.LoadScene(Scenes.FirstScene);
            float waitUntil = 0f;
            while (!Engine.QuitRequested)
            {
                string line;
                while (Time.unscaledTime >= waitUntil && lines.TryTake(out line))
                {
                    var words = line.Trim().Split(' ');
                    if (words[0] == "quit") Application.Quit();
                    else if (words[0] == "wait" && words.Length > 1) waitUntil = Time.unscaledTime + float.Parse(words[1], CultureInfo.InvariantCulture);
                    else if (words[0] == "show") Console.WriteLine(Status.Show());
                    else if (words[0] == "scene" && words.Length > 1)
                    {
                        // A scene by its name, as the build's scene list loads it (the developer scene TestScene).
                        SceneManager.LoadScene(words[1]);
                        Console.WriteLine("> scene " + words[1]);
                    }
                    else if (words[0] == "server" && server != null && words.Length > 1)
                    {
                        if (words[1] == "stop") server.Stop(); else server.Start(int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT")));
                        Console.WriteLine("> server " + words[1]);
                    }
                    else if (line.Trim().Length > 0) Console.WriteLine("> " + (Taps.Tap(line) ?? "nothing has " + words[0]));
                }
                Engine.StepPaced();
            }
            Engine.Shutdown();
            if (server != null) server.Stop();
            return 0;
        }
    }
}
