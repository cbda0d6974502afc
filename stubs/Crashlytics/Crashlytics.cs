// Stand-in for Fabric Crashlytics Unity plugin: Crashlytics, which keeps the latest log lines for a crash report that is never sent.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        const int MaxLines = 256;

        static readonly Queue<string> lines = new Queue<string>();

        // The game already writes each line to the Unity log before handing it here, so it is only kept.
        public static void Log(string message)
        {
            lines.Enqueue(message);
            if (lines.Count > MaxLines)
            {
                lines.Dequeue();
            }
        }
    }
}
