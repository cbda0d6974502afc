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
        DataContainer<Data.Root>.SetPostfix("B");
        DataContainer<Data.Root>.Reload();
        Director.InitLevelNumber();
        Director.SetUnlockItem();
        EngineHost.Run(1f);
        var root = DataContainer<Data.Root>.Data;
        root.currentPackage = root.packages[package];
        root.currentLevel = root.currentPackage.levels[level];
        Scene.ChangeTo("PlayScene", new Dictionary<string, object> { { "isEdit", false } });
        Assert.True(EngineHost.RunUntil(() => (scene = UnityEngine.Object.FindObjectOfType<PlaySceneHandler>()) != null
            && scene.puzzleCtrl.State == GAMESTATE.PLAY && scene.puzzleCtrl.shooterState == ShooterState.Stay, 10f));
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

    // Press on the target, hold, release.
    void Shoot(Vector3 world)
    {
        EngineHost.MousePosition = ToScreen(world);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Run(0.3f);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }

    [Fact]
    public void Explore()
    {
        Enter(0, 4);
        foreach (var l in EngineHost.Log) output.WriteLine(l);
        output.WriteLine("shooter " + pc.shooter.bubbleInfo.c + " at " + pc.shooter.transform.position + " grid " + pc.grid.transform.position + " minX " + pc.minX + " " + pc.maxX);
        int moves = pc.MoveCount;
        Shoot(Cell(5, 3));
        output.WriteLine("state " + pc.shooterState);
        EngineHost.Run(3f);
        output.WriteLine("score " + pc.scoreInfo.score + " moves " + pc.MoveCount + " state " + pc.shooterState);
        for (int y = 0; y < 5; y++) { string s = ""; for (int x = 0; x < 11; x++) { var b = pc.grid.Get(x, y); s += b == null ? ". " : b.bubbleInfo.t == 0 ? b.bubbleInfo.c + " " : "D "; } output.WriteLine(s); }
        foreach (var l in EngineHost.Log) output.WriteLine(l);
    }
}
