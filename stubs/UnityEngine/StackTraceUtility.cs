// Stand-in for UnityEngine (Unity engine API): StackTraceUtility.
using System;

namespace UnityEngine
{
    public class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }
}
