/*
 * Wraps Flurry analytics for a Unity scene object, forwarding every call to FlurryAgentAndroid.
 * Awake registers the instance in Context.Flurry and initializes the agent with the tablet or
 * phone API key, chosen by NativeInterface.IsTablet; Start then opens a session. Pausing the app
 * ends the session, resuming opens a new one, and quitting ends it. The static methods pass
 * settings, events and errors straight through without touching instance state.
 */
using PriveLio;
using UnityEngine;
using System.Collections.Generic;

public class FlurryHelper : MonoBehaviour {
    /// <summary>
    /// Key for non-tablet devices; Awake asserts it is non-empty.
    /// </summary>
    public string API_KEY;
    public string API_KEY_tablet;


    private void Awake() {
        Context.Flurry = this;
        setUserID(Profile.ADID);
        PriveLio.Diagnostics.Debugger.Assert(!string.IsNullOrEmpty(API_KEY_tablet), "FlurryHelper.onStartSession API_KEY_tablet not set");
        PriveLio.Diagnostics.Debugger.Assert(!string.IsNullOrEmpty(API_KEY), "FlurryHelper.onStartSession API_KEY not set");

        if (NativeInterface.IsTablet())
            FlurryAgentAndroid.init(API_KEY_tablet);
        else
            FlurryAgentAndroid.init(API_KEY);
    }

    /// <summary>
    /// Repeats the tablet check from Awake so the session starts with the same key that init
    /// received.
    /// </summary>
    void onStartSession() {
        if (NativeInterface.IsTablet()) {
            FlurryAgentAndroid.startSession(API_KEY_tablet);
        } else {
            FlurryAgentAndroid.startSession(API_KEY);
        }

    }
    void onEndSession() {
        FlurryAgentAndroid.endSession();
    }

    // Use this for initialization
    void Start() {
        onStartSession();
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
            onEndSession();
        else
            onStartSession();
    }

    void OnApplicationQuit() {
        onEndSession();
    }

    public static void setVersionName(string versionName) {
        FlurryAgentAndroid.setVersionName(versionName);
    }
    public static int getAgentVersion() {
        return FlurryAgentAndroid.getAgentVersion();
    }
    public static void setLogEnabled(bool enabled) {
        FlurryAgentAndroid.setLogEnabled(enabled);
    }
    public static void setReportLocation(bool reportLocation) {
        FlurryAgentAndroid.setReportLocation(reportLocation);
    }
    public static void setSessionContinueSeconds(int sec) {
        FlurryAgentAndroid.setSessionContinueSeconds(sec);
    }
    /// <summary>
    /// A timed event stays open until endTimedEvent is called with the same eventId.
    /// </summary>
    public static void logEvent(string eventId, Dictionary<string, string> parameters = null, bool timed = false) {
        FlurryAgentAndroid.logEvent(eventId, parameters, timed);
    }
    public static void endTimedEvent(string eventId, Dictionary<string, string> parameters = null) {
        FlurryAgentAndroid.endTimedEvent(eventId, parameters);
    }
    public static void logError(string errorId, string message) {
        FlurryAgentAndroid.logError(errorId, message);
    }
    public static void setUserID(string userId) {
        FlurryAgentAndroid.setUserID(userId);
    }
}
