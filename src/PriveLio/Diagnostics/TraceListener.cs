using System.Collections;
using UnityEngine;

namespace PriveLio.Diagnostics
{
    /// <summary>
    /// The table of facts (app, version, store, device, adid) that goes with every uploaded log.
    /// Logs are uploaded only from a device; elsewhere Debugger's logs stay local, and are shown
    /// when enableLocalLog is on (the default off a device).
    /// </summary>
    public static class TraceListener
    {
        public static bool enableLocalLog = Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer;

        private static readonly Hashtable defaultTable = new Hashtable();

        public static void Init(Hashtable table)
        {
            foreach (DictionaryEntry entry in table)
            {
                defaultTable[entry.Key] = entry.Value;
            }
        }

        public static void AddDefaultTable(string key, string value)
        {
            defaultTable[key] = value;
        }
    }
}
