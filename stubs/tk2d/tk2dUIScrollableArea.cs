// Stand-in for 2D Toolkit (tk2d): tk2dUIScrollableArea, a vertical scroll position that moves its content and tells a target.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;

    // Receives this message, with the area as its argument, whenever Value changes.
    public GameObject SendMessageTarget;
    public string SendMessageOnScrollMethodName = "";

    [SerializeField] float contentLength = 1f;
    [SerializeField] float visibleAreaLength = 1f;
    float scrollValue;

    public float ContentLength
    {
        get { return contentLength; }
        set { contentLength = value; PlaceContent(); }
    }

    public float VisibleAreaLength
    {
        get { return visibleAreaLength; }
        set { visibleAreaLength = value; PlaceContent(); }
    }

    // 0 shows the start of the content, 1 its end.
    public float Value
    {
        get { return scrollValue; }
        set
        {
            float clamped = Mathf.Clamp01(value);
            if (clamped == scrollValue)
                return;
            scrollValue = clamped;
            PlaceContent();
            if (SendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
                SendMessageTarget.transform.SendMessage(SendMessageOnScrollMethodName, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    // The content moves up by the part of it scrolled past.
    void PlaceContent()
    {
        if (contentContainer == null)
            return;
        Vector3 p = contentContainer.transform.localPosition;
        contentContainer.transform.localPosition = new Vector3(p.x, scrollValue * Mathf.Max(0f, contentLength - visibleAreaLength), p.z);
    }
}
