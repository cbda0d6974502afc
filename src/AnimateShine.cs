/*
 * While enabled, this spins the object about Z. A coroutine repeatedly tweens localRotation by a
 * relative 90 degrees over animateSec seconds with HOTween.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class AnimateShine : MonoBehaviour 
{
    public float animateSec = 8;

    void OnEnable()
    {
        // The coroutine is started by name so that OnDisable can stop it by the same name.
        StartCoroutine("CoAnimateShine");
    }

    void OnDisable()
    {
        StopCoroutine("CoAnimateShine");
    }

    IEnumerator CoAnimateShine()
    {
        while (true)
        {
            if (gameObject.activeSelf == false)
            {
                break;
            }

            TweenParms parms = new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 90), EaseType.Linear, true).Beyond360());
            // Waiting for each tween to complete keeps successive turns from overlapping.
            yield return StartCoroutine(HOTween.To(transform, animateSec, parms).WaitForCompletion());
        }
    }
}
