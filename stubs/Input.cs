// Stand-in for the Unity Input System package (InputAction, InputActionMap, EnhancedTouch) and the
// legacy UnityEngine.Input class with KeyCode: plain code, no devices. Keys and touches come from the
// host through InputHost; only the members that the game's code calls.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    // Unity's values (letters and digits are their lower-case ASCII codes).
    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        RightArrow = 275, LeftArrow = 276, LeftShift = 304,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => InputHost.WentDown(ControlName(key));

        private static string ControlName(KeyCode key) => key switch
        {
            KeyCode.Escape => "escape",
            KeyCode.Space => "space",
            KeyCode.LeftShift => "leftShift",
            KeyCode.LeftArrow => "leftArrow",
            KeyCode.RightArrow => "rightArrow",
            >= KeyCode.Alpha0 and <= KeyCode.Alpha9 or >= KeyCode.A and <= KeyCode.Z => ((char)key).ToString(),
            _ => key.ToString(),
        };
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public enum TouchPhase { None, Began, Moved, Ended, Canceled, Stationary }

    public class InputAction
    {
        /// <summary>
        /// Handlers always receive this empty struct as a default value, so a context carries no
        /// action, phase or value. Unity's CallbackContext exposes those and offers ReadValue.
        /// </summary>
        public struct CallbackContext { }

        // One binding: a single control, or a composite whose parts (up/down/left/right) name controls.
        internal class Binding
        {
            public string control;
            public Dictionary<string, string> parts;
        }

        public struct CompositeSyntax
        {
            private readonly Binding binding;
            internal CompositeSyntax(Binding binding) { this.binding = binding; }
            public CompositeSyntax With(string name, string binding)
            {
                this.binding.parts[name.ToLowerInvariant()] = InputHost.ControlOf(binding);
                return this;
            }
        }

        public event Action<CallbackContext> started, performed, canceled;

        private readonly string name;
        private readonly InputActionType type;
        private readonly List<Binding> bindings = new();
        internal bool enabled;
        private bool inProgress;
        private Vector2 last;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) bindings.Add(new Binding { control = InputHost.ControlOf(binding) });
        }

        /// <summary>
        /// The composite name is ignored: every composite here reads as a 2D vector from its up,
        /// down, left and right parts. Unity chooses the composite type, such as a 1D axis, by this
        /// name.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var b = new Binding { parts = new Dictionary<string, string>() };
            bindings.Add(b);
            return new CompositeSyntax(b);
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            inProgress = false;
            // A Value action checks its initial state at the next update (a held key starts it);
            // a Button action already held waits for the next press.
            last = type == InputActionType.Button ? Current() : Vector2.zero;
            InputHost.enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputHost.enabledActions.Remove(this);
            last = Vector2.zero;
            if (inProgress) { inProgress = false; canceled?.Invoke(default); }
        }

        internal void Forget() { enabled = false; inProgress = false; last = Vector2.zero; }

        public T ReadValue<T>() where T : struct
        {
            bool composite = bindings.Exists(b => b.parts != null);
            Vector2 v = enabled ? Current() : Vector2.zero;
            if (typeof(T) == typeof(float) && !composite) return (T)(object)v.x;
            if (typeof(T) == typeof(Vector2) && composite) return (T)(object)v;
            throw new InvalidOperationException($"Cannot read value of type {typeof(T).Name} from action '{name}'");
        }

        // The value of the most actuated binding: a held single control is (1,0); a 2D composite is
        // its normalized direction (Unity's default digital-normalized mode).
        private Vector2 Current()
        {
            Vector2 best = Vector2.zero;
            foreach (var b in bindings)
            {
                Vector2 v;
                if (b.parts == null) v = InputHost.IsDown(b.control) ? new Vector2(1, 0) : Vector2.zero;
                else v = new Vector2(Part(b, "right") - Part(b, "left"), Part(b, "up") - Part(b, "down")).normalized;
                if (v.magnitude > best.magnitude) best = v;
            }
            return best;
        }

        private static float Part(Binding b, string part) =>
            b.parts.TryGetValue(part, out var control) && InputHost.IsDown(control) ? 1 : 0;

        // Called by InputHost after key changes: started+performed when actuated, performed when a
        // value changes, canceled when back to zero.
        internal void Evaluate()
        {
            if (!enabled) return;
            Vector2 v = Current();
            if (v == last) return;
            last = v;
            if (v != Vector2.zero && !inProgress)
            {
                inProgress = true;
                started?.Invoke(default);
                if (enabled) performed?.Invoke(default);
            }
            else if (v != Vector2.zero) performed?.Invoke(default);
            else if (inProgress) { inProgress = false; canceled?.Invoke(default); }
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actions = new();

        /// <summary>
        /// The name is dropped in this stub, while Unity's map keeps it as its name.
        /// </summary>
        public InputActionMap(string name = null) { }

        /// <summary>
        /// Any name is accepted, even an empty or repeated one. An action added to an enabled map
        /// stays disabled until Enable is called again. Unity throws on an empty or duplicate name
        /// and on a map that is enabled.
        /// </summary>
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            actions.Add(action);
            return action;
        }

        public void Enable() { foreach (var a in actions) a.Enable(); }
        public void Disable() { foreach (var a in actions) a.Disable(); }
    }

    public static class InputHost
    {
        private enum Kind { Down, PressDown, Up, FingerDown, FingerMove, FingerUp }
        private record struct Event(Kind kind, string key, Vector2 pos);

        private static readonly HashSet<string> down = new(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> wentDown = new(StringComparer.OrdinalIgnoreCase);
        private static List<Event> queue = new();
        internal static readonly List<InputAction> enabledActions = new();

        public static void Press(string key) => queue.Add(new Event(Kind.PressDown, key, default));
        public static void Hold(string key) => queue.Add(new Event(Kind.Down, key, default));
        public static void Release(string key) => queue.Add(new Event(Kind.Up, key, default));
        public static void Touch(float x, float y) => queue.Add(new Event(Kind.FingerDown, null, new Vector2(x, y)));
        public static void Drag(float x, float y) => queue.Add(new Event(Kind.FingerMove, null, new Vector2(x, y)));
        public static void Lift() => queue.Add(new Event(Kind.FingerUp, null, default));

        public static void Update()
        {
            wentDown.Clear();
            var events = queue;
            queue = new List<Event>();
            EvaluateActions(); // initial state of actions enabled since the last update
            foreach (var e in events)
            {
                switch (e.kind)
                {
                    case Kind.Down:
                    case Kind.PressDown:
                        if (down.Add(e.key)) wentDown.Add(e.key);
                        if (e.kind == Kind.PressDown) queue.Add(new Event(Kind.Up, e.key, default));
                        EvaluateActions();
                        break;
                    case Kind.Up:
                        down.Remove(e.key);
                        EvaluateActions();
                        break;
                    default:
                        EnhancedTouch.Touch.Apply(e.kind == Kind.FingerDown ? TouchPhase.Began
                            : e.kind == Kind.FingerMove ? TouchPhase.Moved : TouchPhase.Ended, e.pos);
                        break;
                }
            }
        }

        public static void Reset()
        {
            down.Clear(); wentDown.Clear(); queue.Clear();
            foreach (var a in enabledActions) a.Forget();
            enabledActions.Clear();
            EnhancedTouch.Touch.Reset();
        }

        internal static bool IsDown(string control) => control != null && down.Contains(control);
        internal static bool WentDown(string control) => wentDown.Contains(control);

        // "<Keyboard>/leftArrow" -> "leftArrow"
        internal static string ControlOf(string path) => path.Substring(path.LastIndexOf('/') + 1);

        private static void EvaluateActions()
        {
            foreach (var a in enabledActions.ToArray()) a.Evaluate();
        }
    }
}

namespace UnityEngine.InputSystem.EnhancedTouch
{
    public static class EnhancedTouchSupport
    {
        internal static int count;
        internal static bool enabled => count > 0;
        public static void Enable() => count++;
        public static void Disable() { if (count > 0) count--; }
    }

    public class Finger
    {
        public int index { get; }
        public Vector2 screenPosition { get; internal set; }
        internal bool isDown;
        internal Finger(int index) { this.index = index; }
    }

    public static class Touch
    {
        public static event Action<Finger> onFingerDown, onFingerMove, onFingerUp;

        /// <summary>
        /// Only one finger, index 0, ever exists, so a second touch while it is down becomes a
        /// move. Unity keeps a Finger for each touch the screen can report.
        /// </summary>
        private static readonly Finger finger = new Finger(0);

        // Applies one host event to finger 0; a move or lift without a press, or a move to the same
        // spot, does nothing; a press while down is a move.
        internal static void Apply(TouchPhase phase, Vector2 pos)
        {
            if (phase == TouchPhase.Began && !finger.isDown)
            {
                finger.isDown = true;
                finger.screenPosition = pos;
                if (EnhancedTouchSupport.enabled) onFingerDown?.Invoke(finger);
            }
            else if (phase != TouchPhase.Ended && finger.isDown && pos != finger.screenPosition)
            {
                finger.screenPosition = pos;
                if (EnhancedTouchSupport.enabled) onFingerMove?.Invoke(finger);
            }
            else if (phase == TouchPhase.Ended && finger.isDown)
            {
                finger.isDown = false;
                if (EnhancedTouchSupport.enabled) onFingerUp?.Invoke(finger);
            }
        }

        // A fresh session: no finger down, no support users, no handlers of earlier objects.
        internal static void Reset()
        {
            finger.isDown = false;
            finger.screenPosition = Vector2.zero;
            EnhancedTouchSupport.count = 0;
            onFingerDown = onFingerMove = onFingerUp = null;
        }
    }
}
