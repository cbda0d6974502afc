/*
 * Tweens the scale toward scale and the sprite's alpha toward color at the same time, in a
 * sequence that loops with the chosen loopType. Enabling or calling StartAnimation completes and
 * kills any running sequence, resets the scale to the Awake value and the alpha to 1, then starts
 * again. Disabling completes and kills it.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class AnimateFadeScale : MonoBehaviour {
	public Vector3 scale = new Vector3(2f, 2f, 2f);
	public float duration = 0.3f;
	/// <summary>
	/// Target alpha for the fade, used as the fourth channel of white.
	/// </summary>
	public float color;
	public LoopType loopType;
	
	private Sequence seq;
	
	private Vector3 orgScale;
	
	void Awake() {
		orgScale = transform.localScale;
	}
	
	void OnEnable() {
		StartAnimation();
	}
	
	void OnDisable() {
		StopAnimation();
	}
	
	public void StartAnimation() {
		if(seq != null) {
			seq.Complete();
			seq.Kill();
		}
		transform.localScale = orgScale;
		
		FadeScale();
	}
	
	public void StopAnimation() {
		if(seq != null) {
			seq.Complete();
			seq.Kill();
		}
	}
	
	void FadeScale() {
		// Resetting to opaque makes each restart fade from 1 toward color.
		GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
		seq = new Sequence(new SequenceParms().Loops(-1, loopType));
		
		seq.Insert(0f, HOTween.To(transform, duration, new TweenParms().Prop("localScale", scale)));
		// Inserted at time 0 like the scale tween, so both run in parallel over the same duration.
		seq.Insert(0f, HOTween.To(GetComponent<tk2dSprite>(), duration, new TweenParms().Prop("color", new Color(1f, 1f, 1f, color))));
		
		seq.Play();
	}
}
