/*
 * Tests drive seven AR lessons through a simulated engine: RecycleAR, RoadAR, DumpAR1, DumpAR,
 * WindAR, TeethAR and EatSnacksAR. Each test opens a fresh scene, builds the lesson's children and
 * clips inside the Host.Lesson callback, advances simulated time with Host.Run or RunUntil, and
 * taps or drags objects. It then asserts on the clip the lesson plays (Host.Own, Host.Sound), the
 * messages in Host.Said and which objects are active. Every lesson except DumpAR is then replayed
 * with ResetAll, often mid-action, to show that no delayed step from the old round leaks into the
 * new one. Every test ends with Host.Errors empty. Static fields of the lessons are cleared first
 * where a test sets them, since statics outlive a single test.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SortingAndCareLessonTests
{

    [Fact]
    public void RecycleAR_HintsAfterTheIntroThenSevenJunkTapsBecomeProductsThenReplay()
    {
        Host.NewScene();
        // The seven junk names, in the order they are assigned to the lesson fields below.
        string[] junk = { "vase_07_02", "badminton_07_01", "candelabrum_07_01", "vase_07_01", "house_07_01", "carriage_07_01", "robot_07_01" };
        GameObject[] j = null, grey = null, made = null;
        var r = Host.Lesson<RecycleAR>(l =>
        {
            var g = l.gameObject;
            // Each junk box gets a "zhishi_01" child that the test reads as its hint, and sits at
            // x = i*2 - 6, so the seven run from -6 to 6 in steps of 2.
            j = junk.Select((n, i) => { var b = Host.Box(g, n, i * 2 - 6); Host.Child(b, "zhishi_01"); return b; }).ToArray();
            grey = Enumerable.Range(1, 7).Select(i => Host.Child(g, "grey" + i)).ToArray();
            // Eight products for seven junk pieces: the first tap makes made[7] appear, and all
            // eight are active after the seventh tap.
            made = Enumerable.Range(0, 8).Select(i => Host.Child(g, "made" + i)).ToArray();
            (l.vase_07_02, l.badminton_07_01, l.candelabrum_07_01, l.vase_07_01, l.house_07_01, l.carriage_07_01, l.robot_07_01) = (j[0], j[1], j[2], j[3], j[4], j[5], j[6]);
            (l.bulkGrey1, l.bulkGrey2, l.bulkGrey3, l.bulkGrey4, l.bulkGrey5, l.bulkGrey6, l.bulkGrey7) = (grey[0], grey[1], grey[2], grey[3], grey[4], grey[5], grey[6]);
            (l.pumpkin_07_01, l.bottle_07_02, l.bottle_07_01, l.box_07_01, l.toy_07_01, l.bottle_07_03, l.box_07_02, l.bulb_07_01) = (made[0], made[1], made[2], made[3], made[4], made[5], made[6], made[7]);
            (l.recycleClip1, l.recycleClip2, l.boomClip, l.againPlay) = (Host.Clip("intro", 2), Host.Clip("after"), Host.Clip("boom", 0.5f), Host.Clip("again"));
        });
        // A short step lets the lesson start and begin its intro before anything is checked.
        Host.Run(0.1f);
        Assert.Equal("intro", Host.Own(r));
        // During the intro no product is visible and the first junk's hint is still hidden.
        Assert.False(made.Any(m => m.activeSelf) || j[0].transform.Find("zhishi_01").gameObject.activeSelf);

        // A tap while the intro still plays changes nothing.
        Host.Tap(j[0]);
        // The tapped junk stays visible, so the tap was ignored rather than queued.
        Assert.True(j[0].activeSelf);
        Assert.Equal("intro", Host.Own(r));

        // When the intro ends, the hints show and the second clip plays (PlaySound, mended).
        Assert.True(Host.RunUntil(() => Host.Own(r) != "intro", 3));
        Assert.Equal("after", Host.Own(r));
        // After the intro every junk piece, not only the first, shows its hint.
        Assert.True(j.All(b => b.transform.Find("zhishi_01").gameObject.activeSelf));

        Host.Tap(j[0]);
        Assert.Equal("boom", Host.Own(r));
        Assert.True(grey[0].activeSelf);
        Assert.False(j[0].activeSelf || made[7].activeSelf);
        // One second later the product made[7] replaces grey[0].
        Host.Run(1);
        Assert.True(made[7].activeSelf);
        Assert.False(grey[0].activeSelf);
        // The other six taps come 0.3 s apart, so several one-second conversions overlap. The
        // final extra second lets the last product appear before the end is checked.
        foreach (var b in j.Skip(1)) { Host.Tap(b); Host.Run(0.3f); }
        Host.Run(1);
        Assert.True(made.All(m => m.activeSelf));
        // Host.Ended reports that the lesson signalled the end of the round, after which the
        // "again" clip plays.
        Assert.True(Host.Ended());
        Assert.Equal("again", Host.Own(r));

        // ResetAll reports "ReGame False", restarts the intro, shows every junk piece again with
        // hints hidden, and hides every product.
        r.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("intro", Host.Own(r));
        Assert.True(j.All(b => b.activeSelf && !b.transform.Find("zhishi_01").gameObject.activeSelf));
        Assert.False(made.Any(m => m.activeSelf));
        Assert.True(Host.RunUntil(() => Host.Own(r) == "after", 3));

        // A reset just after the seventh tap: no product appears and the round's end does not come after it.
        foreach (var b in j) Host.Tap(b);
        r.ResetAll();
        // Five seconds is well past the one-second product delay, so a pending conversion from
        // before the reset would have shown by now.
        Host.Run(5);
        Assert.False(made.Any(m => m.activeSelf));
        // The last message is still the reset, so no end of round was reported after it.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Empty(Host.Errors);
    }

    // A car: trigger collider and mover; with no parent, the prefab Resources "AR/" + name.
    static GameObject Car<T>(GameObject parent, string name, float x, float y) where T : Component
    {
        // A car with a parent is placed in the lesson; a car without one is a free object used as
        // a spawn template.
        var c = parent == null ? new GameObject(name) : Host.Child(parent, name);
        // A trigger collider lets cars that overlap raise trigger events instead of pushing each
        // other physically.
        c.AddComponent<BoxCollider>().isTrigger = true;
        c.AddComponent<T>();
        c.transform.position = new Vector3(x, y, 0);
        // Registering under "AR/" + name lets the lesson load this object by that path as a
        // prefab.
        if (parent == null) EngineHost.Put("AR/" + name, c);
        return c;
    }

    [Fact]
    public void RoadAR_CarsLoopThenTheTheatreTapJamsTheRoadWithSpawnedCarsThenReplay()
    {
        Host.NewScene();
        // A fresh app: no RoadAR yet (its Awake sets these again).
        typeof(RoadAR).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        RoadAR.incar1 = RoadAR.incar2 = null;
        // Three templates, car_01 to car_03, built at the origin: two move right and one moves
        // left.
        Car<MoveRight>(null, "car_01", 0, 0); Car<MoveLeft>(null, "car_02", 0, 0); Car<MoveRight>(null, "car_03", 0, 0);
        GameObject building = null, mesh = null;
        var r = Host.Lesson<RoadAR>(l =>
        {
            // The four road cars are children of "color mesh", and spawned clones are later
            // searched for under the same object.
            mesh = Host.Child(l.gameObject, "color mesh");
            (l.car1, l.car2, l.car3, l.car4) = (Car<MoveRight>(mesh, "car1", -4, -2), Car<MoveLeft>(mesh, "car2", 4, -4), Car<MoveLeft>(mesh, "car3", -2, -4), Car<MoveRight>(mesh, "car4", 2, -2));
            l.roadClick = Host.Child(l.gameObject, "roadClick");
            // building_01 at (0, 3) is the theatre the child taps.
            building = Host.Box(l.gameObject, "building_01", 0, 3);
            // Host.Clips("road", 4) yields clips named road0 to road3, and road3 is the one heard
            // first.
            l.clips = Host.Clips("road", 4);
            l.carClip = Host.Clip("car", 30);
        });
        Host.Run(0.5f);
        Assert.Equal("road3", Host.Sound(0));
        // After 0.5 s car1 has gone from -4 to -2.5 and car2 from 4 to 2.5, which is 1.5 units
        // each, to one decimal place.
        Assert.Equal(-2.5f, r.car1.transform.position.x, 1);
        Assert.Equal(2.5f, r.car2.transform.position.x, 1);
        Assert.False(r.roadClick.activeSelf);

        // Before the hint, a tap on the theatre changes nothing; the cars loop without meeting.
        Host.Tap(building);
        // A tap before the hint leaves state at 0.
        Assert.Equal(0, r.state);
        Assert.True(Host.RunUntil(() => r.roadClick.activeSelf, 18));
        // While the cars loop, rightNum stays 0 and car1 stays within x -6 to 6.
        Assert.Equal(0, r.rightNum);
        Assert.InRange(r.car1.transform.position.x, -6, 6);

        // Once the hint shows, the tap plays road1 and moves state to 1. It hides the hint and
        // disables the theatre's collider, so it cannot be tapped twice.
        Host.Tap(building);
        Assert.Equal("road1", Host.Sound(0));
        Assert.Equal(1, r.state);
        Assert.False(r.roadClick.activeSelf || building.GetComponent<BoxCollider>().enabled);
        // The slowed cars pile up at the road's ends; each meeting spawns the next car behind.
        Assert.True(Host.RunUntil(() => r.state == 2, 15));
        Assert.Equal("road2", Host.Sound(0));
        // After road2 at state 2, the car clip plays; once the round has ended, road0 plays and
        // the lesson's own source is empty.
        Assert.True(Host.RunUntil(() => Host.Own(r) == "car", 10));
        Assert.True(Host.Ended());
        Assert.Equal("road0", Host.Sound(0));
        Assert.Null(Host.Own(r));
        // Spawned cars keep the template name with "(Clone)" appended, so their names show which
        // templates were used.
        var clones = mesh.transform.GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n.Contains("(Clone)")).ToList();
        Assert.Contains("car_01(Clone)", clones);
        Assert.Contains("car_02(Clone)", clones);
        Assert.Contains("car_03(Clone)", clones);
        // More than three spawns were counted, and car1 and car2 are both stopped by then.
        Assert.True(r.rightNum > 3);
        Assert.True(r.car1.GetComponent<MoveRight>().isStop && r.car2.GetComponent<MoveLeft>().isStop);

        // The reset puts car1 back at x -4 straight away, before any frame runs.
        r.ResetAll();
        Assert.Equal(-4f, r.car1.transform.position.x, 1);
        Host.Run(0.02f);
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("road3", Host.Sound(0));
        // After one short frame the clones are gone, the theatre can be tapped again, and state
        // and rightNum are both back to 0.
        Assert.DoesNotContain(mesh.transform.GetComponentsInChildren<Transform>(), t => t.name.Contains("(Clone)"));
        Assert.True(building.GetComponent<BoxCollider>().enabled);
        Assert.Equal((0, 0), (r.state, r.rightNum));
        // The hint timer restarts from the reset, so the hint shows again within about 18 s.
        Assert.True(Host.RunUntil(() => r.roadClick.activeSelf, 18.1f));

        // Play again while the hint shows, then 7 s after the tap: no stale hint, car sound or end.
        r.ResetAll();
        Assert.False(r.roadClick.activeSelf);
        Assert.True(Host.RunUntil(() => r.roadClick.activeSelf, 18.1f));
        Host.Tap(building);
        Host.Run(7);
        // Seven seconds after the tap the car clip is still playing, so the reset comes
        // mid-sequence.
        Assert.Equal("car", Host.Own(r));
        r.ResetAll();
        Assert.Null(Host.Own(r));
        // Twenty seconds are run to let any old timer fire. "ReGame True" appears exactly once in
        // the whole test, from the first round, so neither reset led to a second end.
        Host.Run(20);
        Assert.Single(Host.Said, "ReGame True");
        Assert.Empty(Host.Errors);
    }

    // The app's UI canvas and the two image prefabs DumpAR and DumpAR1 put on it.
    static void Images()
    {
        // A plain object named "Canvas", plus two Image prefabs registered under the names
        // dumpImageRight and dumpImageLeft.
        new GameObject("Canvas");
        foreach (var n in new[] { "dumpImageRight", "dumpImageLeft" })
        {
            var g = new GameObject(n);
            g.AddComponent<Image>();
            EngineHost.Put(n, g);
        }
    }
    /// <summary>
    /// Nine garbage boxes at x = i*2 - 10 (garbage1 at -8, garbage9 at 8), with y -3. Each gets
    /// child "a" first and "beam" second.
    /// </summary>
    static GameObject[] Garbage(GameObject parent) =>
        Enumerable.Range(1, 9).Select(i => { var g = Host.Box(parent, "garbage" + i, i * 2 - 10, -3); Host.Child(g, "a"); Host.Child(g, "beam"); return g; }).ToArray();
    /// <summary>
    /// Child index 1 is the "beam" child, because of the order in which Garbage adds them.
    /// </summary>
    static bool Beam(GameObject g) => g.transform.GetChild(1).gameObject.activeSelf;

    [Fact]
    public void DumpAR1_SevenToTheBinThenRecyclablesThenTheOthersThenReplay()
    {
        Host.NewScene();
        // The static right and wrong images are cleared, and the canvas and image prefabs are
        // rebuilt, before this lesson starts.
        DumpAR1.isRight = DumpAR1.isWrong = null;
        Images();
        GameObject[] g = null;
        MeshRenderer[] can = null;
        var d = Host.Lesson<DumpAR1>(l =>
        {
            g = Garbage(l.gameObject);
            (l.garbage1, l.garbage2, l.garbage3, l.garbage4, l.garbage5, l.garbage6, l.garbage7, l.garbage8, l.garbage9) = (g[0], g[1], g[2], g[3], g[4], g[5], g[6], g[7], g[8]);
            // The three cans are MeshRenderers, so the outline can be read from their material's
            // "_Outline" float.
            can = Enumerable.Range(1, 3).Select(i => Host.Add<MeshRenderer>(l.gameObject, "can" + i)).ToArray();
            (l.garbagecan1, l.garbagecan2, l.garbagecan3) = (can[0].gameObject, can[1].gameObject, can[2].gameObject);
            (l.dumpClip1, l.dumpClip2, l.dumpClip3, l.rightClip, l.wrongClip, l.otherClip) = (Host.Clip("d1"), Host.Clip("d2"), Host.Clip("d3"), Host.Clip("right"), Host.Clip("wrong"), Host.Clip("other"));
            (l.dumpAR01, l.dumpAR02, l.dumpAR03, l.clickClip, l.againPlay) = (Host.Clip("ar01"), Host.Clip("ar02"), Host.Clip("ar03"), Host.Clip("click"), Host.Clip("again"));
        });
        float Outline(int i) => can[i].material.GetFloat("_Outline");
        // Take taps garbage by 1-based number and waits 2.2 s after each, so each flight ends
        // before the next tap.
        void Take(params int[] n) { foreach (var i in n) { Host.Tap(g[i - 1]); Host.Run(2.2f); } }
        Host.Run(0.1f);
        Assert.Equal("ar01", Host.Own(d));
        Assert.False(g.Any(Beam));
        // While ar01 plays, no beam shows and the right image is fully transparent.
        Assert.Equal(0, DumpAR1.isRight.color.a);
        Assert.True(Host.RunUntil(() => Host.Own(d) == "click", 2));
        // When the click clip comes, only garbage7 has its beam, and can1 is outlined at 0.15.
        Assert.True(Beam(g[6]));
        Assert.Equal(0.15f, Outline(0));

        Host.Tap(g[6]);
        Assert.Equal("right", Host.Own(d));
        // The right image fades in, to an alpha between 0.7 and 0.8, and the beams of the other
        // eight pieces appear.
        Assert.InRange(DumpAR1.isRight.color.a, 0.7f, 0.8f);
        Assert.True(g.Where((x, i) => i != 6).All(Beam));
        // ar02 and then d1 follow within two seconds each, and garbage7 is gone.
        Assert.True(Host.RunUntil(() => Host.Own(d) == "ar02", 2));
        Assert.True(Host.RunUntil(() => Host.Own(d) == "d1", 2));
        Assert.False(g[6].activeSelf);

        // Stage 1, the recyclables: four right clips, the fifth "other", and 1, 5, 9 closed.
        Take(6, 2, 3, 4);
        Assert.False(g[5].activeSelf);
        Host.Tap(g[7]);
        Assert.Equal("other", Host.Own(d));
        Assert.False(g[0].GetComponent<Collider>().enabled);
        // d2 starts stage 2 and outlines can2, which takes garbage5.
        Assert.True(Host.RunUntil(() => Host.Own(d) == "d2", 7));
        Assert.Equal(0.15f, Outline(1));
        Take(5);
        // d3 moves the outline from can2 to can3, which takes garbage 1 and 9. Garbage7 went
        // first, then 6, 2, 3, 4 and 8, then 5, then 1 and 9, so all nine are gone.
        Assert.True(Host.RunUntil(() => Host.Own(d) == "d3", 5));
        Assert.Equal((0f, 0.15f), (Outline(1), Outline(2)));
        Take(1, 9);
        Assert.Equal("ar03", Host.Own(d));
        Assert.False(g.Any(x => x.activeSelf));
        Assert.True(Host.Ended());
        Assert.Equal("again", Host.Own(d));

        d.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("ar01", Host.Own(d));
        Assert.True(g.All(x => x.activeSelf && x.GetComponent<Collider>().enabled));
        // Garbage1 is back at x = 1*2 - 10 = -8.
        Assert.Equal(new Vector3(-8, -3, 0), g[0].transform.position);
        Assert.True(Host.RunUntil(() => Host.Own(d) == "click", 2));

        // Play again while garbage7 flies: no beam shows, and it stays in place.
        Host.Tap(g[6]);
        Host.Run(0.5f);
        d.ResetAll();
        Assert.False(g.Any(Beam));
        Host.Run(2);
        Assert.True(g[6].activeSelf);
        // Two seconds later garbage7 is still shown, at its start x = 7*2 - 10 = 4.
        Assert.Equal(new Vector3(4, -3, 0), g[6].transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DumpAR_EachTappedGarbageFliesIntoTheCanThenTheLastClip()
    {
        Host.NewScene();
        DumpAR.isRight = DumpAR.isWrong = null;
        Images();
        // DumpAR loads hand_01 as a prefab and places the clone under itself.
        EngineHost.Put("hand_01", new GameObject("hand_01"));
        GameObject[] g = null;
        var d = Host.Lesson<DumpAR>(l =>
        {
            g = Garbage(l.gameObject);
            (l.garbage1, l.garbage2, l.garbage3, l.garbage4, l.garbage5, l.garbage6, l.garbage7, l.garbage8, l.garbage9) = (g[0], g[1], g[2], g[3], g[4], g[5], g[6], g[7], g[8]);
            (l.dumpClip1, l.dumpClip2, l.dumpClip3) = (Host.Clip("d1"), Host.Clip("d2", 3), Host.Clip("d3"));
        });
        Host.Run(0.5f);
        var hand = d.transform.Find("hand_01(Clone)");
        // After 0.5 s the hand clone is turned to Euler(-55, -78, 0) and has already left (3,
        // 2.22, -2.75).
        Assert.Equal(Quaternion.Euler(-55, -78, 0), hand.localRotation);
        Assert.True(hand.gameObject.activeSelf && hand.localPosition != new Vector3(3f, 2.22f, -2.75f));
        // Each garbage piece has been given a GarbageMove, and no clip plays until the first tap.
        Assert.True(g.All(x => x.GetComponent<GarbageMove>() != null));
        Assert.Null(Host.Own(d));
        Assert.Equal(0, DumpAR.isRight.color.a);

        // The child's first tap: the hand goes, the first clip plays, the garbage rises, then flies into the can.
        Host.Tap(g[0]);
        Assert.Equal("d1", Host.Own(d));
        Assert.False(hand.gameObject.activeSelf);
        Host.Run(1);
        // One second in, garbage1 has risen from y -3 to between -1.05 and -0.9.
        Assert.InRange(g[0].transform.position.y, -1.05f, -0.9f);
        Host.Run(1);
        // By two seconds it has flown into the can, the right image shows, and d2 plays.
        Assert.False(g[0].activeSelf);
        Assert.InRange(DumpAR.isRight.color.a, 0.7f, 0.8f);
        Assert.Equal("d2", Host.Own(d));
        // The other eight pieces are tapped 2.1 s apart, after which d3 plays.
        foreach (var x in g.Skip(1)) { Host.Tap(x); Host.Run(2.1f); }
        Assert.Equal("d3", Host.Own(d));
        Host.Run(3);
        // Three seconds later both images are transparent again.
        Assert.Equal((0f, 0f), (DumpAR.isRight.color.a, DumpAR.isWrong.color.a));

        // Its ResetAll is empty (DumpAR is no ARLogicBase): the page stays as it ended.
        d.ResetAll();
        Host.Run(0.1f);
        // After the reset every garbage piece is still hidden.
        Assert.False(g.Any(x => x.activeSelf));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WindAR_QuestionRecordSkipThenTheBoxShowsToyFishRainAndSmokeThenReplay()
    {
        Host.NewScene();
        GameObject box = null;
        var w = Host.Lesson<WindAR>(l =>
        {
            var g = l.gameObject;
            // The lesson object gets an Animation component, and 20 voice clips named w0 to w19.
            g.AddComponent<Animation>();
            l.playVoice = Host.Clips("w", 20);
            (l.Click, l.Toy_1, l.Toy_2, l.HuaTong, l.HuaBi, l.Yun, l.yu, l.shuidi, l.FixdedPosition) = (Host.Child(g, "Click"), Host.Child(g, "Toy_1"), Host.Child(g, "Toy_2"),
                Host.Child(g, "HuaTong"), Host.Child(g, "HuaBi"), Host.Child(g, "Yun"), Host.Child(g, "yu"), Host.Child(g, "shuidi"), Host.Child(g, "Fixded"));
            (l.Star, l.Starhb, l.Yan, l.YanY) = (Host.Add<ParticleSystem>(g, "Star").gameObject, Host.Add<ParticleSystem>(g, "Starhb").gameObject,
                Host.Add<ParticleSystem>(g, "Yan").gameObject, Host.Add<ParticleSystem>(g, "YanY").gameObject);
            // Box001 at x 2 is the box the child taps.
            box = Host.Box(g, "Box001", 2, 0);
        });
        Host.Run(0.5f);
        // w19 plays on sound channel 1 while the lesson's y scale is between 0.2 and 1.2. w0 then
        // follows on channel 0 within 3 s, with Yun hidden.
        Assert.Equal("w19", Host.Sound(1));
        Assert.InRange(w.transform.localScale.y, 0.2f, 1.2f);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "w0", 3));
        Assert.False(w.Yun.activeSelf);
        // Twelve seconds later the progress bar is shown, together with HuaTong and Star.
        Host.Run(12);
        Assert.Equal("ProgressBar True", Host.Said.Last());
        Assert.True(w.HuaTong.activeSelf && w.Star.activeSelf);

        // The skip button ends the recording: the reply plays, and 5 s later the hint shows.
        w.Skill();
        // Said then holds three messages, the last two being "Skill2 False" and "ProgressBar
        // False", in that order.
        Assert.Equal(new[] { "Skill2 False", "ProgressBar False" }, Host.Said.Skip(1));
        Assert.Equal("w3", Host.Sound(0));
        Assert.False(w.HuaTong.activeSelf);
        // The reply w3 plays and HuaTong hides; the Click hint shows within 6 s.
        Assert.True(Host.RunUntil(() => w.Click.activeSelf, 6));
        Host.Tap(box);
        Assert.False(w.Click.activeSelf);
        // One second after the box tap, w5 plays and Toy_1 shows.
        Host.Run(1);
        Assert.Equal("w5", Host.Sound(0));
        Assert.True(w.Toy_1.activeSelf);
        // yu shows first, then Toy_2 together with shuidi. At the end w9 plays, the Yan smoke
        // shows, and Toy_2 and yu are hidden.
        Assert.True(Host.RunUntil(() => w.yu.activeSelf, 12));
        Assert.True(Host.RunUntil(() => w.Toy_2.activeSelf, 12));
        Assert.True(w.shuidi.activeSelf);
        Assert.True(Host.Ended());
        Assert.Equal("w9", Host.Sound(0));
        Assert.True(w.Yan.activeSelf);
        Assert.False(w.Toy_2.activeSelf || w.yu.activeSelf);

        w.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        // The reset brings back Yun and HuaBi, hides the smoke and the hint, and w0 plays again
        // within 3.1 s.
        Assert.True(w.Yun.activeSelf && w.HuaBi.activeSelf);
        Assert.False(w.Yan.activeSelf || w.Click.activeSelf);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "w0", 3.1f));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TeethAR_AfterTheVideoTheBrushWipesSixBacteriaThenTheToothIsWhiteThenReplay()
    {
        Host.NewScene();
        // The static TeethMove.count is zeroed, since it outlives a single test.
        TeethMove.count = 0;
        // zhishi_01 is registered as a prefab; the brush later carries a clone of it.
        EngineHost.Put("zhishi_01", new GameObject("zhishi_01"));
        // The test converts germ positions to screen points through Camera.main.
        new GameObject("RenderCamera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        GameObject brush = null, plane = null;
        GameObject[] germs = null;
        MeshRenderer tooth = null;
        var t = Host.Lesson<TeethAR>(l =>
        {
            var g = l.gameObject;
            brush = Host.Add<TeethMove>(g, "toothbrush1_02_01").gameObject;
            // The video Plane is placed on the lesson's grandparent, not under the lesson.
            plane = Host.Add<EasyAR.VideoPlayerBaseBehaviour>(l.transform.parent.parent.gameObject, "Plane").gameObject;
            tooth = Host.Add<MeshRenderer>(g, "Tooth/tooth1_02_01");
            // Six bacteria at x = i*2 - 7, so from -5 to 5 in steps of 2, all at y -2.
            germs = Enumerable.Range(1, 6).Select(i => Host.Box(g, "bacteria_02_0" + i, i * 2 - 7, -2)).ToArray();
            (l.teethClip2, l.teethClip3, l.teethClip4) = (Host.Clip("t2"), Host.Clip("t3"), Host.Clip("t4"));
        });
        // The brush's local resting position, checked before and after the drag.
        Vector3 rest = new Vector3(4.816936f, 2.456021f, -4.111933f);
        // The layer is read from the tooth's parent, the "Tooth" object.
        int Layer() => tooth.transform.parent.gameObject.layer;
        // One frame runs before OnGameShow.
        EngineHost.Step();
        t.OnGameShow();   // the app shows the page: the video plays over the hidden tooth
        Host.Run(0.1f);
        Assert.Equal(LayerMask.NameToLayer("Hide"), Layer());
        // While hidden under the video, the tooth's blue channel is 0.35.
        Assert.Equal(0.35f, tooth.material.color.b, 3);
        Assert.Equal(rest, brush.transform.localPosition);
        // TeethAR's VideoReachEndEvent handler is empty: the lesson goes on by its own 31 s timer.
        Assert.True(Host.RunUntil(() => Host.Own(t) == "t3", 31));
        // After t3 the plane hides and the tooth moves to the "AR" layer.
        Assert.False(plane.activeSelf);
        Assert.Equal(LayerMask.NameToLayer("AR"), Layer());

        // The child drags the brush across the six bacteria.
        EngineHost.Press(Camera.main.WorldToScreenPoint(germs[0].transform.position));
        EngineHost.Step();
        Assert.False(brush.transform.Find("zhishi_01(Clone)").gameObject.activeSelf);
        // The drag visits each of the other five bacteria, with one frame per move.
        foreach (var x in germs.Skip(1)) { EngineHost.Move(Camera.main.WorldToScreenPoint(x.transform.position)); EngineHost.Step(); }
        EngineHost.Release();
        // About 0.4 s after release, all bacteria are gone and the brush is back at rest with its
        // hint shown.
        Host.Run(0.4f);
        Assert.False(germs.Any(x => x.activeSelf));
        Assert.Equal(rest, brush.transform.localPosition);
        Assert.True(brush.transform.Find("zhishi_01(Clone)").gameObject.activeSelf);
        Assert.Equal("t2", Host.Own(t));
        // The tooth's blue channel rises to 0.59, t2 plays, and TeethMove.count is back to 0.
        Assert.Equal(0.59f, tooth.material.color.b, 3);
        Assert.Equal(0, TeethMove.count);
        Assert.True(Host.Ended());
        Assert.Equal("t4", Host.Own(t));

        t.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        // The reset shows the video plane again and hides the tooth. The lesson then replays
        // through t3 with all germs back and blue at 0.35.
        Assert.True(plane.activeSelf);
        Assert.Equal(LayerMask.NameToLayer("Hide"), Layer());
        Assert.True(Host.RunUntil(() => Host.Own(t) == "t3", 31.1f));
        Assert.True(germs.All(x => x.activeSelf));
        Assert.Equal(0.35f, tooth.material.color.b, 3);
        Assert.False(plane.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EatSnacksAR_AfterTheIntroSnackSevenThenSixSnacksAreEatenThenTearsThenReplay()
    {
        Host.NewScene();
        GameObject[] s = null;
        Animator zhu = null;
        var e = Host.Lesson<EatSnacksAR>(l =>
        {
            var g = l.gameObject;
            // Snack 7's only collider is the one Start adds.
            s = Enumerable.Range(1, 7).Select(i => { var b = i < 7 ? Host.Box(g, "snacks_09_0" + i, i * 2 - 8, -3) : Host.Child(g, "snacks_09_07"); Host.Child(b, "hint"); return b; }).ToArray();
            (l.snacks1, l.snacks2, l.snacks3, l.snacks4, l.snacks5, l.snacks6, l.snacks7) = (s[0], s[1], s[2], s[3], s[4], s[5], s[6]);
            zhu = Host.Add<Animator>(g, "zhuxiaopang");
            (l.zhuxiaopang, l.yanlei) = (zhu.gameObject, Host.Child(g, "yanlei"));
            (l.eatClip1, l.eatClip2, l.eatClip3, l.eatClip4, l.againClip, l.goodClip) = (Host.Clip("e1", 2), Host.Clip("e2"), Host.Clip("e3"), Host.Clip("e4"), Host.Clip("again"), Host.Clip("good"));
        });
        bool Hint(int i) => s[i].transform.GetChild(0).gameObject.activeSelf;
        Host.Run(0.1f);
        // Intro: e1 plays, the pig idles with idle_smile_01, and no hint, snack1 collider or tears
        // show.
        Assert.Equal("e1", Host.Own(e));
        Assert.Equal("idle_smile_01", zhu.currentState);
        Assert.False(Hint(6) || Hint(0) || s[0].GetComponent<Collider>().enabled || e.yanlei.activeSelf);
        Assert.True(Host.RunUntil(() => Hint(6), 2));

        // Snack7 is tapped first. e4 and "good" play on two sources, the pig enters eating_01,
        // snack1's hint shows, and snack6's collider is enabled.
        Host.Tap(s[6]);
        Assert.Equal(("e4", "good"), (Host.Own(e), Host.Own(e, 1)));
        Assert.Equal("eating_01", zhu.currentState);
        Assert.False(s[6].activeSelf);
        Assert.True(Hint(0) && s[5].GetComponent<Collider>().enabled);

        Host.Tap(s[0]);
        // Each eaten snack n moves the pig to eating_0(n+1), so snack1 gives eating_02 and snack5
        // gives eating_06.
        Assert.Equal("eating_02", zhu.currentState);
        Assert.True(zhu.bools["01"]);
        Assert.False(Hint(0));
        Host.Run(1);
        Assert.Equal("e4", Host.Own(e));
        Assert.False(s[0].activeSelf);
        // Snacks 2 to 5 are tapped 1.2 s apart.
        foreach (var x in s.Skip(1).Take(4)) { Host.Tap(x); Host.Run(1.2f); }
        Assert.Equal("eating_06", zhu.currentState);
        Host.Tap(s[5]);
        Host.Run(1);
        // Snack6 is spat out: idle_spit_01 plays, tears show, and e3 plays.
        Assert.Equal("idle_spit_01", zhu.currentState);
        Assert.True(Host.RunUntil(() => e.yanlei.activeSelf, 3));
        Assert.Equal("e3", Host.Own(e));
        Assert.True(s[5].activeSelf);
        // Snack6 stays visible at this local position rather than being hidden.
        Assert.Equal(new Vector3(0.009f, 0.7f, -0.2523f), s[5].transform.localPosition);
        Assert.True(Host.Ended());
        Assert.Equal("again", Host.Own(e, 1));

        e.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("e1", Host.Own(e));
        // The reset empties the second source and returns every snack, with snack1 back at (-6,
        // -3, 0).
        Assert.Null(Host.Own(e, 1));
        Assert.True(s.All(x => x.activeSelf));
        Assert.Equal(new Vector3(-6, -3, 0), s[0].transform.position);
        Assert.False(e.yanlei.activeSelf || Hint(0) || s[0].GetComponent<Collider>().enabled);
        Assert.True(Host.RunUntil(() => Hint(6), 2.1f));

        // Play again while snack 1 flies to the mouth: it goes back, and no snack hides after.
        Host.Run(2);
        Host.Tap(s[6]);
        Host.Tap(s[0]);
        Assert.Equal("eating_02", zhu.currentState);
        Host.Run(0.3f);
        e.ResetAll();
        Host.Run(2);
        // Two seconds later every snack is still shown and snack1 is at its start.
        Assert.True(s.All(x => x.activeSelf));
        Assert.Equal(new Vector3(-6, -3, 0), s[0].transform.position);
        Assert.Empty(Host.Errors);
    }
}
