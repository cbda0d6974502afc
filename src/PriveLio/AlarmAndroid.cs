/*
 * Hands alarm scheduling to an Android Java class through Unity's JNI wrappers. Each call fetches
 * the object returned by that class's static "instance" method and asks it to register or cancel a
 * local notification. Failures are logged, not thrown. Register schedules one notification under
 * an index, while both unregister methods walk a list and cancel each entry by its own index. Init
 * does nothing.
 */
namespace PriveLio
{
    using System.Collections.Generic;
    using UnityEngine;

    using AlarmEntry = Alarm.Entry;
    using Debug = UnityEngine.Debug;

    public static class AlarmAndroid
    {
        public static void Init() { }

        /// <summary>
        /// The Java side receives message before title, the reverse of this method's parameter
        /// order. The date goes over as DateTime.ToString(), so its text follows the current
        /// culture's format.
        /// </summary>
        public static void Register(int index, string title, string message, System.DateTime date, bool isSoundEnabled = false)
        {
            // The using blocks dispose the Java class and object wrappers once the call returns,
            // releasing their JNI references.
            using (var ntf = new AndroidJavaClass("com.privelio.LocalNotification"))
            using (var instance = ntf.CallStatic<AndroidJavaObject>("instance"))
            {
                bool isRet = instance.Call<bool>(
                    "registNotification", message, title, date.ToString(), isSoundEnabled, index);

                if (!isRet)
                {
                    Debug.Log("AlarmRegister Fail");
                }
            }
        }

        /// <summary>
        /// Each entry is cancelled by entry.index. A failed cancel is counted and the loop carries
        /// on, so one log line reports the total. An empty list makes no cancel calls.
        /// </summary>
        public static void Unregister(List<AlarmEntry> unregisterEntrys, int index)
        {
            int failCnt = 0;
            using (var ntf = new AndroidJavaClass("com.privelio.LocalNotification"))
            using (var instance = ntf.CallStatic<AndroidJavaObject>("instance"))
            {
                foreach (var entry in unregisterEntrys)
                {
                    if (!instance.Call<bool>("unregistNotification", entry.index))
                    {
                        failCnt++;
                    }
                }
            }

            if (failCnt > 0)
            {
                Debug.Log("AlarmUnregister failCnt : " + failCnt);
            }
        }

        /// <summary>
        /// Walks the given list exactly as Unregister does; only the log text differs.
        /// </summary>
        public static void AllUnregister(List<AlarmEntry> entrys)
        {
            int failCnt = 0;
            using (var ntf = new AndroidJavaClass("com.privelio.LocalNotification"))
            using (var instance = ntf.CallStatic<AndroidJavaObject>("instance"))
            {
                foreach (var entry in entrys)
                {
                    if (!instance.Call<bool>("unregistNotification", entry.index))
                    {
                        failCnt++;
                    }
                }
            }

            if (failCnt > 0)
            {
                Debug.Log("AllUnregister failCnt : " + failCnt);
            }
        }
    }
}
