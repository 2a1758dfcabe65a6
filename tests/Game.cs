using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as its start does, in a fresh save folder: the engine is one per process, so each
/// test begins with Player.Reset, as a new start of the program.
/// </summary>
public static class Game
{
    private static bool registered;

    public static string Fresh()
    {
        Player.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "faceoff-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = folder;
        Application.platform = RuntimePlatform.LinuxPlayer;
        lock (Player.Events)
        {
            Player.Events.Clear();
            Player.Errors.Clear();
        }
        // The store connection is kept in static fields that outlive Player.Reset: a new start of
        // the program begins without one, so the new InAppPurchaseUtil is the store's listener.
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            typeof(InAppPurchaseUtil).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        if (!registered)
        {
            GameStart.Register();
            registered = true;
        }
        return folder;
    }

    /// <summary>Opens Home and lets it settle, as the player does at start.</summary>
    public static void Home()
    {
        Player.Start("Home");
        Frames(3);
    }

    /// <summary>A fresh start with the full version bought, so no purchase prompt covers Home.</summary>
    public static void HomeBought()
    {
        Fresh();
        Home();
        FaceOffGame.Instance.SetFullVersionPurchased(true);
        Player.Start("Home");
        Frames(3);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Player.Frame();
        }
    }

    /// <summary>A player command, then a few frames for its effects; fails on "no such" and "ambiguous".</summary>
    public static string Do(string command)
    {
        string answer = Player.Execute(command);
        Assert.False(answer.StartsWith("no such") || answer.StartsWith("ambiguous") || answer.StartsWith("error"), command + ": " + answer);
        Frames(3);
        return answer;
    }

    public static string Screen()
    {
        return Player.Execute("screen");
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>Runs frames until the condition holds, failing after the given seconds.</summary>
    public static void Until(Func<bool> condition, float seconds = 10f)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            Assert.True(Time.time < end, "timed out waiting");
            Player.Wait(0.05f);
        }
    }

    public static void NoErrors()
    {
        Assert.True(Player.Errors.Count == 0, string.Join("\n", Player.Errors.Select(e => e.ToString())));
    }

    public static List<string> Events(string source)
    {
        lock (Player.Events)
        {
            return Player.Events.Where(e => e.StartsWith(source + ": ")).ToList();
        }
    }
}
