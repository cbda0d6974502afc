/*
 * On enable, moves this object vertically toward the screen centre by half of the screen height
 * beyond standardScreenY. It does this only when the camera's width-to-height ratio is at or below
 * a fixed threshold. Lower anchors move up, upper anchors move down, and other anchors stay put.
 */
using UnityEngine;

public class AnchorPosition : MonoBehaviour
{
    public tk2dCamera tk2dCam;
    public tk2dCameraAnchor anchor;

    public float standardScreenY = 20.0f;

    void OnEnable ()
    {
        if( tk2dCam.ScreenExtents.width / tk2dCam.ScreenExtents.height > 0.56338f )
            return;
        if( tk2dCam.ScreenExtents.height < standardScreenY )
        {
            standardScreenY = 20f;
        }

        // For example, a height of 24 with standardScreenY 20 gives a margin of 2. Setting
        // localPosition also resets x and z to 0.
        float margin = (tk2dCam.ScreenExtents.height - standardScreenY) * 0.5f;
        switch (anchor.AnchorPoint)
        {
            case tk2dBaseSprite.Anchor.LowerLeft:
            case tk2dBaseSprite.Anchor.LowerCenter:
            case tk2dBaseSprite.Anchor.LowerRight:
                transform.localPosition = new Vector3(0, +margin, 0);
                break;
            case tk2dBaseSprite.Anchor.UpperLeft:
            case tk2dBaseSprite.Anchor.UpperCenter:
            case tk2dBaseSprite.Anchor.UpperRight:
                transform.localPosition = new Vector3(0, -margin, 0);
                break;
        }
    }
}
