/*
 * Pulses the object's scale up to nextScale and back to the scale it had at Awake, in an endless
 * loop, for as long as the component is enabled. Each enable kills any old sequence and restarts
 * from the original scale. Disabling kills the sequence.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class AnimateDirection : MonoBehaviour {

    public Vector3 nextScale = new Vector3(1.1f, 1.1f, 1f);
    public float duration = 0.5f;

    private Sequence seq;

    private Vector3 orgScale;

    void Awake() {
        orgScale = transform.localScale;
    }

    void OnEnable()
    {
        if (seq != null)
        {
            seq.Kill();
        }
        transform.localScale = orgScale;

        ScaleUpAndDown();
    }

    void OnDisable()
    {
        if (seq != null)
        {
            seq.Kill();
        }
    }

    void ScaleUpAndDown()
    {
        // Loops(-1) repeats forever. With duration 0.5, one cycle lasts 1 second: it grows over 0
        // to 0.5 and shrinks over 0.5 to 1.0.
        seq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));

        seq.Insert(0, HOTween.To(transform, duration, new TweenParms().Prop("localScale", nextScale).Ease(EaseType.EaseOutQuad)));
        seq.Insert(duration, HOTween.To(transform, duration, new TweenParms().Prop("localScale", orgScale).Ease(EaseType.EaseOutQuad)));

        seq.Play();
    }
}
