using System.Collections;
using UnityEngine;
using System;


/// <summary>
///  PriveLio.Diagnostics.Debugger : Crashlytics, Application Analytisc Library
/// </summary>
namespace PriveLio.Diagnostics
{
    /// <summary>
    /// Warp Unity Engine's debug method, and so some more extended work.
    /// </summary>
    public static class Debugger
    {
        internal static readonly string assertPrefix;
        public static bool EnableLocalLog {
            get {
                return TraceListener.enableLocalLog;
            }
            set {
                TraceListener.enableLocalLog = value;
            }
        }

        static Debugger()
        {
            assertPrefix = "[ASSERT]_";
            TraceListener.Init(new Hashtable {
                { "app_id", NativeInterface.GetBundleIdentifier() },
                { "app_ver", NativeInterface.GetBundleVersion() },
#if UNITY_ANDROID
                { "store_type", "GoogleStore" },
#elif UNITY_IOS
                { "store_type", "AppleStore" },
#endif
                { "device_model", SystemInfo.deviceModel }
            });
        }

        public static void SetADID(string adid)
        {
            TraceListener.AddDefaultTable("adid", adid);
        }

        private static string BuildStackTrace (int skipLine)
        {
            string stack = UnityEngine.StackTraceUtility.ExtractStackTrace();
            for(;skipLine>0; skipLine--)
            {
                int index = stack.IndexOf(Environment.NewLine, 0);
                if (index != -1)
                {
                    stack = stack.Substring(index+1);
                }
            }
            return stack;
        }

        /// <summary>
        /// PriveLio.Diagnostics.Debugger.Application
        /// </summary>
        public class Application
        {
            private static event UnityEngine.Application.LogCallback logCallback;

            public static void RegisterLogCallback(UnityEngine.Application.LogCallback handler, bool register = true)
            {
                if (handler == null)
                {
                    UnityEngine.Debug.LogError("PriveLio.Diagnostics.Debugger.Application::RegisterLogCallback - invalid handle, register : " + register);
                    return;
                }

                if( register )
                {
                    logCallback += handler;
                }
                else
                {
                    logCallback -= handler;
                }

                UnityEngine.Application.RegisterLogCallback(logCallback);
            }
        }

        /// <summary>
        /// Asserts the condition.
        /// </summary>
        /// <param name="condition">If set to <c>true</c> condition.</param>
        public static void Assert(bool condition)
        {
            if(condition)
            {
                return;
            }

            if( Platform.IsEU() && !Platform.IsGDPRAgreed )
            {
                return;
            }

            string stack = BuildStackTrace(2);
            UnityEngine.Debug.LogException(new Exception(assertPrefix + stack));
        }

        /// <summary>
        /// Asserts the condition.
        /// </summary>
        /// <param name="condition">If set to <c>true</c> condition.</param>
        /// <param name="message">Message.</param>
        public static void Assert(bool condition, string message)
        {
            if(condition)
            {
                return;
            }

            if( Platform.IsEU() && !Platform.IsGDPRAgreed )
            {
                return;
            }

            message = message.Replace (" ", "_");

            string stack = BuildStackTrace(2);
            UnityEngine.Debug.LogException(new Exception(assertPrefix + message + "\n" + stack));
        }

        /// <summary>
        /// Log the specified message.
        /// </summary>
        /// <param name="message">Message.</param>
        public static void Log(string message)
        {
            if (EnableLocalLog)
            {
                UnityEngine.Debug.Log (message);
            }

            if( Platform.IsEU() && !Platform.IsGDPRAgreed )
            {
                return;
            }

            Fabric.Crashlytics.Crashlytics.Log(message);
        }

        /// <summary>
        /// Warnings the log.
        /// </summary>
        /// <param name="message">Message.</param>
        public static void LogWarning(string message)
        {
            UnityEngine.Debug.LogWarning(message);

            if( Platform.IsEU() && !Platform.IsGDPRAgreed )
            {
                return;
            }

            Fabric.Crashlytics.Crashlytics.Log(message);
        }

        /// <summary>
        /// Errors the log.
        /// </summary>
        /// <param name="message">Message.</param>
        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);

            if( Platform.IsEU() && !Platform.IsGDPRAgreed )
            {
                return;
            }

            Fabric.Crashlytics.Crashlytics.Log(message);
        }

        /// <summary>
        /// Asserts the inspector.
        /// </summary>
        /// <param name="mono">Mono.</param>
        public static void AssertInspector(MonoBehaviour mono)
        {
        }
    };
}
