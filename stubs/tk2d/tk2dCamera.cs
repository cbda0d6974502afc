// Stand-in for 2D Toolkit (tk2d): tk2dCamera, its settings and tk2dCameraAnchor; the extents come from the Camera beside it.
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    public tk2dCameraSettings cameraSettings = new tk2dCameraSettings();

    public tk2dCameraSettings CameraSettings { get { return cameraSettings; } }

    // Another camera whose settings this one uses; no camera here inherits another's.
    public tk2dCamera InheritConfig { get; }

    // The visible area in the camera's local units: centred on it, or starting at it for a bottom-left origin.
    public Rect ScreenExtents
    {
        get
        {
            Camera cam = GetComponent<Camera>();
            float height = cam.orthographicSize * 2f;
            float width = height * cam.aspect;
            tk2dCameraSettings settings = InheritConfig == null ? CameraSettings : InheritConfig.CameraSettings;
            if (settings.orthographicOrigin == tk2dCameraSettings.OrthographicOrigin.BottomLeft)
                return new Rect(0f, 0f, width, height);
            return new Rect(-width * 0.5f, -height * 0.5f, width, height);
        }
    }
}

[Serializable]
public class tk2dCameraSettings
{
    public enum OrthographicOrigin
    {
        Center,
        BottomLeft
    }

    public OrthographicOrigin orthographicOrigin = OrthographicOrigin.Center;
}

public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField] tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.UpperLeft;

    public tk2dBaseSprite.Anchor AnchorPoint { get { return anchor; } }
}
