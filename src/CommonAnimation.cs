/*
 * Starts and stops an endless fade loop on a tk2d sprite, pairing the two calls through an ID
 * built from the sprite's instance ID.
 */
using UnityEngine;
using Holoville.HOTween;

public static class CommonAnimation
{
    public static void StartFadeInOutAnimation(tk2dSprite obj, float gapTime = 1.0f)
    {
        obj.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        Sequence seq = new Sequence(new SequenceParms().Loops(-1).Id(obj.GetInstanceID().ToString()));

        // Alpha falls to 0.3 over gapTime and then returns to 1 over gapTime, after the color has
        // first been reset to opaque white.
        seq.Insert(0, HOTween.To(obj, gapTime, "color", new Color(1.0f, 1.0f, 1.0f, 0.3f)));
        seq.Insert(gapTime, HOTween.To(obj, gapTime, "color", new Color(1.0f, 1.0f, 1.0f, 1.0f)));

        seq.Play();
    }

    public static void StopFadeInOutAnimation(tk2dSprite obj)
    {
        HOTween.Kill(obj.GetInstanceID().ToString());
    }
}
