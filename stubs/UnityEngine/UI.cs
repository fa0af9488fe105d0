// Stand-in for UnityEngine.UI (Unity UI package): images, buttons, sliders, toggles, scroll views
// and a vertical layout that places its active children top to bottom.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField]
        Color m_Color = Color.white;
        public bool raycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Any click invokes onClick in this stub, whichever pointer button it comes from; Unity's
        /// Button reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField]
        float m_Value;
        public float minValue = 0;
        public float maxValue = 1;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField]
        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value == m_IsOn) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class ScrollRect : Behaviour
    {
        public Scrollbar horizontalScrollbar;
        public Vector2 normalizedPosition = new Vector2(0, 1);
    }

    public class VerticalLayoutGroup : Behaviour
    {
        public float spacing = 30;

        /// <summary>
        /// Puts each active child one fixed step of spacing below the last and ignores child sizes
        /// and padding, which Unity's vertical layout uses.
        /// </summary>
        internal void Layout()
        {
            int row = 0;
            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(0, -spacing * row++, child.localPosition.z);
            }
        }
    }
}
