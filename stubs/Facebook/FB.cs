// Stand-in for Facebook SDK for Unity: FB, initialised on a later frame (no network); app activations are only logged.
using Stubs.Services;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public sealed class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("Facebook: FB.Init()");
            ServiceCallbacks.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook: FB.ActivateApp()" + (IsInitialized ? "" : " before FB.Init completed"));
        }
    }
}
