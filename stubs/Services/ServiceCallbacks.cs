// Stand-in for the device services' answers (ads, sign-in, store, Facebook): they reach the game's main thread on a later frame (stand-in only).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs.Services
{
    // A hidden object that runs, on the next frame, what a service stand-in was asked to answer.
    internal class ServiceCallbacks : MonoBehaviour
    {
        static ServiceCallbacks runner;
        static readonly List<Action> pending = new List<Action>();

        public static void Post(Action answer)
        {
            if (runner == null)
            {
                // A new engine run (EngineHost.Reset destroyed the old runner) drops the old run's answers.
                pending.Clear();
                var go = new GameObject("ServiceCallbacks");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<ServiceCallbacks>();
            }
            pending.Add(answer);
        }

        void Update()
        {
            var answers = pending.ToArray();
            pending.Clear();
            foreach (var answer in answers)
            {
                answer();
            }
        }
    }
}
