using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// The start program as the README runs it, as a child process with piped taps ('|' between lines).
/// </summary>
static class HostProcess
{
    /// <summary>A machine of its own: a data folder that no run has used.</summary>
    public static string NewDataPath()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "files");
    }

    /// <summary>Runs the program on a server stand-in at the port (0: the program starts its own) and returns what it printed.
    /// At ten times the real speed a reply late by a busy machine still lands within the waits (at 25 a login
    /// could outlast them). appVersion, when given, is the app version the program's own server publishes.</summary>
    public static string Run(string dataPath, int port, string input, out int exitCode, int speed = 10, string appVersion = null)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " --speed " + speed)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
        start.Environment.Remove("GAME_SERVER_HOST");
        if (appVersion != null)
            start.Environment["GAME_SERVER_APP_VERSION"] = appVersion;
        if (port != 0)
        {
            start.Environment["GAME_SERVER_HOST"] = "127.0.0.1";
            start.Environment["GAME_SERVER_PORT"] = port.ToString();
        }
        using (var process = Process.Start(start))
        {
            process.StandardInput.Write(input.Replace("|", "\n") + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000));
            exitCode = process.ExitCode;
            return output;
        }
    }

    public static string Run(string dataPath, int port, string input)
    {
        return Run(dataPath, port, input, out _);
    }
}
