/*
 * Computes world-space screen extents for the main camera and places top and bottom UI objects
 * relative to a fixed 20-unit design height, taking the ad banner height into account. The first
 * call to GetBannerPositionY fills the cached screen size that SetBottomPosition then reads, so it
 * has to run before totalpoint is used. Nothing here clears isSet, so the cached size stays as
 * first measured. A helper also splits the span between two masks into equal widget gaps.
 */
using UnityEngine;

public static class BunnyBannerAnchor
{
    #region getter and setter

    /// <summary>
    /// Returns the negative half of the cached screen height, which is the bottom edge when the
    /// view is centred on y = 0; e.g. a 24-unit-tall view gives -12. The banner height is measured
    /// only on the first call.
    /// </summary>
    public static float GetBannerPositionY()
    {
        if (!isSet)
        {
            totalpoint = GetScreenSize2();
            int bannerheight = AdManager.GetBannerHeightInPixel();

            bannerHeightToWorldPointY = Camera.main.ScreenToWorldPoint(new Vector3(0, bannerheight, 0)).y + (totalpoint.y / 2.0f);
            isSet = true;
        }
        return -Mathf.Abs(totalpoint.y) / 2.0f;
    }

    public static Vector2 GetScreenSize()
    {
        Vector3 origin = Camera.main.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, Camera.main.nearClipPlane));
        Vector3 end = Camera.main.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, Camera.main.nearClipPlane));
        // Height is measured from the value GetBannerPositionY returns rather than the viewport's
        // own bottom; with a view centred on 0 this gives the full height again.
        origin.y = GetBannerPositionY();
        return new Vector2(end.x - origin.x, end.y - origin.y);
    }
    public static Vector2 GetScreenSize2()
    {
        Vector3 origin = Camera.main.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, Camera.main.nearClipPlane));
        Vector3 end = Camera.main.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, Camera.main.nearClipPlane));
        return new Vector2(end.x - origin.x, end.y - origin.y);
    }

    public static float standardScreenY = 20f;

    /// <summary>
    /// Floors distance/interval, then divides the span into one more gap than that, so each gap is
    /// at most originalwidgetInterval: a span of 10 with an interval of 3 gives 3, then 4 gaps of
    /// 2.5. The top mask's y is offset by 2 before measuring.
    /// </summary>
    public static float GetWidgetInterval(GameObject topMask, GameObject bottomMask, float originalwidgetInterval)
    {
        float distance = Mathf.Abs(topMask.transform.localPosition.y - 2f) + Mathf.Abs(bottomMask.transform.localPosition.y);

        int intervalCount = (int)(distance / originalwidgetInterval);
        float intervalLength = distance / (intervalCount + 1);

        return intervalLength;
    }

    #region static var
    private static bool isSet = false;
    private static Vector2 totalpoint = Vector2.zero;
    private static float bannerHeightToWorldPointY = 0f;
    #endregion

    #region behaviour
    public static void SetBottomPosition(GameObject bottom)
    {
        float boardPanel_pos;
        float bannerheight;
        float diff;
        boardPanel_pos = GetBannerPositionY(); // From this method, we will be known about totalpoint!
        bannerheight = SeltaVex.BMTool.ConvertPixelToWorldLength(Camera.main, AdManager.GetBannerHeightInPixel());
        // diff is how far each screen edge reaches past the 20-unit design height; e.g. a 26-unit
        // screen gives 3.
        diff = (totalpoint.y - BunnyBannerAnchor.standardScreenY) * 0.5f;

        // When that margin exceeds the banner height, or the screen is at least 20 units tall, the
        // bottom sits at -10, the edge of the design area; only shorter screens pin it to the
        // actual bottom edge.
        if (diff > bannerheight)
        {
            bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, BunnyBannerAnchor.standardScreenY * -0.5f, bottom.transform.localPosition.z);
        }
        else if (totalpoint.y>= 20)
        {
            bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, BunnyBannerAnchor.standardScreenY * -0.5f, bottom.transform.localPosition.z);
        }
        else
        {
            bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, -Mathf.Abs(totalpoint.y) * 0.5f, bottom.transform.localPosition.z);
        }
    }
    public static void SetTopPosition(GameObject top)
    {
        // Places the top object below its parent origin by half the excess of the tk2d camera's
        // extents over the design height; e.g. extents of 26 give y = -3.
        float height = (Camera.main.GetComponent<tk2dCamera>().ScreenExtents.height - BunnyBannerAnchor.standardScreenY) * 0.5f;
        top.transform.localPosition = new Vector3(top.transform.localPosition.x, -height, top.transform.localPosition.z);
    }
    #endregion
    #endregion
}
