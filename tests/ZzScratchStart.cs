using System;
using System.IO;
using System.Linq;
using SeltaVex;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchStart
{
    readonly ITestOutputHelper o;
    public ZzScratchStart(ITestOutputHelper o) { this.o = o; }
    static Data.Level Level(int i) { return DataContainer<Data.Root>.Data.packages.SelectMany(p => p.levels).ElementAt(i); }
    static void Click(Component screen, string method) { screen.gameObject.GetComponentsInChildren<tk2dUIItem>().First(i => i.SendMessageOnClickMethodName == method).SimulateClick(); }

    [Fact]
    public void Explore()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "scratchstart-" + Guid.NewGuid().ToString("N"));
        EngineHost.Reset(); EngineHost.PrefsFolder = prefs;
        DataContainer<Data.Root>.SetPostfix(Director.dataSets[BMTool.GetUniqueIndex(3)]);
        DataContainer<Data.Root>.Reload();
        for (int i = 0; i <= 1; i++) { Level(i).record.locked = false; Level(i).record.isClear = i < 1; Level(i).SaveContext(); }
        EngineHost.Reset(); EngineHost.PrefsFolder = prefs; DataContainer<Data.Root>.Reload();
        var d = new GameObject("Director"); d.AddComponent<TextMeshEx>(); d.AddComponent<Director>();
        EngineHost.Run(2f);
        int n = EngineHost.Log.Count;
        Click(UnityEngine.Object.FindObjectOfType<SettingOverlayHandler>(), "OnClickStore"); EngineHost.Run(1f);
        o.WriteLine("store open " + Scene.IsPopupOpen("StorePopup"));
        Scene.ClosePopup("StorePopup"); EngineHost.Run(1f);
        PriveLio.Profile.IsEnableCheat = true;
        var markers = Scene.CurrentScene().GetComponentsInChildren<LevelHandler>();
        Click(markers.First(m => m.level == Level(25)), "OnClick_Self"); EngineHost.Run(1f);
        PriveLio.Profile.IsEnableCheat = false;
        o.WriteLine("ready " + Scene.IsPopupOpen("ReadyPopup") + " cleared " + Level(24).record.isClear + " pkg1 " + DataContainer<Data.Root>.Data.packages[1].record.locked);
        Click(UnityEngine.Object.FindObjectOfType<ReadyPopupHandler>(), "OnClickClose"); EngineHost.Run(1f);
        o.WriteLine("ready " + Scene.IsPopupOpen("ReadyPopup") + " scene " + Scene.CurrentScene().name);
        foreach (var l in EngineHost.Log.Skip(n).Where(l => !l.StartsWith("   at"))) o.WriteLine(l);
        Directory.Delete(prefs, true);
    }
}
