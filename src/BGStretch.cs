/*
 * Scales the sprite or the transform once, at Start, so the renderer's bounds match the camera's
 * screen extents, either uniformly or separately per axis.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class BGStretch : MonoBehaviour
{
	// inspector properties ------
	public bool rateMaintain = true;
	public tk2dCamera cam;

	// ---------------------------

	private void Start ()
	{
		StretchScale();
	}

	private void StretchScale()
	{
		if(GetComponent<Renderer>() == null)
		{
			return;
		}

		// Both scales are reset first so the bounds give the unscaled size that the screen ratios
		// divide into.
		transform.localScale = Vector3.one;

		tk2dBaseSprite tkSprite = GetComponent<tk2dBaseSprite>();
		if(tkSprite != null)
		{
			tkSprite.scale = Vector3.one;
		}
		
		Vector3 objSize = GetComponent<Renderer>().bounds.size;

		float yRate = cam.ScreenExtents.height / objSize.y;
		float xRate = cam.ScreenExtents.width / objSize.x;

		if (rateMaintain)
		{
			// Taking the larger ratio makes the object cover the whole screen: a 20x10 screen over
			// a 10x10 object gives xRate 2 and yRate 1, so both axes use 2 and it overflows
			// vertically.
			float rate = xRate >= yRate ? xRate : yRate;

			if (tkSprite != null)
			{
				tkSprite.scale = new Vector3(rate, rate, 1f);
			}
			else
			{
				transform.localScale = new Vector3(rate, rate, 1f);
			}
		}
		else
		{
			if (tkSprite != null)
			{
				tkSprite.scale = new Vector3(xRate, yRate, 1f);
			}
			else
			{
				transform.localScale = new Vector3(xRate, yRate, 1f);
			}
		}
	}
}
