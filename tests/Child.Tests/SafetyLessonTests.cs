/*
 * End-to-end tests for the AR safety lessons. Each test builds a fresh scene and fills the
 * lesson's inspector fields through a setup lambda passed to Host.Lesson: generated children,
 * clips named c0, c1, …, and colliders placed with Host.Box. It then drives the lesson with taps,
 * drags and elapsed time, and asserts on activeSelf flags, animator states, transforms and the
 * clip names reported by Host.Sound(0) and Host.Sound(1), up to Host.Ended. Each test then calls
 * ResetAll, expects "ReGame False" and the opening state. Several tests also reset in the middle
 * of a step to check that pending waits or moves do not carry into the next round.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SafetyLessonTests
{
    /// <summary>
    /// Builds n clips of 0.5 s each; the assertions read them by name as c0 up to c(n-1), so C(7)
    /// gives c0..c6.
    /// </summary>
    static AudioClip[] C(int n) => Host.Clips("c", n, 0.5f);
    /// <summary>
    /// Creates n children of p named name0, name1, …; for example Gos(g, "ring", 3) gives ring0,
    /// ring1 and ring2 in that order, so index i in the lesson's array is the child with suffix i.
    /// </summary>
    static GameObject[] Gos(GameObject p, string name, int n) => Enumerable.Range(0, n).Select(i => Host.Child(p, name + i)).ToArray();
    /// <summary>
    /// Converts an object's world position to the screen point Camera.main draws it at, so
    /// simulated presses land on it; this needs a main camera in the scene.
    /// </summary>
    static Vector3 At(GameObject g) => Camera.main.WorldToScreenPoint(g.transform.position);
    /// <summary>
    /// Presses on g and steps one frame so the press is seen before any move. It then visits each
    /// target's screen point in order, waiting 0.06 s at each, releases, and steps once more so the
    /// release is handled. Passing an array as the params list turns it into the path, so Drag(cup,
    /// poops) sweeps over all four poops.
    /// </summary>
    static void Drag(GameObject g, params GameObject[] to)
    {
        EngineHost.Press(At(g));
        EngineHost.Step();
        foreach (var t in to) { EngineHost.Move(At(t)); Host.Run(0.06f); }
        EngineHost.Release();
        EngineHost.Step();
    }

    /// <summary>
    /// DressCloth: tapping one season button per season (spring, summer, autumn, winter) dresses
    /// the matching player, and the fourth season ends the lesson.
    /// </summary>
    [Fact]
    public void DressCloth_EachSeasonDressesThePlayerThenTheEndAndReplay()
    {
        Host.NewScene();
        string[] names = { "spring", "summer", "autumn", "winter" };
        var d = Host.Lesson<DressCloth>(l =>
        {
            var g = l.gameObject;
            l.clips = C(7);
            l.Players = Gos(g, "player", 4);
            l.Seasons = Gos(g, "season", 6);
            l.Snow = Host.Child(g, "snow"); l.Rain = Host.Child(g, "rain"); l.fire = Host.Child(g, "fire");
            l.Plane = Host.Add<MeshRenderer>(g, "ground");
            l.planeMat = new[] { new Material(), new Material(), new Material() };
            l.Button = Enumerable.Range(0, 16).Select(i =>
            {
                // i / 4 maps the sixteen buttons onto the four season names, four per season; for
                // example, i = 9 gives 9 / 4 = 2, autumn, and the collider sits under a path such
                // as "b9/autumn".
                var b = Host.Add<SphereCollider>(g, "b" + i + "/" + names[i / 4]);
                // Integer division puts each season's four buttons at one x: spring at 0*2-3 = -3,
                // summer at -1, autumn at 1 and winter at 3. This is why the test taps only
                // Button[0], [4], [8] and [12].
                b.transform.position = new Vector3(i / 4 * 2 - 3, 0, 0);
                return b;
            }).ToArray();
        });
        // At start, c6 is on channel 1 and c0 on channel 0, and only the first of the four players
        // is shown.
        Host.Run(0.1f);
        Assert.Equal("c6", Host.Sound(1));
        Assert.Equal("c0", Host.Sound(0));
        Assert.Equal(new[] { true, false, false, false }, d.Players.Select(p => p.activeSelf));

        // The spring tap plays c2, shows the rain, moves Seasons[0] to the "AR" layer and hides
        // Button[3], another spring button at the same spot.
        Host.Tap(d.Button[0].gameObject);
        Assert.Equal("c2", Host.Sound(0));
        Assert.True(d.Rain.activeSelf);
        Assert.Equal(LayerMask.NameToLayer("AR"), d.Seasons[0].layer);
        Assert.False(d.Button[3].gameObject.activeSelf);
        // Summer swaps the rain for the fire and shows Players[1]; autumn then swaps the ground
        // material to planeMat[1].
        Host.Tap(d.Button[4].gameObject);
        Assert.True(d.fire.activeSelf && d.Players[1].activeSelf && !d.Rain.activeSelf);
        Host.Tap(d.Button[8].gameObject);
        Assert.Same(d.planeMat[1], d.Plane.material);
        // Winter shows the snow and Players[3] and plays c1. The end then plays c5 on channel 0
        // with channel 1 silent.
        Host.Tap(d.Button[12].gameObject);
        Assert.True(d.Snow.activeSelf && d.Players[3].activeSelf);
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.Ended());
        Assert.Equal("c5", Host.Sound(0));
        Assert.Null(Host.Sound(1));

        // After replay, channels 0 and 1 play c0 and c6 again, all sixteen buttons are back, only
        // the first player shows, the ground has planeMat[0] and the snow is hidden.
        d.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c0", Host.Sound(0));
        Assert.Equal("c6", Host.Sound(1));
        Assert.True(d.Button.All(b => b.gameObject.activeSelf));
        Assert.Equal(new[] { true, false, false, false }, d.Players.Select(p => p.activeSelf));
        Assert.Same(d.planeMat[0], d.Plane.material);
        Assert.False(d.Snow.activeSelf);
        Assert.Empty(Host.Errors);
    }
    /// <summary>
    /// ElevatorSecurity: three door taps in turn. The first starts the lights and lifts floors[0],
    /// the second has anim[1] talk with c0, and the third plays the hug with c1 and ends.
    /// </summary>
    [Fact]
    public void ElevatorSecurity_ThreeDoorTapsLiftDropAndHugThenReplay()
    {
        Host.NewScene();
        GameObject door = null;
        var e = Host.Lesson<ElevatorSecurity>(l =>
        {
            var g = l.gameObject;
            l.clips = C(4);
            l.rings = Host.Child(g, "ring");
            l.lights = Gos(g, "light", 3);
            l.anim = new[] { Host.Add<Animator>(g, "boy"), Host.Add<Animator>(g, "girl") };
            l.spring = Host.Child(g, "spring");
            l.floors = Gos(g, "floor", 2).Select(f => f.transform).ToArray();
            // The door collider is kept in a local so the test can tap it; the lesson receives no
            // field for it.
            door = Host.Box(g, "door");
        });
        Host.Run(0.1f);
        Assert.Equal("c3", Host.Sound(1));
        Assert.Equal("idle", e.anim[0].currentState);
        Assert.True(e.rings.activeSelf && !e.spring.activeSelf);

        // The first tap hides the ring and turns on lights[2]. After 2 s the ring is back and
        // floors[0] has risen to y 0.8, compared to three decimals.
        Host.Tap(door);
        Assert.False(e.rings.activeSelf);
        Assert.True(e.lights[2].activeSelf);
        Host.Run(2);
        Assert.True(e.rings.activeSelf);
        Assert.Equal(0.8f, e.floors[0].localPosition.y, 3);
        // The second tap plays c0 with anim[1] in "talk".
        Host.Tap(door);
        Assert.Equal("c0", Host.Sound(0));
        Assert.Equal("talk", e.anim[1].currentState);
        // A tap while the voice still plays is not yet allowed: nothing changes.
        Host.Tap(door);
        Assert.Equal("talk", e.anim[0].currentState);
        Assert.False(e.rings.activeSelf);
        Assert.True(Host.RunUntil(() => e.rings.activeSelf, 2));
        // The third tap, once the ring is back, plays c1 with anim[0] in "hug". The end plays c2,
        // and 3 s later the spring shows and floors[1] is at y 0.2 to one decimal.
        Host.Tap(door);
        Assert.Equal("c1", Host.Sound(0));
        Assert.Equal("hug", e.anim[0].currentState);
        Assert.True(Host.Ended());
        Assert.Equal("c2", Host.Sound(0));
        Host.Run(3);
        Assert.True(e.spring.activeSelf);
        Assert.Equal(0.2f, e.floors[1].localPosition.y, 1);

        // Replay restores c3 on channel 1 and the ring, and hides the spring and every light.
        e.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c3", Host.Sound(1));
        Assert.True(e.rings.activeSelf && !e.spring.activeSelf);
        Assert.DoesNotContain(e.lights, x => x.activeSelf);
        Host.Tap(door);
        Assert.False(e.rings.activeSelf);
        // Replay in the wait after the first tap: no flashing, and the next tap is the first again.
        Host.Run(1);
        // The reset comes 1 s into the 2 s wait, and the extra 1.6 s runs past where that wait
        // would have ended. The lights stay off, and Host.Sound(0) stays null after the next tap,
        // as it does for a first tap.
        e.ResetAll();
        Host.Run(1.6f);
        Assert.DoesNotContain(e.lights, x => x.activeSelf);
        Host.Tap(door);
        Assert.Null(Host.Sound(0));
        Assert.Empty(Host.Errors);
    }
    /// <summary>
    /// Fire: tapping the building sets it alight and brings the truck in, tapping the truck and
    /// then the button sprays water, and the flames die down to the end.
    /// </summary>
    [Fact]
    public void Fire_BuildingBurnsTruckComesAndPutsItOutThenReplay()
    {
        Host.NewScene();
        GameObject house = null, che = null, button = null;
        Animator truck = null, camel = null;
        var f = Host.Lesson<Fire>(l =>
        {
            var g = l.gameObject;
            l.clips = C(6);
            l.rings = Gos(g, "ring", 3);
            l.fire = Host.Child(g, "fire");
            // The fire object carries one ParticleSystem itself and another on a child named
            // "Smoke PS". The lesson reads the fire's particles, which the test follows through
            // flames.sizeCurve.
            l.fire.AddComponent<ParticleSystem>();
            Host.Add<ParticleSystem>(l.fire, "Smoke PS");
            l.Water = Host.Child(g, "water");
            // The truck animator lives under the "color mesh/ar10_xiaofangche" path and starts at
            // local x 3. Replay is later checked to put it back at exactly 3.
            truck = Host.Add<Animator>(g, "color mesh/ar10_xiaofangche");
            truck.transform.localPosition = new Vector3(3, 0, 0);
            camel = Host.Add<Animator>(g, "mesh/ar10_shapi");
            // The tap target "che" is a child of the truck's object at world (3, 2).
            che = Host.Box(truck.gameObject, "che", 3, 2);
            house = Host.Box(g, "loufang", -2, 0);
            button = Host.Box(g, "anniu", -2, -2);
        });
        var flames = f.fire.GetComponent<ParticleSystem>();
        Host.Run(0.1f);
        Assert.Equal("c5", Host.Sound(1));
        Assert.True(f.rings[0].activeSelf && !f.fire.activeSelf);

        // The building tap lights the fire, hides rings[0], plays c0, sets the camel to "talk" and
        // sets the truck to "move".
        Host.Tap(house);
        Assert.True(f.fire.activeSelf && !f.rings[0].activeSelf);
        Assert.Equal("c0", Host.Sound(0));
        Assert.Equal("talk", camel.currentState);
        Assert.Equal("move", truck.currentState);
        // Within 3 s the truck stops between local x 1.6 and 1.7 in "idle", and rings[1] appears.
        Assert.True(Host.RunUntil(() => f.rings[1].activeSelf, 3));
        Assert.InRange(truck.transform.localPosition.x, 1.6f, 1.7f);
        Assert.Equal("idle", truck.currentState);
        // Tapping the truck shows rings[2], sets the animator bool "isPutOut" and plays c1.
        Host.Tap(che);
        Assert.True(f.rings[2].activeSelf && truck.bools["isPutOut"]);
        Assert.Equal("c1", Host.Sound(0));
        // The button shows the water, puts the truck in "miehuo" and plays c2. The flame size
        // curve starts at 0.5 here and reaches 0 within the next 6.6 s, when the camel applauds.
        Host.Tap(button);
        Assert.True(f.Water.activeSelf);
        Assert.Equal("miehuo", truck.currentState);
        Assert.Equal("c2", Host.Sound(0));
        Assert.Equal(0.5f, flames.sizeCurve.max);
        // The end follows with c4 on channel 0 and channel 1 silent.
        Host.Run(6.6f);
        Assert.Equal("applause", camel.currentState);
        Assert.Equal(0f, flames.sizeCurve.max);
        Assert.True(Host.Ended());
        Assert.Equal("c4", Host.Sound(0));
        Assert.Null(Host.Sound(1));

        // Replay shows only rings[0], puts the truck back at x 3, and hides both the fire and the
        // water.
        f.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c5", Host.Sound(1));
        Assert.Equal(new[] { true, false, false }, f.rings.Select(r => r.activeSelf));
        Assert.Equal(3f, truck.transform.localPosition.x);
        Assert.False(f.fire.activeSelf || f.Water.activeSelf);
        Assert.Empty(Host.Errors);
    }
    /// <summary>
    /// Pat: the dog runs and falls, the boy sprays, and the can is dragged over the four poops to
    /// turn them to stones.
    /// </summary>
    [Fact]
    public void Pat_DogFallsBoySpraysThePoopsAwayThenReplay()
    {
        Host.NewScene();
        // dogShitIndex is static on ControllerCup, so it keeps its value between tests and is
        // zeroed before this scene is built.
        ControllerCup.dogShitIndex = 0;
        GameObject dog = null, boy = null;
        GameObject[] poops = null;
        var p = Host.Lesson<Pat>(l =>
        {
            var g = l.gameObject;
            // The WindZone sits on the lesson root; once started, the lesson is expected to set
            // its windMain to 0.5.
            g.AddComponent<WindZone>();
            l.clips = C(7);
            l.rings = Gos(g, "ring", 3);
            Host.Add<Animator>(g, "color mesh/zhuxiaopang&gou_01");
            // The spray can is a box at (0, 3) with ControllerCup; replay is checked to bring it
            // back to exactly that position.
            Host.Box(g, "mesh/ar05_penhu_01", 0, 3).AddComponent<ControllerCup>();
            dog = Host.Box(g, "ar05_gou_01", -3, 1);
            boy = Host.Box(g, "zhuxiaopang_01", 3, 1);
            // The four poops lie at x = i*2-3, that is -3, -1, 1 and 3, all at y -3. Each has
            // trigger colliders and its own Arrows, stone and gas children.
            poops = Enumerable.Range(0, 4).Select(i => Host.Box(g, "shit" + i + "/dogshit", i * 2 - 3, -3)).ToArray();
            foreach (var d in poops) d.GetComponent<BoxCollider>().isTrigger = true;
            l.Arrows = poops.Select(d => Host.Child(d, "Arrows")).ToArray();
            l.stones = poops.Select(d => Host.Child(d, "stone")).ToArray();
            l.gases = poops.Select(d => Host.Child(d, "gas")).ToArray();
        });
        // The animator is looked up by path after setup because the lambda does not hand it to the
        // lesson.
        var anim = p.transform.Find("color mesh/zhuxiaopang&gou_01").GetComponent<Animator>();
        var cup = p.GetComponentInChildren<ControllerCup>();
        Host.Run(0.1f);
        Assert.Equal("c6", Host.Sound(1));
        Assert.Equal(0.5f, p.GetComponent<WindZone>().windMain);
        Assert.True(p.rings[0].activeSelf && !p.Arrows[0].activeSelf && !p.stones[0].activeSelf && p.gases[0].activeSelf);

        // Tapping the dog plays "run" with c0. Within 2 s it reaches "fall down" with c1, and
        // within 3.1 s more rings[1] appears.
        Host.Tap(dog);
        Assert.Equal("run", anim.currentState);
        Assert.Equal("c0", Host.Sound(0));
        Assert.True(Host.RunUntil(() => anim.currentState == "fall down", 2));
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.RunUntil(() => p.rings[1].activeSelf, 3.1f));
        // Tapping the boy plays "pen" with c2. Then rings[2] appears with every arrow, and within
        // 1.6 s stones[0] shows and gases[0] hides.
        Host.Tap(boy);
        Assert.Equal("pen", anim.currentState);
        Assert.Equal("c2", Host.Sound(0));
        Assert.True(Host.RunUntil(() => p.rings[2].activeSelf, 2));
        Assert.True(p.Arrows.All(a => a.activeSelf));
        Assert.True(Host.RunUntil(() => p.stones[0].activeSelf && !p.gases[0].activeSelf, 1.6f));

        // A tap on the can, then one drag over all four poops, turns every poop to stone and
        // clears all gas and arrows. This hides rings[2], ends with c5, and leaves the animator in
        // "Idle".
        Host.Tap(cup.gameObject);
        Drag(cup.gameObject, poops);
        Assert.True(p.stones.All(s => s.activeSelf) && !p.gases.Any(s => s.activeSelf) && !p.Arrows.Any(a => a.activeSelf));
        Assert.False(p.rings[2].activeSelf);
        Assert.True(Host.Ended());
        Assert.Equal("c5", Host.Sound(0));
        Assert.Null(Host.Sound(1));
        Assert.Equal("Idle", anim.currentState);

        // Replay restores the ring states, the last poop's gas, every poop collider, the can at
        // (0, 3) and the animator at the origin.
        p.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c6", Host.Sound(1));
        Assert.Equal(new[] { true, false, false }, p.rings.Select(r => r.activeSelf));
        Assert.True(!p.stones[3].activeSelf && p.gases[3].activeSelf && !p.Arrows[3].activeSelf);
        Assert.True(poops.All(d => d.GetComponent<BoxCollider>().enabled));
        Assert.Equal(new Vector3(0, 3, 0), cup.transform.position);
        Assert.Equal(Vector3.zero, anim.transform.position);
        // Replay once the boy walks: he stops, and the next round waits for his tap again.
        Host.Tap(dog);
        Assert.True(Host.RunUntil(() => anim.currentState == "fall down", 2));
        Host.Tap(boy);
        // Resetting right after the boy's tap must leave the animator at the origin after 1 s. The
        // next dog tap must not reach rings[2] within 1 s.
        p.ResetAll();
        Host.Run(1);
        Assert.Equal(Vector3.zero, anim.transform.position);
        Host.Tap(dog);
        Host.Run(1);
        Assert.False(p.rings[2].activeSelf);
        // Replay after one poop is sprayed: the can is put away and the count starts again.
        Assert.True(Host.RunUntil(() => p.rings[1].activeSelf, 4));
        Host.Tap(boy);
        Assert.True(Host.RunUntil(() => p.rings[2].activeSelf, 2));
        Host.Tap(cup.gameObject);
        Drag(cup.gameObject, poops[0]);
        // Resetting after a single poop is sprayed must turn off dragging and zero the static
        // dogShitIndex.
        p.ResetAll();
        Assert.True(!cup.canDrag && ControllerCup.dogShitIndex == 0);
        Assert.Empty(Host.Errors);
    }
    /// <summary>
    /// NotPiddle: the fish and cat taps lower the dish, seven foods dragged onto it stick, and a
    /// dish tap ends with a cake.
    /// </summary>
    [Fact]
    public void NotPiddle_FoodsDroppedOnTheDishTurnIntoACakeThenReplay()
    {
        Host.NewScene();
        GameObject fish = null, cat = null, dish = null;
        Animator anim = null;
        ControllerCup[] foods = null;
        var n = Host.Lesson<NotPiddle>(l =>
        {
            var g = l.gameObject;
            anim = Host.Add<Animator>(g, "miao");
            l.clips = C(5);
            l.rings = Gos(g, "ring", 3);
            l.cake = Host.Child(g, "cake");
            fish = Host.Box(g, "ar03_yu01", -4, 3);
            cat = Host.Box(g, "miaoxiaomei_01", 4, 3);
            dish = Host.Box(g, "teshupanzi");
            dish.GetComponent<BoxCollider>().isTrigger = true;
            // Seven draggable foods under "foods" at x = i*1.2-3.6: -3.6, -2.4, … 3.6, all at y
            // -3.
            foods = Enumerable.Range(0, 7).Select(i => Host.Box(g, "foods/f" + i, i * 1.2f - 3.6f, -3).AddComponent<ControllerCup>()).ToArray();
        });
        Host.Run(0.1f);
        Assert.Equal("c4", Host.Sound(1));
        // The dish starts raised at local y 2.5. About 1.1 s after the cat tap it has come down to
        // 0.3.
        Assert.Equal(2.5f, dish.transform.localPosition.y);
        Assert.True(n.rings[0].activeSelf && !n.cake.activeSelf);

        Host.Tap(fish);
        Assert.Equal("talk", anim.currentState);
        Assert.Equal("c0", Host.Sound(0));
        Assert.True(Host.RunUntil(() => n.rings[1].activeSelf, 1));
        Host.Tap(cat);
        Assert.Equal("c1", Host.Sound(0));
        Host.Run(1.1f);
        Assert.Equal(0.3f, dish.transform.localPosition.y, 3);
        // Each food dropped on the trigger dish becomes its child and reports isFinish. After the
        // seventh, rings[2] shows.
        foreach (var f in foods) Drag(f.gameObject, dish);
        Assert.True(foods.All(f => f.transform.parent == dish.transform && f.isFinish));
        Assert.True(n.rings[2].activeSelf);
        // A dish tap plays c2 and ends with c3. After 2.1 s the cake shows and the foods are
        // hidden.
        Host.Tap(dish);
        Assert.Equal("c2", Host.Sound(0));
        Assert.True(Host.Ended());
        Assert.Equal("c3", Host.Sound(0));
        Assert.Null(Host.Sound(1));
        Host.Run(2.1f);
        Assert.True(n.cake.activeSelf && !foods[0].gameObject.activeSelf);

        // Replay shows the foods again under "foods" at their first places, with dragging off. For
        // example, foods[0] is back at (-3.6, -3, 0). The dish is back at y 2.5 and the animator
        // is in "idle".
        n.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c4", Host.Sound(1));
        Assert.True(foods.All(f => f.gameObject.activeSelf && f.transform.parent.name == "foods" && !f.canDrag));
        Assert.Equal(new Vector3(-3.6f, -3, 0), foods[0].transform.position);
        Assert.True(n.rings[0].activeSelf && !n.rings[2].activeSelf && !n.cake.activeSelf);
        Assert.Equal(2.5f, dish.transform.localPosition.y);
        Assert.Equal("idle", anim.currentState);
        // Replay while the dish drops: it stays raised.
        Host.Tap(fish);
        Assert.True(Host.RunUntil(() => n.rings[1].activeSelf, 1));
        Host.Tap(cat);
        // A reset right after the cat tap, while the dish would be falling, must leave it at 2.5
        // after 1.1 s.
        n.ResetAll();
        Host.Run(1.1f);
        Assert.Equal(2.5f, dish.transform.localPosition.y);
        Assert.Empty(Host.Errors);
    }
    /// <summary>
    /// Eye: the sheep talks at start, then walks through the machine after a tap, and laughs at the
    /// end after a tap on her.
    /// </summary>
    [Fact]
    public void Eye_SheepWalksThroughTheEyeMachineThenReplay()
    {
        Host.NewScene();
        GameObject machine = null, sheepBox = null;
        Animator sheep = null;
        var e = Host.Lesson<Eye>(l =>
        {
            var g = l.gameObject;
            l.clips = C(5);
            l.rings = Gos(g, "ring", 2);
            l.lightMat = new[] { Host.Add<MeshRenderer>(g, "lamp0"), Host.Add<MeshRenderer>(g, "lamp1") };
            l.glasses = Host.Child(g, "glasses");
            sheep = Host.Add<Animator>(g, "mesh/juanjuanyang_02");
            // The sheep starts at local (1, 0, 0); both replays below are checked against that
            // point.
            sheep.transform.localPosition = new Vector3(1, 0, 0);
            machine = Host.Box(g, "machine", -4, 0);
            sheepBox = Host.Box(g, "juanjuanyang_01", 4, 2);
        });
        // At start, c0 plays on channel 0 with the sheep in "talk", and both rings[0] and the
        // first lamp are hidden. rings[0] appears within 1 s.
        Host.Run(0.1f);
        Assert.Equal("talk", sheep.currentState);
        Assert.Equal("c4", Host.Sound(1));
        Assert.Equal("c0", Host.Sound(0));
        Assert.False(e.rings[0].activeSelf || e.lightMat[0].gameObject.activeSelf);

        Assert.True(Host.RunUntil(() => e.rings[0].activeSelf, 1));
        // The machine tap hides the ring, colours lamp 1 red, starts "walk" and plays c1. Within 3
        // s the glasses go and lamp 0 turns green.
        Host.Tap(machine);
        Assert.False(e.rings[0].activeSelf);
        Assert.Equal(Color.red, e.lightMat[1].material.color);
        Assert.Equal("walk", sheep.currentState);
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.RunUntil(() => !e.glasses.activeSelf, 3));
        Assert.Equal(Color.green, e.lightMat[0].material.color);
        // Within 8 s the sheep idles with local x in [0.1, 0.2] and z in [-0.85, -0.8], and
        // rings[1] appears.
        Assert.True(Host.RunUntil(() => e.rings[1].activeSelf, 8));
        Assert.Equal("idle", sheep.currentState);
        Assert.InRange(sheep.transform.localPosition.x, 0.1f, 0.2f);
        Assert.InRange(sheep.transform.localPosition.z, -0.85f, -0.8f);
        // The sheep tap plays "laugh" with c2 and ends with c3. Two seconds later the lesson root
        // itself sits at (0, 0.427, -0.761).
        Host.Tap(sheepBox);
        Assert.Equal("laugh", sheep.currentState);
        Assert.Equal("c2", Host.Sound(0));
        Assert.True(Host.Ended());
        Assert.Equal("c3", Host.Sound(0));
        Assert.Null(Host.Sound(1));
        Host.Run(2);
        Assert.Equal(new Vector3(0, 0.427f, -0.761f), e.transform.localPosition);

        // Replay plays c0 again with "talk" and returns the root to the origin and the sheep to
        // (1, 0, 0). The glasses come back and the lamp and rings[1] are hidden.
        e.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c0", Host.Sound(0));
        Assert.Equal("c4", Host.Sound(1));
        Assert.Equal("talk", sheep.currentState);
        Assert.Equal(Vector3.zero, e.transform.localPosition);
        Assert.Equal(new Vector3(1, 0, 0), sheep.transform.localPosition);
        Assert.True(e.glasses.activeSelf && !e.lightMat[0].gameObject.activeSelf && !e.rings[1].activeSelf);
        // Replay while the sheep walks through the machine: she stays where she starts.
        Assert.True(Host.RunUntil(() => e.rings[0].activeSelf, 1));
        Host.Tap(machine);
        Host.Run(1);
        e.ResetAll();
        Host.Run(1);
        Assert.Equal(new Vector3(1, 0, 0), sheep.transform.localPosition);
        Assert.Empty(Host.Errors);
    }
    /// <summary>
    /// KinderGarten: three taps on the house fly it three times and turn the globe, and the third
    /// ends the lesson.
    /// </summary>
    [Fact]
    public void KinderGarten_ThreeFlightsTurnTheGlobeThenReplay()
    {
        Host.NewScene();
        GameObject house = null;
        Animator garten = null;
        var k = Host.Lesson<KinderGarten>(l =>
        {
            var g = l.gameObject;
            l.clips = C(6);
            l.ring = Host.Child(g, "ring");
            l.Earth = Host.Child(g, "earth");
            l.chibang = Host.Child(g, "chibang");
            garten = Host.Add<Animator>(g, "color mesh/ar14_youeryuan");
            house = Host.Box(g, "ar14_01");
        });
        var earth = k.Earth.transform;
        Host.Run(0.1f);
        Assert.Equal("c5", Host.Sound(1));
        Assert.Equal("c0", Host.Sound(0));
        Assert.True(k.ring.activeSelf && !k.chibang.activeSelf);

        // Each round waits up to 8 s for the ring. It then taps, expecting the ring hidden, the
        // wings shown, "fly", and voice c1, c2 or c3 for rounds 1 to 3.
        for (int i = 1; i <= 3; i++)
        {
            Assert.True(Host.RunUntil(() => k.ring.activeSelf, 8));
            Host.Tap(house);
            Assert.False(k.ring.activeSelf);
            Assert.True(k.chibang.activeSelf);
            Assert.Equal("fly", garten.currentState);
            Assert.Equal("c" + i, Host.Sound(0));
            if (i == 1)
            {
                Host.Run(2.7f);
                Assert.Equal("idle", garten.currentState);
                Assert.False(k.chibang.activeSelf);
                // After the first flight's 2.7 s, the earth's forward is within 0.2 of
                // Vector3.forward turned by Quaternion.Rotate with Euler(-83, 327, 33).
                Assert.True(Vector3.Distance(Quaternion.Rotate(Quaternion.Euler(-83, 327, 33), Vector3.forward), earth.forward) < 0.2f);
            }
        }
        Assert.True(Host.Ended());
        Assert.Equal("c4", Host.Sound(0));
        Assert.Null(Host.Sound(1));
        // After the third flight and the c4 ending, the earth faces Euler(-83, 327, 33)'s
        // counterpart Euler(67, 350, -10) within 0.1; replay turns it back to exactly
        // Vector3.forward.
        Assert.True(Vector3.Distance(Quaternion.Rotate(Quaternion.Euler(67, 350, -10), Vector3.forward), earth.forward) < 0.1f);

        k.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c0", Host.Sound(0));
        Assert.Equal("c5", Host.Sound(1));
        Assert.True(k.ring.activeSelf && !k.chibang.activeSelf);
        Assert.Equal(Vector3.forward, earth.forward);
        Assert.Empty(Host.Errors);
    }
    [Fact]
    public void StopCar_CarsStopDadTalksCarShrinksAndTheyWalkOffThenReplay()
    {
        Host.NewScene();
        // The "PutIn" to "walk" transition is registered with EngineHost before the lesson is
        // built; dad's animator is later seen leaving "PutIn".
        EngineHost.SetTransition("PutIn", "walk");
        GameObject line = null, boy = null;
        Animator dad = null, pang = null;
        // StopCar: the cars drive up and stop, dad is tapped and talks, the boy is tapped and the
        // car shrinks, and then they walk off.
        var s = Host.Lesson<StopCar>(l =>
        {
            var g = l.gameObject;
            l.clips = C(6);
            l.rings = Gos(g, "ring", 2);
            dad = Host.Add<Animator>(g, "mesh/zhubaba_01");
            pang = Host.Add<Animator>(g, "mesh/ar11_zhuxiaopang01");
            l.ZhuFather = dad.gameObject;
            l.FatherPhoto = Host.Child(g, "photo");
            l.cars = new[] { Host.Add<Animator>(g, "car0"), Host.Add<Animator>(g, "car1") };
            // The two cars start at local x -1 and -2. Within 1.2 s cars[0] has stopped at -0.1
            // and cars[1] is in "idle".
            l.cars[0].transform.localPosition = new Vector3(-1, 0, 0);
            l.cars[1].transform.localPosition = new Vector3(-2, 0, 0);
            line = Host.Box(g, "Line001", -4, 2);
            boy = Host.Box(g, "zhuxiaopang_01", 4, 2);
        });
        var car = s.cars[0];
        Host.Run(0.1f);
        Assert.Equal("c5", Host.Sound(1));
        Assert.Equal("c3", Host.Sound(0));
        Assert.Equal("move", car.currentState);
        Assert.Equal("NaoTou", pang.currentState);
        // Dad is hidden at start; he appears with his photo by the time rings[0] shows.
        Assert.False(dad.gameObject.activeSelf);

        Assert.True(Host.RunUntil(() => s.rings[0].activeSelf, 1.2f));
        Assert.Equal("idle", s.cars[1].currentState);
        Assert.Equal(-0.1f, car.transform.localPosition.x, 3);
        Assert.True(dad.gameObject.activeSelf && s.FatherPhoto.activeSelf);
        // Tapping Line001 hides the photo, sets dad to "fachou" and the boy to "Talk", and plays
        // c0. Half a second after rings[1], dad's local z is between 0.8 and 0.83.
        Host.Tap(line);
        Assert.False(s.FatherPhoto.activeSelf);
        Assert.Equal("fachou", dad.currentState);
        Assert.Equal("Talk", pang.currentState);
        Assert.Equal("c0", Host.Sound(0));
        Assert.True(Host.RunUntil(() => s.rings[1].activeSelf, 1));
        Host.Run(0.5f);
        Assert.InRange(dad.transform.localPosition.z, 0.8f, 0.83f);
        // Tapping the boy plays "ToSmall" with c1. Within 2.1 s the car is hidden, dad is in
        // "PutIn" with c2, and the end follows.
        Host.Tap(boy);
        Assert.Equal("ToSmall", pang.currentState);
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.RunUntil(() => !car.gameObject.activeSelf, 2.1f));
        Assert.Equal("PutIn", dad.currentState);
        Assert.Equal("c2", Host.Sound(0));
        Assert.True(Host.Ended());
        // After the end, dad stands at x 2.49 in "idle", c4 has played, and the car's scale x is
        // 0.1.
        Assert.Equal(2.49f, dad.transform.localPosition.x, 3);
        Assert.Equal("idle", dad.currentState);
        Assert.Equal("c4", Host.Sound(0));
        Assert.Null(Host.Sound(1));
        Assert.Equal(0.1f, car.transform.localScale.x, 3);

        // Replay restores c3 and c5, the car at full scale, the photo and the boy's "NaoTou", and
        // hides dad at the origin.
        s.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.Equal("c3", Host.Sound(0));
        Assert.Equal("c5", Host.Sound(1));
        Assert.True(car.gameObject.activeSelf && s.FatherPhoto.activeSelf && !dad.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, dad.transform.localPosition);
        Assert.Equal(Vector3.one, car.transform.localScale);
        Assert.Equal("NaoTou", pang.currentState);
        Assert.True(Host.RunUntil(() => s.rings[0].activeSelf, 1.2f));
        Assert.Empty(Host.Errors);
    }
    /// <summary>
    /// CampAR: tapping each animal once plays its slice of the shared video above it, and the
    /// fourth finished animal ends the lesson.
    /// </summary>
    [Fact]
    public void CampAR_EachAnimalPlaysItsVideoAboveItThenTheEndAndReplay()
    {
        Host.NewScene();
        // Jsoncontent is static; the test writes the video table itself. Entry i gets start i*1000
        // and duration 500, for example "shapi" at 1000. The test clears it again at the end.
        GetMovieData.Jsoncontent = "{\"BS0112MK2016BIKL.mp4\":[" + string.Join(",", new[] { "zhuxiaopang", "shapi", "tumeimei", "miaoxiaomei" }
            .Select((n, i) => "{\"name\":\"" + n + "\",\"start\":" + i * 1000 + ",\"duration\":500}")) + "]}";
        string[] names = { "zhuxiaopang_01", "shaxiaopi_01", "tumeimei_01", "miaoxiaomei_01" }, flags = { "Zhu", "Shapi", "Tu", "Miao" };
        GameObject[] animals = null, hints = null;
        var c = Host.Lesson<CampAR>(l =>
        {
            var g = l.gameObject;
            animals = names.Select((n, i) => { var a = Host.Box(g, n, i * 2 - 3); a.AddComponent<Animator>(); return a; }).ToArray();
            hints = Gos(g, "zhishi", 4);
            (l.zhuxiaopang, l.shaxiaopi, l.tumeimei, l.miaoxiaomei) = (animals[0], animals[1], animals[2], animals[3]);
            (l.zhishiZhu, l.zhishiShaPi, l.zhishiTu, l.zhishiMiao) = (hints[0], hints[1], hints[2], hints[3]);
            // CommonPlane carries the video player and is reparented over whichever animal is
            // tapped. Its ZhuExit child is the button that closes the video early.
            l.CommonPlane = Host.Add<EasyAR.VideoPlayerBaseBehaviour>(g, "CommonPlane").gameObject;
            Host.Box(g, "CommonPlane/ZhuExit");
            l.clickClip = Host.Clip("click"); l.bgClip = Host.Clip("bg"); l.againplay = Host.Clip("again");
        });
        var video = c.CommonPlane.GetComponent<EasyAR.VideoPlayerBaseBehaviour>();
        // After 0.1 s, audio[1] plays "bg" at volume 0.5, the plane is hidden, and the player's
        // path ends in the AR folder file.
        Host.Run(0.1f);
        var audio = c.GetComponents<AudioSource>();
        Assert.True(audio[1].isPlaying && audio[1].clip.name == "bg" && audio[1].volume == 0.5f);
        Assert.False(c.CommonPlane.activeSelf);
        Assert.EndsWith("/AR/BS0112MK2016BIKL.mp4", video.Path);
        // "click" is on audio[0] by 2 s. Taps are only accepted after the further 3 s, as the
        // replay below shows.
        Host.Run(2);
        Assert.Equal("click", audio[0].clip.name);
        Host.Run(3);

        // For animal i, the tap starts the video at moviePosition i*1000, parents the plane to the
        // animal at local (0, 1, 0), ducks bg to 0.1, plays "talk_01" and hides the hint. After
        // the 500 ms duration the plane closes, the animal's flag turns on and bg returns to 0.5.
        for (int i = 0; i < 4; i++)
        {
            var anim = animals[i].GetComponent<Animator>();
            Host.Tap(animals[i]);
            Assert.True(video.playing && c.CommonPlane.activeSelf);
            Assert.Equal(i * 1000, c.moviePosition);
            Assert.Same(animals[i].transform, c.CommonPlane.transform.parent);
            Assert.Equal(new Vector3(0, 1, 0), c.CommonPlane.transform.localPosition);
            Assert.Equal(0.1f, audio[1].volume);
            Assert.Equal("talk_01", anim.currentState);
            Assert.False(hints[i].activeSelf || anim.bools[flags[i]]);
            Host.Run(0.5f);
            Assert.False(video.playing || c.CommonPlane.activeSelf);
            Assert.True(anim.bools[flags[i]]);
            Assert.Equal(0.5f, audio[1].volume);
        }
        Assert.DoesNotContain("ReGame True", Host.Said);
        Assert.True(Host.Ended());
        // The end plays "again" on audio[0].
        Assert.True(audio[0].isPlaying && audio[0].clip.name == "again");

        c.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(hints.All(h => h.activeSelf));
        Host.Tap(animals[2]);   // too soon, as in the first run
        Assert.False(video.playing);
        // After the 5 s start-up the tap works. A second tap on the same animal after its video
        // does not start it again.
        Host.Run(5);
        Host.Tap(animals[2]);
        Assert.True(video.playing);
        Host.Run(0.5f);
        Host.Tap(animals[2]);   // each animal once
        Assert.False(video.playing);
        // A video left by its exit button counts, even when the next animal is tapped before its time.
        Host.Tap(animals[0]);
        Host.Tap(c.CommonPlane.transform.Find("ZhuExit").gameObject);
        Assert.False(video.playing || c.CommonPlane.activeSelf);
        // Animal 1 plays its full 0.5 s; with 2, 0 and 1 done, animal 3 completes the set, and
        // "ReGame True" must appear within 5 s.
        Host.Tap(animals[1]);
        Host.Run(0.5f);
        Host.Tap(animals[3]);
        Assert.True(Host.RunUntil(() => Host.Said.Last() == "ReGame True", 5));
        // Replay during a video closes it.
        c.ResetAll();
        Host.Run(5);
        Host.Tap(animals[0]);
        // A reset just after a tap must stop the video, hide the plane and restore bg volume to
        // 0.5.
        c.ResetAll();
        Host.Run(0.1f);
        Assert.False(video.playing || c.CommonPlane.activeSelf);
        Assert.Equal(0.5f, audio[1].volume);
        Assert.Empty(Host.Errors);
        GetMovieData.Jsoncontent = null;
    }
}
