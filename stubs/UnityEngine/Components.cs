// Unity engine stand-in: the components the scripts use. Audio plays for its clip's length on the frame clock,
// animation keeps its state, cameras do real perspective maths, physics casts rays against box and sphere colliders.
// Rendering is not rebuilt: renderers, materials, lights, particles and textures keep the values set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum WrapMode { Default = 0, Loop = 2 }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>A blank clip: lengthSamples / frequency seconds of silence.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool playOnAwake { get; set; } = true;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }

        public void Play()
        {
            playing = clip != null;
            startedAt = Time.time;
        }
        public void Stop() => playing = false;
        public bool isPlaying => playing && (loop || Time.time - startedAt < clip.length - 1e-4f);
    }

    public sealed class AnimationState
    {
        internal string name;
        internal float startedAt;
        internal bool playing;
        public bool enabled { get; set; } = true;
        public float speed { get; set; } = 1;
        internal float length => EngineHost.ClipLength(name);
        public float time
        {
            get => (Time.time - startedAt) * speed;
            set => startedAt = Time.time - (speed != 0 ? value / speed : 0);
        }
    }

    /// <summary>The legacy Animation: plays named clips whose lengths the host gives (EngineHost.SetClipLength).</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        readonly Queue<string> queued = new Queue<string>();
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] =>
            states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState { name = name };

        public bool Play(string animation)
        {
            foreach (var s in states.Values) s.playing = false;
            queued.Clear();
            var st = this[animation];
            st.playing = true;
            st.time = 0;
            return true;
        }
        /// <summary>
        /// Switches to the clip at once, whereas Unity's CrossFade blends from the playing clips
        /// over a fade length of 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void PlayQueued(string animation)
        {
            if (isPlaying) queued.Enqueue(animation); else Play(animation);
        }
        /// <summary>
        /// Does nothing here, whereas in Unity it applies the pose of the current animation state
        /// at once.
        /// </summary>
        public void Sample() { }

        bool Running(AnimationState s)
        {
            if (!s.playing) return false;
            if (wrapMode == WrapMode.Loop) return true;
            if (s.time < s.length) return true;
            s.playing = false;
            // The queue moves on only when isPlaying or IsPlaying is read, unlike Unity, where a
            // queued clip starts by itself. The next clip's start is set back to when the last one
            // ended, so its time reads as if it had started on cue.
            if (queued.Count > 0)
            {
                var next = this[queued.Dequeue()];
                next.playing = true;
                next.startedAt = s.startedAt + s.length / (s.speed != 0 ? s.speed : 1);
                return true;
            }
            return false;
        }
        public bool IsPlaying(string name)
        {
            var _ = isPlaying;
            return states.TryGetValue(name, out var s) && Running(s);
        }
        public bool isPlaying => states.Values.ToList().Any(Running);
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => state == name || (state != null && state.EndsWith("." + name));
    }

    /// <summary>The Animator: keeps the current state of each layer (played by name), its time and the bool parameters.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, (string state, float startedAt)> layers = new Dictionary<int, (string, float)>();
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName) => layers[EngineHost.Layer(stateName)] = (stateName, Time.time);
        /// <summary>
        /// Jumps to the state at once, whereas Unity blends into it over transitionDuration, given
        /// as a fraction of the state's length.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
        // The controller's bool transitions (EngineHost.SetBoolTransition) are taken when the bool is set true.
        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (value && EngineHost.boolTransitions.TryGetValue(name, out var next)) Play(next);
        }
        /// <summary>
        /// Empty here, whereas Unity's StopPlayback leaves the recorder's playback mode.
        /// </summary>
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var current = Follow(layerIndex);
            return new AnimatorStateInfo
            {
                state = current.state,
                normalizedTime = current.state == null ? 0 : (Time.time - current.startedAt) / EngineHost.ClipLength(current.state)
            };
        }
        internal string currentState => Follow(0).state;

        // The controller's exit-time transitions (EngineHost.SetTransition): a state that has played its length goes on.
        (string state, float startedAt) Follow(int layer)
        {
            layers.TryGetValue(layer, out var current);
            while (current.state != null && EngineHost.transitions.TryGetValue(current.state, out var next))
            {
                float l = EngineHost.ClipLength(current.state);
                if (l <= 0 || Time.time - current.startedAt < l - 1e-4f) break;
                layers[layer] = current = (next, current.startedAt + l);
            }
            return current;
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal readonly int width, height;
        internal Color[] pixels, applied;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
            applied = (Color[])pixels.Clone();
        }
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            // With no active render texture this stub copies nothing, whereas Unity reads from the
            // screen.
            if (src == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < src.width && sy < src.height && dx < width && dy < height)
                        pixels[dy * width + dx] = src.pixels[sy * src.width + sx];
                }
        }
        public void Apply() => applied = (Color[])pixels.Clone();
    }

    public class RenderTexture : Texture
    {
        internal readonly int width, height;
        internal readonly Color[] pixels;
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
        }
        public static RenderTexture active { get; set; }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Material() { name = "Default-Material"; colors["_Color"] = Color.white; }
        internal Material(Material m)
        {
            name = m.name;
            colors = new Dictionary<string, Color>(m.colors); floats = new Dictionary<string, float>(m.floats);
            vectors = new Dictionary<string, Vector4>(m.vectors); textures = new Dictionary<string, Texture>(m.textures);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => textures["_MainTex"] = value; }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        internal Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : new Color(0, 0, 0, 0);
        internal float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0;
        internal Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
    }

    public class Renderer : Component
    {
        Material[] _materials;
        public Material[] materials { get => _materials ??= new[] { new Material() }; internal set => _materials = value; }   // set: the prefab's material slots
        /// <summary>
        /// Unity's material getter gives the renderer its own copy of the shared material on first
        /// read, and its materials returns a copy of the array. Here both hand out the slots' own
        /// materials, so a change is seen by every reader of this renderer.
        /// </summary>
        public Material material { get => materials[0]; set => materials[0] = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogDensity { get; set; }
    }

    /// <summary>A perspective camera looking along its +z: 60 degrees of vertical field of view, the screen's aspect.</summary>
    public class Camera : Behaviour
    {
        internal float fieldOfView = 60;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }

        public static Camera main => EngineHost.AllObjects()
            .Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        float tanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float aspect => pixelWidth / pixelHeight;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Rotate(Quaternion.Inverse(transform.rotation), position - transform.position);
            if (Math.Abs(p.z) < 1e-6f) return new Vector3(0.5f, 0.5f, 0);
            return new Vector3(0.5f + p.x / (p.z * tanHalf * aspect) / 2, 0.5f + p.y / (p.z * tanHalf) / 2, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        Vector3 CameraDirection(Vector3 screen) => new Vector3(
            (screen.x / pixelWidth * 2 - 1) * tanHalf * aspect, (screen.y / pixelHeight * 2 - 1) * tanHalf, 1);
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + Quaternion.Rotate(transform.rotation, CameraDirection(position) * position.z);
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(transform.position, Quaternion.Rotate(transform.rotation, CameraDirection(position)));

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; depth = other.depth; cullingMask = other.cullingMask;
            clearFlags = other.clearFlags; targetTexture = other.targetTexture;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }
    }

    public class Gradient
    {
        internal GradientColorKey[] colorKeys;
        internal GradientAlphaKey[] alphaKeys;
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
    }
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class ParticleSystem : Component
    {
        internal bool playing;
        internal MinMaxGradient colorGradient;
        internal MinMaxCurve sizeCurve;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        [Obsolete("startSize property is deprecated. Use main.startSize instead.")]
        public float startSize { get; set; } = 1;
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule { system = this };

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            public MinMaxGradient color { set => system.colorGradient = value; }
        }
        public struct SizeOverLifetimeModule
        {
            internal ParticleSystem system;
            public MinMaxCurve size { set => system.sizeCurve = value; }
        }
        public struct MinMaxCurve
        {
            internal float min, max;
            public MinMaxCurve(float min, float max) { this.min = min; this.max = max; }
        }
        public struct MinMaxGradient
        {
            internal Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
        }
    }

    public class WindZone : Component
    {
        public float windMain { get; set; }
    }

    public static class LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        /// <summary>The built-in layers, then the project's own ("AR", "Hide", ...) from 8 on, as its tag manager lists them.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = layers.IndexOf(layerName);
            if (i >= 0) return i;
            // An unknown name gets the next free index and keeps it, whereas Unity returns -1 for
            // any layer its tag manager lacks. Here -1 comes only once 32 names are taken.
            if (layers.Count >= 32) return -1;
            layers.Add(layerName);
            return layers.Count - 1;
        }
    }

    // ---- physics ----

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The distance along the ray to this collider, or -1.</summary>
        internal virtual float Cast(Ray ray) => -1;
        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);

        internal static bool Overlap((Vector3, Vector3) aBounds, (Vector3, Vector3) bBounds)
        {
            var (amin, amax) = aBounds;
            var (bmin, bmax) = bBounds;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override float Cast(Ray ray)
        {
            // into the box's own space, where it is axis-aligned
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f) { if (os[i] < mins[i] || os[i] > maxs[i]) return -1; continue; }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0) return -1;
            // A ray that starts inside the box hits it at distance 0 here, whereas Unity's Raycast
            // ignores colliders that the ray starts inside.
            Vector3 hit = t.TransformPoint(o + d * Math.Max(near, 0));
            return Vector3.Distance(ray.origin, hit);
        }

        internal override (Vector3, Vector3) Bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                Vector3 at = transform.position, scale = transform.lossyScale;   // the world transform once, not per corner
                Quaternion turn = transform.rotation;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = at + Quaternion.Rotate(turn, Vector3.Scale(scale, c));
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return (min, max);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        float worldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        internal override float Cast(Ray ray)
        {
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = worldRadius, b = Vector3.Dot(oc, ray.direction), q = Vector3.Dot(oc, oc) - r * r, disc = b * b - q;
            if (disc < 0) return -1;
            float s = (float)Math.Sqrt(disc), t = -b - s;
            // From inside the sphere, the far crossing counts as a hit here, whereas Unity reports
            // none.
            if (t < 0) t = -b + s;
            return t < 0 ? -1 : t;
        }

        internal override (Vector3, Vector3) Bounds
        {
            get { Vector3 c = transform.TransformPoint(center), r = Vector3.one * worldRadius; return (c - r, c + r); }
        }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Only moves by x and z times the frame time. Unlike Unity there is no gravity and no
        /// collision, and it always returns true instead of whether it is grounded. Raycasts also
        /// miss it, since Collider's Cast gives -1.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider of an active object along the ray (the "Ignore Raycast" layer aside).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (var c in EngineHost.AllObjects().Where(g => g.activeInHierarchy && g.layer != 2)
                         .SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled))
            {
                float d = c.Cast(ray);
                if (d >= 0 && d < best) { best = d; hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * d }; }
            }
            return hitInfo.collider != null;
        }
    }
}
