// Stand-in for uGUI, its EventSystem and TextMeshPro: UnityEvent, CanvasGroup, Image, Button, Slider and Toggle
// with their events, EventSystem selection (EventTrigger Select/Deselect entries run when it changes), and
// TextMeshProUGUI. Nothing is drawn; they keep what the scripts set.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() { foreach (var l in _listeners.ToList()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke(T0 arg) { foreach (var l in _listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// Any value is stored as given here, unlike Unity's Image, which clamps fillAmount to
        /// 0..1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable && GetComponentsInParent<CanvasGroup>().All(g => g.interactable);
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float _value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        public float value
        {
            get => _value;
            set { float old = _value; SetValueWithoutNotify(value); if (old != _value) onValueChanged.Invoke(_value); }
        }
        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp(input, minValue, maxValue);
    }

    public class Toggle : Selectable
    {
        bool _isOn;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        public bool isOn { get => _isOn; set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public enum EventTriggerType { Select, Deselect }

    public class EventTrigger : Behaviour
    {
        public List<Entry> triggers { get; } = new List<Entry>();
        public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public class TriggerEvent : UnityEvent<BaseEventData> { }
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() => current = this;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            Fire(currentSelectedGameObject, EventTriggerType.Deselect);
            currentSelectedGameObject = selected;
            Fire(selected, EventTriggerType.Select);
        }

        static void Fire(GameObject go, EventTriggerType type)
        {
            if (go == null) return;
            // Only EventTrigger entries on the object run here; Unity's EventSystem sends select
            // and deselect to every ISelectHandler or IDeselectHandler component on it.
            foreach (var entry in go.GetComponents<EventTrigger>().SelectMany(t => t.triggers).Where(e => e.eventID == type).ToList())
                entry.callback.Invoke(new BaseEventData());
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }
}
