/*
 * Tests the scene and popup framework over a minimal host scene: a delayed scene change, popups
 * that get a parameter and hand a result to a callback, queued popups, routing of Escape, pool
 * reuse, and analytics events that depend on culture. The constructor copies the shipped Resources
 * into a temporary folder, adds a HostScene prefab, and adds an ExitPopup prefab if none was
 * shipped. It then points EngineHost at that folder and loads set A. Dispose points EngineHost
 * back at the shipped Resources before deleting the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

// A plain scene for popups to open over; it notes what the framework tells it.
public class HostSceneHandler : MonoBehaviour, IGameScene
{
    [SerializeField] private GameObject curtain;
    /// <summary>
    /// Holds the parameter given to ChangeTo, so a test can see it arrived.
    /// </summary>
    public object entered;
    /// <summary>
    /// Counts Escapes that reach the scene, which happens only when no popup takes them.
    /// </summary>
    public int escapes;

    public void DoDataExchange() { }
    public void OnEnterScene(object param) { entered = param; }
    public void OnLeaveScene() { }
    /// <summary>
    /// Private method, reached by its name through the framework's message.
    /// </summary>
    void OnEscape() { escapes++; }
}

public class FrameworkTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "frameworktests-" + Guid.NewGuid().ToString("N"));

    public FrameworkTests()
    {
        EngineHost.Reset();
        EngineHost.PrefsFolder = Path.Combine(folder, "prefs");
        // The game's prefabs, plus the scene above and the exit popup when the game ships none.
        string resources = Path.Combine(folder, "Resources"), shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(resources, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        File.WriteAllText(Path.Combine(resources, "HostScene.prefab"),
            "{ \"name\": \"HostScene\", \"components\": [ { \"type\": \"HostSceneHandler\", \"fields\": { \"curtain\": \"@Curtain\" } } ], \"children\": [ { \"name\": \"Curtain\", \"active\": false } ] }");
        // Written only when the shipped resources lack one, so a shipped ExitPopup is used as is.
        if (!File.Exists(Path.Combine(resources, "ExitPopup.prefab")))
            File.WriteAllText(Path.Combine(resources, "ExitPopup.prefab"), "{ \"name\": \"ExitPopup\", \"components\": [ { \"type\": \"ExitPopupHandler\" } ] }");
        EngineHost.ResourcesFolder = resources;
        DataContainer<Data.Root>.SetPostfix("A");
        DataContainer<Data.Root>.Reload();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static HostSceneHandler EnterHostScene()
    {
        // Director's settings: the new scene comes after 0.6 s.
        Scene.TransitionName = "Delay";
        Scene.SceneChangeTime = 0.6f;
        Scene.ChangeTo("HostScene", "hello");
        // With the 0.6 s change, no scene exists at 0.5 s; the next 0.2 s must bring it, which
        // pins its arrival between 0.5 and 0.7 s.
        EngineHost.Run(0.5f);
        Assert.Null(Scene.CurrentScene());
        Assert.True(EngineHost.RunUntil(() => Scene.CurrentScene() != null, 0.2f));
        return Scene.CurrentScene().GetComponent<HostSceneHandler>();
    }

    static GameObject Popup<T>()
    {
        // Finds the first live instance of T and returns its GameObject; T must be a Component
        // type for the cast to succeed.
        return ((Component)UnityEngine.Object.FindObjectOfType(typeof(T))).gameObject;
    }

    static void Click(GameObject popup, string button)
    {
        popup.GetComponentsInChildren<tk2dUIItem>().First(i => i.name == button).SimulateClick();
        // the result comes once the hide animation has run
        EngineHost.Run(0.1f);
    }

    static void Escape()
    {
        EngineHost.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        EngineHost.SetKey(KeyCode.Escape, false);
        EngineHost.Run(0.1f);
    }

    [Fact]
    public void PopupOverSceneGetsItsParameterAndHandsItsResultToTheOpener()
    {
        HostSceneHandler scene = EnterHostScene();
        Assert.Equal("hello", scene.entered);
        GameObject curtain = scene.transform.GetChild(0).gameObject;

        Data.Level level = DataContainer<Data.Root>.Data.packages[0].levels[2];
        object result = null;
        Scene.ShowPopup("ReadyPopup", level, r => result = r);
        // Play counts once the show animation has ended
        EngineHost.Run(0.3f);
        Assert.True(Scene.IsPopupOpen("ReadyPopup"));
        Assert.True(curtain.activeSelf);
        // levels[2] is shown as "Level 3": the popup displays the 1-based number.
        Assert.Equal("Level 3", Popup<ReadyPopupHandler>().GetComponent<ReadyPopupHandler>().levelNumber.text);

        Click(Popup<ReadyPopupHandler>(), "Play");
        Assert.False(Scene.IsPopupOpen("ReadyPopup"));
        Assert.True((bool)((Dictionary<string, object>)result)["isPlay"]);
        Assert.False(curtain.activeSelf);

        // Closed during its show animation: the wait on that animation ends as well.
        Scene.ShowPopup("ExitPopup");
        EngineHost.Step();
        // The show coroutine is driven by hand: MoveNext true means it is still waiting on the
        // animation.
        IEnumerator show = Popup<ExitPopupHandler>().GetComponent<CustomPopupAnimation>().CoShowAnimation();
        Assert.True(show.MoveNext());
        Scene.ClosePopup("ExitPopup");
        EngineHost.Step();
        // After the close and one frame, MoveNext false means the wait has ended instead of
        // hanging.
        Assert.False(show.MoveNext());
    }

    [Fact]
    public void QueuedPopupOpensOnlyOnceTheOneBeforeHasClosed()
    {
        EnterHostScene();
        var results = new List<object>();
        Scene.QueuePopup("ReadyPopup", DataContainer<Data.Root>.Data.packages[0].levels[0], r => results.Add(r));
        Scene.QueuePopup("ExitPopup", null, r => results.Add(r));
        // After 0.5 s only the first queued popup is open.
        EngineHost.Run(0.5f);
        Assert.True(Scene.IsPopupOpen("ReadyPopup"));
        Assert.False(Scene.IsPopupOpen("ExitPopup"));

        Click(Popup<ReadyPopupHandler>(), "Close");
        EngineHost.Step();
        // Close hands back isPlay false, and one frame later the queued ExitPopup opens.
        Assert.False((bool)((Dictionary<string, object>)results[0])["isPlay"]);
        Assert.True(Scene.IsPopupOpen("ExitPopup"));
    }

    [Fact]
    public void EscapeGoesToTheTopmostHandler()
    {
        HostSceneHandler scene = EnterHostScene();
        object ready = null, exit = null;
        Scene.ShowPopup("ReadyPopup", DataContainer<Data.Root>.Data.packages[0].levels[0], r => ready = r);
        Scene.ShowPopup("ExitPopup", null, r => exit = r);
        EngineHost.Step();

        Scene.EnableAndroidEscapeEvent = false;
        // With the escape event off, Escape is ignored and the popup stays.
        Escape();
        Assert.True(Scene.IsPopupOpen("ExitPopup"));

        Scene.EnableAndroidEscapeEvent = true;
        Escape();
        // Escape closes only the topmost popup, which answers STAY.
        Assert.Equal(ExitPopupHandler.EXIT_RESULT.STAY, exit);
        Assert.True(Scene.IsPopupOpen("ReadyPopup"));

        Scene.Lock();
        // While the scene is locked, Escape does nothing.
        Escape();
        Assert.True(Scene.IsPopupOpen("ReadyPopup"));
        Scene.Unlock();
        Escape();
        Assert.False(Scene.IsPopupOpen("ReadyPopup"));
        Assert.NotNull(ready);
        Assert.Equal(0, scene.escapes);

        // With no popup left, Escape reaches the scene's OnEscape.
        Escape();
        Assert.Equal(1, scene.escapes);
    }

    [Fact]
    public void AbandonedPoolItemIsHandedOutAgain()
    {
        var parent = new GameObject("Board").transform;
        BubbleHandler first = BMPool.GetItem<BubbleHandler>("Bubble", parent);
        Assert.Same(parent, first.transform.parent);
        BMPool.Abandon(first.gameObject);
        // The abandoned item turns inactive after a frame, not at once.
        EngineHost.Step();
        Assert.False(first.gameObject.activeSelf);

        BubbleHandler again = BMPool.GetItem<BubbleHandler>("Bubble", parent);
        Assert.Same(first, again);
        Assert.True(again.gameObject.activeSelf);
        // When nothing is abandoned, GetItem makes a new item.
        Assert.NotSame(again, BMPool.GetItem<BubbleHandler>("Bubble", parent));
    }

    [Fact]
    public void AnalyticsEventLogsItsValuesAndNothingForAnEUPlayer()
    {
        // The culture is restored in finally, so a failed assertion cannot leave de-DE in place
        // for later tests.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            DWATTHelper.logEvent("Use_Item", "Continue", 5, null);
            // v3 is null here, so the line ends right after "v3:".
            Assert.Contains("DWATTHelper.logEvent:Use_Item v1:Continue v2:5 v3:", EngineHost.Log);

            EngineHost.Log.Clear();
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            DWATTHelper.logEvent("Use_Item", "Continue", 5, null);
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("DWATTHelper.logEvent:"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
