using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part for the game. It sets the screen and the PlayerPrefs folder,
/// builds the root objects of the two Unity scenes when the game loads them ("Loading", then
/// "Play" with the Director), runs the player loop for the game seconds given and quits. The
/// game's log goes to standard output as it is written.
///
///   dotnet run --project example -- [seconds (default 5)] [prefs folder] [edit]
///
/// The prefs folder defaults to $GAME_PREFS, else "bubble-prefs" in the temp folder; a player's
/// progress stays there from one run to the next. With "edit", the host opens the level editor
/// (EditScene, the editor's starting scene in Unity) once the Director has booted.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 5f;
        if (args.Length > 0 && (!float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f))
        {
            Console.Error.WriteLine("usage: Example [seconds] [prefs folder] [edit]");
            return 2;
        }
        string prefs = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_PREFS");
        bool edit = args.Length > 2 && args[2] == "edit";
        if (string.IsNullOrEmpty(prefs))
        {
            prefs = Path.Combine(Path.GetTempPath(), "bubble-prefs");
        }
        Directory.CreateDirectory(prefs);

        EngineHost.Reset();
        EngineHost.SetScreen(720, 1280);
        EngineHost.PrefsFolder = Path.GetFullPath(prefs);
        EngineHost.SceneBuilder = BuildScene;
        Console.WriteLine("Example: PlayerPrefs in " + EngineHost.PrefsFolder + ", running " + seconds.ToString(CultureInfo.InvariantCulture) + " s");

        SceneManager.LoadScene("Loading");
        // Game time in fixed steps of 1/60 s.
        string shown = null;
        for (int frame = 0, frames = (int)Math.Round(seconds * 60f); frame < frames && !EngineHost.Quit; frame++)
        {
            // The Director boots (its Start) on the frame after the Play scene is built; its first
            // scene change is still waiting out the transition then, and EditScene takes its place.
            bool booting = edit && UnityEngine.Object.FindObjectOfType<Director>() != null;
            EngineHost.Step();
            if (booting)
            {
                edit = false;
                Scene.ChangeTo("EditScene", null);
            }
            string now = OnScreen();
            if (now != shown)
            {
                string bar = loading != null ? " (bar " + loading.progress.Percent.ToString("0", CultureInfo.InvariantCulture) + "%)" : "";
                Console.WriteLine("Example: " + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + " s, on screen: " + now + bar);
                shown = now;
            }
        }

        // The player closes: the game hears OnApplicationQuit (unless it quit by itself).
        if (!EngineHost.Quit)
        {
            Application.Quit();
        }
        Console.WriteLine("Example: stopped at " + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + " s, " + EngineHost.Log.Count + " log lines");
        return 0;
    }

    private static LoadingHandler loading;

    // What a player would see: the loading bar and text, else the game's scene.
    private static string OnScreen()
    {
        if (loading != null)
        {
            return "\"" + loading.loadingText.text + "\"";
        }
        GameObject scene = Scene.CurrentScene();
        return scene != null ? scene.name : "-";
    }

    /// <summary>
    /// The root objects of a Unity scene of the game, as its scene file would hold them.
    /// </summary>
    public static GameObject[] BuildScene(string name)
    {
        switch (name)
        {
            case "Loading":
                return BuildLoading();
            case "Play":
                return BuildPlay();
        }
        Debug.LogError("Example: no scene " + name);
        return new GameObject[0];
    }

    private static GameObject[] BuildLoading()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        tk2dCamera tk2d = camera.AddComponent<tk2dCamera>();

        GameObject root = new GameObject("Loading");
        GameObject bar = new GameObject("Progress");
        bar.transform.SetParent(root.transform, false);
        GameObject text = new GameObject("LoadingText");
        text.transform.SetParent(root.transform, false);

        LoadingHandler handler = root.AddComponent<LoadingHandler>();
        Program.loading = handler;
        handler.cam = tk2d;
        handler.progress = bar.AddComponent<tk2dProgress>();
        handler.loadingText = text.AddComponent<TMPro.TextMeshPro>();
        return new GameObject[] { root, camera };
    }

    // The Director comes first; its TextMeshEx is read in its Awake. Every screen after it is a
    // prefab that Scene opens.
    private static GameObject[] BuildPlay()
    {
        GameObject director = new GameObject("Director");
        director.AddComponent<TextMeshEx>();
        director.AddComponent<Director>();
        return new GameObject[] { director };
    }
}
