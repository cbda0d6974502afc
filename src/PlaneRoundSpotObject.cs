using UnityEngine;

/// <summary>
/// A flat round-spot object whose tint ColorButton reads and sets.
/// </summary>
public class PlaneRoundSpotObject : MonoBehaviour
{
	public Color color = Color.white;
}
