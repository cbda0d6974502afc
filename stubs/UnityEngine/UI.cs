// Stand-in for UnityEngine (Unity engine API): UnityEngine.UI (Graphic, Image, ScrollRect, Selectable, Toggle, ToggleGroup); nothing is drawn.
using System.Collections.Generic;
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
        Sprite shownSprite;
        bool keepAspect;

        public Sprite sprite { get { return shownSprite; } set { shownSprite = value; } }

        public bool preserveAspect { get { return keepAspect; } set { keepAspect = value; } }

        // Sizes the rect to the sprite's pixel size.
        public void SetNativeSize()
        {
            if (shownSprite != null && transform is RectTransform rt)
                rt.sizeDelta = shownSprite.textureRect.size;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        RectTransform contentRect;
        bool useInertia = true;
        MovementType movement = MovementType.Elastic;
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

        public bool inertia { get { return useInertia; } set { useInertia = value; } }

        public MovementType movementType { get { return movement; } set { movement = value; } }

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
        bool isInteractable = true;
        Transition transitionKind = Transition.ColorTint;

        public enum Transition
        {
            None = 0,
            ColorTint = 1,
        }

        public bool interactable { get { return isInteractable; } set { isInteractable = value; } }

        public Transition transition { get { return transitionKind; } set { transitionKind = value; } }
    }

    public class Toggle : Selectable
    {
        public Graphic graphic;
        ToggleGroup toggleGroup;
        bool on = true;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null)
                    toggleGroup.toggles.Remove(this);
                toggleGroup = value;
                if (toggleGroup != null)
                {
                    toggleGroup.toggles.Add(this);
                    if (on)
                        toggleGroup.TurnOthersOff(this);
                }
            }
        }

        // Turning one on in a group turns the group's others off.
        public bool isOn
        {
            get { return on; }
            set
            {
                on = value;
                if (on && toggleGroup != null)
                    toggleGroup.TurnOthersOff(this);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void TurnOthersOff(Toggle keep)
        {
            foreach (var t in toggles)
                if (t != keep)
                    t.isOn = false;
        }
    }
}
