// Stand-in for UnityEngine (Unity engine API): Handheld; there is no device activity indicator to show.
namespace UnityEngine
{
    public class Handheld
    {
        public static void StartActivityIndicator() { }

        public static void StopActivityIndicator() { }
    }
}
