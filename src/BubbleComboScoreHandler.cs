/*
 * Shows a combo score message as a short pop-and-fade animation, then destroys its own game
 * object. SetData fills the text and starts the animation. DoDataExchange first resets the color
 * to white and the scale to half, so the animation always starts from the same pose.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using TMPro;
using UnityEngine;

public class BubbleComboScoreHandler : BMRecycler
{
    public TextMeshPro text;

    public void SetData(string message)
    {
        text.text = message;
        DoDataExchange();
    }

    public void DoDataExchange()
    {
        text.color = Color.white;

        // 연출
        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        var seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
            Debugger.Assert(this != null, "BubbleComboScoreHandler == null");
            if (this != null)
            {
                Destroy(gameObject);
            }
        }));

        seq.Insert(0f, HOTween.To(gameObject.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.EaseOutBack)));
        seq.Insert(0.15f, HOTween.To(gameObject.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one)));
        // From 0.3 to 0.6 seconds the text drifts 0.5 up and 3 toward negative z from where it
        // stood when called, while alpha fades to 0. The sequence ends there and destroys the
        // object.
        seq.Insert(0.3f, HOTween.To(gameObject.transform, 0.3f, new TweenParms().Prop("position", gameObject.transform.position + new Vector3(0f, 0.5f, -3f))));
        seq.Insert(0.3f, HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));

        seq.Play();
    }
}
