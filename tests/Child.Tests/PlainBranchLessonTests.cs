/*
 * Builds each lesson in a fresh scene through Host.Lesson, whose setup callback fills the lesson's
 * public fields and creates the named children and colliders it looks up. The tests then play the
 * steps a child would take, by tap or drag. After each step they check the two sounds read with
 * Host.Sound, animator states, active flags and positions, wait with Host.RunUntil under a time
 * limit, and take "ReGame True" in Host.Said as the lesson's end. Every test then calls ResetAll,
 * expects "ReGame False" and the start state back, and several also reset in the middle of a step
 * to check that the pending step never arrives. Host.NewScene comes first in every test, and each
 * checks Host.Errors near its end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Lessons on their plain branch (no "Plane"): the page built, driven to its end, replayed.</summary>
public class PlainBranchLessonTests
{
    /// <summary>
    /// Makes n children named prefix followed by 0 to n-1, so Objs(g, "ring", 4) gives ring0 to
    /// ring3; lookups such as Find("ring0") in the tests below rely on this naming.
    /// </summary>
    static GameObject[] Objs(GameObject parent, string prefix, int n) =>
        Enumerable.Range(0, n).Select(i => Host.Child(parent, prefix + i)).ToArray();

    /// <summary>
    /// Sets the world position, not the local one, to (x, y, 0), with y defaulting to 0; the Energy
    /// buttons use it to land at y -2.
    /// </summary>
    static T At<T>(GameObject parent, string path, float x, float y = 0) where T : Component
    {
        var c = Host.Add<T>(parent, path);
        c.transform.position = new Vector3(x, y, 0);
        return c;
    }

    /// <summary>The child's finger on g, moved to the world point to, held a frame there, lifted.</summary>
    static void Drag(GameObject g, Vector3 to)
    {
        // Both screen points come from Camera.main, so the press lands where the camera sees g and
        // the move where it sees to; the finger stays at the target for 0.1 s of Run before the
        // release.
        EngineHost.Press(Camera.main.WorldToScreenPoint(g.transform.position));
        EngineHost.Step();
        EngineHost.Move(Camera.main.WorldToScreenPoint(to));
        Host.Run(0.1f);
        EngineHost.Release();
        EngineHost.Step();
    }

    /// <summary>
    /// A wrong path makes Find return null and the GetComponent call throw, so a mistyped path
    /// fails the test rather than passing silently.
    /// </summary>
    static string State(GameObject g, string path) => g.transform.Find(path).GetComponent<Animator>().currentState;

    [Fact]
    public void Energy_FourWeatherButtonsThenTheBusReachesTheEndAndReplayBringsBackTheStorm()
    {
        Host.NewScene();
        // The light is made outside the lesson so the test can read its intensity later; it must
        // be 1 once the four buttons are done.
        var sun = new GameObject("Directional light").AddComponent<Light>();
        var e = Host.Lesson<Energy>(l =>
        {
            var g = l.gameObject;
            Host.Add<Animator>(g, "color mesh/ar04_che");
            l.clips = Host.Clips("e", 8, 0.5f);
            // Index 0 is left null; only lights[1] is checked, and it must be enabled after the
            // buttons.
            l.lights = new[] { null, Host.Add<Light>(g, "light1").gameObject };
            l.rings = Objs(g, "ring", 4);
            l.rubbish = Objs(g, "rubbish/r", 2);
            l.rubbishTarget = Host.Child(g, "bin");
            l.waterPrefab = new GameObject("water");
            l.manurePrefab = new GameObject("manure");
            l.Lighting = Host.Add<ParticleSystem>(g, "lightning");
            l.threeAnim = Objs(g, "icon", 3);
            l.gases = new[] { Host.Add<ParticleSystem>(g, "gas").gameObject };
            // x = i*2-3 gives thunder at -3, rain at -1, haze at 1 and rubbish at 3; the tap loop
            // further down goes through them in this order.
            l.buttons = new[] { "thunder", "rain", "haze", "rubbish" }.Select((n, i) => At<SphereCollider>(g, n + "Button", i * 2 - 3, -2)).ToArray();
        });
        var bus = e.transform.Find("color mesh/ar04_che");
        Host.Run(0.1f);
        // Sound(0) and Sound(1) are compared as a pair: 0.1 s in, e0 and e7 are expected, with fog
        // on, lightning playing and the bus near x -3.75.
        Assert.Equal(("e0", "e7"), (Host.Sound(0), Host.Sound(1)));
        Assert.True(RenderSettings.fog && e.Lighting.playing);
        Assert.Equal(-3.75f, bus.localPosition.x, 0.05f);
        Host.Run(0.5f);
        Assert.Equal("e1", Host.Sound(0));   // the rain filler while the child looks

        // All four buttons are tapped only after 16 s. Afterwards the checks cover each button's
        // result: the light on, fog off, sun at 1, rubbish under the bin, a water clone on the bus
        // and every ring off.
        Host.Run(16);
        foreach (var b in e.buttons) Host.Tap(b.gameObject);
        Assert.Equal("e5", Host.Sound(0));
        Assert.True(e.lights[1].GetComponent<Light>().enabled);
        Assert.False(RenderSettings.fog);
        Assert.Equal(1f, sun.intensity);
        Assert.All(e.rubbish, r => Assert.Equal(e.rubbishTarget.transform, r.transform.parent));
        Assert.NotNull(bus.Find("water(Clone)"));
        Assert.False(e.rings.Any(r => r.activeSelf));

        // The end must come within 60 s; by then the second sound is null and the bus animator is
        // idle.
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 60));
        Assert.Equal(("e6", null), (Host.Sound(0), Host.Sound(1)));
        Assert.Equal("idle", State(e.gameObject, "color mesh/ar04_che"));

        // ResetAll must undo every button: e7 loops again, fog and the bus position return, and
        // the water clone is gone.
        e.ResetAll();
        Host.Run(0.1f);
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal(("e0", "e7"), (Host.Sound(0), Host.Sound(1)));
        Assert.Equal(-3.75f, bus.localPosition.x, 0.05f);
        Assert.True(RenderSettings.fog);
        Assert.Null(bus.Find("water(Clone)"));
        // Objs(g, "rubbish/r", 2) created the pieces under a child named rubbish, so that parent
        // name shows they left the bin.
        Assert.All(e.rubbish, r => Assert.Equal("rubbish", r.transform.parent.name));
        Assert.Equal("move", State(e.gameObject, "color mesh/ar04_che"));
        Assert.Empty(Host.Errors.Where(l => !l.Contains("play 打雷下雨")));   // the filler is logged as an error
    }

    [Fact]
    public void SnailHouse_HeadThenSnailWalksOffToTheEndAndReplayPutsItBack_ASnailTapTooEarlyDoesNothing()
    {
        Host.NewScene();
        var snail = Host.Lesson<SnailHouse>(l =>
        {
            var g = l.gameObject;
            Host.Add<Animator>(g, "color mesh/ar02_talk_01");
            Host.Child(g, "color mesh/yun_01");
            // The lou child is tagged, and its x is checked at the end (30) and after the reset
            // (0).
            Host.Child(g, "color mesh/lou").tag = "lou";
            l.clips = Host.Clips("s", 4, 0.5f);
            l.rings = Objs(g, "ring", 2);
            l.star = Host.Child(g, "star");
            l.trees = Host.Child(g, "trees");
        }).gameObject;
        var walker = snail.transform.Find("color mesh/ar02_talk_01");
        // The shell sits under the walking animator, so it moves with the walker; the head sits
        // under the root's color mesh.
        var head = Host.Box(snail, "color mesh/juanjuanyang_head01", -2, 1);
        var shell = Host.Box(walker.gameObject, "ar02_woniu_01", 2, -1);
        var lou = snail.transform.Find("color mesh/lou");
        string Anim() => State(snail, "color mesh/ar02_talk_01");
        bool On(string path) => snail.transform.Find(path).gameObject.activeSelf;
        Host.Run(0.1f);
        Assert.Equal("s3", Host.Sound(1));
        Assert.Equal("talk", Anim());

        Host.Tap(shell);   // the snail before the sheep: nothing yet
        Assert.True(Host.Sound(0) == null && Anim() == "talk");
        // A second later the walker is still at x 0, which shows the early shell tap started
        // nothing.
        Host.Run(1);
        Assert.Equal(0f, walker.localPosition.x);

        // The head tap plays s0 and turns ring0 off; ring1 must appear within 2 s before the shell
        // can work.
        Host.Tap(head);
        Assert.Equal("s0", Host.Sound(0));
        Assert.False(On("ring0"));
        Assert.True(Host.RunUntil(() => On("ring1"), 2));

        // Now the shell starts the walk. Within 10 s the walker must be left of x -4, lou at x 30
        // and the animator idle.
        Host.Tap(shell);
        Assert.Equal("s1", Host.Sound(0));
        Assert.Equal("walk", Anim());
        Assert.True(On("star") && On("trees"));
        Assert.False(On("color mesh/yun_01"));   // the cloud is gone
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 10));
        Assert.Equal(("s2", null), (Host.Sound(0), Host.Sound(1)));
        Assert.True(walker.localPosition.x < -4);
        Assert.Equal(30f, lou.localPosition.x, 0.01f);
        Assert.Equal("idle", Anim());

        // The reset puts walker and lou back at x 0, sets the camera's clear flags to SolidColor
        // and shows ring0 again; the head tap replaying s0 shows the first step is live once more.
        snail.GetComponent<SnailHouse>().ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("s3", Host.Sound(1));
        Assert.Equal((0f, 0f), (walker.localPosition.x, lou.localPosition.x));
        Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
        Assert.True(On("ring0") && !On("star") && Anim() == "talk");
        Host.Tap(head);
        Assert.Equal("s0", Host.Sound(0));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Cup_SheepDeskPourThenThreeFruitDrinksEndTheLessonAndReplayClearsThem()
    {
        Host.NewScene();
        var cup = Host.Lesson<Cup>(l =>
        {
            var g = l.gameObject;
            Host.Add<Renderer>(g, "mesh/ar01_cup");
            Host.Add<Animator>(g, "color mesh/juanjuanyang_01");
            Host.Add<Animator>(g, "color mesh/ar01_beizi");
            Host.Child(g, "color mesh/ar01_beizi/gas");
            Host.Add<ParticleSystem>(g, "color mesh/ar01_beizi/water");
            // The three fruit meshes under mesh are what the drink loop below searches, one at a
            // time.
            foreach (var f in new[] { "grape", "cantaloup", "orange" }) Host.Child(g, "mesh/" + f);
            l.clips = Host.Clips("c", 7, 0.5f);
            l.cloud = Host.Child(g, "cloud");
            l.normalCups = Objs(g, "normalCup", 2);
            l.rings = Objs(g, "ring", 4);
        });
        var g = cup.gameObject;
        var sheep = Host.Box(g, "juanjuanyang", -3, 1);
        var desk = Host.Box(g, "ar01_zhuozi", 0, -2);
        var beizi = Host.Box(g, "color mesh/ar01_beizi", 2, 0);
        // The cup box carries the Renderer added in setup, so its color can be read; it starts at
        // local y 2, the value checked after the reset.
        var loveCup = Host.Box(g, "mesh/ar01_cup", -1.5f, 2);
        // The rings light in the order 0, 1, 3, 2: the sheep brings ring1, the desk ring3, the
        // beizi ring2.
        bool Ring(int i) => cup.rings[i].activeSelf;
        string Sheep() => State(g, "color mesh/juanjuanyang_01");
        Host.Run(0.1f);
        Assert.Equal("c6", Host.Sound(1));
        Assert.True(Ring(0) && cup.transform.Find("color mesh/ar01_beizi/gas").gameObject.activeSelf);

        Host.Tap(sheep);
        Assert.Equal("c0", Host.Sound(0));
        Assert.Equal("drink1", Sheep());
        Assert.True(Host.RunUntil(() => Ring(1), 2));
        Assert.Equal("idle", Sheep());

        Host.Tap(desk);
        Assert.Equal("c1", Host.Sound(0));
        // After the desk tap ring3 must come within 3 s, with the cup lowered to local y 0.368.
        Assert.True(Host.RunUntil(() => Ring(3), 3));
        Assert.Equal(0.368f, loveCup.transform.localPosition.y, 0.001f);

        Host.Tap(beizi);
        Assert.True(Host.RunUntil(() => Ring(2), 3));
        Assert.Equal("daoshui", State(g, "color mesh/ar01_beizi"));
        Assert.True(beizi.transform.Find("water").GetComponent<ParticleSystem>().playing);

        // The first cup tap plays c2 and drink2 and turns ring2 off until it comes back within 2
        // s.
        Host.Tap(loveCup);
        Assert.Equal(("c2", "drink2"), (Host.Sound(0), Sheep()));
        Assert.False(Ring(2));
        Assert.True(Host.RunUntil(() => Ring(2), 2));
        // Each of the three further taps records the cup's color and checks that exactly one fruit
        // is shown; three distinct colors prove each tap gave a different drink. After the third
        // tap the cloud is shown and the lesson has ended.
        var tints = new Color[3];
        for (int i = 0; i < 3; i++)
        {
            Host.Tap(loveCup);
            tints[i] = loveCup.GetComponent<Renderer>().material.color;
            Assert.Single(new[] { "grape", "cantaloup", "orange" }, f => cup.transform.Find("mesh/" + f).gameObject.activeSelf);
        }
        Assert.Equal(3, tints.Distinct().Count());
        Assert.True(cup.cloud.activeSelf);
        Assert.Equal("ReGame True", Host.Said.Last());
        Assert.Equal(("c5", null), (Host.Sound(0), Host.Sound(1)));

        // The reset brings the cup back to local y 2 and white, hides the cloud and ring2, and a
        // sheep tap plays c0 again.
        cup.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c6", Host.Sound(1));
        Assert.True(Ring(0) && !Ring(2) && !cup.cloud.activeSelf);
        Assert.Equal(2f, loveCup.transform.localPosition.y);
        Assert.Equal(Color.white, loveCup.GetComponent<Renderer>().material.color);
        Host.Tap(sheep);
        Assert.Equal("c0", Host.Sound(0));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TakePhoto_RabbitTalksThenTheCameraFlashesToTheEndAndReplayLaughsAgain()
    {
        Host.NewScene();
        var tp = Host.Lesson<TakePhoto>(l =>
        {
            var g = l.gameObject;
            l.clips = Host.Clips("t", 5, 0.5f);
            l.rings = Objs(g, "ring", 2);
            // anims[0] is the rabbit, whose state is checked after the tap; both must start in
            // laugh.
            l.anims = new[] { Host.Add<Animator>(g, "rabbit"), Host.Add<Animator>(g, "bear") };
            l.photo = Host.Child(g, "photo");
            Host.Add<Light>(g, "photo/flash");
        });
        var g = tp.gameObject;
        var rabbit = Host.Box(g, "tumeimei_01", -2);
        var camera = Host.Box(g, "ar16_zhaoxiangji", 2);
        // Only one Light is added in this setup, the one under photo, so GetComponentInChildren
        // finds the flash.
        var flash = g.GetComponentInChildren<Light>();
        Host.Run(0.1f);
        Assert.Equal(("t2", "t4"), (Host.Sound(0), Host.Sound(1)));   // the prompt loops while the child looks
        Assert.True(tp.anims.All(a => a.currentState == "laugh") && tp.rings[0].activeSelf);

        // The rabbit tap plays t0 and talk; the model's local y reaches 0.39 after 2 s and is back
        // at zero by the time ring1 appears, within 7 s.
        Host.Tap(rabbit);
        Assert.Equal(("t0", "talk"), (Host.Sound(0), tp.anims[0].currentState));
        Host.Run(2);
        Assert.Equal(0.39f, g.transform.localPosition.y, 0.001f);   // the model comes forward
        Assert.True(Host.RunUntil(() => tp.rings[1].activeSelf, 7));
        Assert.Equal(Vector3.zero, g.transform.localPosition);

        // The camera tap plays t1 and shows the photo; the flash is at 0 after 0.8 s and the end
        // must follow within 1 s more.
        Host.Tap(camera);
        Assert.Equal("t1", Host.Sound(0));
        Assert.True(tp.photo.activeSelf);
        Host.Run(0.8f);
        Assert.Equal(0f, flash.intensity);
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 1));
        Assert.Equal(("t3", null), (Host.Sound(0), Host.Sound(1)));

        // The reset sets the flash back to 2 and the loop back to t4, and 0.6 s later the first
        // sound is t2 again.
        tp.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("t4", Host.Sound(1));
        Assert.True(tp.rings[0].activeSelf && !tp.photo.activeSelf);
        Assert.Equal(2f, flash.intensity);
        Host.Run(0.6f);
        Assert.Equal("t2", Host.Sound(0));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NotBadFood_DeskFishThenTheFreshLightDraggedOverTheFoodEndsItAndReplayBringsBackTheOldFood()
    {
        Host.NewScene();
        var nb = Host.Lesson<NotBadFood>(l =>
        {
            var g = l.gameObject;
            // The lamp carries a ControllerCup, whose canDrag is checked after the successful
            // drag, and a light child whose intensity is checked.
            Host.Add<ControllerCup>(g, "mesh/freshLight");
            Host.Add<Light>(g, "mesh/freshLight/light");
            Host.Add<Animator>(g, "mesh/ar02_juanjuanyang_02");
            l.clips = Host.Clips("n", 5, 0.5f);
            l.rings = Objs(g, "ring", 3);
            l.colorFoods = Objs(g, "oldFood", 2);
            l.newfoods = Objs(g, "newFood", 2);
            l.xijunAnim = new[] { Host.Add<Animator>(g, "germ") };
        });
        var g = nb.gameObject;
        var desk = Host.Box(g, "desk", -3, 1);
        var fish = Host.Box(g, "fish", 3, 1);
        var lamp = Host.Box(g, "mesh/freshLight", -1, -2);
        var germ = nb.xijunAnim[0].transform;
        // At the start the lamp is hidden and the germ has zero scale.
        Host.Run(0.1f);
        Assert.Equal("n4", Host.Sound(1));
        Assert.True(nb.rings[0].activeSelf && !lamp.activeSelf);
        Assert.Equal(Vector3.zero, germ.localScale);

        Host.Tap(desk);
        Assert.Equal(("n0", "naotou"), (Host.Sound(0), State(g, "mesh/ar02_juanjuanyang_02")));
        Assert.True(Host.RunUntil(() => nb.rings[1].activeSelf, 2));
        // Half a second after ring1 the germ's x scale has reached 0.5.
        Host.Run(0.5f);
        Assert.Equal(0.5f, germ.localScale.x, 0.001f);

        // The lamp only appears after the fish tap, and ring2 must follow within 2 s.
        Host.Tap(fish);
        Assert.Equal("n1", Host.Sound(0));
        Assert.True(lamp.activeSelf);
        Assert.True(Host.RunUntil(() => nb.rings[2].activeSelf, 2));

        // Tapping the lamp sets its light to 8 before any drag. The lamp starts at (-1, -2): the
        // first drag moves it one unit to (0, -2) and it returns to x -1, while the second, to
        // (1.5, 0), swaps the foods.
        Host.Tap(lamp);
        Assert.Equal(8f, lamp.GetComponentInChildren<Light>().intensity);
        Drag(lamp, new Vector3(0, -2, 0));   // not far enough: the light goes back
        Assert.Equal(-1f, lamp.transform.localPosition.x, 0.001f);
        Assert.True(nb.newfoods.All(f => !f.activeSelf));
        Drag(lamp, new Vector3(1.5f, 0, 0));
        Assert.Equal("n2", Host.Sound(0));
        Assert.True(nb.newfoods.All(f => f.activeSelf) && nb.colorFoods.All(f => !f.activeSelf));
        Assert.False(lamp.GetComponent<ControllerCup>().canDrag);
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 2));
        Assert.Equal(("n3", null), (Host.Sound(0), Host.Sound(1)));
        Host.Run(0.6f);
        Assert.Equal(0f, germ.localScale.x, 0.001f);   // the germs are gone

        // The reset hides the lamp again at x -1 with its light at 1 and brings back the old food.
        nb.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("n4", Host.Sound(1));
        Assert.True(nb.rings[0].activeSelf && !lamp.activeSelf);
        Assert.Equal(-1f, lamp.transform.localPosition.x);
        Assert.Equal(1f, lamp.transform.Find("light").GetComponent<Light>().intensity);
        Assert.True(nb.colorFoods.All(f => f.activeSelf) && nb.newfoods.All(f => !f.activeSelf));
        Host.Tap(desk);
        Assert.Equal("n0", Host.Sound(0));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AR_5_TwoStoryVideosThenTheTwoRightPicturesTransformTheCatAndReplayStartsTheStoryAgain()
    {
        Host.NewScene();
        // Jsoncontent is static, so it is set back to null at the end of the test; it holds two
        // entries for AR_5.mp4, arin with start 3 and arout with start 9.
        GetMovieData.Jsoncontent = "{\"AR_5.mp4\":[{\"name\":\"arin\",\"start\":3,\"duration\":1000},{\"name\":\"arout\",\"start\":9,\"duration\":1000}]}";
        var ar = Host.Lesson<AR_5>(l =>
        {
            var g = l.gameObject;
            Host.Add<Animation>(g, "robot_01");
            Host.Add<Animation>(g, "robot_02");
            l.clips = Host.Clips("a", 12, 0.5f);
            l.ImageTarget = new GameObject("AR_5_Target");
            l.CommonPlane = Host.Add<EasyAR.VideoPlayerBaseBehaviour>(g, "video").gameObject;
            l.QiaoSiPlane = Host.Child(g, "qiaosi");
            l.ResultPlane1 = At<Transform>(g, "result1", 2, 2).gameObject;
            l.ResultPlane2 = At<Transform>(g, "result2", 4, 2).gameObject;
            l.Story1 = Host.Box(g, "story1", -4, 2);
            l.Story2 = Host.Box(g, "story2", -2, 2);
            // x = i*2-6 places Sel1 to Sel4 at -4, -2, 0 and 2, all at y -2. The odd ones get an
            // inactive Check child and the even ones an inactive cross, so Sel1 and Sel3 are the
            // right pictures given to RightSel1 and RightSel2.
            for (int i = 1; i <= 4; i++) Host.Child(Host.Box(g, "Sel" + i, i * 2 - 6, -2), i % 2 == 1 ? "Check" : "cross").SetActive(false);
            l.RightSel1 = Host.Child(g, "Sel1");
            l.RightSel2 = Host.Child(g, "Sel3");
            l.Wrong1 = Host.Child(g, "bin1/w");
            l.Wrong2 = Host.Child(g, "bin2/w");
            l.RecycleBin = At<Transform>(g, "recycle", 4, -3).gameObject;
            var fx = Objs(g, "effect", 4);
            (l.Effect1, l.Effect2, l.Effect3, l.Effect4) = (fx[0], fx[1], fx[2], fx[3]);
            l.StoryClick1 = Host.Child(g, "click1");
            l.StoryClick2 = Host.Child(g, "click2");
        });
        var g = ar.gameObject;
        var video = ar.CommonPlane.GetComponent<EasyAR.VideoPlayerBaseBehaviour>();
        // Cat_Obj is not set in the setup callback; it is read from the lesson once it is built.
        var cat = ar.Cat_Obj.GetComponent<Animation>();
        Host.Run(0.1f);
        Assert.Equal(("a0", "a10"), (Host.Sound(0), Host.Sound(1)));
        Assert.True(cat.IsPlaying("talk_01"));
        Assert.True(Host.RunUntil(() => ar.StoryClick1.activeSelf && ar.StoryClick2.activeSelf, 1));

        // Each story tap plays the video, shows CommonPlane and hides the story, with no second
        // sound while it plays. The video must stop within 1.1 s, after which a10 loops again and
        // the plane is hidden.
        foreach (var story in new[] { ar.Story1, ar.Story2 })
        {
            Host.Tap(story);
            Assert.True(video.playing && ar.CommonPlane.activeSelf && !story.activeSelf);
            Assert.Null(Host.Sound(1));
            Assert.True(Host.RunUntil(() => !video.playing, 1.1f));
            Assert.Equal("a10", Host.Sound(1));
            Assert.False(ar.CommonPlane.activeSelf);
        }
        Assert.True(ar.QiaoSiPlane.activeSelf);
        Assert.Equal("a1", Host.Sound(0));

        // sel[0] to sel[3] are Sel1 to Sel4, so sel[1] is the wrong Sel2 starting at (-2, -2, 0),
        // and sel[0] and sel[2] are the right ones.
        var sel = Enumerable.Range(1, 4).Select(i => g.transform.Find("Sel" + i)).ToArray();
        Host.Tap(sel[1].gameObject);   // a wrong picture flies to the frame and back
        Assert.Equal("a4", Host.Sound(0));
        Host.Run(1.1f);
        Assert.Equal(new Vector3(-2, -2, 0), sel[1].localPosition);
        Assert.True(sel[1].Find("cross").gameObject.activeSelf);
        // The right pictures end on the ResultPlane1 and ResultPlane2 positions with their Check
        // shown. Then a8 must come within 2 s and a9 within 11 s, by which time Cat_Obj2 replaces
        // Cat_Obj and plays bianshen_01.
        Host.Tap(sel[0].gameObject);
        Host.Run(0.6f);
        Host.Tap(sel[2].gameObject);
        Host.Run(0.6f);
        Assert.Equal((ar.ResultPlane1.transform.localPosition, ar.ResultPlane2.transform.localPosition), (sel[0].localPosition, sel[2].localPosition));
        Assert.True(sel[0].Find("Check").gameObject.activeSelf && sel[2].Find("Check").gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "a8", 2));
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "a9", 11));
        Assert.Equal(Vector3.zero, ar.Wrong1.transform.parent.localScale);   // the wrong ones are in the bin
        Assert.True(ar.Cat_Obj2.activeSelf && !ar.Cat_Obj.activeSelf);
        Assert.True(ar.Cat_Obj2.GetComponent<Animation>().IsPlaying("bianshen_01"));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 1));
        Assert.Equal("a11", Host.Sound(0));

        // The reset brings back Cat_Obj, both stories, Sel1 at (-4, -2, 0) and the bin's scale of
        // one; once StoryClick1 is shown again the cat plays idel_01.
        ar.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("a0", Host.Sound(0));
        Assert.True(ar.Cat_Obj.activeSelf && !ar.Cat_Obj2.activeSelf && !ar.QiaoSiPlane.activeSelf);
        Assert.True(ar.Story1.activeSelf && ar.Story2.activeSelf);
        Assert.Equal(new Vector3(-4, -2, 0), sel[0].localPosition);
        Assert.Equal(Vector3.one, ar.Wrong1.transform.parent.localScale);
        Assert.True(Host.RunUntil(() => ar.StoryClick1.activeSelf, 1));
        Assert.True(cat.IsPlaying("idel_01"));
        // The replay repeats both videos and the two right picks, then resets as soon as a8 plays.
        foreach (var story in new[] { ar.Story1, ar.Story2 }) { Host.Tap(story); Host.Run(1.1f); }
        Host.Tap(sel[0].gameObject);
        Host.Run(0.6f);
        Host.Tap(sel[2].gameObject);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "a8", 3));
        ar.ResetAll();   // in the cat's change: it does not come after the replay
        Host.Run(11);
        Assert.True(ar.Cat_Obj.activeSelf && !ar.Cat_Obj2.activeSelf);
        Assert.Equal(1, Host.Said.Count(s => s == "ReGame True"));
        Assert.Empty(Host.Errors);
        GetMovieData.Jsoncontent = null;
    }

    [Fact]
    public void PhysicalMachine_TreeWindButtonAndBinWhileTheSweeperDrivesToTheEndAndReplayStartsItAgain()
    {
        Host.NewScene();
        EngineHost.SetLayer("clean", 1);   // the sweeper's second layer cleans when ToClean is set, for 9 s
        EngineHost.SetBoolTransition("ToClean", "clean");
        EngineHost.SetClipLength("clean", 9);
        EngineHost.SetTransition("clean", "empty");
        var pm = Host.Lesson<PhysicalMachine>(l =>
        {
            var g = l.gameObject;
            g.AddComponent<WindZone>();
            // The sweeper starts at x -6. It must be past 6 at the end and back at -6 after the
            // reset.
            Host.Add<Animator>(g, "color mesh/AR08_che_00").transform.localPosition = new Vector3(-6, 0, 0);
            l.clips = Host.Clips("p", 6, 0.5f);
            l.rings = Objs(g, "ring", 3);
            l.leaves = Objs(g, "leaves/leaf", 2);
            l.leafPrefab = new GameObject("fallingLeaf");
            l.targetPos = Host.Child(g, "bin/inside").transform;
            l.manures = Objs(g, "manure", 2);
        });
        var g = pm.gameObject;
        var sweeper = g.transform.Find("color mesh/AR08_che_00").GetComponent<Animator>();
        var wind = g.GetComponent<WindZone>();
        var tree = Host.Box(g, "ar08_shu", -3, 1);
        var button = Host.Box(g, "rubbishButton", 0, -2);
        var bin = Host.Box(g, "container", 3, 1);
        // Only direct children of the root named fallingLeaf(Clone) are counted, the name an
        // instance of the fallingLeaf prefab gets; the count is 1 at the start and 4 after the
        // tree tap.
        int Leaves() => Enumerable.Range(0, g.transform.childCount).Count(i => g.transform.GetChild(i).name == "fallingLeaf(Clone)");
        Host.Run(0.1f);
        Assert.Equal(("p0", "p5"), (Host.Sound(0), Host.Sound(1)));
        Assert.True(pm.rings[0].activeSelf);
        Assert.Equal((1, "move"), (Leaves(), sweeper.currentState));
        Host.Run(0.5f);
        Assert.Equal("p0", Host.Sound(0));   // the prompt comes round again

        // The tree tap plays p1, sets windMain to 0.5 and turns ring0 off; ring1 must come within
        // 6.1 s.
        Host.Tap(tree);
        Assert.Equal(("p1", 0.5f, 4), (Host.Sound(0), wind.windMain, Leaves()));
        Assert.False(pm.rings[0].activeSelf);
        Assert.True(Host.RunUntil(() => pm.rings[1].activeSelf, 6.1f));
        Host.Tap(button);
        Assert.Equal("p2", Host.Sound(0));
        // Layer 1 is in clean while the base layer stays in move.
        Assert.True(sweeper.GetCurrentAnimatorStateInfo(1).IsName("clean"));
        Assert.Equal("move", sweeper.currentState);
        // The leaves must be moved under targetPos within 2.1 s and settle at its origin 1.5 s
        // later, before ring2 comes within 4.6 s.
        Assert.True(Host.RunUntil(() => pm.leaves.All(l => l.transform.parent == pm.targetPos), 2.1f));
        Host.Run(1.5f);
        Assert.True(pm.leaves.All(l => l.transform.localPosition.magnitude < 0.01f));
        Assert.False(pm.rings[2].activeSelf);
        Assert.True(Host.RunUntil(() => pm.rings[2].activeSelf, 4.6f));
        // The bin tap plays p3, shows the manure, and Host.Ended is already true with the sweeper
        // past x 6.
        Host.Tap(bin);
        Assert.Equal("p3", Host.Sound(0));
        Assert.True(pm.manures.All(m => m.activeSelf));
        Assert.True(Host.Ended());
        Assert.Equal(("p4", null), (Host.Sound(0), Host.Sound(1)));
        Assert.True(sweeper.transform.localPosition.x > 6);
        Host.Run(1);
        Assert.Null(Host.Sound(0));   // no more prompts after the end

        // The reset sets windMain back to 0, the sweeper back to x -6 and ToClean back to false.
        pm.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal(("p0", "p5"), (Host.Sound(0), Host.Sound(1)));
        Assert.True(pm.rings[0].activeSelf && pm.manures.All(m => !m.activeSelf));
        Assert.Equal((0f, -6f), (wind.windMain, sweeper.transform.localPosition.x));
        Assert.False(sweeper.bools["ToClean"]);
        Host.Tap(tree);
        Assert.Equal("p1", Host.Sound(0));
        pm.ResetAll();   // before the tree's ring: the first step stays
        Host.Run(6.1f);
        Assert.False(pm.rings[1].activeSelf);
        Host.Tap(tree);
        Assert.Equal("p1", Host.Sound(0));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Secret_ShapiThenTheHatDraggedIntoPlaceHatAndBallEndItAndReplayKeepsItsFiller()
    {
        Host.NewScene();
        var sc = Host.Lesson<Secret>(l =>
        {
            var g = l.gameObject;
            Host.Add<Animator>(g, "mesh/ar06_baby");
            Host.Add<Animator>(g, "mesh/ar6_shapi");
            Host.Child(g, "mesh/hats").transform.localRotation = Quaternion.Euler(-90, 0, 0);   // the page lies flat: local z is up the screen
            // The hat gets a ControllerCup so it can be dragged; hat[0] is the lid and hat[1] the
            // hat box.
            Host.Box(g, "mesh/hats/hat", 1, -1).AddComponent<ControllerCup>();
            l.hat = new[] { Host.Child(g, "mesh/hats/lid").transform, g.transform.Find("mesh/hats/hat") };
            l.clips = Host.Clips("x", 7, 0.5f);
            l.rings = Objs(g, "ring", 3);
            l.targetPos = At<Transform>(g, "target", 3, 2).gameObject;
            l.Arrow = Host.Child(g, "arrow");
            Host.Box(g, "color mesh/ar06_qiu", 3, -1);
        });
        var g = sc.gameObject;
        var shapi = Host.Box(g, "shaxiaopi_01", -3, 1);
        var ball = g.transform.Find("color mesh/ar06_qiu");
        var hat = sc.hat[1];
        Host.Run(0.1f);
        Assert.Equal(("x0", "x6"), (Host.Sound(0), Host.Sound(1)));
        Assert.Equal(("fachou", "ku"), (State(g, "mesh/ar6_shapi"), State(g, "mesh/ar06_baby")));
        Assert.True(Host.RunUntil(() => sc.rings[0].activeSelf, 8));
        Assert.Equal("x4", Host.Sound(0));   // the filler while the child looks

        // After the shapi tap plays x1, the hat has risen to local y 0.36 within a second, and
        // then it is dragged 1.2 up in world space from where it stands.
        Host.Tap(shapi);
        Assert.Equal("x1", Host.Sound(0));
        Host.Run(1);
        Assert.Equal(0.36f, hat.localPosition.y, 0.001f);
        Drag(hat.gameObject, hat.position + new Vector3(0, 1.2f, 0));
        Assert.True(Host.RunUntil(() => !sc.Arrow.activeSelf, 5));   // the hat is in place
        Assert.True(sc.rings[1].activeSelf);
        // Once the arrow is hidden, ring1 is shown and the hat has snapped to local (-0.171,
        // -0.027, 0).
        Assert.Equal(new Vector3(-0.171f, -0.027f, 0), hat.localPosition);

        // The hat tap plays x2; the ball tap then plays x3 and sets OK and play, and within 1 s
        // the lesson ends.
        Host.Tap(hat.gameObject);
        Assert.Equal("x2", Host.Sound(0));
        Assert.True(Host.RunUntil(() => sc.rings[2].activeSelf, 5.1f));
        Host.Tap(ball.gameObject);
        Assert.Equal("x3", Host.Sound(0));
        Assert.Equal(("OK", "play"), (State(g, "mesh/ar6_shapi"), State(g, "mesh/ar06_baby")));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 1));
        Assert.Equal(("x5", null), (Host.Sound(0), Host.Sound(1)));
        Host.Run(0.5f);
        // Half a second after the end the ball sits at (3, 2, 0), where the target object was
        // placed.
        Assert.Equal(new Vector3(3, 2, 0), ball.position);

        // The reset puts the ball back at (3, -1, 0) and the hat at its start (1, 0, -1), shows
        // the arrow and hides every ring; ring0 returns within 8 s with x4.
        sc.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal(("x0", "x6"), (Host.Sound(0), Host.Sound(1)));
        Assert.True(sc.Arrow.activeSelf && !sc.rings.Any(r => r.activeSelf));
        Assert.Equal(new Vector3(3, -1, 0), ball.position);
        Assert.Equal(new Vector3(1, 0, -1), hat.localPosition);
        Assert.True(Host.RunUntil(() => sc.rings[0].activeSelf, 8));
        Assert.Equal("x4", Host.Sound(0));
        Host.Tap(shapi);
        Host.Run(0.5f);
        sc.ResetAll();   // while the hat rises: it stays down and its step does not come
        Host.Run(5.1f);
        Assert.Equal(new Vector3(1, 0, -1), hat.localPosition);
        Assert.False(sc.rings[1].activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SafeToCrossTheRode_LightWhenTheCarsHavePassedThenTheWalkersCrossToTheEndAndReplayStartsTheCarsAgain()
    {
        Host.NewScene();
        var sr = Host.Lesson<SafeToCrossTheRode>(l =>
        {
            var g = l.gameObject;
            l.clips = Host.Clips("r", 4, 0.5f);
            // Rings 0 to 3 are ring children of box0 to box3's lightBox, at x -3, -1, 1 and 3 and
            // y 2; ring4 sits under the floor box at (0, -2).
            l.rings = Enumerable.Range(0, 4).Select(i => Host.Child(Host.Box(g, "box" + i + "/lightBox", i * 2 - 3, 2), "ring"))
                .Append(Host.Child(Host.Box(g, "floor", 0, -2), "ring")).ToArray();
            // Of the 16 lights only lights[1] and lights[2] are checked: 1 is on before the box
            // tap and 2 after it.
            l.lights = Objs(g, "light", 16);
            l.cars = Objs(g, "car", 3);
            // car0 starts at x 13 and walker0 at z -2, both checked again after the reset; the
            // walker ends at z 2.81.
            l.cars[0].transform.localPosition = new Vector3(13, 0, 0);
            l.anims = Enumerable.Range(0, 4).Select(i => Host.Add<Animator>(g, "walker" + i)).ToArray();
            l.anims[0].transform.localPosition = new Vector3(0, 0, -2);
            foreach (var c in l.cars) c.AddComponent<Animator>();
            l.Fences = Objs(g, "fence", 2);
            l.Roads = Objs(g, "road", 2);
        });
        var g = sr.gameObject;
        var box = sr.rings[0].transform.parent.gameObject;
        var car = sr.cars[0].transform;
        var walker = sr.anims[0];
        Host.Run(0.1f);
        Assert.Equal(("r1", "r3"), (Host.Sound(0), Host.Sound(1)));   // cars drive by
        Assert.Equal("move", car.GetComponent<Animator>().currentState);
        Assert.False(sr.rings[0].activeSelf);
        Assert.True(Host.RunUntil(() => sr.rings[0].activeSelf, 1));   // the cars have passed: the lights can be used
        Assert.True(sr.lights[1].activeSelf && !sr.lights[2].activeSelf);

        // Tapping box0's lightBox switches the lights and moves the active ring from ring0 to the
        // floor's ring4.
        Host.Tap(box);
        Assert.True(sr.lights[2].activeSelf && !sr.lights[1].activeSelf);
        Assert.True(sr.rings[4].activeSelf && !sr.rings[0].activeSelf);
        Host.Run(3);
        Assert.Equal("idle", car.GetComponent<Animator>().currentState);   // the cars wait at the light
        Assert.True(sr.cars[2].transform.localPosition.z > 2);
        // After 3 s car2 must be past z 2 and fence0 raised to y 0.3.
        Assert.Equal(0.3f, sr.Fences[0].transform.localPosition.y, 0.001f);

        // Tapping the floor plays r0 and starts the walk; the walker must stop within 1 s and walk
        // again within 14 s.
        Host.Tap(sr.rings[4].transform.parent.gameObject);
        Assert.Equal(("r0", "walk"), (Host.Sound(0), walker.currentState));
        Assert.True(Host.RunUntil(() => walker.currentState == "idle", 1));
        Assert.True(Host.RunUntil(() => walker.currentState == "walk", 14));
        Assert.True(sr.Roads[0].transform.position.z > 3);   // the road moved while they waited
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 3));
        Assert.Equal(("r2", null), (Host.Sound(0), Host.Sound(1)));
        // The end leaves the walker idle at local z 2.81.
        Assert.Equal((2.81f, "idle"), (walker.transform.localPosition.z, walker.currentState));

        // The reset brings car0 back to x 13, the walker to z -2 and the road to z 0, turns ring4
        // off, and ring0 must return within 1 s with r1.
        sr.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("r3", Host.Sound(1));
        Assert.Equal((13f, -2f, 0f), (car.localPosition.x, walker.transform.localPosition.z, sr.Roads[0].transform.position.z));
        Assert.True(sr.lights[1].activeSelf && !sr.lights[2].activeSelf && !sr.rings[4].activeSelf);
        Assert.True(Host.RunUntil(() => sr.rings[0].activeSelf, 1));
        Assert.Equal("r1", Host.Sound(0));
        // The box and floor are tapped back to back with no wait, and the walker still has to stop
        // within 1 s.
        Host.Tap(box);
        Host.Tap(sr.rings[4].transform.parent.gameObject);
        Assert.True(Host.RunUntil(() => walker.currentState == "idle", 1));
        sr.ResetAll();   // while the road moves: it stays put
        Host.Run(1);
        Assert.Equal(0f, sr.Roads[0].transform.position.z);
        Assert.Empty(Host.Errors);
    }
}
