/*
 * Plays the animator's "play" state and destroys the object 0.5 seconds later through a coroutine.
 * OnDisable destroys it at once if it is turned off before that.
 */
using PriveLio.Diagnostics;
using System.Collections;
using UnityEngine;

public class LadybugBubbleHandler : BMRecycler
{
    public UnityEngine.Animator animator;

    public void DoDataExchange()
    {
    }

    public void Play()
    {
        animator.Play("play");
        StartCoroutine(StartAnimation());
    }

    IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        Debugger.Assert(this != null, "LadybugBubbleHandler  == null");
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }

    void OnDisable()
    {
        if(this != null)
            GameObject.Destroy(this.gameObject);
    }
}
