namespace PriveLio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Runs work later on the main thread: after some frames, after some seconds, or on the next
    /// Update when handed over from another thread. Coroutines run on its own object, so they do
    /// not depend on the caller staying alive.
    /// </summary>
    public static class TaskManager
    {
        private class Runner : MonoBehaviour
        {
            void Update()
            {
                List<Action> actions;
                lock (mainThreadQueue)
                {
                    actions = new List<Action>(mainThreadQueue);
                    mainThreadQueue.Clear();
                }
                foreach (Action action in actions)
                {
                    Run(action);
                }
            }
        }

        private static Runner runner;
        private static readonly List<Action> mainThreadQueue = new List<Action>();

        private static Runner GetRunner()
        {
            if (runner == null)
            {
                GameObject go = new GameObject("TaskManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            return runner;
        }

        public static void DoNextFrame(Action action, int frames = 1)
        {
            GetRunner().StartCoroutine(CoNextFrame(action, frames));
        }

        public static void DoSecondsAfter(Action action, float seconds)
        {
            GetRunner().StartCoroutine(CoSecondsAfter(action, seconds));
        }

        public static void ExecuteOnMainThread(Action action)
        {
            GetRunner();
            lock (mainThreadQueue)
            {
                mainThreadQueue.Add(action);
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return GetRunner().StartCoroutine(routine);
        }

        private static IEnumerator CoNextFrame(Action action, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            Run(action);
        }

        private static IEnumerator CoSecondsAfter(Action action, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Run(action);
        }

        // One failing task is logged and does not stop the others.
        private static void Run(Action action)
        {
            try
            {
                if (action != null)
                {
                    action();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
