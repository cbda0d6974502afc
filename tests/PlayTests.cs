using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PlayTests : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "playtests-" + Guid.NewGuid().ToString("N"));
    readonly ITestOutputHelper output;
    PlaySceneHandler scene;
    PuzzleCtrl pc;
    string postfix = "B";
    static HashSet<string> seen = new HashSet<string>();

    public PlayTests(ITestOutputHelper o) { output = o; }

    public void Dispose()
    {
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }

    // The host's part (the Play scene's Director) and then the level map's: the level opened in PlayScene.
    void Enter(int package, int level)
    {
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        new GameObject("Director").AddComponent<Director>();
        DataContainer<Data.Root>.SetPostfix(postfix);
        DataContainer<Data.Root>.Reload();
        Director.InitLevelNumber();
        Director.SetUnlockItem();
        EngineHost.Run(1f);
        Application.RegisterLogCallback((m, st, t) => { if (t == LogType.Exception && !seen.Contains(st)) { seen.Add(st); Console.WriteLine("EXC " + m + "\n" + st); } });
        var root = DataContainer<Data.Root>.Data;
        root.currentPackage = root.packages[package];
        root.currentLevel = root.currentPackage.levels[level];
        Scene.ChangeTo("PlayScene", new Dictionary<string, object> { { "isEdit", false } });
        Assert.True(EngineHost.RunUntil(() => (scene = Scene.CurrentScene()?.GetComponent<PlaySceneHandler>()) != null
            && scene.puzzleCtrl.State == GAMESTATE.PLAY && (scene.puzzleCtrl.shooterState == ShooterState.Stay || Scene.IsPopupOpen("TutorialPopup")), 10f));
        pc = scene.puzzleCtrl;
    }

    static Vector3 ToScreen(Vector3 world)
    {
        Camera cam = Camera.main;
        Vector3 d = world - cam.transform.position;
        return new Vector3((d.x / (cam.orthographicSize * cam.aspect) + 1f) * 0.5f * Screen.width, (d.y / cam.orthographicSize + 1f) * 0.5f * Screen.height, 0f);
    }

    Vector3 Cell(int x, int y)
    {
        return pc.grid.transform.position + Coordinate.PuzzleToWorld(x, y);
    }

    static void Click(GameObject root, string name)
    {
        root.GetComponentsInChildren<tk2dUIItem>().First(i => i.name == name).SimulateClick();
    }

    // Press on the target, hold, release.
    void Shoot(Vector3 world)
    {
        EngineHost.MousePosition = ToScreen(world);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Run(0.3f);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }

    // A ball of a colour that can pop here: blue or purple next to the pair they hang from.
    void ShootToPop()
    {
        for (int i = 0; i < 8 && pc.shooter.bubbleInfo.c == 0; i++)
        {
            if (pc.shooter.bubbleInfo.c == 0) Shoot(Cell(0, 3));
            EngineHost.RunUntil(() => pc.shooterState == ShooterState.Stay, 10f);
        }
        Shoot(Cell(5, 3));
    }

    [Fact]
    public void NullRefs()
    {
        EngineHost.Reset();
        output.WriteLine(typeof(PlaySceneHandler).Assembly.FullName);
        foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*.prefab"))
        {
            var go = Resources.Load(Path.GetFileNameWithoutExtension(f)) as GameObject;
            foreach (var c in go.GetComponentsInChildren<MonoBehaviour>())
                for (var t = c.GetType(); t != null && t.Assembly.GetName().Name == "Game"; t = t.BaseType)
                    foreach (var fi in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && typeof(UnityEngine.Object).IsAssignableFrom(fi.FieldType) && (fi.GetValue(c) as UnityEngine.Object) == null)
                            output.WriteLine("XX " + Path.GetFileName(f) + " " + c.GetType().Name + "." + fi.Name + " : " + fi.FieldType.Name);
        }
    }

    [Fact]
    public void Smoke()
    {
        var rnd = new System.Random(1);
        string set = Environment.GetEnvironmentVariable("SET") ?? "B";
        int from = int.Parse(Environment.GetEnvironmentVariable("FROM") ?? "0"), to = int.Parse(Environment.GetEnvironmentVariable("TO") ?? "29");
        for (int n = from; n <= to; n++)
        {
            postfix = set;
            Enter(n / 10, n % 10);
            output.WriteLine("XX level " + n + " spinner " + pc.isSpinner);
            int k0 = 0;
            for (int k = 0; k < 12; k++, k0++)
            {
                if (Scene.IsPopupOpen("TutorialPopup")) { UnityEngine.Object.FindObjectOfType<TutorialPopupHandler>().gameObject.GetComponentsInChildren<tk2dUIItem>()[0].SimulateClick(); EngineHost.Run(1f); }
                if (pc.State == GAMESTATE.FINAL || pc.State == GAMESTATE.OVER) break;
                if (k % 4 == 3) { var items = new[] { "Bomb", "Lightning", "Rainbow", "Rocket" }; var bi = scene.gameObject.GetComponentsInChildren<tk2dUIItem>().FirstOrDefault(i => i.name == items[rnd.Next(4)]); if (bi != null) bi.SimulateClick(); EngineHost.Run(0.5f); }
                if (Environment.GetEnvironmentVariable("V") != null) output.WriteLine("XX    shot " + k + " " + pc.shooterState + " " + pc.State + " moves " + scene.remainCount.text + " popup " + Scene.IsPopupOpen("TutorialPopup") + Scene.IsPopupOpen("ItemStorePopup") + " curtain " + pc.playCurtain.activeSelf);
                Shoot(pc.shooter.transform.position + new Vector3((float)(rnd.NextDouble() * 10 - 5), 5f, 0));
                EngineHost.RunUntil(() => pc.shooterState == ShooterState.Stay || pc.State == GAMESTATE.FINAL || Scene.IsPopupOpen("TutorialPopup"), 10f);
            }
            output.WriteLine("XX   k " + k0 + " score " + pc.scoreInfo.score + " moves " + scene.remainCount.text + " state " + pc.State + " " + pc.shooterState);
        }
    }

    [Fact]
    public void Explore()
    {
        Enter(0, 9);
        output.WriteLine("XX shooter " + pc.shooter.transform.position + " minY " + pc.minY + " maxY " + pc.maxY + " touch " + scene.playTouchArea.transform.position + " " + scene.playTouchArea.size + " " + scene.playTouchArea.center);
        EngineHost.MousePosition = ToScreen(pc.shooter.transform.position + new Vector3(1, 5, 0));
        EngineHost.SetMouseButton(0, true);
        EngineHost.Run(0.3f);
        output.WriteLine("XX dir0 " + pc.directions[0].activeSelf + " state " + pc.shooterState + " mouse " + EngineHost.MousePosition + " hits " + Physics.RaycastAll(pc.viewCamera.ScreenPointToRay(Input.mousePosition)).Length);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
        output.WriteLine("XX after " + pc.shooterState);
        EngineHost.Run(3f);
        output.WriteLine("XX later clear " + pc.IsClear(false) + " " + pc.shooterState + " moves " + scene.remainCount.text);
    }
}
