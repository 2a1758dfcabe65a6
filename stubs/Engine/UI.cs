// Stand-in for the engine's UI, event and event-system parts (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): texts, images, buttons, toggles, toggle groups and input fields that
// keep their state and fire their events; the console player prints and clicks them.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public interface IEventSystemHandler
    {
    }

    public class BaseEventData
    {
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    /// <summary>Pointer down and up handlers; the console player's press and release fire them.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void Fire(EventTriggerType type)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == type)
                {
                    entry.callback.Invoke(new BaseEventData());
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>Whether a click would reach it: active, enabled and interactable.</summary>
        public bool IsInteractable()
        {
            return interactable && isActiveAndEnabled;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click; ignored when the button is inactive or not interactable.</summary>
        public bool Click()
        {
            if (!IsInteractable())
            {
                return false;
            }
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool isOnValue;
        private ToggleGroup groupValue;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return groupValue; }
            // Adds this toggle to the new group's list but never removes it from the previous
            // group, and assigning the same group twice adds it twice; Unity's Toggle unregisters
            // from the old group when the group changes.
            set { groupValue = value; value?.toggles.Add(this); }
        }

        /// <summary>A change fires onValueChanged; turning on turns the group's others off, and a
        /// group that may not be empty keeps its last toggle on.</summary>
        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (isOnValue == value)
                {
                    return;
                }
                if (!value && groupValue != null && !groupValue.allowSwitchOff && !groupValue.AnyOtherOn(this))
                {
                    return;
                }
                isOnValue = value;
                if (value && groupValue != null)
                {
                    groupValue.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(value);
            }
        }

        public bool Click()
        {
            if (!IsInteractable())
            {
                return false;
            }
            isOn = !isOn;
            return true;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;

        internal bool AnyOtherOn(Toggle toggle)
        {
            return toggles.Exists(t => t != toggle && t.isOn);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
            {
                if (other != toggle && other.isOn)
                {
                    other.isOn = false;
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string textValue = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return textValue; }
            set
            {
                string newText = value ?? string.Empty;
                if (newText != textValue)
                {
                    textValue = newText;
                    onValueChanged.Invoke(newText);
                }
            }
        }

        /// <summary>What a person typing and leaving the field does.</summary>
        public bool Type(string newText)
        {
            if (!IsInteractable())
            {
                return false;
            }
            text = newText;
            onEndEdit.Invoke(text);
            return true;
        }
    }
}
