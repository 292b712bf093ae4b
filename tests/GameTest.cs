using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each test plays a fresh scene, built as Program builds it, in a new empty save folder.
/// </summary>
public abstract class GameTest : IDisposable {
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest() {
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        Environment.SetEnvironmentVariable("GAME_EDITOR", null);
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
    }

    /// <summary>
    /// Resets the scripts' static instances and the engine, builds the scene and runs its first frame.
    /// </summary>
    protected void StartGame() {
        PlayerLoop.Reset();
        foreach (Type type in typeof(MainController).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(MonoInjector<>))) {
            type.BaseType.GetField("main").SetValue(null, null);
        }
        Scene.Build().SetActive(true);
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Runs player commands and returns what they print.
    /// </summary>
    protected static string Play(params string[] commands) {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try {
            foreach (string command in commands) {
                PlayerLoop.Command(command);
            }
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected static string Screen() { return Play("show"); }

    /// <summary>
    /// Closes every pop-up that is open, as a player accepting them one by one.
    /// </summary>
    protected static void CloseAll() {
        while (ViewController.main.pendingInfos.Count > 0) {
            Play("click InterstitialButton(Clone)");
        }
    }

    protected static string Points() { return MainController.main.playerRBPoints.GetString(); }

    public void Dispose() {
        PlayerLoop.Reset();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
