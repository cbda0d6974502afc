/*
 * Bobs the object endlessly between its starting local position and that position plus offset,
 * restarting from the rest pose whenever the component is enabled and killing the loop when it is
 * disabled.
 */
using UnityEngine;
using Holoville.HOTween;

public class AnimateUpDown : MonoBehaviour
{
	public Vector3 offset = new Vector3(0f, 0.15f, 0f);
	public float duration = 1f;
	public float delay;

	// private
	private Sequence seq = null;
	private Vector3 orgPosition;
		
	void Awake()
	{
		orgPosition = transform.localPosition;
	}

	void OnEnable()
	{
		StartAnimation();
	}

	void OnDisable()
	{
		StopAnimation();
	}

	public void StartAnimation()
	{
		if (seq != null)
		{
			seq.Kill();
		}

		// Snapping back to the rest pose first keeps a restart from drifting when the previous
		// loop was killed partway through a move.
		transform.localPosition = orgPosition;

		UpDown();
	}

	public void StopAnimation()
	{
		if (seq != null)
		{
			seq.Kill();
		}
	}

	private void UpDown()
	{
		seq = new Sequence(new SequenceParms().Loops(-1, LoopType.Yoyo));

		seq.Insert(0, HOTween.To(transform, duration, new TweenParms().Prop("localPosition", orgPosition + offset)));

		seq.Insert(duration, HOTween.To(transform, duration, new TweenParms().Prop("localPosition", orgPosition)));

		seq.AppendInterval(delay);

		seq.Play();
	}
}
