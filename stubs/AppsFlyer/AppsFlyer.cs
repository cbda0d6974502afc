// Stand-in for AppsFlyer Unity SDK: AppsFlyer, whose in-app events are only logged (no network).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer
{
    static string appsFlyerId;

    // The SDK's id for this install: the install time in milliseconds and a random number.
    public static string getAppsFlyerId()
    {
        if (appsFlyerId == null)
        {
            appsFlyerId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + new System.Random().NextInt64(1000000000000000000L, long.MaxValue);
        }
        return appsFlyerId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer: trackRichEvent(" + eventName + ", {" + string.Join(",", eventValues.Select(e => e.Key + "=" + e.Value)) + "})");
    }
}
