// Stand-in for UnityEngine (Unity engine API): UnityEngine.UI (Graphic, Image, ScrollRect, Selectable, Toggle, ToggleGroup); nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }

        // Sizes the rect to the sprite's pixel size.
        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rt)
                rt.sizeDelta = sprite.textureRect.size;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        RectTransform contentRect;
        readonly ScrollRectEvent valueChanged = new ScrollRectEvent();
        Vector3 lastContentPosition;

        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
        }

        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get { return contentRect; } set { contentRect = value; } }

        public bool inertia { get; set; } = true;

        public MovementType movementType { get; set; } = MovementType.Elastic;

        public ScrollRectEvent onValueChanged { get { return valueChanged; } }

        // As Unity does after layout: when the content has moved, tell the listeners its new normalized position.
        void LateUpdate()
        {
            if (contentRect == null || contentRect.localPosition == lastContentPosition)
                return;
            lastContentPosition = contentRect.localPosition;
            valueChanged.Invoke(NormalizedPosition());
        }

        // 0 when the content's left (bottom) edge meets the view's, 1 when its right (top) edge does.
        Vector2 NormalizedPosition()
        {
            Vector2 view = transform is RectTransform rt ? rt.sizeDelta : Vector2.zero;
            Vector2 viewPivot = transform is RectTransform rp ? rp.pivot : new Vector2(0.5f, 0.5f);
            Vector2 size = contentRect.sizeDelta;
            Vector3 pos = contentRect.localPosition;
            float minX = pos.x - contentRect.pivot.x * size.x, minY = pos.y - contentRect.pivot.y * size.y;
            float viewMinX = -viewPivot.x * view.x, viewMinY = -viewPivot.y * view.y;
            float x = size.x > view.x ? (viewMinX - minX) / (size.x - view.x) : 0f;
            float y = size.y > view.y ? (viewMinY - minY) / (size.y - view.y) : 0f;
            return new Vector2(x, y);
        }
    }

    public class Selectable : UIBehaviour
    {

        public enum Transition
        {
            None = 0,
            ColorTint = 1,
        }

        public bool interactable { get; set; } = true;

        public Transition transition { get; set; } = Transition.ColorTint;
    }

    // Nothing reads a toggle's state back, so a group keeps none of its own.
    public class Toggle : Selectable
    {
        public Graphic graphic;

        public ToggleGroup group { get; set; }

        public bool isOn { get; set; } = true;
    }

    public class ToggleGroup : UIBehaviour
    {
    }
}
