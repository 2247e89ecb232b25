/*
 * Drives each AR02 lesson class through its whole story in a simulated host scene and checks what
 * it shows, says and plays at each stage. Page builds the scene, lets each test wire the lesson's
 * fields and child objects, then runs a tenth of a second. It also stores the lesson's object in
 * the shared static G, which C, Cs and Rig resolve paths against, so Page must run before them.
 * Answer and EndsAndReplays cover the two recurring phases: the recorded question with its skip,
 * and the last clip followed by ResetAll back to the question. Each test ends by checking that
 * Host.Errors is empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The first AR02 stories: each asks, records (the skip button or the recording's end), tells its story to the end, then replays.</summary>
public class Ar02StoryTests
{
    /// <summary>
    /// Every Page call overwrites G, so the helpers always read the most recent lesson; a test must
    /// not keep using objects found through G after starting another page.
    /// </summary>
    static GameObject G;   // the lesson's object

    /// <summary>A fresh scene and the lesson on its page, with the camera rig "FixdedPosition" beside the model.</summary>
    static T Page<T>(Action<T> setup) where T : ARLogicBase
    {
        // The scene is rebuilt before the lesson is created, so each test starts from its own
        // objects.
        Host.NewScene();
        var l = Host.Lesson<T>(x =>
        {
            G = x.gameObject;
            // The rig goes under the lesson object's grandparent, which is where Rig looks it up
            // with Find, so the lesson must sit at least two levels deep or this line throws.
            Host.Child(G.transform.parent.parent.gameObject, "FixdedPosition");
            // setup runs after G is assigned, so the C and Cs calls inside it resolve against this
            // lesson.
            setup(x);
        });
        // The tenth of a second lets the lesson's start-up run, so clips started at once, such as
        // "c7" on channel 1, are already playing when the test resumes.
        Host.Run(0.1f);
        return l;
    }
    /// <summary>
    /// C resolves a slash-separated path under the current G through Host.Child.
    /// </summary>
    static GameObject C(string path) => Host.Child(G, path);
    /// <summary>
    /// Cs("ring", 3) yields ring0, ring1 and ring2 in that order, so array index and name suffix
    /// match.
    /// </summary>
    static GameObject[] Cs(string prefix, int n) => Enumerable.Range(0, n).Select(i => C(prefix + i)).ToArray();
    /// <summary>
    /// Tests compare this to fixed camera positions mid-story and to Vector3.zero after a replay.
    /// </summary>
    static Vector3 Rig => G.transform.parent.parent.Find("FixdedPosition").localPosition;
    /// <summary>
    /// LastOrDefault gives null before anything is said, so comparisons against Last fail instead
    /// of throwing.
    /// </summary>
    static string Last => Host.Said.LastOrDefault();
    /// <summary>
    /// The test fails if Host.RunUntil reports the condition unmet within max; the default of 70
    /// covers the longest waits, and callers pass smaller limits to pin timing.
    /// </summary>
    static void Until(Func<bool> c, float max = 70) => Assert.True(Host.RunUntil(c, max));
    /// <summary>
    /// Only channel 0 is polled; the tests check channel 1 directly with Host.Sound(1).
    /// </summary>
    static void Hears(string clip, float max = 70) => Until(() => Host.Sound(0) == clip, max);

    /// <summary>The question, the microphone open, a tap on the speaker shows the skip button, the skip ends
    /// the recording: the reply plays, then the ring shows.</summary>
    static void Answer(ARLogicBase l, string question, GameObject who, GameObject ring, string reply)
    {
        Hears(question);
        // The progress bar message marks the microphone as open; taps before it do nothing.
        Until(() => Last == "ProgressBar True");
        // No time runs between the tap and the check, so the skip button must show in the same
        // frame as the tap.
        Host.Tap(who);
        Assert.Equal("Skill2 True", Last);
        // Skill stands for the skip button press; the last two messages must be the button hidden,
        // then the progress bar closed, in that order.
        l.Skill();
        Assert.Equal(new[] { "Skill2 False", "ProgressBar False" }, Host.Said.Skip(Host.Said.Count - 2));
        Assert.Equal(reply, Host.Sound(0));
        // The ring is still hidden when the reply starts and must appear within 2 seconds.
        Assert.False(ring.activeSelf);
        Until(() => ring.activeSelf, 2);
    }

    /// <summary>The last clip with ReGame true, then the app's "play again" back to the question.</summary>
    static void EndsAndReplays(ARLogicBase l, string last, string question, float max = 70)
    {
        Until(() => Last == "ReGame True", max);
        // When ReGame True arrives, channel 0 must still hold the story's last clip.
        Assert.Equal(last, Host.Sound(0));
        // ResetAll is the app's play-again call; ReGame False must be said synchronously, and the
        // question must play again within 12 seconds.
        l.ResetAll();
        Assert.Equal("ReGame False", Last);
        Hears(question, 12);
    }

    [Fact]
    public void OutingStory_SheepAsksThenPhoneAndWatchLeadToTheMap()
    {
        GameObject sheep = null, phone = null, watch = null;
        var l = Page<AR02_01OutingStory>(x =>
        {
            x.clips = Host.Clips("c", 12);
            x.Rings = Cs("ring", 3);
            x.mat = new[] { new Material(), new Material() };
            x.huatong = C("mic").transform;
            Host.Add<Animation>(G, "fk07_01");
            Cs("fk07_01/o", 14);
            C("fk02_01_dianhua/fk02_01_dianhua_02");
            C("fk02_01_shoubiao/map");
            Host.Add<MeshRenderer>(G, "wait");
            sheep = Host.Box(G, "juanjuanyang_01");
            phone = Host.Box(G, "fk02_01_dianhua/fk02_01_dianhua_00", 2);
            watch = Host.Box(G, "fk02_01_shoubiao/fk02_01_shoubiao_00", -2);
        });
        Assert.Equal("c7", Host.Sound(1));
        // Said stays empty, so a tap before the microphone opens sends no message at all.
        Host.Tap(sheep);                      // before the microphone opens: nothing happens
        Assert.Empty(Host.Said);
        Answer(l, "c0", sheep, l.Rings[0], "c1");
        // A second tap on the speaker after the ring shows starts the story, whose first clip
        // comes within 2 seconds.
        Host.Tap(sheep);
        Hears("c3", 2);
        Until(() => l.Rings[1].activeSelf, 20);
        // The phone must be active in the hierarchy by the time Rings[1] shows, or the tap could
        // not reach it.
        Assert.True(phone.activeInHierarchy);
        Host.Tap(phone);
        Assert.Equal("c9", Host.Sound(0));
        // Assert.Same checks that the wait renderer holds the very material mat[1], not an equal
        // copy.
        Assert.Same(l.mat[1], C("wait").GetComponent<Renderer>().material);
        Until(() => l.Rings[2].activeSelf, 20);
        Host.Tap(watch);
        Assert.Equal("c10", Host.Sound(0));
        Assert.True(C("fk02_01_shoubiao/map").activeSelf);
        // The story ends on "c6" within 6 seconds; the replay hides the map again and returns the
        // rig to zero.
        EndsAndReplays(l, "c6", "c0", 6);
        Assert.False(C("fk02_01_shoubiao/map").activeSelf);
        Assert.Equal(Vector3.zero, Rig);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void UnHappy_PigAsksThenCakeRainbowAndMagicianWithTheRabbit()
    {
        GameObject pig = null;
        var l = Page<AR02_02UnHappy>(x =>
        {
            x.clips = Host.Clips("c", 10);
            x.Ring = C("ring");
            x.cake0 = C("cake0");
            Host.Add<Animation>(G, "fk01");
            Cs("fk01/o", 8);
            Host.Add<Animator>(G, "dangao");
            C("caihong");
            Host.Add<Animator>(G, "moshushi");
            C("moshushi/fk02_02_tuzi");
            pig = Host.Box(G, "zhuxiaopang_01");
        });
        // o0 under fk01 serves as the microphone here and must be hidden once the answer is done.
        var mic = C("fk01/o0");
        Answer(l, "c0", pig, l.Ring, "c1");
        Assert.False(mic.activeSelf);
        Host.Tap(pig);
        Hears("c3", 2);
        Until(() => l.cake0.activeSelf, 7);
        // By the time cake0 shows, the rig has moved to this position; the replay returns it to
        // zero.
        Assert.Equal(new Vector3(1.776f, .78f, -1.43f), Rig);
        Hears("c5", 10);
        // Host's Animator records its bool parameters in bools, so this reads the ToChange flag
        // the lesson set.
        Assert.True(C("moshushi").GetComponent<Animator>().bools["ToChange"]);
        EndsAndReplays(l, "c6", "c0", 16);
        Assert.False(C("moshushi").activeSelf);
        Assert.Equal(Vector3.zero, Rig);
        // After the replay the eight fk01 children come back with o1, o3, o4 and o5 shown and the
        // rest hidden.
        Assert.Equal(new[] { false, true, false, true, true, true, false, false },
            Enumerable.Range(0, 8).Select(i => C("fk01/o" + i).activeSelf));
        Until(() => Last == "ProgressBar True", 16);
        // After 40 seconds the last message is still ProgressBar True, so the recording begun
        // before ResetAll never posts its skip or its end.
        l.ResetAll();                         // replay while recording: the old timers do not fire
        Host.Run(40);
        Assert.Equal("ProgressBar True", Last);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LovelyFeces_CatAsksThenEatsAndTheGermsLeadToTheToilet()
    {
        GameObject cat = null;
        var l = Page<AR02_03LovelyFeces>(x =>
        {
            x.clips = Host.Clips("c", 11);
            x.Ring = C("ring");
            x.huaTong = C("mic");
            Host.Add<Animator>(G, "tianxinmao");
            // Split with no argument splits on spaces, giving the eight fk02_03_ children under
            // tianxinmao.
            foreach (var n in "dangao matong shuibei shuiguo_00 shuiguo_01 shuiguo_02 suannai zhuozi".Split())
                C("tianxinmao/fk02_03_" + n);
            Host.Add<Animator>(G, "tianxinmaochuchang");
            Host.Add<Animator>(G, "xijun");
            C("pic");
            cat = Host.Box(G, "tianxinmaochuchang/miaoxiaomei_01");
        });
        var show = C("tianxinmao").GetComponent<Animator>();
        // The entrance animator's ToStart flag is set during the start-up tenth of a second.
        Assert.True(C("tianxinmaochuchang").GetComponent<Animator>().bools["ToStart"]);
        Answer(l, "c0", cat, l.Ring, "c1");
        Host.Tap(cat);
        Hears("c3", 2);
        // After "c3" the cat is hidden in the hierarchy and the table shown; the replay brings the
        // cat back.
        Assert.False(cat.activeInHierarchy);
        Assert.True(C("tianxinmao/fk02_03_zhuozi").activeInHierarchy);
        Hears("c4", 10);
        Assert.True(C("tianxinmao/fk02_03_dangao").activeSelf);
        Until(() => C("pic").activeSelf, 20);
        Assert.Equal(new Vector3(1.91f, 0.795f, -1.488f), Rig);
        // By the time matong shows, ToBianBian is set and the rig is already back at zero, before
        // the story ends.
        Until(() => C("tianxinmao/fk02_03_matong").activeSelf, 11);
        Assert.True(show.bools["ToBianBian"]);
        Assert.Equal(Vector3.zero, Rig);
        Hears("c9", 5);
        EndsAndReplays(l, "c7", "c0", 8);
        Assert.False(C("tianxinmao").activeSelf);
        Assert.True(cat.activeInHierarchy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WhatIsLove_ShapiDrawsTheGreatWallAsksThenShowsThreePictures()
    {
        GameObject shapi = null, pos = null;
        var l = Page<AR02_04WhatIsLove>(x =>
        {
            // effectPos stays outside G, and the effect must take its world position, here (1, 2,
            // 0).
            pos = new GameObject("effectPos");
            pos.transform.position = new Vector3(1, 2, 0);
            x.clips = Host.Clips("c", 10);
            x.Ring = C("ring");
            x.TheGreatWall = C("wall");
            x.huatong = C("mic");
            x.huabi = C("pen");
            x.huaBan = C("board");
            x.mat = new[] { new Material(), new Material(), new Material() };
            Host.Add<Animation>(G, "fk02_01");
            C("fk02_01/effect");
            Host.Add<MeshRenderer>(G, "pic");
            shapi = Host.Box(G, "shaxiaopi_01");
        });
        // The wall appears within 7 seconds, before the question is asked.
        Until(() => l.TheGreatWall.activeSelf, 7);
        Assert.Equal(pos.transform.position, C("fk02_01/effect").transform.position);
        Answer(l, "c0", shapi, l.Ring, "c1");
        Assert.False(l.huabi.activeSelf);
        Host.Tap(shapi);
        Hears("c3", 2);
        var pic = C("pic").GetComponent<Renderer>();
        Until(() => pic.gameObject.activeSelf, 6);
        Assert.Equal(new Vector3(2.856f, 1.078f, -2.18f), Rig);
        Assert.Same(l.mat[0], pic.material);
        Hears("c5", 9);
        // Once "c5" plays, the picture moves on to mat[2] within 3 seconds.
        Until(() => pic.material == l.mat[2], 3);
        // The lesson's parent is moved before the replay, so the check that fk02_01 returns to a
        // local zero position is not met by a world-space reset.
        G.transform.parent.position = Vector3.one;
        EndsAndReplays(l, "c7", "c0", 6);
        Assert.Equal(Vector3.zero, C("fk02_01").transform.localPosition);
        Assert.Equal(Vector3.zero, Rig);
        Assert.True(l.huatong.activeSelf && !l.huabi.activeSelf);
        Answer(l, "c0", shapi, l.Ring, "c1");
        Host.Tap(shapi);
        Until(() => pic.gameObject.activeSelf, 8);
        // ResetAll mid-picture hides the picture and zeroes the rig at once; 2.5 seconds later
        // nothing plays on channel 0.
        l.ResetAll();                         // replay mid-story: the pictures stop
        Assert.False(pic.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, Rig);
        Host.Run(2.5f);
        Assert.Null(Host.Sound(0));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Moon_WolfAsksTheRecordingRunsOutThenTheTreeAndTheBabiesGrowUp()
    {
        GameObject wolf = null;
        Renderer tree = null;
        var l = Page<AR02_05Moon>(x =>
        {
            x.clips = Host.Clips("c", 10);
            x.Ring = C("ring");
            x.huaTong = C("mic");
            Host.Add<Animation>(G, "fk12_01");
            Cs("fk12_01/o", 4);
            foreach (var n in "bady01 bady01_paxin bady02 boy01".Split()) Host.Add<Animator>(G, "fk02_05_" + n);
            tree = Host.Add<MeshRenderer>(G, "Tree_01");
            // The second material starts black; the story turns it to the color checked below, and
            // the replay restores black.
            tree.materials = new[] { new Material(), new Material { color = Color.black } };
            C("leaf_05_01");
            C("pic");
            wolf = Host.Box(G, "daweilang_01");
        });
        var crawl = C("fk02_05_bady01_paxin").transform;
        // This lesson opens with "c1", not "c0", and the replay returns to "c1" as well.
        Hears("c1", 6);
        Assert.False(C("fk12_01/o3").activeSelf);
        Until(() => Last == "ProgressBar True", 13);
        Assert.True(l.huaTong.activeSelf);
        // With no tap, "c0" plays within 31 seconds of the microphone opening, and the skip button
        // shows with it.
        Hears("c0", 31);                      // no voice heard: the skip button shows
        Assert.Equal("Skill2 True", Last);
        Hears("c8", 25);                      // the last seconds
        // The recording then closes by itself: the progress bar message comes within 7 seconds,
        // the reply "c2" plays and the microphone hides.
        Until(() => Last == "ProgressBar False", 7);
        Assert.Equal("c2", Host.Sound(0));
        Assert.False(l.huaTong.activeSelf);
        Until(() => l.Ring.activeSelf, 2);
        Host.Tap(wolf);
        Hears("c4", 2);
        Assert.True(C("pic").activeSelf);
        Hears("c5", 7);
        Host.Run(1.2f);
        Assert.Equal(new Color(14f / 255, 143f / 255, 41f / 255, 1), tree.materials[1].color);
        Hears("c6", 5);
        Assert.False(C("fk12_01").activeSelf);
        Until(() => C("fk02_05_boy01").activeSelf, 5);
        // The crawling baby moves below -1 on z; the replay resets it to zero.
        Assert.True(crawl.localPosition.z < -1);
        EndsAndReplays(l, "c7", "c1", 3);
        Assert.Equal(Vector3.zero, crawl.localPosition);
        Assert.Equal(Color.black, tree.materials[1].color);
        Assert.True(C("fk12_01").activeSelf && !l.Ring.activeSelf);
        Until(() => Last == "ProgressBar True", 19);
        l.ResetAll();                         // replay while recording: the old timers do not fire
        Host.Run(40);
        Assert.Equal("ProgressBar True", Last);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MysteryGift_SheepAsksThenTheTelescopeShowsThreePictures()
    {
        GameObject sheep = null, scope = null;
        var l = Page<AR02_06MysteryGift>(x =>
        {
            x.clips = Host.Clips("c", 11);
            x.Rings = Cs("ring", 2);
            x.mats = new[] { new Material(), new Material(), new Material() };
            x.huatong = C("mic").transform;
            Host.Add<Animation>(G, "fk07_01");
            Cs("fk07_01/o", 14);
            Host.Add<MeshRenderer>(G, "pic");
            sheep = Host.Box(G, "juanjuanyang_01");
            scope = Host.Box(G, "fk02_06_wangyuanjing", 2);
        });
        var pic = C("pic").GetComponent<Renderer>();
        // The opening clip on channel 1 is "c7" here too.
        Assert.Equal("c7", Host.Sound(1));
        Answer(l, "c0", sheep, l.Rings[0], "c1");
        Host.Tap(sheep);
        Hears("c3", 2);
        Assert.Equal(new Vector3(1.488f, 0.66f, -1.1f), Rig);
        // Three rounds: Rings[1] shows, the scope tap hides both and puts mats[i] on the picture;
        // "c4" and "c5" follow the first two taps, while the third leads to the end "c9".
        for (int i = 0; i < 3; i++)
        {
            Until(() => l.Rings[1].activeSelf, 11);
            Host.Tap(scope);
            Assert.False(scope.activeSelf || l.Rings[1].activeSelf);
            Assert.Same(l.mats[i], pic.material);
            if (i < 2) Hears("c" + (4 + i), 6);
        }
        EndsAndReplays(l, "c9", "c0", 3);
        Assert.True(scope.activeSelf && !pic.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, Rig);
        Until(() => Last == "ProgressBar True", 16);
        l.ResetAll();                         // replay while recording: the old timers do not fire
        Host.Run(40);
        Assert.Equal("ProgressBar True", Last);
        // Tap then Skill ends this replay's recording at once, so ResetAll lands while the reply
        // plays; Rings[0] must stay hidden for 1.5 seconds after.
        Host.Tap(sheep);
        l.Skill();
        l.ResetAll();                         // replay while the reply plays: no ring
        Host.Run(1.5f);
        Assert.False(l.Rings[0].activeSelf);
        Answer(l, "c0", sheep, l.Rings[0], "c1");
        Host.Tap(sheep);
        // ResetAll right after the story starts: 5 seconds later Rings[1] has not shown and the
        // rig is at zero.
        l.ResetAll();                         // replay before the telescope: the old story stops
        Host.Run(5);
        Assert.False(l.Rings[1].activeSelf);
        Assert.Equal(Vector3.zero, Rig);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void IFindYou_WolfAsksThenTheOldManSceneTellsTheStory()
    {
        GameObject wolf = null;
        var l = Page<AR02_07IFindYou>(x =>
        {
            x.clips = Host.Clips("c", 10);
            x.Ring = C("ring");
            x.huaTong = C("mic");
            x.toys = Cs("toy", 2);
            Host.Add<Animation>(G, "fk12_01");
            Cs("fk12_01/o", 4);
            Host.Add<Animator>(G, "fk02_07");
            C("fk02_07/fk02_07_oldman");
            C("pic");
            wolf = Host.Box(G, "daweilang_01");
        });
        var scene = C("fk02_07").GetComponent<Animator>();
        // The opening clip on channel 1 is "c8" here.
        Assert.Equal("c8", Host.Sound(1));
        Answer(l, "c0", wolf, l.Ring, "c1");
        Host.Tap(wolf);
        // The tap hides the ring at once, with no time run.
        Assert.False(l.Ring.activeSelf);
        Hears("c3", 2);
        // The scene appears within 4 seconds of "c3", with fk12_01 and the old man hidden until
        // later.
        Until(() => scene.gameObject.activeSelf, 4);
        Assert.False(C("fk12_01").activeSelf || C("fk02_07/fk02_07_oldman").activeSelf);
        Assert.Equal(new Vector3(2.283f, 1.05f, -2.138f), Rig);
        Assert.True(scene.bools["toplay"]);
        Hears("c4", 5);
        Assert.True(C("pic").activeSelf && !l.toys[0].activeSelf);
        Hears("c5", 5);
        Assert.True(scene.bools["toChanfu"] && C("fk02_07/fk02_07_oldman").activeSelf);
        EndsAndReplays(l, "c6", "c0", 4);
        // The replay shows toys[1] and fk12_01 again and hides the scene.
        Assert.True(l.toys[1].activeSelf && C("fk12_01").activeSelf && !scene.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, Rig);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AntKingdom_MonkeyAsksThenBlowsTheCarAndTheMedicineSmallAndShowsTheSun()
    {
        GameObject monkey = null;
        var l = Page<AR02_08AntKingdom>(x =>
        {
            x.clips = Host.Clips("c", 10);
            x.Ring = C("ring");
            x.huaTong = C("mic");
            Host.Add<Animator>(G, "fk02_08_maikehou");
            C("fk02_08_maikehou/huabi_01");
            C("fk02_08_maikehou/clound_02");
            C("car");
            C("medicine");
            // startSize starts at 2 so the replay can be checked to restore it after the story
            // shrinks it to 1.
            Host.Add<ParticleSystem>(G, "sun").startSize = 2;
            monkey = Host.Box(G, "Box001");
        });
        var anim = C("fk02_08_maikehou").GetComponent<Animator>();
        Transform car = C("car").transform, medicine = C("medicine").transform;
        var sun = C("sun").GetComponent<ParticleSystem>();
        Assert.True(anim.bools["toPlay"]);
        Answer(l, "c0", monkey, l.Ring, "c1");
        // After the answer toTalk is set and toGive is not yet.
        Assert.True(anim.bools["toTalk"] && !anim.bools["toGive"]);
        Host.Tap(monkey);
        Hears("c3", 2);
        Assert.True(car.gameObject.activeSelf);
        Assert.Equal(new Vector3(0.3096f, .83f, -1.461f), Rig);
        // The monkey turns to 270 degrees about y, compared to 2 decimals; the replay resets the
        // rotation to identity.
        Assert.Equal(270, anim.transform.localEulerAngles.y, 2);
        Hears("c4", 12);
        // After "c4" the car has shrunk to 0.0066 on x, compared to 4 decimals; the replay
        // restores Vector3.one.
        Assert.Equal(0.0066f, car.localScale.x, 4);
        Hears("c5", 10);
        Assert.Equal(0.0116f, medicine.localScale.x, 4);
        Assert.True(sun.gameObject.activeSelf);
        Until(() => sun.startSize == 1, 5);
        EndsAndReplays(l, "c6", "c0", 3);
        Assert.Equal(2, sun.startSize);
        Assert.Equal(Vector3.one, car.localScale);
        Assert.Equal(Quaternion.identity, anim.transform.localRotation);
        Assert.Equal(Vector3.zero, Rig);
        Assert.Empty(Host.Errors);
    }
}
