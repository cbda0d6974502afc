/*
 * Scales a tk2d UI button up on press and back on release with short linear HOTween tweens. It
 * hooks the item's OnDown and OnUp events only while enabled.
 */
using UnityEngine;

public class tk2dButtonScaleUp : tk2dUIBaseItemControl {
	public Vector3 onUpScale = new Vector3 (1.1f, 1.1f, 1.1f);
	public float tweenDuration = 0.1f;
	
	Vector3 onOrgScale;
	Vector3 tweenTargetScale = Vector3.one;
	
	void Awake() {
		// The resting scale is captured before any tween runs. OnEnable restores it, which undoes
		// a tween cut short by disabling.
		onOrgScale = transform.localScale;
	}
	
	void OnEnable() {
		if (uiItem) {
			uiItem.OnDown += ButtonDown;
			uiItem.OnUp += ButtonUp;
		}
		transform.localScale = onOrgScale;
	}
	
	void OnDisable() {
		if (uiItem) {
			uiItem.OnDown -= ButtonDown;
			uiItem.OnUp -= ButtonUp;
		}
	}
	
	void ButtonDown() {
		// The button snaps back to its resting scale first, so each press grows from the same
		// size.
		transform.localScale = onOrgScale;
		tweenTargetScale = onUpScale;
		TweenButton();
	}
	
	void ButtonUp() {
		tweenTargetScale = onOrgScale;
		TweenButton();
	}
	
	void TweenButton() {
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
		parms.Prop("localScale", tweenTargetScale).Id(gameObject.name).Ease(Holoville.HOTween.EaseType.Linear, 1.2f, 0.15f);
		Holoville.HOTween.HOTween.To(uiItem.transform, tweenDuration, parms);
	}
}
