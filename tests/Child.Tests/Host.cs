using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The engine is one static world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The app's UI screen, as the lessons find it ("UIScreen(Clone)"): it records what it is told.</summary>
public class UIScreen : MonoBehaviour
{
    /// <summary>
    /// Every call is kept in order. Tests read the last entry for the newest call and search the
    /// whole list for earlier ones.
    /// </summary>
    public List<string> said = new List<string>();
    /// <summary>
    /// Each entry is the method name, a space and bool.ToString. So true is stored as "ReGame True"
    /// with a capital T, which is the text Ended and the tests look for.
    /// </summary>
    void ReGame(bool on) => said.Add("ReGame " + on);
    void Skill2(bool on) => said.Add("Skill2 " + on);
    void ProgressBar(bool on) => said.Add("ProgressBar " + on);
}

/// <summary>Unity's and the app's part around a lesson: the host scene, the page, frames and taps.</summary>
public static class Host
{
    public static UIScreen UI;
    public static VoiceManager Voice;

    /// <summary>A fresh start of the app: the main camera at (0, 0, -10) looking at the page, "ARVoice" with its two
    /// AudioSources (speech, music) whose Start has run, and "UIScreen(Clone)".</summary>
    public static void NewScene()
    {
        // Everything below is built after the reset, so each test starts from the same scene.
        EngineHost.Reset();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        // At z = -10 and facing the page at z = 0. WorldToScreenPoint on anything Box places at z
        // = 0 then lands on screen for Tap and Drag.
        cam.transform.position = new Vector3(0, 0, -10);
        var voice = new GameObject("ARVoice");
        // Both sources are added before VoiceManager. Index 0 is speech and 1 is music, the order
        // Sound(channel) relies on.
        voice.AddComponent<AudioSource>();
        voice.AddComponent<AudioSource>();
        Voice = voice.AddComponent<VoiceManager>();
        UI = new GameObject("UIScreen(Clone)").AddComponent<UIScreen>();
        // One frame, so VoiceManager's Start has run before a lesson is built.
        EngineHost.Step();
    }

    /// <summary>The page as the app builds it: "ImageTarget" / "model" (MoveModelToCamera) / the lesson object,
    /// built inactive, given its fields by setup, then activated as Unity does with a prefab.</summary>
    public static T Lesson<T>(Action<T> setup = null) where T : Component
    {
        var model = Child(new GameObject("ImageTarget"), "model");
        model.AddComponent<MoveModelToCamera>();
        var go = Child(model, "lesson");
        // The object is inactive while the component is added, so Unity holds back its Awake and
        // OnEnable until setup has filled its fields.
        go.SetActive(false);
        var lesson = go.AddComponent<T>();
        setup?.Invoke(lesson);
        go.SetActive(true);
        return lesson;
    }

    /// <summary>The object at path ("a/b/c") under parent, made where missing.</summary>
    public static GameObject Child(GameObject parent, string path)
    {
        Transform t = parent.transform;
        foreach (var part in path.Split('/'))
        {
            Transform next = t.Find(part);
            // Only a missing part is made. An existing one is reused, so paths sharing a prefix
            // share those objects.
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.SetParent(t);
                // A new part sits on its parent's origin; Box and At then set a world position.
                next.localPosition = Vector3.zero;
            }
            t = next;
        }
        return t.gameObject;
    }

    /// <summary>A tappable object: Child with a unit BoxCollider, placed at x along the page.</summary>
    public static GameObject Box(GameObject parent, string path, float x = 0, float y = 0)
    {
        var g = Child(parent, path);
        g.AddComponent<BoxCollider>();
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    public static T Add<T>(GameObject parent, string path) where T : Component => Child(parent, path).AddComponent<T>();

    /// <summary>A blank clip of the given length: missing art is a blank placeholder.</summary>
    public static AudioClip Clip(string name, float seconds = 1) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    public static AudioClip[] Clips(string prefix, int count, float seconds = 1) =>
        Enumerable.Range(0, count).Select(i => Clip(prefix + i, seconds)).ToArray();

    /// <summary>A press and release on the object's centre, as the child's finger (touch) or the mouse.</summary>
    public static void Tap(GameObject g, bool touch = false)
    {
        // Press and release are a frame apart, so the button is down in one frame and up in the
        // next.
        EngineHost.Press(Camera.main.WorldToScreenPoint(g.transform.position), touch);
        EngineHost.Step();
        EngineHost.Release();
        EngineHost.Step();
    }

    public static void Run(float seconds) => EngineHost.Run(seconds);

    /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
    public static bool RunUntil(Func<bool> condition, float maxSeconds = 120)
    {
        // Counts 0.02 per frame: the default 120 allows at most 6000 frames.
        for (float t = 0; t < maxSeconds; t += 0.02f)
        {
            if (condition()) return true;
            EngineHost.Step();
        }
        // One last check after the final frame, so a condition met on it still counts.
        return condition();
    }

    /// <summary>The clip playing on an ARVoice channel (0 speech, 1 music), or null.</summary>
    public static string Sound(int channel) => Own(Voice, channel);

    /// <summary>The clip a lesson's own AudioSource (index i) is playing, or null.</summary>
    public static string Own(Component lesson, int i = 0) => Playing(lesson.GetComponents<AudioSource>()[i]);
    /// <summary>
    /// A source whose clip has stopped reads as null, so a finished line counts as silence.
    /// </summary>
    public static string Playing(AudioSource source) => source.isPlaying ? source.clip.name : null;

    /// <summary>Runs until the lesson tells the UI ReGame true (its end).</summary>
    public static bool Ended() => RunUntil(() => Said.Contains("ReGame True"));

    public static List<string> Said => UI.said;
    /// <summary>
    /// Only entries starting with "Error" count; every other log entry is ignored.
    /// </summary>
    public static IEnumerable<string> Errors => EngineHost.Log.Where(l => l.StartsWith("Error"));
}
