/*
 * Uniformly scales a GameObject so its rendered bounds cover the tk2d camera's screen extents,
 * keeping its aspect ratio; this runs once on Start.
 */
using UnityEngine;

public class tk2dStretch : MonoBehaviour
{
    public tk2dCamera cam = null;

    void Start()
    {
        StretchScale();
    }

    public void StretchScale()
    {
        // Resetting to unit scale first makes the measured bounds independent of any earlier
        // stretch.
        gameObject.transform.localScale = Vector3.one;

        Bounds bound = GetRenderBound(gameObject);
        Rect screenExtents = cam.ScreenExtents;

        float targetRatio = bound.size.x / bound.size.y;
        float cameraRatio = screenExtents.width / screenExtents.height;

        // Wider than the screen matches heights, otherwise widths. Example: bounds 20x10 on a 16x9
        // screen gives 9/10 = 0.9, so 18x9 covers the screen.
        if (targetRatio > cameraRatio)
        {
            transform.localScale = transform.localScale * (screenExtents.height / bound.size.y);
        }
        else
        {
            transform.localScale = transform.localScale * (screenExtents.width / bound.size.x);
        }
    }

    Bounds GetRenderBound(GameObject go)
    {
        Bounds bound = new Bounds(go.transform.position, Vector3.zero);

        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            bound.Encapsulate(renderer.bounds);
        }

        return bound;
    }
}
