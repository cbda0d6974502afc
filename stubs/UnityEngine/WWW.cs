// Stand-in for UnityEngine (Unity engine API): WWW, which reaches no server and completes at once with an error.
using System.Net;

namespace UnityEngine
{
    public sealed class WWW
    {
        public WWW(string url) { }

        public string error { get { return "Cannot connect to destination host"; } }

        // Form encoding: a space becomes '+', everything but letters, digits and -_.!*'() becomes %XX (UTF-8).
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
