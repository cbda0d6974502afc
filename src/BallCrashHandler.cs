/*
 * Destroys its own game object two seconds after Play starts a coroutine, or at once when
 * disabled. The this-null checks skip objects Unity has already destroyed.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

public class BallCrashHandler : BMRecycler
{
    public void DoDataExchange()
    {
    }

    public void Play()
    {
        StartCoroutine(StartAnimation());
    }

    private IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(2f);

        Debugger.Assert(this != null, "BallCrashHandler  == null");
        if (this != null)
        {
            Destroy(gameObject);
        }
    }

    void OnDisable()
    {
        if (this != null)
        {
            Destroy(gameObject);
        }
    }
}
