// Unity engine stand-in: the frame loop, the clock, Invoke and coroutines, input, Resources and the log.
// EngineHost is the host's side (what Unity itself does around the scripts): step frames, press the mouse,
// put resources, give animation clips a length, read the log. A plain stand-in, not a rebuilt engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, float> clipLengths = new Dictionary<string, float>();
        internal static readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        internal static readonly Dictionary<string, string> boolTransitions = new Dictionary<string, string>();
        static readonly HashSet<GameObject> visible = new HashSet<GameObject>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static GameObject mouseTarget;
        static int frame;

        /// <summary>Every line written by Debug.Log, Debug.LogError and print ("Error: " before errors).</summary>
        public static readonly List<string> Log = new List<string>();

        internal class Invocation { public MonoBehaviour owner; public string method; public float due; }

        /// <summary>A fresh start of the app: no objects, time 0, no input, resources, clip lengths or log.</summary>
        public static void Reset()
        {
            foreach (var g in AllObjects().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            roots.Clear(); destroyQueue.Clear(); invokes.Clear(); coroutines.Clear(); resources.Clear();
            clipLengths.Clear(); transitions.Clear(); layers.Clear(); boolTransitions.Clear(); visible.Clear();
            touching.Clear(); Log.Clear();
            mouseTarget = null; frame = 0;
            Time.time = 0; Time.deltaTime = 0;
            Input.Clear();
            RenderTexture.active = null;
            RenderSettings.fog = false; RenderSettings.fogDensity = 0;
            // The generator is seeded with a fixed 1, so each reset repeats the same random
            // sequence, whereas Unity seeds its Random differently at each start of the player.
            Random.rng = new System.Random(1);
        }

        /// <summary>Puts an asset where Resources.Load finds it; a GameObject leaves the scene, as a prefab.</summary>
        public static void Put(string path, Object asset)
        {
            if (asset is GameObject g && g.inScene && g.transform.parent == null)
                ChangeHierarchy(g, () => { roots.Remove(g); g.inScene = false; });
            resources[path] = asset;
        }

        /// <summary>The length of an animation clip or Animator state (1 s when not given).</summary>
        public static void SetClipLength(string clip, float seconds) => clipLengths[clip] = seconds;
        /// <summary>An exit-time transition of the Animator controllers: state goes on to next when it has played its length.</summary>
        public static void SetTransition(string state, string next) => transitions[state] = next;
        /// <summary>The Animator layer a state is on (0 when not given).</summary>
        public static void SetLayer(string state, int layer) => layers[state] = layer;
        internal static int Layer(string state) => layers.TryGetValue(state ?? "", out var l) ? l : 0;
        /// <summary>A transition from any state of the next state's layer, taken when the bool parameter is set true.</summary>
        public static void SetBoolTransition(string parameter, string next) => boolTransitions[parameter] = next;
        internal static float ClipLength(string clip) => clipLengths.TryGetValue(clip ?? "", out var l) ? l : 1f;

        /// <summary>Presses the mouse (and, with touch, a finger) at a screen point; it is seen from the next frame.</summary>
        public static void Press(Vector3 screenPoint, bool touch = false) => Input.Press(screenPoint, touch);
        public static void Release() => Input.Release();
        /// <summary>Moves the held pointer (a drag) to a screen point without a new press.</summary>
        public static void Move(Vector3 screenPoint) => Input.Move(screenPoint);

        /// <summary>Runs frames of dt seconds until the given time has passed.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            float end = Time.time + seconds - dt / 2;
            while (Time.time < end) Step(dt);
        }

        /// <summary>One frame, as Unity runs it: physics, input events, Start, Update, coroutines and
        /// Invoke, LateUpdate, rendering, end of frame, destruction.</summary>
        public static void Step(float dt = 0.02f)
        {
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);   // Destroy called between frames (the app's calls): gone before the next
            destroyQueue.Clear();
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            Input.BeginFrame();

            Triggers();
            MouseEvents();

            var behaviours = AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update", null);

            RunCoroutines(false);
            foreach (var i in invokes.Where(i => i.due <= Time.time + 1e-5f).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed && !Call(i.owner, i.method, null))
                    Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.method} couldn't be called.");
            }

            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate", null);
            var rendered = AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<Renderer>() != null).ToList();
            Visibility(rendered);
            foreach (var g in rendered)
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                    if (b.isActiveAndEnabled) Call(b, "OnWillRenderObject", null);
            RunCoroutines(true);

            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        /// <summary>
        /// Only OnTriggerEnter is sent here. Unity also sends OnTriggerStay and OnTriggerExit, and
        /// raises trigger events only when one of the two colliders has a Rigidbody, which this
        /// stub never checks.
        /// </summary>
        static void Triggers()
        {
            var cols = AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>()
                .Where(c => c.enabled).ToList();
            var bounds = cols.ToDictionary(c => c, c => c.Bounds);   // once a frame, as the physics step takes them
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Collider.Overlap(bounds[a], bounds[b])) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (var m in a.GetComponents<MonoBehaviour>()) Call(m, "OnTriggerEnter", b);
                    foreach (var m in b.GetComponents<MonoBehaviour>()) Call(m, "OnTriggerEnter", a);
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>
        /// Only OnMouseDown and OnMouseUp for the left button are sent here. Unity also sends
        /// OnMouseDrag, OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseUpAsButton.
        /// </summary>
        static void MouseEvents()
        {
            if (Input.GetMouseButtonDown(0) && Camera.main != null &&
                Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                mouseTarget = hit.collider.gameObject;
                SendToActive(mouseTarget, "OnMouseDown");
            }
            if (Input.GetMouseButtonUp(0) && mouseTarget != null)
            {
                SendToActive(mouseTarget, "OnMouseUp");
                mouseTarget = null;
            }
        }

        // Culling, as the main camera renders: a renderer's object that comes into or leaves its view hears it once.
        static void Visibility(List<GameObject> rendered)
        {
            Camera cam = Camera.main;
            // Visibility here is whether the object's pivot lies in the main camera's viewport.
            // Unity uses the renderer's bounds and counts every camera, including the Scene view
            // one.
            var now = rendered.Where(g => cam != null && InView(cam.WorldToViewportPoint(g.transform.position))).ToHashSet();
            foreach (var g in now.Except(visible).ToList()) SendToActive(g, "OnBecameVisible");
            foreach (var g in visible.Except(now).ToList()) SendToActive(g, "OnBecameInvisible");
            visible.Clear();
            visible.UnionWith(now);
        }
        static bool InView(Vector3 v) => v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;

        static void SendToActive(GameObject g, string message)
        {
            foreach (var b in g.GetComponents<MonoBehaviour>())
                if (b.isActiveAndEnabled) Call(b, message, null);
        }

        // ---- objects ----

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var r in roots.ToArray())
                foreach (var g in Tree(r)) yield return g;
        }

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToArray())
                foreach (var d in Tree(c.gameObject)) yield return d;
        }

        /// <summary>Runs a change to the hierarchy, then wakes, enables or disables what it turned on or off.</summary>
        internal static void ChangeHierarchy(GameObject g, Action change)
        {
            var before = Tree(g).ToDictionary(o => o, o => o.activeInHierarchy);
            change();
            foreach (var o in Tree(g).ToList())
            {
                bool was = before.TryGetValue(o, out var b) && b, now = o.activeInHierarchy;
                if (was == now) continue;
                foreach (var c in o.components.ToArray())
                {
                    if (now) Activate(c);
                    else if (c is MonoBehaviour mb)
                    {
                        coroutines.ForEach(r => { if (r.owner == mb) r.done = true; });
                        if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null);
                    }
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var o in Tree(g).Reverse().ToList())
                {
                    bool active = o.activeInHierarchy;
                    foreach (var mb in o.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (active && mb.awoken && mb.enabled) Call(mb, "OnDisable", null);
                        if (mb.awoken) Call(mb, "OnDestroy", null);
                    }
                    foreach (var c in o.components) c.destroyed = true;
                    o.destroyed = true;
                }
                if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
                else roots.Remove(g);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) Call(mb, "OnDisable", null);
                    Call(mb, "OnDestroy", null);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
            coroutines.ForEach(r => { if (r.owner.destroyed) r.done = true; });
        }

        internal static Object Clone(Object original)
        {
            GameObject src = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, null, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            ChangeHierarchy(copy, () => { roots.Add(copy); copy.inScene = true; });
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, _active = src._active };
            map[src] = g; map[src.transform] = g.transform;
            var t = src.transform;
            g.transform.localPosition = t.localPosition; g.transform.localRotation = t.localRotation; g.transform.localScale = t.localScale;
            if (parent != null) { g.transform._parent = parent; parent.children.Add(g.transform); }
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in t.children) CopyTree(child.gameObject, g.transform, map);
            return g;
        }

        // Unity copies the serialized fields: an engine component's state, a script's public and [SerializeField] fields.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = type.Assembly == typeof(Object).Assembly;
                    if (f.IsInitOnly || (!engine && ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetCustomAttribute<NonSerializedAttribute>() != null))) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map, engine));
                }
        }

        static object MapValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            switch (v)
            {
                case Material m when engine: return new Material(m);
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Array a:
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map, engine), i);
                    return copy;
                case IList list when v.GetType().IsGenericType:
                    var l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) l.Add(MapValue(item, map, engine));
                    return l;
                default: return v;
            }
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method of any visibility (a coroutine if it returns IEnumerator); false if there is none.
        /// An exception is logged, as Unity does, and the frame goes on.</summary>
        internal static bool Call(MonoBehaviour b, string name, object arg)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            if (ps.Length > 1) return false;
            try
            {
                object result = m.Invoke(b, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e) StartCoroutine(b, e);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogError($"{b.GetType().Name}.{name}: {e.Message}"); }
            return true;
        }

        static void LogException(Exception e) => Debug.LogError($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.endOfFrame != endOfFrame) continue;
                if (c.waitFor != null ? !c.waitFor.done : (c.frame == frame || c.resumeAt > Time.time + 1e-5f)) continue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine c)
        {
            c.waitFor = null; c.endOfFrame = false; c.resumeAt = 0; c.frame = frame;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; c.frame = -1; return;
                    case WaitForEndOfFrame _: c.endOfFrame = true; c.frame = -1; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case Coroutine other: c.waitFor = other; return;
                    // Any other yielded value, null included, resumes on the next frame. Unity
                    // gives a WaitForFixedUpdate its own physics-step timing.
                    default: return;
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// The clock's getter is internal here, while Unity's Time.time is public to every script.
        /// </summary>
        internal static float time { get; set; }
    }

    public enum TouchPhase { Began, Stationary, Ended }
    public struct Touch { public TouchPhase phase { get; internal set; } }

    public static class Input
    {
        static bool held, touch, pressPending, releasePending, down, up;
        static Touch current;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get; private set; }
        /// <summary>
        /// The index is ignored, so any index gives the one tracked touch. Unity throws for an
        /// index outside 0 to touchCount - 1.
        /// </summary>
        public static Touch GetTouch(int index) => current;
        /// <summary>
        /// Only button 0 is ever reported as held, down or up, whereas Unity also tracks the right
        /// and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void Press(Vector3 p, bool asTouch) { mousePosition = p; touch = asTouch; pressPending = true; }
        internal static void Release() => releasePending = true;
        internal static void Move(Vector3 p) => mousePosition = p;
        internal static void Clear() { held = touch = pressPending = releasePending = down = up = false; touchCount = 0; mousePosition = Vector3.zero; }

        internal static void BeginFrame()
        {
            down = up = false;
            if (touchCount > 0 && current.phase == TouchPhase.Ended) touchCount = 0;
            else if (touchCount > 0) current.phase = TouchPhase.Stationary;
            if (pressPending)
            {
                pressPending = false; held = down = true;
                if (touch) { touchCount = 1; current.phase = TouchPhase.Began; }
            }
            else if (releasePending && held)
            {
                releasePending = false; held = false; up = true;
                if (touchCount > 0) current.phase = TouchPhase.Ended;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720, unlike Unity, which reports the real window or
        /// display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class Application
    {
        /// <summary>
        /// This is a fixed folder under the system temp path rather than Unity's per-platform,
        /// per-application data folder.
        /// </summary>
        public static string persistentDataPath => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Child");
    }

    public static class Resources
    {
        public static Object Load(string path) => EngineHost.resources.TryGetValue(path, out var o) ? o : null;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Write("Error: " + message);
        /// <summary>
        /// This is an empty body, so nothing is drawn. Unity draws the line in the Scene view, and
        /// in the Game view when gizmos are enabled.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        static void Write(string line)
        {
            EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
    }
}
