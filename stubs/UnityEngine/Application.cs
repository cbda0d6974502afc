// Stand-in for UnityEngine (Unity engine API): Application, LogType, RuntimePlatform, NetworkReachability.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        // As in the editor: the project's Assets folder under where the program runs.
        public static string dataPath { get { return System.IO.Path.GetFullPath("Assets"); } }

        public static NetworkReachability internetReachability
        {
            get { return EngineHost.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

        // No browser here: the request is only logged.
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        // The player is closing: every active behaviour hears OnApplicationQuit.
        public static void Quit()
        {
            EngineHost.Quit = true;
            EngineHost.SendToAll("OnApplicationQuit");
        }
    }
}
