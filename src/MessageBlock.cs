/*
 * Shows an overlay block in front of a camera and hides it again. Show parents the block to the
 * camera. It fades in the plane to fadeTarget, starts the circle effect, sizes every part to the
 * camera's visible area and centres the block. Hide fades the plane out and deactivates the block
 * when that fade ends.
 */
using SeltaVex;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using UnityEngine;

public class MessageBlock : MonoBehaviour
{
    public GameObject circle;

    public GameObject message;

    public GameObject plane;

    public float fadeTarget = 0.5f;

    public string Text
    {
        get
        {
            return message.GetComponent<TextMesh>().text;
        }
        set
        {
            message.GetComponent<TextMesh>().text = value;
        }
    }

    public void Show(Camera cam)
    {
        base.transform.parent = cam.transform;
        plane.FadeIn(0.3f, fadeTarget);
        circle.Round(28, 60f);
        // One unit in front of the camera, centred for a normal camera; tk2d bottom-left cameras
        // overwrite this below.
        base.transform.localPosition = new Vector3(0f, 0f, 1f);
        UpdateScale(cam);
        tk2dCamera tk2dCam = cam.GetComponent<tk2dCamera>();
        if (tk2dCam != null && (tk2dCam.InheritConfig == null ? tk2dCam.CameraSettings : tk2dCam.InheritConfig.CameraSettings).orthographicOrigin == tk2dCameraSettings.OrthographicOrigin.BottomLeft)
        {
            Rect screenExtents = tk2dCam.ScreenExtents;
            // With a bottom-left origin, local (0,0) is the screen corner, so extents
            // (0,0,1024,768) move the centre to (512,384,1).
            base.transform.localPosition = new Vector3(screenExtents.x + screenExtents.width * 0.5f, screenExtents.y + screenExtents.height * 0.5f, 1f);
        }
    }

    public void Hide()
    {
        plane.FadeOut(0.3f, false, delegate
        {
            // Runs only after the fade completes, so the fade-out stays visible.
            gameObject.SetActive(false);
        });
    }
    // 배경 색상
    public void SetPlaneColor(Color color)
    {
        plane.GetComponent<Renderer>().material.color = color;
    }

    private void UpdateScale(Camera cam)
    {
        Debugger.Assert(cam != null);
        Vector3 cameraScale = GetCameraScale(cam);
        circle.transform.localScale = Vector3.one * cameraScale.x;
        // Text and circle scale with the view width, keeping the same on-screen proportion at any
        // resolution.
        message.transform.localScale = Vector3.one * (cameraScale.x * 0.022500057f);
        message.transform.localPosition = new Vector3(0f, -0.15f * cameraScale.x, 1f);
        plane.transform.localScale = cameraScale;
    }

    private Vector3 GetCameraScale(Camera cam)
    {
        tk2dCamera tk2dCam = cam.GetComponent<tk2dCamera>();
        if (tk2dCam != null)
        {
            return new Vector3(tk2dCam.ScreenExtents.width, tk2dCam.ScreenExtents.height, 1f);
        }
        // Orthographic size is half the view height; size 5 with aspect 1.5 gives a 15 by 10 view.
        float height = cam.orthographicSize * 2f;
        return new Vector3(height * cam.aspect, height, 1f);
    }
}
