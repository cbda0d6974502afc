namespace PriveLio
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Local notifications by key. Each key keeps its notification index in PlayerPrefs
    /// ("BM_ALARM_" + key), so registering a key again replaces its notification; the keys
    /// registered since the last AllUnregister are listed under "BM_ALARM_KEYS". The device side is
    /// AlarmAndroid on Android and AlarmDummy elsewhere.
    /// </summary>
    public static class Alarm
    {
        public class Entry
        {
            public int index;
        }

        private const string KeyPrefix = "BM_ALARM_";
        private const string KeyList = "BM_ALARM_KEYS";
        private const string NextIndex = "BM_ALARM_NEXT_INDEX";

        private static bool IsDevice
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }

        public static void Register(string key, string title, string message, DateTime date, bool isSoundEnabled)
        {
            int index = PlayerPrefs.GetInt(KeyPrefix + key, -1);
            if (index < 0)
            {
                index = PlayerPrefs.GetInt(NextIndex, 0);
                PlayerPrefs.SetInt(NextIndex, index + 1);
                PlayerPrefs.SetInt(KeyPrefix + key, index);
            }

            List<string> keys = Keys();
            if (!keys.Contains(key))
            {
                keys.Add(key);
                PlayerPrefs.SetString(KeyList, string.Join(",", keys.ToArray()));
            }
            PlayerPrefs.Save();

            if (IsDevice)
            {
                AlarmAndroid.Register(index, title, message, date, isSoundEnabled);
            }
            else
            {
                AlarmDummy.Register(index, title, message, date, isSoundEnabled);
            }
        }

        /// <summary>
        /// Cancels every registered notification and forgets the keys, so indexes start again at 0.
        /// </summary>
        public static void AllUnregister()
        {
            List<Entry> entries = new List<Entry>();
            foreach (string key in Keys())
            {
                if (PlayerPrefs.HasKey(KeyPrefix + key))
                {
                    entries.Add(new Entry { index = PlayerPrefs.GetInt(KeyPrefix + key) });
                }
            }

            if (IsDevice)
            {
                AlarmAndroid.AllUnregister(entries);
            }
            else
            {
                AlarmDummy.AllUnregister(entries);
            }

            foreach (string key in Keys())
            {
                PlayerPrefs.DeleteKey(KeyPrefix + key);
            }
            PlayerPrefs.DeleteKey(KeyList);
            PlayerPrefs.DeleteKey(NextIndex);
            PlayerPrefs.Save();
        }

        private static List<string> Keys()
        {
            string list = PlayerPrefs.GetString(KeyList, "");
            return new List<string>(list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
