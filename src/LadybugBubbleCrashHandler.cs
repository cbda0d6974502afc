/*
 * Crash effect that removes itself: Play starts a coroutine that waits 2 seconds and then destroys
 * the object, and OnDisable destroys it if it is turned off sooner.
 */
using PriveLio.Diagnostics;
using System.Collections;
using UnityEngine;

public class LadybugBubbleCrashHandler : BMRecycler
{
    public void DoDataExchange()
    {
    }

    public void Play()
    {
        StartCoroutine(StartAnimation());
    }

    IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(2f);
        Debugger.Assert(this != null, "LadybugBubbleCrashHandler  == null");
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }

    void OnDisable()
    {
        if(this != null)
            GameObject.Destroy(this.gameObject);
    }
}
