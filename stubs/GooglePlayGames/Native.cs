// Stand-in for Google Play Games plugin for Unity: the native client types (GooglePlayGames.Native.PInvoke) the plugin's interfaces name.
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }

    public class TokenClient
    {
    }
}
