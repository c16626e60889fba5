// Stand-in for Unity's Input System: a keyboard, a mouse and a gamepad connected at start, controls found by path
// ("<Keyboard>/e", "<Mouse>/delta", "<Gamepad>/leftStick") whose values the host sets, and input actions with
// bindings and 2D composites, read at the start of each frame. A mouse delta lasts one frame.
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
    public class InputSystemUIInputModule : Behaviour { }
}
