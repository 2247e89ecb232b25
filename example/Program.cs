// The example: Unity's part and the app's part for one lesson, SnailHouse, on the stand-ins.
// It builds the host scene and the lesson's page, steps frames, taps as a child would, plays again, and prints
// what happens: the engine's log, each clip played (channel and name), each message to the app's UI.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
    static AudioSource[] channels;
    static readonly AudioClip[] lastClip = new AudioClip[2];
    static readonly bool[] lastPlaying = new bool[2];

    static int Main()
    {
        // Unity's part: the camera, the app's voice ("ARVoice": speech, music) and its UI screen.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        var voice = new GameObject("ARVoice");
        voice.AddComponent<AudioSource>();
        voice.AddComponent<AudioSource>();
        voice.AddComponent<VoiceManager>();
        var screen = new GameObject("UIScreen(Clone)").AddComponent<AppScreen>();
        channels = voice.GetComponents<AudioSource>();
        EngineHost.Step();

        // The page the camera found: ImageTarget / model / SnailHouse, built inactive, then activated as a prefab is.
        var model = Under(new GameObject("ImageTarget"), "model");
        model.AddComponent<MoveModelToCamera>();
        var page = Under(model, "SnailHouse");
        page.SetActive(false);
        var snail = Under(page, "color mesh/ar02_talk_01");
        snail.AddComponent<Animator>();
        var snailBody = Under(snail, "ar02_woniu_01");
        snailBody.AddComponent<BoxCollider>();
        snailBody.transform.position = new Vector3(2, 0, 0);
        Under(page, "color mesh/yun_01");
        var head = Under(page, "color mesh/juanjuanyang_head01");
        head.AddComponent<BoxCollider>();
        head.transform.position = new Vector3(-2, 0, 0);
        for (int i = 0; i < 3; i++) Under(page, "building_0" + i).tag = "lou";
        var lesson = page.AddComponent<SnailHouse>();
        lesson.clips = new[] { Clip("sheep_talk", 3), Clip("snail_walk", 2), Clip("well_done", 2), Clip("music", 5) };
        lesson.rings = new[] { Under(page, "ring_01"), Under(page, "ring_02") };
        lesson.star = Under(page, "star");
        lesson.trees = Under(page, "trees");
        page.SetActive(true);
        Say("the page is found: SnailHouse starts");
        Frame();

        // The child's part: tap the sheep's head when its ring shows, then the snail when its ring shows.
        if (!RunUntil(() => lesson.rings[0].activeSelf, 5)) return Fail("no first ring");
        Say("the child taps the sheep's head");
        Tap(head);
        if (!RunUntil(() => lesson.rings[1].activeSelf, 10)) return Fail("no second ring");
        Say("the child taps the snail");
        Tap(snailBody);
        if (!RunUntil(() => screen.regame, 30)) return Fail("no ReGame true");
        Say($"the snail has walked to x {snail.transform.localPosition.x:F2}; the lesson is over");
        RunUntil(() => !channels[0].isPlaying, 5);

        // The app's "play again".
        Say("the app plays again: ResetAll");
        lesson.ResetAll();
        Frame();
        if (!RunUntil(() => lesson.rings[0].activeSelf && channels[1].isPlaying, 5)) return Fail("no first prompt after ResetAll");
        Say($"back at the first prompt: the first ring shows, the snail is back at x {snail.transform.localPosition.x:F2}");
        return 0;
    }

    static GameObject Under(GameObject parent, string path)
    {
        Transform t = parent.transform;
        foreach (var part in path.Split('/'))
        {
            Transform next = t.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.SetParent(t);
            }
            t = next;
        }
        return t.gameObject;
    }

    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    static void Tap(GameObject target)
    {
        EngineHost.Press(Camera.main.WorldToScreenPoint(target.transform.position));
        Frame();
        EngineHost.Release();
        Frame();
    }

    static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += 0.02f)
        {
            if (condition()) return true;
            Frame();
        }
        return condition();
    }

    // One frame, then what started to play on each channel.
    static void Frame()
    {
        EngineHost.Step();
        for (int i = 0; i < channels.Length; i++)
        {
            var source = channels[i];
            if (source.isPlaying && (source.clip != lastClip[i] || !lastPlaying[i]))
                Say($"channel {i} plays {source.clip.name}{(source.loop ? " (looping)" : "")}");
            lastClip[i] = source.clip;
            lastPlaying[i] = source.isPlaying;
        }
    }

    internal static void Say(string line) => Console.WriteLine($"[{Time.time,6:F2} s] {line}");

    static int Fail(string why)
    {
        Console.WriteLine("FAILED: " + why);
        return 1;
    }
}

/// <summary>The app's UI screen: prints what the lesson tells it.</summary>
public class AppScreen : MonoBehaviour
{
    public bool regame;
    void ReGame(bool on) { regame = on; Program.Say("UI <- ReGame " + on); }
    void Skill2(bool on) => Program.Say("UI <- Skill2 " + on);
    void ProgressBar(bool on) => Program.Say("UI <- ProgressBar " + on);
}
