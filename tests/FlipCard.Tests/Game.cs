using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, each time on a fresh scene and its own profile folder.
/// </summary>
public static class Game
{
    public static string StartFresh(int seed = 1, string streamingAssets = null)
    {
        string folder = Path.Combine(Path.GetTempPath(), "FlipCardTests", Guid.NewGuid().ToString());
        Application.persistentDataPath = folder;
        Application.streamingAssetsPath = streamingAssets ?? Path.Combine(Application.dataPath, "StreamingAssets");
        UnityEngine.Random.InitState(seed);
        Restart();
        return folder;
    }

    /// <summary>
    /// Starts again on the same profile, as a new run of the player would.
    /// </summary>
    public static void Restart(float seconds = 1.5f)
    {
        foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            UnityEngine.Object.DestroyImmediate(root.gameObject);
        }
        EventManager.Clear();
        UnityPlayer.Start();
        UnityPlayer.Run(seconds);
    }

    public static Player Me
    {
        get { return PlayerManager.Instance.Me; }
    }

    public static GameObject Find(string path)
    {
        return UnityPlayer.Find(path);
    }

    /// <summary>
    /// Clicks the object at path, which must be there, then lets 1.5 s of frames run.
    /// </summary>
    public static void Click(string path)
    {
        Assert.Null(UnityPlayer.Execute(new[] { "click", path }));
        UnityPlayer.Run(1.5f);
    }

    public static string Text(string path)
    {
        return Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }
}
