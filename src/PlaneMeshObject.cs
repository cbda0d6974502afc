using UnityEngine;

/// <summary>
/// A flat mesh object whose tint ColorButton reads and sets.
/// </summary>
public class PlaneMeshObject : MonoBehaviour
{
	public Color color = Color.white;
}
