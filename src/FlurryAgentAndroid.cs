/*
 * Calls the Android Flurry agent's static Java methods through Unity's JNI bridge. One
 * AndroidJavaClass for FlurryAgent is created when this class is first used and shared by all
 * methods. The session calls fetch the current Unity activity each time and dispose its wrapper
 * afterwards. Arguments are passed as they are, except that logEvent builds a Java HashMap and
 * picks the Java overload by how many arguments it passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class FlurryAgentAndroid 
{
    static AndroidJavaClass cls_FlurryAgentAndroid = new AndroidJavaClass("com.flurry.android.FlurryAgent");

    public static void init(string apiKey) 
    {
        // Disposing these wrappers releases the JNI references held on the C# side once the call
        // returns.
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            cls_FlurryAgentAndroid.CallStatic("init", currentActivity, apiKey);
        }
    }

    public static void startSession(string apiKey) 
    {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            cls_FlurryAgentAndroid.CallStatic ("onStartSession", currentActivity, apiKey);
        }
    }

    public static void endSession() 
    {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            cls_FlurryAgentAndroid.CallStatic ("onEndSession", currentActivity);
        }
    }
    
    public static void setVersionName( string versionName )
    {
        cls_FlurryAgentAndroid.CallStatic ("setVersionName", versionName);
    }
    
    public static int getAgentVersion()
    {
        return cls_FlurryAgentAndroid.CallStatic<int> ("getAgentVersion");
    }
    
    public static void setReportLocation( bool reportLocation )
    {
        cls_FlurryAgentAndroid.CallStatic ("setReportLocation", reportLocation);
    }

    /// <summary>
    /// The argument list is eventId, then the map only when parameters is non-null, then timed only
    /// when true, so the Java overload called takes one, two or three arguments; e.g. null
    /// parameters with timed true passes (eventId, true).
    /// </summary>
    public static void logEvent(string eventId, Dictionary<string,string> parameters, bool timed)
    {
        AndroidJavaObject jo_pamaeters = null;
        List<System.Object> paramList = new List<System.Object>();
        paramList.Add(eventId);
        if(parameters != null)
        {
            jo_pamaeters = new AndroidJavaObject("java.util.HashMap");
            // put is looked up once by its Object signature and called through raw JNI for each
            // String pair.
            IntPtr method_Put = AndroidJNIHelper.GetMethodID(jo_pamaeters.GetRawClass(), "put",
                    "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
            object[] args = new object[2];

            foreach(KeyValuePair<string,string> entry in parameters)
            {
                // Each key and value becomes a java.lang.String that is disposed right after its
                // put.
                using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", entry.Key)) using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", entry.Value))
                {
                    args[0] = k;
                    args[1] = v;
                    AndroidJNI.CallObjectMethod(jo_pamaeters.GetRawObject(),method_Put, AndroidJNIHelper.CreateJNIArgArray(args));
                }
            }

            paramList.Add(jo_pamaeters);
        }
        if(timed)
            paramList.Add(timed);

        cls_FlurryAgentAndroid.CallStatic<AndroidJavaObject> ("logEvent", paramList.ToArray());

        if(jo_pamaeters != null)
        {
            // Released after the call, since the map was only needed as an argument.
            jo_pamaeters.Dispose();
        }
    }

    /// <summary>
    /// The dictionary is ignored; only the event id is passed.
    /// </summary>
    public static void endTimedEvent(string eventId, Dictionary<string,string> notUsed)
    {
        cls_FlurryAgentAndroid.CallStatic ("endTimedEvent", eventId);
    }

    public static void logError(string errorId, string message)
    {
        // The error id also becomes the message of a java.lang.Exception passed as the third
        // argument.
        using (AndroidJavaObject java_exc = new AndroidJavaObject("java.lang.Exception", errorId))
            cls_FlurryAgentAndroid.CallStatic("onError", errorId, message, java_exc);
    }

    public static void setSessionContinueSeconds(int sec)
    {
        // Seconds are converted to milliseconds, e.g. 10 becomes 10000.
        cls_FlurryAgentAndroid.CallStatic ("setContinueSessionMillis", sec*1000);
    }

    public static void setLogEnabled(bool enabled)
    {
        cls_FlurryAgentAndroid.CallStatic("setLogEnabled", enabled);
    }

    public static void setUserID(string userId)
    {
        cls_FlurryAgentAndroid.CallStatic("setUserId", userId);
    }
}
