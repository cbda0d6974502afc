/*
 * Shows floating text over a board object. SetData or DoDataExchange runs a scale-pop, rise and
 * fade sequence and then destroys the object. ShowQuestPoint instead fades formatted coloured text
 * for one second and then hands the object to BMPool.Abandon. OnDisable destroys the object and
 * kills any sequence stored in seq.
 */
using PriveLio.Diagnostics;
using Holoville.HOTween;
using UnityEngine;

public class BubbleScoreHandler : BMRecycler
{
    public TMPro.TextMeshPro text;

    /// <summary>
    /// Holds only the sequence started by DoDataExchange, so OnDisable can kill it;
    /// ShowQuestPoint's sequence is local and is never stored here.
    /// </summary>
    private Sequence seq;

    public void SetData(string message)
    {
        text.text = message;
        DoDataExchange();
    }

    public void DoDataExchange()
    {
        text.color = Color.white;

        this.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        seq = new Sequence(new SequenceParms().OnComplete(delegate()
        {
            if(null != this)
                GameObject.Destroy(this.gameObject);
        }));

        // Timeline: from 0 to 0.15 s the scale grows from 0.5 to 1.2 with overshoot, by 0.3 s it
        // settles at 1, then from 0.3 to 0.6 s it rises 0.5 units and fades to alpha 0.
        seq.Insert(0.0f, HOTween.To(gameObject.transform, 0.150f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.EaseOutBack)));
        seq.Insert(0.150f, HOTween.To(gameObject.transform, 0.150f, new TweenParms().Prop("localScale", Vector3.one)));
            
        seq.Insert(0.300f, HOTween.To(gameObject.transform, 0.30F, new TweenParms().Prop("position", gameObject.transform.position + Vector3.up * 0.5f)));
        seq.Insert(0.300f, HOTween.To(text, 0.30F, new TweenParms().Prop("color", new Color(1,1,1,0) )));
        seq.Play();
    }

    public void ShowQuestPoint(int point, string format, Color color)
    {
        Color color2 = color;
        text.color = color2;
        text.text = string.Format(format, point);

        this.gameObject.transform.localScale = Vector3.one * 1.2f;
        color2.a = 0;

        Sequence sequence = new Sequence(new SequenceParms().OnComplete(delegate ()
        {
            BMPool.Abandon(gameObject);
        }));

        sequence.Insert(0, HOTween.To(text, 1, "color", color2));
        sequence.Play();
    }

    void OnDisable()
    {
        if (null != this)
            GameObject.Destroy(this.gameObject);

        if (null != seq)
        {
            HOTween.Kill(seq);
            seq = null;
        }
    }

}
