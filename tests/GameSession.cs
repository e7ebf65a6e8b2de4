using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game for the tests of the "Game" collection, started as the host program starts it:
/// the server stand-in on a free loopback port, the scenes registered, ShowCI loaded; then, as a new
/// player, the intro's language popup and a guest login to the main menu.
/// </summary>
public sealed class GameSession : IDisposable
{
    public readonly GameServer.Server Server = new GameServer.Server { Output = null };
    public readonly List<string> Logs = new List<string>();
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "files");

    public GameSession()
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(DataPath);
        Engine.Speed = 25;
        Engine.FrameTime = 0;
        Debug.Writer = (type, text) => { lock (Logs) Logs.Add(type == LogType.Log ? text : type + ": " + text); };
        int port = Server.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
        Host.Scenes.Register();
        SceneManager.LoadScene(Host.Scenes.FirstScene);

        RunUntil(() => OpenPopup<SelectLangPopup>() != null);
        Tap("ChangeLang 2");
        RunUntil(() => G.ActiveSceneObject is LoginScene && Logged("StartLogin"));
        Run(2f);
        Tap("OnGuestLoginButtonClick");
        RunUntil(() => Logged("Login:: MainScene StartScene"));
    }

    public bool Logged(string text)
    {
        lock (Logs) return Logs.Any(l => l.Contains(text));
    }

    public string[] Errors()
    {
        lock (Logs) return Logs.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray();
    }

    /// <summary>Runs frames until the condition holds; fails after the simulated seconds.</summary>
    public void RunUntil(Func<bool> condition, float seconds = 60f)
    {
        if (!Engine.RunUntil(condition, seconds))
            lock (Logs) Assert.Fail("timed out at " + Time.unscaledTime + " in " + Host.Status.Show() + "\nlast log lines:\n" + string.Join("\n", Logs.Skip(Math.Max(0, Logs.Count - 15))));
    }

    public void Run(float seconds)
    {
        Engine.RunSeconds(seconds);
    }

    /// <summary>Taps a handler, as the host does for a typed line.</summary>
    public void Tap(string line)
    {
        Assert.True(Host.Taps.Tap(line) != null, "nothing to tap for " + line);
    }

    /// <summary>The popup of that script that is open last, or null.</summary>
    public T OpenPopup<T>() where T : Component
    {
        var manager = G.ActivePopupManager;
        if (manager == null) return null;
        var popup = manager.GetLastOpenPopup();
        // GetComponents: a blank popup asked by GetComponent for a script it lacks would grow one.
        return popup == null ? null : popup.GetComponents<T>().FirstOrDefault();
    }

    /// <summary>Waits for the game's message popup and answers it (0 OK, 1 yes, 2 no); returns its message.</summary>
    public string Answer(int button, float seconds = 20f)
    {
        RunUntil(() => OpenPopup<NewSomethingPopup>() != null, seconds);
        string text = Field<UnityEngine.UI.Text>(OpenPopup<NewSomethingPopup>(), "popupBodyText").text;
        Tap("OnButtonClicked " + button);
        Run(1f);
        return text;
    }

    /// <summary>Closes the open popups with the back key, as the player would.</summary>
    public void CloseAllPopups()
    {
        for (int i = 0; i < 10 && G.ActivePopupManager.NowOpendPopupCount > 0; i++)
        {
            Input.PressKey(KeyCode.Escape);
            Run(1f);
        }
    }

    /// <summary>Taps the move button whose input reaches a safe block in the next row.</summary>
    public void JumpToNextBlock(GameScene scene)
    {
        var player = scene.Controller.Player;
        var target = scene.Controller.Obstacle.GetNextObstacles(player.RowIndex + 1, false, true).First();
        var input = G.GameSettings.GetNeedInputType(target, player.RowIndex, player.ColumnIndex);
        string handler = input == G.GameSettings.InputLeft ? "OnMoveLeftButtonClick"
            : input == G.GameSettings.InputRight ? "OnMoveRightButtonClick"
            : input == G.GameSettings.InputCenterUp ? "OnMoveMiddleUpButtonClick" : "OnMoveMiddleButtonClick";
        int row = player.RowIndex;
        Tap(handler);
        RunUntil(() => player.RowIndex > row, 5f);
        Run(0.5f);
    }

    /// <summary>Leaves the run from the pause menu, waits for the result and goes back to the main menu.</summary>
    public void LeaveRunToTheMainMenu()
    {
        Tap("OnPauseButtonClick");
        Tap("OnExitButtonClick");
        RunUntil(() => UnityEngine.Object.FindObjectOfType<GameEndSceneScript>() != null);
        Run(3f);
        CloseAllPopups();
        Tap("GotoMainScene");
        RunUntil(() => G.ActiveSceneObject is MainMenuSceneScript);
        CloseAllPopups();
    }

    /// <summary>Whether the result scene's random box waits for a tap to open, its reward drawn.</summary>
    public static bool RandomBoxWaits()
    {
        var box = UnityEngine.Object.FindObjectOfType<RandomBox>();
        return box != null && Field<int>(box, "lastItemID") > 0 && Field<GameObject>(box, "blockObject").activeSelf;
    }

    /// <summary>Runs until the result scene shows its ranking, tapping open on the way each random box
    /// the run picked up, as the player does.</summary>
    public void RunUntilTheRanking(float seconds = 200f)
    {
        Func<bool> ranking = () => UnityEngine.Object.FindObjectOfType<GameEndSceneScript>() != null && OpenPopup<RankPopup>() != null;
        RunUntil(() => RandomBoxWaits() || ranking(), seconds);
        while (RandomBoxWaits())
        {
            Tap("blockObjTouched");
            RunUntil(() => !RandomBoxWaits() || ranking());
            RunUntil(() => RandomBoxWaits() || ranking());
        }
        Run(2f);
    }

    /// <summary>A serialized field of a script (what the scene wires up).</summary>
    public static T Field<T>(object script, string name)
    {
        for (var t = script.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(script);
        }
        throw new MissingFieldException(script.GetType().Name, name);
    }

    public void Dispose()
    {
        Engine.Shutdown();
        Engine.Reset();
        Server.Stop();
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameSession>
{
}
