/*
 * Play starts the death particle system at once, then a coroutine waits 1.2 seconds and destroys
 * the object. OnDisable destroys it sooner if it is turned off first.
 */
using PriveLio.Diagnostics;
using System.Collections;
using UnityEngine;

public class WoodCrashHandler : BMRecycler
{
    public ParticleSystem death;

    public void DoDataExchange()
    {
    }

    public void Play(bool isDeath)
    {
        StartCoroutine(StartAnimation(isDeath));
    }

    IEnumerator StartAnimation(bool isDeath)
    {
        death.Play();

        yield return new WaitForSeconds(1.2f);
        Debugger.Assert(this != null, "WoodCrashHandler  == null");
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }

    void OnDisable()
    {
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }

}
