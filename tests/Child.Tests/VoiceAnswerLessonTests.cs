/*
 * Plays each tap-and-voice lesson through a full round, then calls ResetAll at chosen moments to
 * check the replay. Go and R add named children to the lesson, with R also giving the child a
 * Renderer for Col to read, and Answer delivers a reply through ReceiveVoice. Checks follow what
 * the lesson shows, the clip names that Host.Sound and Host.Own report, and the messages in
 * Host.Said, where "ProgressBar", "Skill2" and "ReGame" with True or False bracket the recording,
 * the skip button and the round's end. The later resets land mid-walk, mid-scene or mid-recording,
 * then wait past the old timers' moments.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class VoiceAnswerLessonTests
{
    static GameObject Go(Component l, string path) => Host.Child(l.gameObject, path);
    static GameObject R(Component l, string path) { var g = Go(l, path); g.AddComponent<Renderer>(); return g; }
    static Color Col(GameObject g) => g.GetComponent<Renderer>().material.color;
    static void Answer(Component l) => l.gameObject.SendMessage("ReceiveVoice", null);   // the app's voice recogniser

    [Fact]
    public void ElectricityLampTapDarkensTheRoomAndTheSheepWeepsToTheEnd()
    {
        Host.NewScene();
        GameObject car = null, sheep = null, lamp = null;
        var l = Host.Lesson<ElectricityAR>(e =>
        {
            (e.room, e.sofa1, e.sofa2, e.sofa2_1, e.footcloth) = (R(e, "room"), R(e, "sofa1"), R(e, "sofa2"), R(e, "sofa2_1"), R(e, "footcloth"));
            (e.toy1, e.toy2, e.table, e.basketfall) = (R(e, "toy1"), R(e, "toy2"), R(e, "table"), R(e, "basketfall"));
            e.car = car = Go(e, "car"); car.AddComponent<Animator>(); Go(e, "car/a"); R(e, "car/body");
            e.juanjuanyang = sheep = Go(e, "sheep"); sheep.AddComponent<Animator>(); Go(e, "sheep/a"); R(e, "sheep/b"); R(e, "sheep/c");
            // The lamp is made with Host.Box, which gives it the Collider that the checks below
            // read.
            e.light = lamp = Host.Box(e.gameObject, "light_08_01", 2, 0);
            (e.refrigerato, e.television, e.airconditioner, e.frame) = (Go(e, "fridge"), Go(e, "tv"), Go(e, "air"), Go(e, "frame"));
            (e.star, e.tear, e.followSpot, e.zhishi) = (Go(e, "star"), Go(e, "tear"), Go(e, "spot"), Go(e, "zhishi"));
            e.audClip = Host.Clips("el", 4, 0.5f);
        });
        EngineHost.Step();
        Assert.Equal("el0", Host.Own(l));
        Host.Tap(lamp);                                  // before the hint: nothing happens
        Assert.True(lamp.activeSelf && lamp.GetComponent<Collider>().enabled);
        Assert.Equal(Color.white, Col(l.room));
        Assert.Equal("el0", Host.Own(l));
        // The hint zhishi must show within 7.1 s; only after that does a lamp tap take effect.
        Assert.True(Host.RunUntil(() => l.zhishi.activeSelf, 7.1f));
        Host.Tap(lamp);
        Assert.Equal(Color.black, Col(l.room));
        Assert.False(l.refrigerato.activeSelf);
        Assert.True(sheep.GetComponent<Animator>().bools["weep"]);
        // 11 s after the tap the car is gone and the star is up; 3 s later come the tear, the
        // follow spot and el2.
        Host.Run(11);
        Assert.False(car.activeSelf);
        Assert.True(l.star.activeSelf);
        Host.Run(3);
        Assert.True(l.tear.activeSelf && l.followSpot.activeSelf);
        Assert.Equal("el2", Host.Own(l));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 8.1f));
        Assert.Equal("el3", Host.Own(l));

        l.ResetAll();
        Host.Run(0.2f);
        // ResetAll sends ReGame False and brings back the car, the fridge and a tappable lamp.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(car.activeSelf && l.refrigerato.activeSelf && lamp.activeSelf && lamp.GetComponent<Collider>().enabled);
        // The room returns to grey at 0.59, not the white seen before the first tap.
        Assert.Equal(new Color(0.59f, 0.59f, 0.59f), Col(l.room));
        Assert.Equal("el0", Host.Own(l));
        Assert.False(l.zhishi.activeSelf);
        Assert.True(Host.RunUntil(() => l.zhishi.activeSelf, 7.1f));
        Host.Tap(lamp);                                  // play again 1 s after the tap: the car's old loop and the timers stop
        Host.Run(1);
        l.ResetAll();
        Host.Run(2.9f);
        // 3.9 s after the tap the car's rotation is still zero, so its old loop did not carry on.
        Assert.Equal(Vector3.zero, car.transform.localEulerAngles);
        // The old round would have raised the star 11 s and the tear and el2 14 s after the tap;
        // checking 16.9 s after it shows those timers were stopped, and the new round cannot reach
        // them without a tap.
        Host.Run(13);
        Assert.True(car.activeSelf && !l.tear.activeSelf && !l.star.activeSelf);
        Assert.NotEqual("el2", Host.Own(l));
        // No errors may be logged across the round and the resets.
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DangerWolfIsFlouredThenTrippedAfterTheTwoTaps()
    {
        Host.NewScene();
        GameObject spot = null, wolf = null;
        var l = Host.Lesson<DangerAR>(d =>
        {
            d.tumeimei = Go(d, "rabbit"); d.tumeimei.AddComponent<Animator>();
            // The wolf and the spot are made with Host.Box, the objects tapped below, and each has
            // a zhishi_01 child.
            d.daweilang = wolf = Host.Box(d.gameObject, "daweilang_01"); wolf.AddComponent<Animator>(); Go(d, "daweilang_01/zhishi_01");
            spot = Host.Box(d.gameObject, "ClickPosition"); Go(d, "ClickPosition/zhishi_01");
            (d.plank, d.flour, d.rope, d.start, d.rings, d.somobile) = (Go(d, "plank"), Go(d, "flour"), Go(d, "rope"), Go(d, "star"), Go(d, "rings"), Go(d, "smoke"));
            (d.clickClip, d.danger02, d.danger03, d.danger04, d.danger05, d.danger06, d.againClip) =
                (Host.Clip("click"), Host.Clip("d2"), Host.Clip("d3"), Host.Clip("d4"), Host.Clip("d5"), Host.Clip("d6"), Host.Clip("again"));
        });
        EngineHost.Step();                               // Start turns the lesson: put the tappables back apart
        wolf.transform.position = new Vector3(-2, 0, 0);
        spot.transform.position = new Vector3(2, 0, 0);
        // The intro plays d6 with the wolf and the rings hidden; the rings and the click prompt
        // must follow within 6.1 s.
        Assert.Equal("d6", Host.Own(l));
        Assert.False(wolf.activeSelf || l.rings.activeSelf);
        Assert.True(Host.RunUntil(() => l.rings.activeSelf, 6.1f));
        Assert.Equal("click", Host.Own(l));
        Host.Tap(spot);
        Assert.True(wolf.activeSelf);
        Assert.Equal("d3", Host.Own(l));
        // Within 10 s of the spot tap, the flour is gone, the smoke is up and the wolf is in
        // dizziness_11_01.
        Assert.True(Host.RunUntil(() => !l.flour.activeSelf, 10));
        Assert.True(l.somobile.activeSelf);
        Assert.Equal("dizziness_11_01", wolf.GetComponent<Animator>().currentState);
        var hint = wolf.transform.Find("zhishi_01").gameObject;
        // The wolf's own hint must show within 11.1 s; tapping the wolf hides it, and 2.3 s later
        // d5 plays.
        Assert.True(Host.RunUntil(() => hint.activeSelf, 11.1f));
        Host.Tap(wolf);
        Assert.False(hint.activeSelf);
        Host.Run(2.3f);
        Assert.Equal("d5", Host.Own(l));
        // The rope goes within 1 s more as the wolf reaches trip_11_02, and the star must show
        // within 2.1 s after that.
        Assert.True(Host.RunUntil(() => !l.rope.activeSelf, 1));
        Assert.Equal("trip_11_02", wolf.GetComponent<Animator>().currentState);
        Assert.True(Host.RunUntil(() => l.start.activeSelf, 2.1f));
        // By the time ReGame True is said, within 11.6 s, the star has gone and again is playing.
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 11.6f));
        Assert.False(l.start.activeSelf);
        Assert.Equal("again", Host.Own(l));

        l.ResetAll();
        EngineHost.Step();
        // One step after ResetAll, the flour and rope are back, the wolf and smoke are hidden, the
        // rabbit is reading and d6 is playing.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(l.flour.activeSelf && l.rope.activeSelf);
        Assert.False(wolf.activeSelf || l.somobile.activeSelf);
        Assert.Equal("reading_11_01", l.tumeimei.GetComponent<Animator>().currentState);
        Assert.Equal("d6", Host.Own(l));
        Host.Run(6.1f);
        Assert.Equal("click", Host.Own(l));
        l.ResetAll();                                    // with the rings up: they wait for the intro again
        Assert.False(l.rings.activeSelf);
        Assert.True(Host.RunUntil(() => l.rings.activeSelf, 6.1f));
        Host.Tap(spot);
        Assert.False(l.rings.activeSelf);                // one tap on the spot only
        Host.Run(3);
        l.ResetAll();                                    // mid-walk: the walk and its flour stop
        // 5.9 s keeps the check inside the new intro, whose rings take up to 6.1 s, so a moved
        // rabbit could only come from the old walk.
        Host.Run(5.9f);
        Assert.Equal(Vector3.zero, l.tumeimei.transform.localPosition);
        Assert.True(l.flour.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DryCamelDrinksAfterThreeTapsOnTheWaterMachine()
    {
        Host.NewScene();
        GameObject machine = null;
        var l = Host.Lesson<DryAR>(d =>
        {
            d.shapi = Go(d, "camel"); d.shapi.AddComponent<Animator>();
            (d.zhishi, d.water1, d.water2) = (Go(d, "zhishi"), Go(d, "water1"), Go(d, "water2"));
            machine = Host.Box(d.gameObject, "machine", 2, 0);
            (d.dianuixia, d.thurtyclip, d.machineclip, d.dry1clip, d.dry2clip, d.againClip, d.drinkclip) =
                (Host.Clip("dian"), Host.Clip("thirsty"), Host.Clip("machine", 0.5f), Host.Clip("dry1"), Host.Clip("dry2"), Host.Clip("again"), Host.Clip("drink"));
        });
        // The first step starts the camel walking with thirsty on the lesson's source; when the
        // hint shows, within 6.1 s, the camel is idle.
        EngineHost.Step();
        var camel = l.shapi.GetComponent<Animator>();
        Assert.Equal("thirsty", Host.Own(l));
        Assert.Equal("walk_01", camel.currentState);
        Assert.True(Host.RunUntil(() => l.zhishi.activeSelf, 6.1f));
        Assert.Equal("idle_01", camel.currentState);
        // water1's height is kept so the first tap's drop and the reset's return can be measured.
        float y = l.water1.transform.position.y;
        // Each of the three taps sets fetch_01_for and hides the hint; 2.1 s later the first tap
        // has lowered water1 by 0.075 with dry2 on the second source, and the second tap has
        // hidden both waters.
        for (int tap = 1; tap <= 3; tap++)
        {
            Host.Tap(machine);
            Assert.Equal("fetch_01_for", camel.currentState);
            Assert.False(l.zhishi.activeSelf);
            Host.Run(2.1f);
            if (tap == 1) { Assert.Equal(y - 0.075f, l.water1.transform.position.y, 3); Assert.Equal("dry2", Host.Own(l, 1)); }
            if (tap == 2) Assert.False(l.water1.activeSelf || l.water2.activeSelf);
            // Only the first two taps wait for the hint to return within 3 s; after the third, the
            // camel talks and does not drink.
            if (tap < 3) Assert.True(Host.RunUntil(() => l.zhishi.activeSelf, 3));
        }
        Assert.Equal("dry1", Host.Own(l, 1));
        Assert.True(camel.bools["talk"] && !camel.bools["drink"]);
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 8.1f));
        Assert.Equal("again", Host.Own(l, 1));

        l.ResetAll();
        EngineHost.Step();
        // ResetAll brings back both waters at their first height, the walk and thirsty.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(l.water1.activeSelf && l.water2.activeSelf);
        Assert.Equal(y, l.water1.transform.position.y, 3);
        Assert.Equal("walk_01", camel.currentState);
        Assert.Equal("thirsty", Host.Own(l));
        Assert.True(Host.RunUntil(() => l.zhishi.activeSelf, 6.1f));
        Host.Tap(machine);
        Host.Run(1);
        l.ResetAll();                                    // mid-step: the old water step and hint timer stop
        // The reset comes 1 s after a tap; 4.5 s later the hint is still hidden and water1 has not
        // moved, although the first round lowered water1 2.1 s after a tap, so the old step
        // stopped.
        Host.Run(4.5f);
        Assert.False(l.zhishi.activeSelf);
        Assert.Equal(y, l.water1.transform.position.y, 3);
        // The new intro's hint then comes within 1 s more, 5.5 s after the reset, inside the 6.1 s
        // of the first intro.
        Assert.True(Host.RunUntil(() => l.zhishi.activeSelf, 1));
        // A reset with the hint up hides it at once.
        l.ResetAll();
        Assert.False(l.zhishi.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CloudAnswerIsHeardThenSkippedAndTheTapPlaysTheThreeScenes()
    {
        Host.NewScene();
        GameObject pig = null;
        var l = Host.Lesson<CloudAR>(c =>
        {
            c.gameObject.AddComponent<Animation>();
            (c.Click, c.xiguapi, c.Toy_1, c.Toy_4, c.putao, c.HuaTong) = (Go(c, "click"), Go(c, "rind"), Go(c, "toy1"), Go(c, "toy4"), Go(c, "grapes"), Go(c, "mic"));
            c.Toy_3 = Go(c, "toy3"); c.Toy_3.AddComponent<Animation>();
            c.Star = Go(c, "star"); c.Star.AddComponent<ParticleSystem>();
            c.FixdedPosition = Go(c, "pivot");
            c.playVoice = Host.Clips("v", 20, 0.5f);
            pig = Host.Box(c.gameObject, "zhuxiaopang_01", 2, 0);
        });
        var anim = l.GetComponent<Animation>();
        // The first step plays v13 on the first sound and v19 on the second, with eat_02 running.
        EngineHost.Step();
        Assert.Equal("v13", Host.Sound(0));
        Assert.Equal("v19", Host.Sound(1));
        Assert.True(anim.IsPlaying("eat_02"));
        Assert.True(Host.RunUntil(() => !l.Toy_1.activeSelf, 3.1f));
        Host.Run(1.1f);
        Assert.Equal("v0", Host.Sound(0));
        // The mic must show within 12.1 s, with ProgressBar True sent and the pivot moved to (0,
        // 0.7, -1).
        Assert.True(Host.RunUntil(() => l.HuaTong.activeSelf, 12.1f));
        Assert.Equal("ProgressBar True", Host.Said.Last());
        Assert.Equal(new Vector3(0, 0.7f, -1), l.FixdedPosition.transform.localPosition);
        Host.Tap(pig);                                   // a tap while recording: "say it aloud", and the skip button
        Assert.Equal("v1", Host.Sound(0));
        Assert.Equal("Skill2 True", Host.Said.Last());
        // The reply plays v2; Skill then sends Skill2 False and ProgressBar False, hides the mic,
        // puts the pivot back at zero and plays v3.
        Answer(l);
        Assert.Equal("v2", Host.Sound(0));
        l.Skill();
        Assert.Equal(new[] { "Skill2 False", "ProgressBar False" }, Host.Said.Skip(Host.Said.Count - 2));
        Assert.False(l.HuaTong.activeSelf);
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        Assert.Equal("v3", Host.Sound(0));
        // The click prompt must come within 5.1 s; a tap on the pig hides it, and the grapes come
        // within 1.1 s with v5.
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 5.1f));
        Host.Tap(pig);
        Assert.False(l.Click.activeSelf);
        Assert.True(Host.RunUntil(() => l.putao.activeSelf, 1.1f));
        Assert.Equal("v5", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Toy_3.activeSelf, 10));
        Host.Run(0.1f);
        Assert.True(l.Toy_3.GetComponent<Animation>().IsPlaying("walk_01"));
        Assert.True(Host.RunUntil(() => l.Toy_4.activeSelf, 4.1f));
        Assert.Equal("v7", Host.Sound(0));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 8.1f));
        Assert.Equal("v9", Host.Sound(0));

        l.ResetAll();
        // ResetAll brings back Toy_1 and the eat_02 intro with v13, and hides the rind, Toy_4 and
        // the prompt.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(l.Toy_1.activeSelf);
        Assert.False(l.xiguapi.activeSelf || l.Toy_4.activeSelf || l.Click.activeSelf);
        Assert.Equal("v13", Host.Sound(0));
        Assert.True(anim.IsPlaying("eat_02"));
        Assert.True(Host.RunUntil(() => l.xiguapi.activeSelf, 5.1f));
        Host.Run(1.1f);
        Assert.Equal("v0", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.HuaTong.activeSelf, 12.1f));
        l.ResetAll();                                    // while recording: the mic goes
        Assert.False(l.HuaTong.activeSelf);
        // The mic must come back through a whole new intro, within 18.1 s.
        Assert.True(Host.RunUntil(() => l.HuaTong.activeSelf, 18.1f));
        l.Skill();
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 5.1f));
        Host.Tap(pig);
        Host.Run(2);
        int n = Host.Said.Count;
        l.ResetAll();                                    // in the grapes scene: the old scenes do not end the new round
        Assert.False(l.putao.activeSelf);
        // In the first run the chain from tap to ReGame True took at most 1.1 + 10 + 0.1 + 4.1 +
        // 8.1 = 23.4 s, so 2 + 25 = 27 s after the tap is past the point where the old scenes
        // would end.
        Host.Run(25);
        Assert.DoesNotContain("ReGame True", Host.Said.Skip(n));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FoodWithNoAnswerOffersTheSkipButtonThenTheTapPlaysTheStory()
    {
        Host.NewScene();
        GameObject pig = null;
        var l = Host.Lesson<FoodAR>(f =>
        {
            f.gameObject.AddComponent<Animation>();
            (f.Click, f.Toy_1, f.Toy_2, f.Toy_3, f.Star, f.Smoke) = (Go(f, "click"), Go(f, "toy1"), Go(f, "toy2"), Go(f, "toy3"), Go(f, "star"), Go(f, "smoke"));
            (f.xiguapi, f.huatong, f.FixdedPosition) = (Go(f, "rind"), Go(f, "mic"), Go(f, "pivot"));
            f.playVoice = Host.Clips("v", 20, 0.5f);
            pig = Host.Box(f.gameObject, "zhuxiaopang_01", 2, 0);
        });
        var anim = l.GetComponent<Animation>();
        // The first step plays v12 with fk01_eat01 and Toy_2 showing; the rind comes within 3.1 s
        // and the mic within 13.2 s more, with ProgressBar True.
        EngineHost.Step();
        Assert.Equal("v12", Host.Sound(0));
        Assert.True(anim.IsPlaying("fk01_eat01") && l.Toy_2.activeSelf);
        Assert.True(Host.RunUntil(() => l.xiguapi.activeSelf, 3.1f));
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 13.2f));
        Assert.Equal("ProgressBar True", Host.Said.Last());
        Host.Run(30);                                    // no answer: the lesson asks again and the app shows the skip button
        Assert.Equal("v1", Host.Sound(0));
        Assert.Equal("Skill2 True", Host.Said.Last());
        // Skill sends Skill2 False and ProgressBar False, plays v3 and hides the mic, as it does
        // when a reply was heard.
        l.Skill();
        Assert.Equal(new[] { "Skill2 False", "ProgressBar False" }, Host.Said.Skip(Host.Said.Count - 2));
        Assert.Equal("v3", Host.Sound(0));
        Assert.False(l.huatong.activeSelf);
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 5.1f));
        // After the tap the scenes follow: Toy_1 with v5 within 1.1 s, Toy_2 with v6 within 11.1
        // s, then Toy_3 within 12.1 s.
        Host.Tap(pig);
        Assert.True(Host.RunUntil(() => l.Toy_1.activeSelf, 1.1f));
        Assert.Equal("v5", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Toy_2.activeSelf, 11.1f));
        Assert.Equal("v6", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Toy_3.activeSelf, 12.1f));
        // The kiss must start within 5.1 s, with the lesson turned to 235 degrees about y, checked
        // to one decimal place.
        Assert.True(Host.RunUntil(() => anim.IsPlaying("fk01_kiss"), 5.1f));
        Assert.Equal(235, l.transform.eulerAngles.y, 1);
        Assert.True(Host.RunUntil(() => l.Smoke.activeSelf && !l.Toy_3.activeSelf, 1.1f));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 11.1f));
        Assert.Equal("v9", Host.Sound(0));

        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(l.Toy_2.activeSelf);
        Assert.False(l.xiguapi.activeSelf || l.Click.activeSelf);
        Assert.Equal("v12", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.xiguapi.activeSelf, 5.1f));
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 13.2f));
        Host.Run(56);
        int n = Host.Said.Count;
        l.ResetAll();                                    // 4 s before the recording's end: it does not end the new round
        // The pivot is back at zero straight after the reset.
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        Host.Run(5.5f);
        // 56 + 5.5 = 61.5 s after the mic is past the old recording's end, yet only ReGame False
        // has been said, so that end sent nothing.
        Assert.Equal(new[] { "ReGame False" }, Host.Said.Skip(n));
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 13.2f));
        l.Skill();
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 5.1f));
        Host.Tap(pig);
        Host.Run(2);
        n = Host.Said.Count;
        l.ResetAll();                                    // in the first scene: the old scenes do not end the new round
        // The new round reaches its mic within 5.1 + 13.2 = 18.3 s and then records for about 60
        // s, so it cannot end within 38 s; a ReGame True here could only come from the old scenes.
        Host.Run(38);
        Assert.DoesNotContain("ReGame True", Host.Said.Skip(n));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HealthOldWomanTripsAndTheTapCallsTheAmbulance()
    {
        Host.NewScene();
        GameObject woman = null;
        var l = Host.Lesson<HealthAR1>(h =>
        {
            h.oldman_05_01 = Go(h, "man1"); h.oldman_05_02 = Go(h, "man2"); h.car_05_01 = Go(h, "car");
            woman = h.oldwoman_05_01 = Host.Box(h.gameObject, "oldwoman_05_01", 2, 0);
            foreach (var g in new[] { h.oldman_05_01, h.oldman_05_02, h.car_05_01, woman }) g.AddComponent<Animator>();
            h.rings = Go(h, "rings"); h.rings.SetActive(false);
            (h.auiClip1, h.auiClip2, h.auiClip3, h.auiClip4, h.auiClip5, h.auiClip6) = (Host.Clip("a1"), Host.Clip("a2"), Host.Clip("a3"), Host.Clip("a4"), Host.Clip("a5"), Host.Clip("a6"));
            (h.bgClip, h.againClip) = (Host.Clip("bg"), Host.Clip("again"));
        });
        // The first step plays a1 on the lesson's source and bg on the second.
        EngineHost.Step();
        Assert.Equal("a1", Host.Own(l));
        Assert.Equal("bg", Host.Own(l, 1));
        Host.Run(5.1f);
        Assert.True(l.oldman_05_01.GetComponent<Animator>().bools["oldman1"]);
        Host.Run(2);
        Assert.Equal("a6", Host.Own(l));
        // The woman trips within 16 s and the rings show within 2.1 s, with a2 and a5 playing.
        Assert.True(Host.RunUntil(() => woman.GetComponent<Animator>().currentState == "trip_01", 16));
        Assert.True(Host.RunUntil(() => l.rings.activeSelf, 2.1f));
        Assert.Equal("a2", Host.Own(l));
        Assert.Equal("a5", Host.Own(l, 2));
        // Tapping the woman hides the rings and plays a3; once she leaves, within 7.1 s,
        // Host.Own(l, 2) is empty.
        Host.Tap(woman);
        Assert.False(l.rings.activeSelf);
        Assert.Equal("a3", Host.Own(l));
        Assert.True(Host.RunUntil(() => !woman.activeSelf, 7.1f));
        Assert.Null(Host.Own(l, 2));
        Assert.True(Host.RunUntil(() => !l.car_05_01.activeSelf, 2.1f));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 5.1f));
        Assert.Equal("again", Host.Own(l, 2));

        l.ResetAll();
        // ResetAll sends ReGame False and brings back all three people, with the woman at (2, 0,
        // 0), a1 playing and oldman1 cleared.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(woman.activeSelf && l.oldman_05_01.activeSelf && l.oldman_05_02.activeSelf);
        Assert.Equal(new Vector3(2, 0, 0), woman.transform.localPosition);
        Assert.Equal("a1", Host.Own(l));
        Assert.False(l.oldman_05_01.GetComponent<Animator>().bools["oldman1"]);
        Host.Run(11);
        l.ResetAll();                                    // in the walk home: the old walks and timers stop
        Host.Run(9.4f);
        // 9.4 s after the reset, the first man is still at the origin and the woman at her start,
        // so no old walk moved them.
        Assert.Equal(Vector3.zero, l.oldman_05_01.transform.localPosition);
        Assert.Equal(new Vector3(2, 0, 0), woman.transform.localPosition);
        Assert.True(Host.RunUntil(() => l.rings.activeSelf, 16.1f));
        l.ResetAll();                                    // the ring and the cry for help go
        Assert.False(l.rings.activeSelf);
        // a5 stops with the rings, which leaves Host.Own(l, 2) empty.
        Assert.Null(Host.Own(l, 2));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ListenAndThinkAnswerHeardRecordingRunsOutThenTheCatShowsThreeScenes()
    {
        Host.NewScene();
        GameObject cat = null;
        var l = Host.Lesson<ListenAndThinkAR>(a =>
        {
            a.gameObject.AddComponent<Animation>();
            (a.Click, a.huatong, a.stareffect, a.youyongchi, a.zhuozi, a.FixdedPosition) = (Go(a, "click"), Go(a, "mic"), Go(a, "stars"), Go(a, "pool"), Go(a, "table"), Go(a, "pivot"));
            a.shuizuguan = Go(a, "tank");
            a.fishes = Enumerable.Range(0, 5).Select(i => Host.Add<Animation>(a.shuizuguan, "f" + i)).ToArray();
            a.playVoice = Host.Clips("v", 20, 0.5f);
            cat = Host.Box(a.gameObject, "miaoxiaomei_01", 2, 0);
        });
        var anim = l.GetComponent<Animation>();
        // The first step plays v19 on the second sound and tiaowu_01, with the tank, the mic and
        // the fish hidden.
        EngineHost.Step();
        Assert.Equal("v19", Host.Sound(1));
        Assert.True(anim.IsPlaying("tiaowu_01"));
        Assert.False(l.shuizuguan.activeSelf || l.huatong.activeSelf || l.fishes[3].gameObject.activeSelf);
        // v0 and shuohua_01 come within 10.1 s; the mic, the stars, dihuatong_01 and ProgressBar
        // True come within 12.1 s more.
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", 10.1f));
        Assert.True(anim.IsPlaying("shuohua_01"));
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 12.1f));
        Assert.True(l.stareffect.activeSelf && anim.IsPlaying("dihuatong_01"));
        Assert.Equal("ProgressBar True", Host.Said.Last());
        // The reply plays v2 and the recording keeps running to its own end.
        Answer(l);
        Assert.Equal("v2", Host.Sound(0));
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v15", 54.1f));   // the countdown
        Assert.True(Host.RunUntil(() => !l.huatong.activeSelf, 6.1f));     // the recording ends on its own
        // Because a reply was heard, the skip button is never offered, yet the end still sends
        // Skill2 False and ProgressBar False.
        Assert.DoesNotContain("Skill2 True", Host.Said);
        Assert.Equal(new[] { "Skill2 False", "ProgressBar False" }, Host.Said.Skip(Host.Said.Count - 2));
        Assert.Equal("v3", Host.Sound(0));
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 5.1f));
        // After the tap the table comes within 1.1 s with v5, the pool within 14.1 s with the
        // pivot at (0, 3.78, -10.11), and the tank within 6.1 s with v7.
        Host.Tap(cat);
        Assert.True(Host.RunUntil(() => l.zhuozi.activeSelf, 1.1f));
        Assert.Equal("v5", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.youyongchi.activeSelf, 14.1f));
        Assert.Equal(new Vector3(0, 3.78f, -10.11f), l.FixdedPosition.transform.localPosition);
        Assert.True(Host.RunUntil(() => l.shuizuguan.activeSelf, 6.1f));
        Assert.Equal("v7", Host.Sound(0));
        Host.Run(1.1f);
        Assert.True(anim.IsPlaying("kanxiaoyu_01") && l.fishes[4].gameObject.activeSelf && l.fishes[0].IsPlaying("idle"));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 24.1f));
        Assert.Equal("v9", Host.Sound(0));

        l.ResetAll();
        // ResetAll hides the tank, the fish and the prompt, puts the pivot back and restarts
        // tiaowu_01.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.False(l.shuizuguan.activeSelf || l.fishes[3].gameObject.activeSelf || l.Click.activeSelf);
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        Assert.True(anim.IsPlaying("tiaowu_01"));
        // The mic returns within 22.1 s, about the 10.1 + 12.1 s the first intro took.
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 22.1f));
        l.Skill();                                       // the skip button, with no answer this time
        Assert.Equal("v3", Host.Sound(0));
        Assert.False(l.huatong.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LoneWolfAnswerThenSkipThenRainTreeAndSeedsAndTheReplayPutsTheCameraBack()
    {
        Host.NewScene();
        GameObject wolf = null;
        var l = Host.Lesson<LoneWolfAR>(w =>
        {
            w.gameObject.AddComponent<Animation>();
            (w.Click, w.huatong, w.Pen, w.tudi, w.wuzi, w.tree, w.shui, w.Rain) = (Go(w, "click"), Go(w, "mic"), Go(w, "pen"), Go(w, "land"), Go(w, "seeds"), Go(w, "tree"), Go(w, "water"), Go(w, "rain"));
            foreach (var g in new[] { w.yan = Go(w, "smoke"), w.yantree = Go(w, "treesmoke"), w.Star = Go(w, "star") }) g.AddComponent<ParticleSystem>();
            w.yu = Go(w, "fish"); w.yu.AddComponent<Animation>();
            w.food = new[] { Go(w, "meat"), Go(w, "bone") };
            w.FixdedPosition = Go(w, "pivot");
            w.playVoice = Host.Clips("v", 20, 0.5f);
            wolf = Host.Box(w.gameObject, "daweilang_01", 2, 0);
        });
        var anim = l.GetComponent<Animation>();
        // The pivot's transform is kept so the camera offset can be checked around the recording.
        var pivot = l.FixdedPosition.transform;
        // The first step plays v12 and fk12_eat01 with the bone shown; the meat goes within 5.6 s
        // as the smoke shows and v0 plays.
        EngineHost.Step();
        Assert.Equal("v12", Host.Sound(0));
        Assert.True(anim.IsPlaying("fk12_eat01") && l.food[1].activeSelf);
        Assert.True(Host.RunUntil(() => !l.food[0].activeSelf, 5.6f));
        Assert.True(l.yan.activeSelf);
        Assert.Equal("v0", Host.Sound(0));
        // The mic comes within 18.1 s, with ProgressBar True and the pivot at (0, 1, -1.2).
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 18.1f));
        Assert.Equal("ProgressBar True", Host.Said.Last());
        Assert.Equal(new Vector3(0, 1, -1.2f), pivot.localPosition);
        // The reply plays v2; Skill then ends the recording with Skill2 False and ProgressBar
        // False, plays v3 and puts the pivot at zero.
        Answer(l);
        Assert.Equal("v2", Host.Sound(0));
        l.Skill();
        Assert.Equal(new[] { "Skill2 False", "ProgressBar False" }, Host.Said.Skip(Host.Said.Count - 2));
        Assert.Equal("v3", Host.Sound(0));
        Assert.Equal(Vector3.zero, pivot.localPosition);
        // After the tap the rain and the land come within 1.1 s with v5, and 1.1 s later the fish
        // plays fk12_zhengzha.
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 5.1f));
        Host.Tap(wolf);
        Assert.True(Host.RunUntil(() => l.Rain.activeSelf, 1.1f));
        Assert.True(l.tudi.activeSelf);
        Assert.Equal("v5", Host.Sound(0));
        Host.Run(1.1f);
        Assert.True(l.yu.GetComponent<Animation>().IsPlaying("fk12_zhengzha"));
        // The tree comes within 12 s with the pivot still at zero, then the seeds and the pen
        // within 8.1 s, and fk12_fachou 1.1 s after that.
        Assert.True(Host.RunUntil(() => l.tree.activeSelf, 12));
        Assert.Equal(Vector3.zero, pivot.localPosition);
        Assert.True(Host.RunUntil(() => l.wuzi.activeSelf, 8.1f));
        Assert.True(l.Pen.activeSelf);
        Host.Run(1.1f);
        Assert.True(anim.IsPlaying("fk12_fachou"));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 8.5f));
        Assert.Equal("v9", Host.Sound(0));

        l.ResetAll();
        // ResetAll shows the meat again, hides the pen, the seeds and the rain, and restarts
        // fk12_eat01 with v12.
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(l.food[0].activeSelf);
        Assert.False(l.Pen.activeSelf || l.wuzi.activeSelf || l.Rain.activeSelf);
        Assert.Equal("v12", Host.Sound(0));
        Assert.True(anim.IsPlaying("fk12_eat01"));
        // The mic returns within 23.1 s, close to the 5.6 + 18.1 s the first intro took.
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 23.1f));
        l.ResetAll();                                    // play again while the camera pivot is moved for the recording
        // The reset puts the pivot back at zero at once.
        Assert.Equal(Vector3.zero, pivot.localPosition);
        Assert.Empty(Host.Errors);
    }
}
