using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as the host starts it: the stand-in server behind HTTP_PROXY, a data folder of its own,
/// the host's scenes, and the host's commands.
/// </summary>
public abstract class GameSession : IDisposable
{
    protected WebApplication server;
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

    protected GameSession(bool withServer = true, string platform = null)
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
        if (withServer)
        {
            server = ServerProgram.Start("http://127.0.0.1:0");
        }
        Environment.SetEnvironmentVariable("HTTP_PROXY", withServer ? server.Urls.First() : "http://127.0.0.1:9");
        Engine.LoadScene = Scenes.Load;
        Scenes.RegisterPrefabs();
        ResetGame();
    }

    /// <summary>The game's statics that outlive a scene: each test starts as a fresh launch.</summary>
    protected static void ResetGame()
    {
        Settings.HasSplashBeenShown = false;
        Settings.PanelToJumpTo = null;
        Settings.IsDesignMode = false;
        sceneScript.LoadAuthoredLevels = false;
        badgePopupScript.isShowing = false;
        listManager.Chapters.Clear();
        listManager.Levels.Clear();
        listManager.ChapterIndex = 0;
        listManager.LevelIndex = 0;
        BadgeManager.badges.Clear();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        ResetGame();
        server?.DisposeAsync().AsTask().Wait();
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }

    /// <summary>Starts the game as the host does and waits until the main menu is up.</summary>
    protected void Boot(float seconds = 5)
    {
        Application.LoadLevel("mainMenu");
        Engine.Frame(1f / 30f);
        Engine.Broadcast("OnApplicationFocus", true);
        Wait(seconds);
    }

    /// <summary>Main menu, Play, easy: before the tutorial this opens chapter 1's first level, after it the chapter map.</summary>
    protected void PlayEasy()
    {
        Press("tk2dCamera/CenterAnchor/PlainMenu/PlayButton", "PlayHandler");
        Wait(2);
        Press("tk2dCamera/CenterAnchor/DifficultyChoicePanel/easyButton", "EasyHandler");
    }

    /// <summary>Solves the tutorial as the example session does: one drag of the rock onto its goal.</summary>
    protected void SolveTutorial()
    {
        PlayEasy();
        Do("wait 14", "drag 416 384 544 384", "wait 1");
    }

    /// <summary>One of the host's commands, e.g. "press tk2dCamera/CenterAnchor/PlainMenu/PlayButton PlayHandler".</summary>
    protected void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    protected void Wait(float seconds)
    {
        Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    protected void Press(string path, string message = null)
    {
        Assert.True(Scenes.Press(path, message), "pressed " + path);
    }

    protected static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    protected static string Text(string path)
    {
        return Find(path).GetComponent<tk2dTextMesh>().text;
    }

    protected static bool Logged(string part)
    {
        return Engine.Log.Any(line => line.Contains(part));
    }

    /// <summary>Fails on any exception or error the game logged.</summary>
    protected static void AssertNoErrors()
    {
        Assert.Empty(Engine.Log.Where(line => line.StartsWith("Exception") || line.StartsWith("Error")));
    }
}
