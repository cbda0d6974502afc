/*
 * Picks a sign sprite from a BubbleType, then pops it in, floats it up and fades it before
 * destroying the object.
 */
using PriveLio.Diagnostics;
using Holoville.HOTween;
using UnityEngine;

public class PlusMinusHandler : BMRecycler
{
    public tk2dSprite sprite;

    public void SetData(BubbleType type)
    {
        // Minus and Plus get bubble sprites and PlusTurn gets the "+1" text sprite; every other
        // type falls through to text_minus1.
        if (type == BubbleType.Minus)
            sprite.spriteName = "bbl_minus_2";
        else if (type == BubbleType.Plus)
            sprite.spriteName = "bbl_plus_2";
        else if (type == BubbleType.PlusTurn)
            sprite.spriteName = "text_plus1";
        else
            sprite.spriteName = "text_minus1";

        DoDataExchange();
    }

    public void DoDataExchange()
    {
        this.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        // The sequence is local, so nothing can kill it early; the callback checks this against
        // null because the object may already be destroyed.
        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate ()
        {
            Debugger.Assert(this != null, "PlusMinusHandler  == null");
            if (this != null)
                GameObject.Destroy(this.gameObject);
        }));

        // Timeline: scale goes from 0.5 to 1.2 with overshoot in 0.15 s and settles at 1 by 0.3 s.
        // From 0.3 to 0.6 s the sprite rises 0.5 units from its position at call time and fades to
        // alpha 0.
        seq.Insert(0.0f, HOTween.To(gameObject.transform, 0.150f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.EaseOutBack)));
        seq.Insert(0.150f, HOTween.To(gameObject.transform, 0.150f, new TweenParms().Prop("localScale", Vector3.one)));

        seq.Insert(0.300f, HOTween.To(gameObject.transform, 0.30f, new TweenParms().Prop("position", gameObject.transform.position + Vector3.up * 0.5f)));
        seq.Insert(0.300f, HOTween.To(sprite, 0.30f, new TweenParms().Prop("color", new Color(1, 1, 1, 0))));
        seq.Play();
    }

    void OnDisable()
    {
        if(this != null)
            GameObject.Destroy(this.gameObject);
    }
}
