/*
 * Mirrors the FlurryAgentAndroid API with methods that do nothing, so the same calls compile and
 * run without any Java side. getAgentVersion reports 0, and onError and setCrashReportingEnabled
 * exist only here.
 */
using UnityEngine;
using System.Collections.Generic;

public static class FlurryAgentDummy 
{
    public static void init(string apiKey) 
    {
    }

    public static void startSession(string apiKey) 
    {
    }

    public static void endSession() 
    {
    }
    
    public static void setVersionName( string versionName )
    {
    }
    
    /// <summary>
    /// Always 0, as there is no agent behind it.
    /// </summary>
    public static int getAgentVersion()
    {
        return 0;
    }
    
    public static void setReportLocation( bool reportLocation )
    {
    }

    public static void logEvent(string eventId, Dictionary<string,string> parameters, bool timed)
    {
    }

    public static void endTimedEvent(string eventId, Dictionary<string,string> notUsed)
    {
    }

    public static void logError(string errorId, string message)
    {
    }

    public static void setSessionContinueSeconds(int sec)
    {
    }
    /// <summary>
    /// Takes the error class as a plain string and, like every other method here, ignores all its
    /// arguments.
    /// </summary>
    public static void onError(string errorId, string message, string errorClass)
    {
    }

    public static void setLogEnabled(bool enabled)
    {
    }

    public static void setUserID(string userId)
    {
    }

    public static void setCrashReportingEnabled(bool enabled)
    {
    }
}
