/*
 * Runs an endless pulse: a looping tween sequence scales the transform up while turning the text
 * red, then back while turning it white. Starting kills any running sequence first, and stopping
 * or disabling kills it and restores the scale captured in Awake.
 */
using TMPro;
using UnityEngine;

public class AnimateRemain : MonoBehaviour
{
    public Vector3 upScale = new Vector3(1.1f, 1.1f, 1);
    public float duration = 0.45f;
    public TextMeshPro text;

    Holoville.HOTween.Sequence seq = null;

    /// <summary>
    /// Captured in Awake; every start and stop returns to it, so a cut-short pulse never shifts the
    /// base size.
    /// </summary>
    Vector3 orgScale;

    private void Awake()
    {
        orgScale = transform.localScale;
    }

    private void OnDisable()
    {
        StopAnimation();
    }

    public void StartAnimation()
    {
        if (seq != null)
        {
            seq.Kill();
        }

        transform.localScale = orgScale;
        ScaleUpAndDown();
    }

    public void StopAnimation()
    {
        if (seq != null)
        {
            seq.Kill();
        }
        // Stopping mid-pulse puts the base scale back, so the next start pulses from it.
        transform.localScale = orgScale;
    }

    private void ScaleUpAndDown()
    {
        // Loops(-1) repeats without end; one cycle lasts 2 × duration, 0.9 s by default.
        seq = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms().Loops(-1, Holoville.HOTween.LoopType.Restart));
        seq.Insert(0.0f, Holoville.HOTween.HOTween.To(transform, duration, new Holoville.HOTween.TweenParms().Prop("localScale", upScale).Ease(Holoville.HOTween.EaseType.EaseOutQuad)));
        seq.Insert(0.0f, Holoville.HOTween.HOTween.To(text, duration, new Holoville.HOTween.TweenParms().Prop("color", Color.red)));

        seq.Insert(duration, Holoville.HOTween.HOTween.To(transform, duration, new Holoville.HOTween.TweenParms().Prop("localScale", orgScale).Ease(Holoville.HOTween.EaseType.EaseOutQuad)));
        seq.Insert(duration, Holoville.HOTween.HOTween.To(text, duration, new Holoville.HOTween.TweenParms().Prop("color", Color.white)));

        seq.Play();
    }
}
