/*
 * Offers the same static calls as AlarmAndroid, but only writes a log line for each one and
 * schedules nothing.
 */
namespace PriveLio
{
    using System.Collections.Generic;
    using UnityEngine;

    using AlarmEntry = Alarm.Entry;
    using Debug = UnityEngine.Debug;

    public static class AlarmDummy
    {
        public static void Init() { }

        /// <summary>
        /// Every argument is ignored; only the method name reaches the log.
        /// </summary>
        public static void Register(int index, string title, string message, System.DateTime date, bool isSoundEnabled = false)
        {
            Debug.Log("PriveLio.Alarm - Register");
        }

        public static void Unregister(List<AlarmEntry> unregisterEntrys, int index)
        {
            Debug.Log("PriveLio.Alarm - Unregister");
        }

        public static void AllUnregister(List<AlarmEntry> entrys)
        {
            Debug.Log("PriveLio.Alarm - AllUnregister");
        }
    }
}
