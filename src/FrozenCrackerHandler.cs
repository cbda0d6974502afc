/*
 * Cracker effect that removes itself: Play starts a coroutine that waits 1.2 seconds and then
 * destroys the object, and OnDisable destroys it if it is turned off sooner.
 */
using PriveLio.Diagnostics;
using System.Collections;
using UnityEngine;

public class FrozenCrackerHandler : BMRecycler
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
        yield return new WaitForSeconds(1.2f);
        Debugger.Assert(this != null, "FrozenCrackerHandler  == null");
        if(this != null)
            GameObject.Destroy(this.gameObject);
    }

    void OnDisable()
    {
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }

}
