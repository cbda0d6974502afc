/*
 * Scales the button to hoverScale while it is pressed, and back to the scale captured at Awake on
 * release or drag-out. Each change is a tween of tweenDuration that replaces any tween in
 * progress.
 */
using Holoville.HOTween;
using UnityEngine;

public class UButtonScale : UButton
	{
		public Vector3 hoverScale = Vector3.one * 1.1f;
		public float tweenDuration = 0.1f;
		
		// variables
		
		private Tweener tweener;
		private Vector3 orgScale;
		
		
		// EVENTS
		private void OnDisable()
		{
			if (IsTweening())
			{
				HOTween.Kill(tweener);
				tweener = null;
			}
			
			// Disabling snaps straight to the original scale, so a half-finished tween cannot
			// leave the button enlarged.
			transform.localScale = orgScale;
		}
		
		
		// OVERRIDES
		protected override void Initialize()
		{
			orgScale = transform.localScale;
		}
		
		protected override void OnHoverOver()
		{
			if (IsTweening())
			{
				HOTween.Kill(tweener);
				tweener = null;
			}
			
			// Skips the tween when the scale is already at the target, for example after a
			// finished grow.
			if (transform.localScale != hoverScale)
			{
				var parms = new TweenParms().Prop("localScale", hoverScale);
				// Clearing tweener on completion makes IsTweening report false without waiting for
				// destroyed.
				parms.OnComplete(() => { tweener = null; });
				tweener = HOTween.To(transform, tweenDuration, parms);
			}
		}

protected override void OnHoverOut()
		{
			if (IsTweening())
			{
				HOTween.Kill(tweener);
				tweener = null;
			}
			
			if (transform.localScale != orgScale)
			{
				var parms = new TweenParms().Prop("localScale", orgScale);
				parms.OnComplete(() => { tweener = null; });
				tweener = HOTween.To(transform, tweenDuration, parms);
			}
		}
		
		
		// HELPERS
		private bool IsTweening()
		{
			return tweener != null && !tweener.destroyed;
		}
	}
