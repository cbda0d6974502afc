// Stand-in for UnityEngine (Unity engine API): audio clips, sources and the listener (nothing is heard).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
