/*
 * Shows a signed count as coloured floating text, then runs a scale-pop, rise and fade sequence
 * and destroys the object when it ends.
 */
using Holoville.HOTween;
using UnityEngine;
using PriveLio.Diagnostics;

public class RemainPlusMinusHandler : BMRecycler
{
	public TMPro.TextMeshPro text;

	public void SetData(int count)
	{
		// Sign and magnitude are written separately with a space: -3 becomes "- 3", while 0 and 5
		// become "+ 0" and "+ 5".
		text.text = count < 0 ? string.Format("- {0}", Mathf.Abs(count)) : string.Format("+ {0}", Mathf.Abs(count));
		// Negative counts are tinted red; zero and positive counts are tinted green.
		text.color = count < 0 ? new Color(1, 41f / 255f, 32f / 255f, 1) : new Color(0, 1f, 69f / 255f, 1);
		DoDataExchange();
	}

    public void DoDataExchange()
    {
        // Starts at half size so the first tween can grow it to 1.2 before it settles at 1.
        this.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate()
		{
            Debugger.Assert(this != null, "RemainPlusMinusHandler  == null");
        	if(this != null)
            	GameObject.Destroy(this.gameObject);
		}));

		seq.Insert(0.0f, HOTween.To(gameObject.transform, 0.150f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.EaseOutBack)));
		seq.Insert(0.150f, HOTween.To(gameObject.transform, 0.150f, new TweenParms().Prop("localScale", Vector3.one)));
			
		// The rise target is fixed from the position when the sequence is built, 0.5 units above
		// it.
		seq.Insert(0.300f, HOTween.To(gameObject.transform, 0.30F, new TweenParms().Prop("position", gameObject.transform.position + Vector3.up * 0.5f)));
		seq.Insert(0.300f, HOTween.To(text, 0.30F, new TweenParms().Prop("color", new Color(1,1,1,0) )));
		seq.Play();
    }

    void OnDisable()
    {
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }
}
