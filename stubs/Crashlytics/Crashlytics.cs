// Stand-in for Fabric Crashlytics Unity plugin: Crashlytics, whose crash report is never sent, so its log lines are dropped.
namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        // The game already writes each line to the Unity log before handing it here.
        public static void Log(string message)
        {
        }
    }
}
