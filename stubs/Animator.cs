// Stand-in for Unity's Animator and StateMachineBehaviour. The host gives each animator its states, as the
// controller asset and its clips would: name, length, loop, behaviours and timed events. A trigger enters
// the state of its name at the next animator update; Play enters the named state at once; a state that
// does not loop goes back to the default (first) state at its end. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public float length;
        public bool loop;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>One state of a controller with what its clip does over time.</summary>
    public class AnimatorState
    {
        public readonly string name;
        public readonly float length;
        public readonly bool loop;
        internal readonly StateMachineBehaviour[] behaviours;
        internal readonly List<(float at, Action action)> events = new List<(float, Action)>();
        internal readonly List<(GameObject obj, float from, float to)> spans = new List<(GameObject, float, float)>();

        public AnimatorState(string name, float length, bool loop, StateMachineBehaviour[] behaviours)
        {
            this.name = name; this.length = length; this.loop = loop; this.behaviours = behaviours;
        }

        /// <summary>Runs an action when the clip reaches a normalized time.</summary>
        public AnimatorState Event(float at, Action action) { events.Add((at, action)); return this; }
        /// <summary>An animation event: SendMessage to the animator's object.</summary>
        public AnimatorState Message(float at, string method, Animator animator) => Event(at, () => animator.SendMessage(method));
        /// <summary>Keeps an object (a hitbox, sensor or spell) active from one normalized time to another, off outside it.</summary>
        public AnimatorState Active(GameObject obj, float from, float to) { spans.Add((obj, from, to)); return this; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly List<AnimatorState> states = new List<AnimatorState>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly List<string> triggers = new List<string>();
        AnimatorState current;
        float time;

        /// <summary>The first state added is the default state.</summary>
        public AnimatorState AddState(string name, float length, bool loop, params StateMachineBehaviour[] behaviours)
        {
            var s = new AnimatorState(name, length, loop, behaviours);
            states.Add(s);
            return s;
        }

        public string CurrentState => current?.name;
        public float NormalizedTime => current == null ? 0 : time / current.length;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        public void ResetTrigger(string name) => triggers.Remove(name);

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            var s = states.FirstOrDefault(x => x.name == stateName);
            if (s != null) Enter(s, normalizedTime);
        }

        /// <summary>Back to the default state with its parameters cleared.</summary>
        public void Rebind()
        {
            bools.Clear(); floats.Clear(); triggers.Clear();
            if (states.Count > 0) Enter(states[0], 0);
        }

        AnimatorStateInfo Info => new AnimatorStateInfo { normalizedTime = NormalizedTime, length = current.length, loop = current.loop };

        void Enter(AnimatorState s, float normalizedTime)
        {
            if (current != null)
            {
                foreach (var b in current.behaviours) b.OnStateExit(this, Info, 0);
                foreach (var span in current.spans) span.obj.SetActive(false);
            }
            current = s;
            time = normalizedTime * s.length;
            foreach (var b in s.behaviours) b.OnStateEnter(this, Info, 0);
            if (current != s) return;
            foreach (var e in s.events.Where(e => e.at <= normalizedTime).ToList()) e.action();
            Spans();
        }

        void Spans()
        {
            float t = NormalizedTime;
            foreach (var (obj, from, to) in current.spans)
            {
                bool on = t >= from && t < to;
                if (obj.activeSelf != on) obj.SetActive(on);
            }
        }

        internal void Tick(float dt)
        {
            if (states.Count == 0) return;
            if (current == null) Enter(states[0], 0);
            var trigger = triggers.FirstOrDefault(t => states.Any(s => s.name == t));
            if (trigger != null)
            {
                triggers.Remove(trigger);
                Enter(states.First(s => s.name == trigger), 0);
            }
            var state = current;
            float before = NormalizedTime;
            time += dt * speed;
            float after = NormalizedTime;
            foreach (var e in state.events.Where(e => e.at > before && e.at <= after).ToList())
                if (current == state) e.action();
            if (current != state) return;
            Spans();
            foreach (var b in state.behaviours.ToList())
                if (current == state) b.OnStateUpdate(this, Info, 0);
            if (current == state && !state.loop && NormalizedTime >= 1) Enter(states[0], 0);
        }
    }
}
