using UnityEngine;

/// <summary>
/// Base of the items BMPool hands out (bubbles, effects, scores, level markers). An item goes back
/// with BMPool.Abandon(gameObject) and is deactivated until it is handed out again, so its
/// OnEnable and OnDisable mark each use.
/// </summary>
public class BMRecycler : MonoBehaviour
{
}
