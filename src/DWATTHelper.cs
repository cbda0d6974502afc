/*
 * Collects gameplay and session analytics and sends each event as a GET request whose query string
 * joins fixed device and profile fields with per-event values v1, v2 and so on. A MonoBehaviour
 * instance fills the device fields in Awake and starts a loop that drains an offline queue kept in
 * PlayerPrefs. Static methods such as logEvent and the stage and item helpers can be called from
 * anywhere. Session timing runs from Start or resume until pause or quit, when a session event is
 * sent or queued. Stage timing needs startStageEvent and endStageEvent in pairs, one stage at a
 * time, sharing stageName and startTime.
 */
using UnityEngine;
using System.Collections;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Content;
using static PriveLio.Context;

using System;
using System.Text;
using System.Collections.Generic;

public class DWATTHelper : MonoBehaviour {
	/// <summary>
	/// Name of the stage currently being timed; endStageEvent clears it to empty.
	/// </summary>
	static string stageName = "";
	public static string StageName{ get{ return stageName; } }
	static string prefix = "";
	static string adRevision = "";
	public static string AdRevision{ set{ adRevision = value; }}

	public static string Prefix{ set{ prefix = value; } }

	static string appID;
    static string version;
	static string OS;
	static string deviceModel;
	static string formatVersion;
	/// <summary>
	/// True between startStageEvent and endStageEvent; on pause it decides whether the running
	/// stage time is saved.
	/// </summary>
	static bool loggingStageEvent = false;
	/// <summary>
	/// Time.time at which the current stage started; subtracted on end or on pause to get the stage
	/// duration.
	/// </summary>
	static float startTime;

	static string analyticsLogURL = "https://a.analytics.example/";
    static string analytics2LogURL = "https://a2.analytics.example/";
    static string storeType;

	/// <summary>
	/// Seconds since the session began, e.g. Time.time 130 with sessionStartTime 100 gives 30.
	/// </summary>
	public static float ElapseTime { get { return Time.time - sessionStartTime; } }

    public static string Version { get { return version; } set { version = value; } }

    /// <summary>
    /// Device and build fields are read once here and SendLog reads them for every request; the
    /// queue-draining loop runs for this object's lifetime.
    /// </summary>
    void Awake() {
        formatVersion = "2";

        appID = BMPlatform.appID;
        version = NativeInterface.GetBundleVersion();
        // Escaped because the value goes straight into the query string.
        OS = WWW.EscapeURL(SystemInfo.operatingSystem);
        deviceModel = WWW.EscapeURL(SystemInfo.deviceModel);
        storeType = BMPlatform.storeType.ToString();

        StartCoroutine(SendLogQueue());
    }

	/// <summary>
	/// Reset by onStartSession on Start and on each resume.
	/// </summary>
	public static float sessionStartTime = 0;

    void onStartSession() {
        Debugger.Log("DWATTHelper.onStartSession");
        sessionStartTime = Time.time;
    }

    /// <summary>
    /// Reports the finished session with v1 its length, v2 the daily total, v3 memory and v4 frame
    /// rate, sent with writeQueue true so it is queued when offline. PlayerPrefs.Save persists the
    /// incremented counters before the network wait, so they survive if the process ends during it.
    /// </summary>
    IEnumerator onEndSession() {
        Debugger.Log("DWATTHelper.onEndSession");
        // Elapsed Session Time
        float elapseTime = ElapseTime;

        // Daily Session Time
        float dailySessionTime = Profile.DailySessionTime;

        Profile.AccumSessionTime = Profile.AccumSessionTime; // Mark modified

        string param = "&e=session" + "&v1=" + elapseTime.ToString() + "&v2=" + dailySessionTime.ToString() + "&v3=" + Profile.UsedMemory.ToString() + "&v4=" + Profile.FPS.ToString();
        Profile.AccumSessionCount++;
        Profile.DailySessionCount++;

        PlayerPrefs.Save();

        yield return StartCoroutine(SendLog(analyticsLogURL, param, true));
    }

    void Start() {
        Debugger.Log("DWATTHelper.Start");
        onStartSession();
    }

    /// <summary>
    /// On pause, a running stage's elapsed time is stored under "DWATT.cielp" so the next
    /// startStageEvent can report it as an unfinished clear, then the session is closed; resume
    /// starts a new session timer.
    /// </summary>
    IEnumerator OnApplicationPause(bool pause) {
        if (pause)
        {
            if (loggingStageEvent)
            {
                PlayerPrefs.SetFloat("DWATT.cielp", Time.time - startTime);
            }

            yield return StartCoroutine (onEndSession ());
        }
        else
        {
            onStartSession();
        }
    }

    void OnApplicationQuit() {
        // Started, so the session counters are saved and the session event is sent or queued.
        StartCoroutine(onEndSession());
    }

    /// <summary>
    /// Converts the arguments into a dictionary keyed v1, v2 and so on, with null becoming an empty
    /// string, and trims an Android OS string at its first " (".
    /// </summary>
    static void LogEventToFirebase(string eventName, params object[] ps) {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        for (int i = 0; i < ps.Length; i++)
            parameters.Add("v" + (i + 1).ToString(), ps[i] == null ? "" : ps[i].ToString());

        string os = SystemInfo.operatingSystem;
        if (os.IndexOf("Android") == 0)
            os = os.Substring(0, os.IndexOf(" ("));

    }

	/// <summary>
	/// Example: logEvent("shop", 5, null) builds "&amp;e=shop&amp;v1=5&amp;v2=" while the debug
	/// line shows the unescaped values. Events from EU users are dropped before anything is built.
	/// </summary>
	public static void logEvent( string eventName, params object[] ps )
	{
        if (Platform.IsEU())
        {
            Debugger.Log("DWATTHelper.logEvent - Can't send log to EU users");
            return;
        }

		string param = "&e=" + WWW.EscapeURL(eventName);
		string log = "DWATTHelper.logEvent:" + eventName;
		for( int i=0; i<ps.Length; i++ )
        {
			param += string.Format( "&v{0}={1}", i+1, (ps[i] == null) ? "" : WWW.EscapeURL(ps[i].ToString()) );
			log += string.Format( " v{0}:{1}", i+1, (ps[i] == null) ? "" : ps[i].ToString() );
		}
        // Sent with writeQueue false, so an event raised while offline is dropped rather than
        // queued; "impression" events go to the second endpoint.
        TaskManager.StartCoroutine(SendLog(eventName == "impression" ? analytics2LogURL : analyticsLogURL, param, false));
        LogEventToFirebase(eventName, ps);
		Debugger.Log(log);
	}

	/// <summary>
	/// A leftover "DWATT.cielp" key means the previous stage was interrupted by a pause. It is
	/// reported as clearinfo with state -1 and star count -1 under Profile.LastStageName, which
	/// must be read before that name is replaced below.
	/// </summary>
	public static void startStageEvent(string stage)
    {
        if(PlayerPrefs.HasKey("DWATT.cielp"))
        {
            logEvent("clearinfo", (-1).ToString(), PlayerPrefs.GetFloat("DWATT.cielp").ToString(), Profile.LastStageName, (-1).ToString());
            PlayerPrefs.DeleteKey("DWATT.cielp");
        }

		Debugger.Log ("DWATTHelper.startStageEvent: " + stage + " T:" + Time.time);

		// Only logs on failure; the new stage still overwrites the running one.
		Debugger.Assert (!loggingStageEvent, "stageEvent can only one at a time! : " + stageName + ":" + stage);

		loggingStageEvent = true;
		stageName = stage;
        Profile.LastStageName = stageName;
		startTime = Time.time;
	}

	/// <summary>
	/// Sends clearinfo with v1 "1" or "0", v2 the stage duration, v3 the stage name and v4 the star
	/// count. A failed stage always reports -1 stars, e.g. endStageEvent(false, 3) sends v4 = -1.
	/// </summary>
	public static void endStageEvent(bool state, int starCount = -1)
    {
		Debugger.Log ("DWATTHelper.endStageEvent : " + stageName + " T:" + Time.time + "(" + (Time.time - startTime) + ")");
		Debugger.Assert (loggingStageEvent, "First, call startStageEvent ");

		// Without a matching start there is no startTime to measure from, so nothing is sent.
		if (!loggingStageEvent)
			return;

		loggingStageEvent = false;
		float time = Time.time - startTime;

        if (!state)
            starCount = -1;

        logEvent("clearinfo", state ? "1" : "0", time.ToString(), stageName, starCount.ToString());
		stageName = "";
        // The stage ended normally, so any duration saved by a pause must not be reported again by
        // the next startStageEvent.
        PlayerPrefs.DeleteKey("DWATT.cielp");
	}

	/// <summary>
	/// XORs each character with the key character at the same index modulo the key length, keeps
	/// the low 8 bits and returns Base64; with an empty key and non-empty text the modulo throws.
	/// </summary>
	static string EncodeWithKey(string text, string key)
    {
		byte[] encoded = new byte[text.Length];

		for (int i = 0; i < text.Length; i++) {
			encoded [i] = (byte)(text [i] ^ key [i % key.Length]);
		}

		return Convert.ToBase64String (encoded, 0, encoded.Length);
	}

    /// <summary>
    /// Only iOS and Android players send anything. Offline, the event is appended to the
    /// PlayerPrefs queue or dropped depending on writeQueue; online, it is sent with the shared
    /// fields and a UTC timestamp, and only the error text is logged.
    /// </summary>
    static IEnumerator SendLog(string URL, string param, bool writeQueue) {
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
            yield break;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debugger.Log("DWATTHelper.SendLog NetworkReachability.NotReachable");
            if (writeQueue)
            {
                string queue = PlayerPrefs.GetString("DWATTLogQueue");
                if (queue != null && queue != "")
                {
                    // A leading separator is dropped so it does not count as an empty entry.
                    if (queue[0].ToString() == "|")
                        queue = queue.Remove(0, 1);
                }

                // Each entry ends in '|', so n entries split into n+1 pieces; appending happens
                // only while n+1 < 100, capping the queue at 99 entries and discarding further
                // events.
                if (queue.Split('|').Length < 100)
                {
                    PlayerPrefs.SetString("DWATTLogQueue", queue + param + "|");
                    PlayerPrefs.Save();
                }
            }
            yield break;
        }

        string afId = "none";
        string campaign = "none";
        afId = AppsFlyer.getAppsFlyerId();
        campaign = WWW.EscapeURL(AppsFlyerManager.CampaignName);

        // The prefix is appended to both the current version and the install version.
        string logParam = "log.xlg?a=" + appID + "&u=" + Profile.UUID + "&aid=" + Profile.ADID + "&v=" + version + prefix + "&f=" +
            formatVersion + "&s=" + storeType + "&o=" + OS + "&d=" + deviceModel + "&it=" + Profile.InstallTimeStr + "&iv=" + Profile.InstallVersion +
            prefix + "&ar=" + adRevision + "&afid=" + afId + "&c=" + campaign;

        Debugger.Log("DWATTHelper.SendLog logParam : " + logParam + " Param : " + param);

        WWW wwwLog = new WWW(URL + logParam + param + "&ts=" + WWW.EscapeURL(DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") + " GMT"));
        yield return wwwLog;

        Debugger.Log("DWATTHelper.SendLog result : " + wwwLog.error);
    }
    /// <summary>
    /// Every 1.5 seconds while online, takes the oldest queued entry, removes it and resends it
    /// with writeQueue true, so it goes back to the queue if the network is gone when SendLog
    /// checks.
    /// </summary>
    static IEnumerator SendLogQueue()
    {
        while (true)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                string log = PopLogQueue();
                if (log != null && log != "")
                {
                    DeleteLogQueue(log);
                    TaskManager.StartCoroutine(SendLog(analyticsLogURL, log, true));

                }
            }
            yield return new WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// Returns the text before the first '|', or null when the queue is empty.
    /// </summary>
    static string PopLogQueue()
    {
        string queue = PlayerPrefs.GetString("DWATTLogQueue");
        if(queue.Length > 0)
        {
            Debugger.Log("DWATTLogQueue:" + queue);
        }
        if (queue != "")
        {
            return queue.Split('|')[0];
        }
        return null;
    }

    /// <summary>
    /// Removes every occurrence of log plus '|', so identical queued events are all removed by one
    /// call.
    /// </summary>
    static void DeleteLogQueue(string log)
    {
        string queue = PlayerPrefs.GetString("DWATTLogQueue");
        if(queue != "")
        {
            string newQueue = queue.Replace(log + "|", "");
            PlayerPrefs.SetString("DWATTLogQueue", newQueue);
        }
    }

    // count:변경치(무조건 증가치)
    // total:개수
    // where:사용/구매/획득
    public static void logItemUse(string item, int count, int total, string where) {
        // Sent as v1 item, v2 count, v3 total, v4 the last started stage and v5 where; the Buy and
        // Earn variants below use the same layout.
        logEvent("UncleBill.Use", item, count.ToString(), total.ToString(), Profile.LastStageName, where);
    }

    public static void logItemBuy(string item, int count, int total, string where) {
        logEvent("UncleBill.Buy", item, count.ToString(), total.ToString(), Profile.LastStageName, where);
    }

    public static void logItemEarn(string item, int count, int total, string where) {
        logEvent("UncleBill.Earn", item, count.ToString(), total.ToString(), Profile.LastStageName, where);
    }
}
