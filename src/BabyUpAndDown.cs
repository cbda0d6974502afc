/*
 * Drops the object in from 8.5 units above its rest position each time it is enabled, then bobs it
 * up and down forever while the child baby object sways side to side; disabling kills these tweens
 * and the pending coroutine.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class BabyUpAndDown : MonoBehaviour
{
	public GameObject baby = null;
	public float duration = 1.0f;

	// private =============================================================================
	private Sequence	seq = null;
	private Sequence	swaySeq = null;
    private Vector3     orgPos = new Vector3();
    // =====================================================================================

    void Awake()
	{
        // The rest position is captured once, so every drop and bob is relative to the pose at
        // Awake.
        orgPos = transform.localPosition;
    }

	void OnEnable() 
	{
        // Old sequences are killed before restarting, so a re-enable does not leave two loops
        // fighting over the same transform.
        if (seq != null)
        {
            seq.Kill();
        }

        if (swaySeq != null)
        {
            swaySeq.Kill();
        }

        transform.localPosition = orgPos + Vector3.up * 8.5f;
        // The sway tweens below are relative, so they start from this upright rotation.
        baby.transform.localRotation = Quaternion.identity;
        
        // The coroutine is started by name so that OnDisable can stop it with the matching string
        // overload.
        StartCoroutine("CoAnimateUpAndDown");
    }
	
	void OnDisable()
	{
        if (seq != null)
        {
            seq.Kill();
        }

        if (swaySeq != null)
        {
            swaySeq.Kill();
        }

        // The drop tween is not stored, so it is killed through its target.
        HOTween.Kill(transform);

        StopCoroutine("CoAnimateUpAndDown");
	}

    IEnumerator CoAnimateUpAndDown()
    {
        yield return new WaitForSeconds(0.5f);

        swaySeq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));

        // The relative turns of +3, -6 and +3 degrees sum to zero, so each 4 second pass ends
        // upright and the restart loop does not drift.
        swaySeq.Append(HOTween.To(baby.transform, 1.0f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 3), EaseType.Linear, true).Beyond360())));
        swaySeq.Append(HOTween.To(baby.transform, 2.0f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, -6), EaseType.Linear, true).Beyond360())));
        swaySeq.Append(HOTween.To(baby.transform, 1.0f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 3), EaseType.Linear, true).Beyond360())));

        swaySeq.Play();

        // This drop tween is not stored; OnDisable kills it through its target.
        TweenParms parms = new TweenParms().Prop("localPosition", orgPos).Ease(EaseType.EaseOutBack, 0.5f);
        HOTween.To(transform, 1.0f, parms);

        // Waiting out the drop tween's 1 second lets it land before the bob takes over the same
        // position property.
        yield return new WaitForSeconds(1.0f);

        seq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));

        // Each bob cycle rises 0.2 over duration, returns over duration, then pauses 0.1; with
        // duration 1 that is a 2.1 second loop.
        seq.Insert(0, HOTween.To(transform, duration, new TweenParms().Prop("localPosition", new Vector3(orgPos.x, orgPos.y + 0.2f, orgPos.z)).Ease(EaseType.Linear)));
        seq.Insert(duration, HOTween.To(transform, duration, new TweenParms().Prop("localPosition", new Vector3(orgPos.x, orgPos.y, orgPos.z)).Ease(EaseType.Linear)));

        seq.AppendInterval(0.1f);
        seq.Play();
    }
}
