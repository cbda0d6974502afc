/*
 * Keeps the object spinning while two arrow sprites fade in and out in a cycle. Update counts one
 * idle second, then StartShine fades the arrows in over 1 s, holds them, and fades them out from 4
 * s to 5 s. That sequence's OnComplete clears time and isAnimation, so the cycle repeats.
 * StartAnimation restarts the count, and StopAnimation blocks Update and fades the arrows out.
 * Both fades use the instance ID as their id, so each new one kills the last. Separately,
 * CoAnimateShine adds half a turn every 2 s while the object is active.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class ChangeShine : MonoBehaviour {

    public tk2dSprite arrow1;
    public tk2dSprite arrow2;
    /// <summary>
    /// Idle seconds since the last shine; it only grows while isAnimation is false.
    /// </summary>
    private float time = 0;
    /// <summary>
    /// True while a shine plays or after StopAnimation; while it is true, Update starts nothing.
    /// </summary>
    public bool isAnimation = false;

    void OnEnable()
    {
        // The coroutine is started by name so that OnDisable can stop it by the same name.
        StartCoroutine("CoAnimateShine");
        arrow1.color = new Color(1, 1, 1, 0);
        arrow2.color = new Color(1, 1, 1, 0);
        // A shine left running when the object was disabled is completed, not killed, so its
        // OnComplete still clears isAnimation and Update starts the next one.
        HOTween.Complete(GetInstanceID().ToString());
        // This leaves a one-second fade-out running under the shared id, and a shine started by
        // Update later kills it.
        StopShine();
    }

    void OnDisable()
    {
        StopCoroutine("CoAnimateShine");
    }

    void Update()
    {
        if(!isAnimation && time <= 1)
        {
            time += Time.deltaTime;
        }
        else if(!isAnimation && time >= 1)
        {
            // The flag is set in the same frame, so only one shine starts until its OnComplete
            // clears it again.
            StartShine();
            isAnimation = true;
        }
    }

    public void StartAnimation()
    {
        time = 0;
        isAnimation = false;
    }

    public void StopAnimation()
    {
        isAnimation = true;
        StopShine();
    }

    void StartShine()
    {
        // Only one sequence per instance tweens the arrows, so fades never overlap.
        HOTween.Kill(GetInstanceID().ToString());
        Sequence sequence = new Sequence(new SequenceParms()
            .Id(GetInstanceID().ToString())
            .OnComplete(() => 
            {
                time = 0;
                isAnimation = false;
            })
        );
        sequence.Insert(0, HOTween.To(arrow1, 1f, new TweenParms()
            .Prop("color", new Color(1,1,1,1))
            .Ease(EaseType.Linear)
        ));
        sequence.Insert(0, HOTween.To(arrow2, 1f, new TweenParms()
            .Prop("color", new Color(1,1,1,1))
            .Ease(EaseType.Linear)
        ));
        // Fading out at 4 s keeps the arrows fully shown from 1 s to 4 s; the sequence lasts 5 s.
        sequence.Insert(4, HOTween.To(arrow1, 1f, new TweenParms()
            .Prop("color", new Color(1,1,1,0))
            .Ease(EaseType.Linear)
        ));
        sequence.Insert(4, HOTween.To(arrow2, 1f, new TweenParms()
            .Prop("color", new Color(1,1,1,0))
            .Ease(EaseType.Linear)
        ));
        sequence.Play();
    }

    /// <summary>
    /// This does not touch isAnimation; whether Update may start another shine is left to the
    /// caller.
    /// </summary>
    void StopShine()
    {
        HOTween.Kill(GetInstanceID().ToString());
        Sequence sequence = new Sequence(new SequenceParms()
            .Id(GetInstanceID().ToString())
            .OnComplete(() => 
            {
                time = 0;
            })
        );
        sequence.Insert(0, HOTween.To(arrow1, 1f, new TweenParms()
            .Prop("color", new Color(1,1,1,0))
            .Ease(EaseType.Linear)
        ));
        sequence.Insert(0, HOTween.To(arrow2, 1f, new TweenParms()
            .Prop("color", new Color(1,1,1,0))
            .Ease(EaseType.Linear)
        ));
        sequence.Play();
    }

    IEnumerator CoAnimateShine()
    {
        float animateSec = 2;
        while(true)
        {
            // The loop ends if the object itself is deactivated.
            if( ! this.gameObject.activeSelf) break;

            TweenParms parms = new TweenParms();
            // Each pass adds a relative half turn, and Beyond360 keeps the angle growing, so the
            // loop gives a steady spin of 180 degrees per 2 s.
            parms.Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 180), EaseType.Linear, true).Beyond360());
            // The next half turn waits until this one completes.
            yield return StartCoroutine(HOTween.To(transform, animateSec, parms).WaitForCompletion());
        }
    }

    
}
