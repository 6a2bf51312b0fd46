// Stand-in for Unity's player loop and scene manager: the part of the engine that creates scenes,
// sends lifecycle messages, runs coroutines and steps frames. The example program drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame lasts exactly this long, unlike Unity, whose frame time varies from frame to
        /// frame.
        /// </summary>
        public const float FrameSeconds = 1f / 60f;
        /// <summary>Where Debug.Log lines go.</summary>
        public static Action<string> Log = Console.WriteLine;
        public static bool QuitRequested { get; set; }
        public static int FrameCount { get; private set; }

        internal static bool inFixedStep;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> loaded = new List<string>();
        static readonly List<(string scene, LoadSceneMode mode, int frame, AsyncOp op)> pending = new List<(string, LoadSceneMode, int, AsyncOp)>();
        static string building;
        static bool suspend;
        static float fixedAccumulator;

        public static void RegisterScene(string name, Action build) => builders[name] = build;
        public static IReadOnlyList<string> LoadedScenes => loaded;
        /// <summary>Every live object of the loaded scenes, in creation order (prefab assets left out).</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(g => !g.destroyed && !g.isAsset).ToList();
        public static string SceneOf(GameObject go) { while (go.transform.parent != null) go = go.transform.parent.gameObject; return go.scene; }

        /// <summary>Makes an object a prefab asset: it leaves the scene and never runs; Instantiate copies it.</summary>
        public static GameObject AsAsset(GameObject go)
        {
            go.isAsset = true;
            go.scene = null;
            return go;
        }

        /// <summary>A fresh engine: no objects, scenes, coroutines or input; time at zero.</summary>
        public static void Reset()
        {
            objects.Clear(); components.Clear(); coroutines.Clear(); toDestroy.Clear();
            builders.Clear(); loaded.Clear(); pending.Clear();
            building = null; suspend = false; fixedAccumulator = 0; FrameCount = 0; QuitRequested = false;
            Time.Reset();
            Physics2D.Reset();
            InputSystem.InputHost.Reset();
            DG.Tweening.TweenRunner.Reset();
            EventSystems.EventSystem.current = null;
        }

        public static void Run(float seconds)
        {
            int frames = (int)MathF.Round(seconds / FrameSeconds);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>One frame: scene loads, input, fixed steps with physics, Start, Update, coroutines,
        /// animators, tweens, end-of-frame destroys.</summary>
        public static void Frame()
        {
            FrameCount++;
            Time.unscaledTime += FrameSeconds;
            Time.time += FrameSeconds * Time.timeScale;
            foreach (var p in pending.Where(p => p.frame < FrameCount).ToList())
            {
                pending.Remove(p);
                if (p.scene == null) p.op.Complete(); else BuildScene(p.scene, p.mode, p.op);
            }
            InputSystem.InputHost.Update();

            fixedAccumulator += FrameSeconds * Time.timeScale;
            // At most eight fixed steps run in one frame, and any backlog left over beyond one
            // step is dropped just after; Unity instead limits catch-up through
            // Time.maximumDeltaTime.
            for (int steps = 0; fixedAccumulator >= Time.fixedDeltaTime && steps < 8; steps++)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedStep = true;
                foreach (var c in Live()) if (c.started) Call(c, "FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                inFixedStep = false;
            }
            if (fixedAccumulator > Time.fixedDeltaTime) fixedAccumulator = 0;

            foreach (var c in Live()) if (!c.started && c.awoken) { c.started = true; Call(c, "Start"); }
            foreach (var c in Live()) if (c.started) Call(c, "Update");
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.ready()) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var a in Live().OfType<Animator>().ToList()) a.Tick(Time.deltaTime);
            DG.Tweening.TweenRunner.Update();
            EndOfFrame();
        }

        static List<Component> Live() => components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)).ToList();

        // ---- objects and components ----

        internal static void Register(GameObject go)
        {
            go.scene = building ?? loaded.FirstOrDefault();
            objects.Add(go);
        }

        internal static Component NewComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = go;
            c.name = go.name;
            for (var t = type; t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null && !f.FieldType.IsAbstract)
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = NewComponent(go, type);
            // A component added while a scene is being built or a clone is being made gets Awake
            // and OnEnable only afterwards, whereas Unity's AddComponent calls them at once.
            if (building == null && !suspend && go.activeInHierarchy) { Awake(c); Enable(c); }
            return c;
        }

        static void Awake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        internal static void Enable(Component c)
        {
            if (c.enabledCalled || c.destroyed || !c.awoken || (c is Behaviour b && !b.enabled) || !c.gameObject.activeInHierarchy) return;
            c.enabledCalled = true;
            Call(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, "OnDisable");
        }

        static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(t => Tree(t.gameObject)));

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (building != null || suspend) return;
            foreach (var g in Tree(go).ToList())
                foreach (var c in g.components.ToList())
                {
                    if (nowActive) { if (g.activeInHierarchy) { Awake(c); Enable(c); } }
                    else { Disable(c); StopCoroutines(c); }
                }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name + args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name + args)] = m;
        }

        /// <summary>Sends a message found by name, private ones included, in the class or its bases.</summary>
        internal static void Call(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Log?.Invoke($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({c.GetType().Name}.{name})\n{e.InnerException.StackTrace}"); }
        }

        // ---- destroy and instantiate ----

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // Destroying one component on its own sends OnDisable but no OnDestroy, unlike Unity,
            // which also sends OnDestroy to a MonoBehaviour destroyed by itself.
            if (obj is Component c)
            {
                Disable(c);
                StopCoroutines(c);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            // OnDestroy goes to every component, including ones never awoken, whereas Unity sends
            // it only to objects that were active at some point.
            foreach (var comp in go.components.ToList()) { Disable(comp); StopCoroutines(comp); Call(comp, "OnDestroy"); }
            foreach (var comp in go.components) { comp.destroyed = true; components.Remove(comp); }
            go.destroyed = true;
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
        }

        static void EndOfFrame()
        {
            var list = toDestroy.ToList();
            toDestroy.Clear();
            foreach (var o in list) DestroyNow(o);
        }

        /// <summary>Copies an object with its tag, children and components; references inside the copy
        /// to the original's own objects point at their copies, as Unity does.</summary>
        internal static GameObject Clone(GameObject original, Transform parent, Vector3 position)
        {
            var map = new Dictionary<object, object>();
            bool wasSuspended = suspend;
            suspend = true;
            GameObject Copy(GameObject src, Transform p)
            {
                var go = new GameObject(src == original ? src.name + "(Clone)" : src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]) { tag = src.tag, layer = src.layer };
                if (!src.activeSelf) go.SetActive(false);
                map[src] = go;
                map[src.transform] = go.transform;
                go.transform.SetParent(p, false);
                // Rotation is not copied, and of a RectTransform only size and pivot are copied,
                // not anchors; Unity's Instantiate copies all of them.
                go.transform.localPosition = src.transform.localPosition;
                go.transform.localScale = src.transform.localScale;
                if (src.transform is RectTransform rs && go.transform is RectTransform rd) { rd.sizeDelta = rs.sizeDelta; rd.pivot = rs.pivot; }
                foreach (var c in src.components.Where(c => !(c is Transform)))
                {
                    var copy = NewComponent(go, c.GetType());
                    map[c] = copy;
                }
                foreach (Transform child in src.transform) Copy(child.gameObject, go.transform);
                return go;
            }
            var root = Copy(original, parent);
            foreach (var pair in map.Where(kv => kv.Key is Component && !(kv.Key is Transform)))
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only what Unity serializes is copied; the rest keeps its initialiser, events their own object.
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                        var v = f.GetValue(pair.Key);
                        // A list, array or other serialized class value is shared with the
                        // original here, whereas Unity gives the copy its own.
                        f.SetValue(pair.Value, v != null && map.TryGetValue(v, out var mapped) ? mapped : v);
                    }
            root.transform.position = position;
            suspend = wasSuspended;
            if (!suspend && building == null && root.activeInHierarchy) HierarchyActiveChanged(root, true);
            return root;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner) co.done = true;
        }

        /// <summary>Runs a coroutine up to its next wait.</summary>
        static void Step(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { co.done = true; Log?.Invoke($"{e.GetType().Name}: {e.Message} (coroutine of {co.owner.GetType().Name})\n{e.StackTrace}"); return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                int frame = FrameCount;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        co.ready = () => FrameCount > frame && Time.time >= until;
                        return;
                    case WaitForSecondsRealtime w:
                        float real = Time.unscaledTime + w.seconds;
                        co.ready = () => FrameCount > frame && Time.unscaledTime >= real - 1e-4f;
                        return;
                    case WaitUntil w:
                        co.ready = () => FrameCount > frame && w.predicate();
                        return;
                    // Any other yielded value, including WaitForFixedUpdate and WaitForEndOfFrame,
                    // resumes next frame; Unity resumes those after the next fixed step and at the
                    // end of the current frame.
                    default:
                        co.ready = () => FrameCount > frame;
                        return;
                }
            }
            co.done = true;
        }

        // ---- scenes ----

        internal static AsyncOp LoadScene(string name, LoadSceneMode mode)
        {
            var op = new AsyncOp();
            pending.Add((name, mode, FrameCount, op));
            return op;
        }

        static void BuildScene(string name, LoadSceneMode mode, AsyncOp op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in objects.Where(g => g.transform.parent == null && !g.isAsset).ToList()) DestroyNow(go);
                loaded.Clear();
            }
            int first = components.Count;
            building = name;
            builders[name]();
            building = null;
            loaded.Add(name);
            foreach (var c in components.Skip(first).ToList())
                if (!c.destroyed && c.gameObject.activeInHierarchy) { Awake(c); Enable(c); }
            op.Complete();
        }

        internal static AsyncOp UnloadScene(string name)
        {
            var op = new AsyncOp();
            foreach (var go in objects.Where(g => g.scene == name && g.transform.parent == null).ToList()) Destroy(go);
            loaded.Remove(name);
            pending.Add((null, LoadSceneMode.Additive, FrameCount, op));
            return op;
        }
    }
}
