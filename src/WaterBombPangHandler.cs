/*
 * Pang effect that removes itself: Play starts a coroutine that waits 1 second and then destroys
 * the object, and OnDisable destroys it if it is turned off sooner.
 */
using PriveLio.Diagnostics;
using System.Collections;
using UnityEngine;

public class WaterBombPangHandler : BMRecycler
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
        yield return new WaitForSeconds(1f);
        Debugger.Assert(this != null, "WaterBombPangHandler  == null");
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }

    void OnDisable()
    {
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }

}
