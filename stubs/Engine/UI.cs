// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events) and
// TextMesh Pro (TMPro): buttons, toggles, images and texts that keep their state; nothing is drawn.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> listeners;
        public void AddListener(UnityAction<T0> call) => listeners += call;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void Awake() => current = this;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }

    public struct ColorBlock
    {
        public Color normalColor, pressedColor;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public Transition transition = Transition.ColorTint;
        public ColorBlock colors;
        public SpriteState spriteState;
        public Graphic targetGraphic;
        public Image image => targetGraphic as Image;

        protected virtual void Awake()
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>
        /// Invokes onClick whatever the button's state; Unity's Button ignores the click while the
        /// button is inactive or not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        /// <summary>Setting a new value tells the listeners.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Flips isOn with no check; Unity's Toggle ignores the click while the toggle is inactive
        /// or not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => isOn = !isOn;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 10;
    }
}
