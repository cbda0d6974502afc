/*
 * Loops the scale up to upScale and back to the Awake scale, with each half lasting duration, but
 * only after a caller invokes StartAnimation. StopAnimation kills the loop and leaves the scale
 * where it stopped.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class AnimateScaleUpAndDown : MonoBehaviour {
	public Vector3 upScale = new Vector3(1.1f, 1.1f, 1f);
	public float duration = 0.45f;
	
	private Sequence seq;
	
	private Vector3 orgScale;
	
	void Awake() {
		orgScale = transform.localScale;
	}
	
	public void StartAnimation() {
		if(seq != null) {
			seq.Kill();
		}
		
		// Snapping back first makes the grow half always begin from the base scale.
		transform.localScale = orgScale;
		
		ScaleUpAndDown();
	}
	
	public void StopAnimation() {
		if(seq != null) {
			seq.Kill();
		}
	}
	
	void ScaleUpAndDown() {
		seq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));
		
		seq.Insert(0, HOTween.To(transform, duration, new TweenParms().Prop("localScale", upScale).Ease(EaseType.EaseOutQuad)));
		seq.Insert(duration, HOTween.To(transform, duration, new TweenParms().Prop("localScale", orgScale).Ease(EaseType.EaseOutQuad)));
		
		seq.Play();
	}
}
