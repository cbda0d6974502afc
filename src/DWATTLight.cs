/*
 * Sends analytics events in the same query-string format as DWATTHelper but without a
 * MonoBehaviour. A static constructor fills the device fields on first use, and each event fires
 * one request that is neither awaited nor queued. It omits the ad revision, attribution and
 * campaign fields, always reports the Google store, and sends nothing while offline.
 */
using UnityEngine;
using PriveLio;
using System;

/// <summary>
/// DWATT light version like as android
/// </summary>
public static class DWATTLight
{
	static string appID;
    static string version;
	static string OS;
	static string deviceModel;
	static string formatVersion;
    static string storeType;
    static string prefix = "";
    static string analyticsLogURL = "https://a.analytics.example/";
    static string analytics2LogURL = "https://a2.analytics.example/";

    public static string Prefix { set { prefix = value; } }

    static DWATTLight ()
	{
		formatVersion = "2";
        string[] bundleIds = NativeInterface.GetBundleIdentifier().Split( '.' );
        // Takes the last dot-separated segment of the bundle identifier, e.g. "com.sample.game"
        // gives "game".
        appID = bundleIds[bundleIds.Length-1];
        version = NativeInterface.GetBundleVersion();
		OS = WWW.EscapeURL (SystemInfo.operatingSystem);
		deviceModel = WWW.EscapeURL (SystemInfo.deviceModel);
        storeType = PlatformContext.StoreType.GoogleStore.ToString();
		
	}
	
	public static void logEvent( string eventName, params object[] ps ){
        if (PriveLio.Platform.IsEU())
        {
            Debug.Log("DWATTLight.logEvent - Can't send log to EU users");
            return;
        }

        string param = "&e=" + WWW.EscapeURL(eventName);
        string log = "DWATTLight.logEvent:" + eventName;
        // "impression" events go to the second endpoint, as in DWATTHelper.
        string analyticsURL = eventName == "impression"?analytics2LogURL:analyticsLogURL;

        for (int i=0; i<ps.Length; i++) {
            param += string.Format("&v{0}={1}", i+1, (ps[i] == null) ? "" : WWW.EscapeURL(ps[i].ToString()));
            log += string.Format(" v{0}:{1}", i+1, (ps[i] == null) ? "" : ps[i].ToString());
        }

        Debug.Log(log);
        SendLog(analyticsURL, param);
    }

    static void SendLog(string URL, string param)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        string logParam = "log.xlg?a=" + appID + "&u=" + Profile.UUID + "&aid=" + Profile.ADID + "&v=" + version + prefix + "&f=" +
            formatVersion + "&s=" + storeType + "&o=" + OS + "&d=" + deviceModel + "&it=" + Profile.InstallTimeStr + "&iv=" + Profile.InstallVersion + prefix;

        Debug.Log("DWATTLight.SendLog logParam : " + logParam + " Param : " + param);

        // The request is created and left running; its result and errors are never read.
        new WWW(URL + logParam + param + "&ts=" + WWW.EscapeURL(DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") + " GMT"));
    }

    static string EncodeWithKey(string text, string key)
    {
        byte[] encoded = new byte[text.Length];

        for (int i = 0; i < text.Length; i++)
        {
            // Same scheme as in DWATTHelper: XOR with the key repeated, low 8 bits kept, then
            // Base64.
            encoded[i] = (byte)(text[i] ^ key[i % key.Length]);
        }

        return Convert.ToBase64String(encoded, 0, encoded.Length);
    }
}
