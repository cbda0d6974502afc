// Stand-in for UnityEngine (Unity engine API): EngineHost, the player loop a host or a test drives (stand-in only, not Unity API).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal const float FixedStep = 1f / 60f;

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        internal static readonly List<(string scene, AsyncOperation op)> sceneLoads = new List<(string, AsyncOperation)>();
        internal static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();

        internal class PendingInvoke
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal double time;
        }

        static string prefsFolder;

        public static List<string> Log { get; } = new List<string>();

        public static bool Quit { get; set; }

        public static bool InternetReachable { get; set; } = true;

        public static Func<string, GameObject[]> SceneBuilder { get; set; }

        // Game seconds a LoadSceneAsync takes to reach 0.9; 0 reaches it after a frame.
        public static float SceneLoadSeconds { get; set; }

        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string PrefsFolder
        {
            get { return prefsFolder; }
            set
            {
                prefsFolder = value;
                PlayerPrefs.Load();
            }
        }

        public static Vector3 MousePosition { get { return Input.mouse; } set { Input.mouse = value; } }

        public static void SetMouseButton(int button, bool down) { Input.SetHeld(KeyCode.Mouse0 + button, down); }

        public static void SetKey(KeyCode key, bool down) { Input.SetHeld(key, down); }

        public static void SetScreen(int w, int h)
        {
            Screen.w = w;
            Screen.h = h;
        }

        public static void Reset()
        {
            foreach (var go in sceneObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            foreach (var go in sceneObjects)     // made by an OnDestroy on the way out
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            sceneObjects.Clear();
            foreach (var so in scriptableObjects) so.destroyed = true;
            scriptableObjects.Clear();
            Resources.ClearCache();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            Time.Reset();
            Input.Reset();
            SetScreen(720, 1280);
            Log.Clear();
            Application.logCallback = null;
            Quit = false;
            InternetReachable = true;
            SceneLoadSeconds = 0f;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FixedStep);
            for (int i = 0; i < frames; i++) Step();
        }

        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = Time.timeD + maxSeconds;
            while (!cond() && Time.timeD < end) Step();
            return cond();
        }

        // One frame: time, input edges, scene activation, Start, Update, Invoke and coroutines,
        // LateUpdate, end-of-frame waits, then the destroys and scene loads queued during the frame.
        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();
            AdvanceSceneLoads();

            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in LiveBehaviours())
                {
                    if (mb.started || mb.destroyed || !mb.enabled || !mb.owner.activeInHierarchy) continue;
                    mb.started = true;
                    any = true;
                    mb.Send("Start");
                }
                if (!any) break;
            }
            // This loop never sends FixedUpdate or OnGUI, which Unity's player loop also calls.
            CallEach("Update");

            foreach (var inv in invokes.ToArray())
            {
                if (inv.time > Time.timeD) continue;
                invokes.Remove(inv);
                if (!inv.owner.destroyed) inv.owner.Send(inv.methodName);
            }
            foreach (var c in coroutines.ToArray()) if (c.Ready(false) && Alive(c)) c.Advance();

            CallEach("LateUpdate");
            foreach (var c in coroutines.ToArray()) if (c.Ready(true) && Alive(c)) c.Advance();

            foreach (var d in destroyQueue.ToArray())
            {
                if (d.time > Time.timeD) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (var load in sceneLoads.ToArray()) if (load.op == null) { sceneLoads.Remove(load); SwitchScene(load.scene); }
        }

        static bool Alive(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.owner.activeInHierarchy) { c.Finish(); return false; }
            return true;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in sceneObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            }
            return list;
        }

        internal static void SendToAll(string message)
        {
            foreach (var mb in LiveBehaviours()) if (!mb.destroyed && mb.enabled) mb.Send(message);
        }

        static void CallEach(string message)
        {
            foreach (var mb in LiveBehaviours())
                if (mb.started && !mb.destroyed && mb.enabled && mb.owner.activeInHierarchy) mb.Send(message);
        }

        // ---- objects ----

        internal static void Register(GameObject go) { sceneObjects.Add(go); }

        // go's activeInHierarchy changed: tell its behaviours and those of its children that follow it.
        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive) { if (go.activeInHierarchy) mb.Activate(); }
                else mb.Deactivate();
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfFlag) ActivationChanged(child.gameObject, nowActive);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add((obj, delay > 0f ? Time.timeD + delay : double.MinValue));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) DestroyTree(go, true);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component comp) DestroyComponent(comp, true);
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go, bool detach)
        {
            bool wasActive = !go.isAsset && go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && wasActive) mb.Deactivate();
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject, false);
            foreach (var c in go.components.ToArray()) DestroyComponent(c, false);
            if (detach && go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            go.destroyed = true;
            sceneObjects.Remove(go);
        }

        static void DestroyComponent(Component c, bool alone)
        {
            if (c is MonoBehaviour mb)
            {
                if (alone && !c.owner.isAsset && c.owner.activeInHierarchy) mb.Deactivate();
                mb.StopAll();
                if (mb.awoken) mb.Send("OnDestroy");
            }
            c.destroyed = true;
            if (alone) c.owner.components.Remove(c);
        }

        // ---- scenes ----

        internal static void AdvanceSceneLoads()
        {
            foreach (var load in sceneLoads.ToArray())
            {
                if (load.op == null) continue;
                if (load.op.progressValue < 0.9f) load.op.progressValue = SceneLoadSeconds > 0f ? Math.Min(0.9f, load.op.progressValue + 0.9f * FixedStep / SceneLoadSeconds) : 0.9f;
                else if (load.op.allowSceneActivation)
                {
                    sceneLoads.Remove(load);
                    SwitchScene(load.scene);
                    load.op.progressValue = 1f;
                    load.op.done = true;
                }
            }
        }

        static void SwitchScene(string scene)
        {
            foreach (var go in sceneObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            if (SceneBuilder == null) Debug.LogError("Scene '" + scene + "' couldn't be loaded: no scene builder.");
            else SceneBuilder(scene);
        }
    }
}
