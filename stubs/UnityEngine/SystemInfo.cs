// Stand-in for UnityEngine (Unity engine API): SystemInfo, describing the machine the stand-in runs on.
using System;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }

        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }

        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}
