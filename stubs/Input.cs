// Stand-in for Unity's Input System: a keyboard, a mouse and a gamepad connected at start, controls found by path
// ("<Keyboard>/e", "<Mouse>/delta", "<Gamepad>/leftStick") whose values the host sets, and input actions with
// bindings and 2D composites, read at the start of each frame. A mouse delta lasts one frame. The UI input module
// moves and submits the EventSystem's selection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        internal Vector2 value, previous, next;
        public string path { get; }
        internal InputControl(string path) { this.path = path; }
        public bool isPressed => value.x >= 0.5f;
        public bool wasPressedThisFrame => isPressed && previous.x < 0.5f;
        public Vector2 ReadValue() => value;

        internal void Update()
        {
            previous = value;
            value = next;
            if (path.EndsWith("/delta", StringComparison.OrdinalIgnoreCase)) next = Vector2.zero;
        }
    }

    internal static class InputState
    {
        static readonly Dictionary<string, InputControl> _controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<InputAction> actions = new List<InputAction>();

        internal static InputControl Get(string path) => _controls.TryGetValue(path, out var c) ? c : _controls[path] = new InputControl(path);

        internal static void Update()
        {
            foreach (var c in _controls.Values) c.Update();
            // The UI module goes first, on the selection as the frame found it.
            foreach (var m in Engine.Live<UI.InputSystemUIInputModule>().Where(m => m.enabled).ToList()) m.Process();
            foreach (var a in actions.ToList()) a.Update();
        }

        internal static void Reset() { _controls.Clear(); actions.Clear(); }
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public InputControl eKey => InputState.Get("<Keyboard>/e");
    }

    public class Gamepad
    {
        public static Gamepad current { get; } = new Gamepad();
        public InputControl rightStick => InputState.Get("<Gamepad>/rightStick");
    }

    public enum InputActionType { Value, Button, PassThrough }

    public class InputActionMap
    {
        readonly List<InputAction> _actions = new List<InputAction>();
        public InputActionMap(string name) { }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            _actions.Add(action);
            return action;
        }

        public void Enable() => _actions.ForEach(a => a.Enable());
        public void Disable() => _actions.ForEach(a => a.Disable());
    }

    public class InputAction
    {
        static readonly string[] CompositeParts = { "up", "down", "left", "right" };
        readonly List<string[]> _bindings = new List<string[]>();
        Vector2 _value;

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) AddBinding(binding);
        }

        public void AddBinding(string path) => _bindings.Add(new[] { path });

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var parts = new string[4];
            _bindings.Add(parts);
            return new CompositeSyntax(parts);
        }

        public struct CompositeSyntax
        {
            readonly string[] _parts;
            internal CompositeSyntax(string[] parts) { _parts = parts; }
            public CompositeSyntax With(string name, string binding)
            {
                _parts[Array.IndexOf(CompositeParts, name.ToLowerInvariant())] = binding;
                return this;
            }
        }

        public struct CallbackContext
        {
            public InputAction action { get; }
            internal CallbackContext(InputAction action) { this.action = action; }
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputState.actions.Add(this);
        }

        public void Disable()
        {
            enabled = false;
            _value = Vector2.zero;
            InputState.actions.Remove(this);
        }

        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(typeof(TValue) == typeof(float) ? (object)_value.x : _value);
        public bool IsPressed() => _value.magnitude >= 0.5f;

        static float Part(string path) => path == null ? 0f : InputState.Get(path).value.x;

        // The most actuated binding wins; a 2D composite's digital parts are normalized.
        internal void Update()
        {
            var v = Vector2.zero;
            foreach (var b in _bindings)
            {
                var c = b.Length == 1 ? InputState.Get(b[0]).value : new Vector2(Part(b[3]) - Part(b[2]), Part(b[0]) - Part(b[1]));
                if (b.Length > 1 && c.magnitude > 1f) c = c * (1f / c.magnitude);
                if (c.magnitude > v.magnitude) v = c;
            }
            var prev = _value;
            _value = v;
            var ctx = new CallbackContext(this);
            if (type == InputActionType.Button)
            {
                bool pressed = v.magnitude >= 0.5f, was = prev.magnitude >= 0.5f;
                if (pressed && !was) performed?.Invoke(ctx);
            }
            else if (v != prev && v != Vector2.zero) performed?.Invoke(ctx);
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    // Unity's default UI actions, for the keys and buttons the game uses: a new push of the arrows or the left stick
    // moves the selection through the active, interactable Selectables in hierarchy order (up and down) or a
    // selected slider by a tenth of its range (left and right); Enter or the South button submits the selection.
    public class InputSystemUIInputModule : Behaviour
    {
        // +1 or -1 as the control's axis newly passes half way to that side, else 0.
        static int Pushed(string path, bool vertical = false)
        {
            var c = InputState.Get(path);
            float now = vertical ? c.value.y : c.value.x, before = vertical ? c.previous.y : c.previous.x;
            return now >= 0.5f && before < 0.5f ? 1 : now <= -0.5f && before > -0.5f ? -1 : 0;
        }

        internal void Process()
        {
            var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            var target = selected != null ? selected.GetComponent<Selectable>() : null;
            if (target == null || !target.IsInteractable()) return;
            int down = Pushed("<Keyboard>/downArrow") - Pushed("<Keyboard>/upArrow") - Pushed("<Gamepad>/leftStick", true);
            int right = Pushed("<Keyboard>/rightArrow") - Pushed("<Keyboard>/leftArrow") + Pushed("<Gamepad>/leftStick");
            if (target is Slider slider && right != 0) slider.value += right * (slider.maxValue - slider.minValue) / 10f;
            if (down != 0)
            {
                var order = Engine.objects.Where(g => g.transform.parent == null).SelectMany(g => g.GetComponentsInChildren<Selectable>())
                    .Where(s => s.enabled && s.IsInteractable()).ToList();
                int at = order.IndexOf(target), i = at + down;
                if (at >= 0 && i >= 0 && i < order.Count) EventSystem.current.SetSelectedGameObject(order[i].gameObject);
            }
            if (Pushed("<Keyboard>/enter") + Pushed("<Gamepad>/buttonSouth") > 0)
            {
                if (target is Button button) button.onClick.Invoke();
                if (target is Toggle toggle) toggle.isOn = !toggle.isOn;
            }
        }
    }
}
