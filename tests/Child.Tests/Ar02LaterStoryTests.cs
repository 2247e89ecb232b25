/*
 * Eight xUnit tests each drive one lesson from its first clip to "ReGame True", then replay it.
 * Each test starts with Host.NewScene and gives Host.Lesson a setup callback. The callback fills
 * the lesson's public fields and builds the child objects the lesson finds by path. The test then
 * advances time and checks the clips on channel 0, the UI lines collected in Host.Said and the
 * objects' states. After ResetAll it checks that the opening comes back; several tests also replay
 * mid-story to check that nothing from the interrupted run fires later. Every test ends by
 * asserting that Host.Errors is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The later AR02 stories and the K3 voice lessons, each run from its start to its end and its replay.</summary>
public class Ar02LaterStoryTests
{
    /// <summary>
    /// A path under the lesson's own object. The setups call C without using the result for objects
    /// the lesson only finds by name, so that those paths exist before the lesson starts.
    /// </summary>
    static GameObject C(Component l, string path) => Host.Child(l.gameObject, path);
    /// <summary>
    /// "FixdedPosition" is looked up under the lesson's grandparent, spelled as the tests build it.
    /// Fixed(x) in a setup makes it before the lesson runs; Fixed(l) later reads the same object
    /// back, for example to check that its localPosition returns to zero.
    /// </summary>
    static GameObject Fixed(Component l) => Host.Child(l.transform.parent.parent.gameObject, "FixdedPosition");
    /// <summary>
    /// True once the clip now on channel 0 has the given name, within max seconds (120 by default).
    /// It only sees the current clip, so call it before a later clip can replace the one awaited.
    /// </summary>
    static bool Heard(string clip, float max = 120) => Host.RunUntil(() => Host.Sound(0) == clip, max);
    /// <summary>
    /// True once the line appears anywhere in Host.Said, even if later lines follow. Where the
    /// latest line matters, the tests compare Said.Last() instead.
    /// </summary>
    static bool Told(string said, float max = 120) => Host.RunUntil(() => Host.Said.Contains(said), max);

    [Fact]
    public void BabyIsLost_RabbitAsksRecordsThenTellsTheKiteStoryAndReplays()
    {
        // Each test starts from a fresh scene, so the Said, Sound and Errors state of one test
        // cannot leak into the next.
        Host.NewScene();
        GameObject rabbit = null, kite = null;
        var l = Host.Lesson<AR02_09TheBabyIsLost>(x =>
        {
            // Ten clips of half a second each. The assertions read them by name, c0 to c9, as
            // prefix plus index.
            x.clips = Host.Clips("c", 10, 0.5f);
            x.Ring = C(x, "ring"); x.huaTong = C(x, "mic");
            Host.Add<Animation>(x.gameObject, "fk13_tumeimei");
            C(x, "fk13_tumeimei/Hedra01"); C(x, "fk02_09_tianxinmao"); C(x, "pic");
            C(x, "fk02_09_tumeimei/fk02_09_weijin01"); C(x, "fk02_09_tumeimei/fk02_09_weijin02");
            kite = C(x, "fk02_09_tumeimei/fk02_09_fengzheng");
            Fixed(x);
            rabbit = Host.Box(x.gameObject, "tumeimei_01");
        });
        // The opening clip c0 must be on channel 0 within 3 s, while channel 1 holds c9, the last
        // of the ten.
        Assert.True(Heard("c0", 3));
        Assert.Equal("c9", Host.Sound(1));
        Host.Tap(rabbit);                       // a tap while the rabbit still asks: nothing happens
        Assert.Empty(Host.Said);
        // The prompt arrives within 14 s of the opening, and the microphone object is shown with
        // it.
        Assert.True(Told("ProgressBar True", 14));
        Assert.True(l.huaTong.activeSelf);
        // A tap while recording gives "Skill2 True" as the newest UI line.
        Host.Tap(rabbit);
        Assert.Equal("Skill2 True", Host.Said.Last());
        // Calls Skill as the app would. The test expects c1 on channel 0 at once, with no frame
        // stepped, and the microphone hidden.
        l.Skill();
        Assert.Equal("c1", Host.Sound(0));
        Assert.False(l.huaTong.activeSelf);
        // The ring appears within a second after Skill; the tap on the rabbit hides it in the same
        // call.
        Assert.True(Host.RunUntil(() => l.Ring.activeSelf, 1));
        Host.Tap(rabbit);
        Assert.False(l.Ring.activeSelf);
        // After the ring, the story runs to "ReGame True" within 30 s, ending on c7 with the kite
        // visible in the hierarchy.
        Assert.True(Told("ReGame True", 30));
        Assert.Equal("c7", Host.Sound(0));
        Assert.True(kite.activeInHierarchy);

        // ResetAll sends "ReGame False" before returning, since it is the last line right after
        // the call. It also hides the kite's parent, and c0 must then start again within 3 s.
        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.False(kite.transform.parent.gameObject.activeSelf);
        Assert.True(Heard("c0", 3));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheMom_CatAsksRecordsThenShowsFlowerPictureAndFoodsAndReplays()
    {
        Host.NewScene();
        Material m0 = new Material { name = "m0" }, m1 = new Material { name = "m1" };
        GameObject cat = null, pic = null;
        var l = Host.Lesson<AR02_10TheMom>(x =>
        {
            x.clips = Host.Clips("c", 10, 0.5f);
            x.Ring = C(x, "ring"); x.huaTong = C(x, "mic"); x.flower = C(x, "flower");
            x.foods = new[] { C(x, "food0"), C(x, "food1") };
            x.mat = new[] { m0, m1 };
            Host.Add<Animator>(x.gameObject, "fk02_10");
            pic = C(x, "pic"); pic.AddComponent<MeshRenderer>();
            Fixed(x);
            cat = Host.Box(x.gameObject, "miaoxiaomei_01");
        });
        var anim = l.transform.Find("fk02_10").GetComponent<Animator>();
        // One second in, the "fk02_10" Animator has its ToStart bool set.
        Host.Run(1);
        Assert.True(anim.bools["ToStart"]);
        Assert.True(Heard("c0", 7));
        Assert.True(Told("ProgressBar True", 14));
        Assert.True(anim.bools["ToDiHuaTong"]);
        l.Skill();
        // The whole Said list is compared. Before the tap, the lesson has sent only the prompt;
        // Skill adds "Skill2 False" and then "ProgressBar False", in that order.
        Assert.Equal(new[] { "ProgressBar True", "Skill2 False", "ProgressBar False" }, Host.Said);
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Ring.activeSelf, 1));
        Host.Tap(cat);
        Assert.True(Heard("c3", 2));
        Assert.True(Host.RunUntil(() => l.flower.activeSelf, 5));
        Assert.True(Heard("c4", 6));
        // By the time c4 plays, the picture's renderer holds the second material given in mat.
        Assert.Same(m1, pic.GetComponent<Renderer>().material);
        Assert.True(Heard("c5", 6));
        Assert.True(l.foods.All(f => f.activeSelf) && anim.bools["anim2"]);
        Assert.True(Told("ReGame True", 12));
        Assert.Equal("c6", Host.Sound(0));
        // At the end of the story, FixdedPosition sits at local zero.
        Assert.Equal(Vector3.zero, Fixed(l).transform.localPosition);

        l.ResetAll();
        // After replay the foods and the ring are hidden again, and c0 returns within 7 s.
        Assert.False(l.foods[0].activeSelf || l.Ring.activeSelf);
        Assert.True(Heard("c0", 7));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Birthday_MonkeyAsksRecordsThenRunsWithPinwheelClockAndMusicBoxAndReplays()
    {
        Host.NewScene();
        GameObject box = null, monkey = null;
        var l = Host.Lesson<AR02_11Birthday>(x =>
        {
            x.clips = Host.Clips("c", 10, 0.5f);
            x.Ring = C(x, "ring"); x.huaTong = C(x, "mic");
            monkey = C(x, "fk02_11"); monkey.AddComponent<Animator>();
            C(x, "fk02_11/fk02_11_01"); C(x, "fk02_11/huabi_01"); C(x, "fk02_11/clound_02");
            C(x, "fk02_11_bayinhe"); C(x, "fk02_11_zhongbiao");
            Fixed(x);
            box = Host.Box(x.gameObject, "Box001");
        });
        var anim = monkey.GetComponent<Animator>();
        Assert.True(Heard("c0", 4));
        // The brush under the monkey is hidden during the opening and shown again by ResetAll (see
        // below).
        Assert.False(l.transform.Find("fk02_11/huabi_01").gameObject.activeSelf);
        Assert.True(Told("ProgressBar True", 12));
        // At the prompt, the monkey's Animator is in state "dihuatong"; after ResetAll it is back
        // in "talk01".
        Assert.Equal("dihuatong", anim.currentState);
        l.Skill();
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Ring.activeSelf, 1));
        Host.Tap(box);
        Assert.True(Heard("c3", 2));
        Assert.True(Host.RunUntil(() => anim.currentState == "run", 4));
        Assert.True(l.transform.Find("fk02_11/fk02_11_01").gameObject.activeSelf);
        Assert.True(Heard("c4", 4));
        // Once c4 plays, the monkey is back at local zero and the clock is shown. By c5 the monkey
        // is hidden and the music box is shown.
        Assert.Equal(Vector3.zero, monkey.transform.localPosition);
        Assert.True(l.transform.Find("fk02_11_zhongbiao").gameObject.activeSelf);
        Assert.True(Heard("c5", 5));
        Assert.False(monkey.activeSelf);
        Assert.True(l.transform.Find("fk02_11_bayinhe").gameObject.activeSelf);
        Assert.True(Told("ReGame True", 6));
        Assert.Equal("c6", Host.Sound(0));

        l.ResetAll();
        Assert.True(monkey.activeSelf && l.transform.Find("fk02_11/huabi_01").gameObject.activeSelf);
        Assert.Equal("talk01", anim.currentState);
        Assert.True(Heard("c0", 4));
        Assert.True(Host.RunUntil(() => Host.Said.Last() == "ProgressBar True", 12));
        l.ResetAll();                           // replay while recording: no microphone, the old timers do not fire
        Assert.False(l.huaTong.activeSelf);
        // Forty seconds later "ProgressBar True", from the replay's own prompt, is still the
        // newest line. No "Skill2" or "ProgressBar False" from the timers of the cut recording
        // arrives.
        Host.Run(40);
        Assert.Equal("ProgressBar True", Host.Said.Last());
        l.Skill();
        Assert.True(Host.RunUntil(() => l.Ring.activeSelf, 1));
        Host.Tap(box);
        Assert.True(Host.RunUntil(() => anim.currentState == "run", 5));
        l.ResetAll();                           // replay mid-run: no pinwheel, no drift, no clock
        Assert.False(l.transform.Find("fk02_11/fk02_11_01").gameObject.activeSelf);
        // Four seconds after the mid-run replay, the monkey has not moved from zero and the clock
        // stays hidden. The tweens and timers of the interrupted run did not go on.
        Host.Run(4);
        Assert.Equal(Vector3.zero, monkey.transform.localPosition);
        Assert.False(l.transform.Find("fk02_11_zhongbiao").gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GrandFatherCrutch_ShapiDrawsAsksRecordsThenFoldsThePaperBoatAndReplays()
    {
        Host.NewScene();
        GameObject shapi = null, model = null, effect = null, boat = null;
        var l = Host.Lesson<AR02_12GrandFatherCrutch>(x =>
        {
            x.clips = Host.Clips("c", 10, 0.5f);
            x.Ring = C(x, "ring"); x.huaTong = C(x, "mic"); x.TheGreatWall = C(x, "wall");
            x.huabi = C(x, "brush"); x.huaBan = C(x, "board");
            model = C(x, "fk02_12_shapi01"); model.AddComponent<Animator>();
            foreach (var p in new[] { "zhi01", "zhi02", "zhibei" }) C(x, "fk02_12_shapi01/fk02_12_" + p);
            boat = C(x, "fk02_12_shapi01/fk02_12_zhichuan");
            C(x, "pic");
            shapi = C(x, "fk02_01"); shapi.AddComponent<Animation>();
            effect = C(x, "fk02_01/effect");
            // "effectPos" is placed under the lesson's grandparent at (2, 2, 0). The effect must
            // end at exactly that world position (checked below).
            Host.Child(x.transform.parent.parent.gameObject, "effectPos").transform.position = new Vector3(2, 2, 0);
            Fixed(x);
            Host.Box(x.gameObject, "shaxiaopi_01");
        });
        // After 3.5 s of drawing, the effect and the brush are shown; the wall follows within 3 s.
        Host.Run(3.5f);
        Assert.True(effect.activeSelf && l.huabi.activeSelf);
        Assert.True(Host.RunUntil(() => l.TheGreatWall.activeSelf, 3));
        Assert.Equal(new Vector3(2, 2, 0), effect.transform.position);
        Assert.True(Heard("c0", 4));
        // Shapi has turned to 180 degrees about y, compared to one decimal place.
        Assert.Equal(180, shapi.transform.eulerAngles.y, 1);
        Assert.False(l.TheGreatWall.activeSelf || l.huabi.activeSelf || l.huaBan.activeSelf);
        Assert.True(Told("ProgressBar True", 13));
        // A tap during recording sends "Skill2 True".
        Host.Tap(l.transform.Find("shaxiaopi_01").gameObject);
        Assert.Equal("Skill2 True", Host.Said.Last());
        l.Skill();
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Ring.activeSelf, 1));
        Host.Tap(l.transform.Find("shaxiaopi_01").gameObject);
        Assert.True(Heard("c3", 2));
        // Within 5 s of c3 the paper boat shows, shapi is hidden and the model's Animator has
        // ToPlay1 set.
        Assert.True(Host.RunUntil(() => boat.activeSelf, 5));
        Assert.False(shapi.activeSelf);
        Assert.True(model.GetComponent<Animator>().bools["ToPlay1"]);
        Assert.True(Heard("c4", 5));
        Assert.True(Heard("c5", 6));
        Assert.True(Told("ReGame True", 7));
        Assert.Equal("c6", Host.Sound(0));

        // The page's parent is moved first, so the zero checked below is shapi's local position
        // and not its world position.
        l.transform.parent.position = Vector3.one;
        l.ResetAll();
        Assert.True(shapi.activeSelf && l.huabi.activeSelf && !model.activeSelf);
        Assert.Equal(Vector3.zero, shapi.transform.localPosition);
        Assert.True(Host.RunUntil(() => effect.activeSelf, 4));
        l.ResetAll();                           // replay mid-drawing: the old flight does not ask
        // Six seconds after the replay cut the drawing, the microphone has not appeared early. The
        // new run reaches c0 and its own prompt in the usual order.
        Host.Run(6);
        Assert.False(l.huaTong.activeSelf);
        Assert.True(Heard("c0", 7));
        Assert.True(Host.RunUntil(() => Host.Said.Last() == "ProgressBar True", 13));
        l.ResetAll();                           // replay while recording: the old timers do not fire
        Host.Run(40);
        Assert.Equal("ProgressBar True", Host.Said.Last());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BeautifulPattern_PigAsksWaitsForAnAnswerThenDrumsKnocksShowsThePatternAndReplays()
    {
        Host.NewScene();
        Material m0 = new Material { name = "m0" }, m1 = new Material { name = "m1" };
        GameObject pig = null, pic = null;
        var l = Host.Lesson<AR02_13BeautifulPattern>(x =>
        {
            // Twelve clips here. The assertions use c10 as channel 1's sound and c11 as the
            // repeated question.
            x.clips = Host.Clips("c", 12, 0.5f);
            x.Ring = C(x, "ring"); x.huaTong = C(x, "mic"); x.mat = new[] { m0, m1 };
            pic = C(x, "pic"); pic.AddComponent<MeshRenderer>();
            pig = C(x, "fk02_13"); pig.AddComponent<Animator>();
            foreach (var p in new[] { "fk02_13_gu", "fk02_13_guchui01", "fk02_13_guchui02", "fk02_13_men", "xigua_01", "guapi_01" })
                C(x, "fk02_13/" + p);
            Fixed(x);
            Host.Box(x.gameObject, "zhuxiaopang_01");
        });
        var anim = pig.GetComponent<Animator>();
        Assert.True(Heard("c0", 3));
        // Channel 1 holds c10 during the opening, while the watermelon under the pig stays hidden
        // until replay.
        Assert.Equal("c10", Host.Sound(1));
        Assert.False(pig.transform.Find("xigua_01").gameObject.activeSelf);
        Assert.True(Told("ProgressBar True", 16));
        // With the prompt, the microphone shows and the Animator's ToDiHuaTong is set.
        Assert.True(l.huaTong.activeSelf && anim.bools["ToDiHuaTong"]);
        Assert.True(Heard("c11", 31));          // the child says nothing: the pig asks again and the skip button shows
        Assert.Equal("Skill2 True", Host.Said.Last());
        l.Skill();
        Assert.Equal("c1", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Ring.activeSelf, 1));
        Host.Tap(l.transform.Find("zhuxiaopang_01").gameObject);
        Assert.True(Heard("c3", 2));
        Assert.True(Host.RunUntil(() => pig.transform.Find("fk02_13_gu").gameObject.activeSelf, 5));
        Assert.True(Heard("c4", 4));
        Assert.True(Host.RunUntil(() => pig.transform.Find("fk02_13_men").gameObject.activeSelf, 2));
        Assert.True(anim.bools["ToQiaoMen"]);
        Assert.True(Heard("c5", 5));
        // At c5 the picture still uses the first material; by "ReGame True" it has switched to the
        // second, and the story ends on c8.
        Assert.Same(m0, pic.GetComponent<Renderer>().material);
        Assert.Equal(Vector3.zero, pig.transform.localPosition);
        Assert.True(Told("ReGame True", 7));
        Assert.Same(m1, pic.GetComponent<Renderer>().material);
        Assert.Equal("c8", Host.Sound(0));

        l.ResetAll();
        // Replay hides the picture and the ring, shows the watermelon again, sets ToStart and puts
        // FixdedPosition back at local zero.
        Assert.False(pic.activeSelf || l.Ring.activeSelf);
        Assert.True(pig.transform.Find("xigua_01").gameObject.activeSelf && anim.bools["ToStart"]);
        Assert.Equal(Vector3.zero, Fixed(l).transform.localPosition);
        Assert.True(Heard("c0", 3));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DreamInArtGallery_ShapiDrawsAsksRecordsThenMonsterBirdsAndPaintingAndReplays()
    {
        Host.NewScene();
        Material m0 = new Material { name = "m0" }, m1 = new Material { name = "m1" };
        GameObject shapi = null, effect = null, pic = null, tap = null;
        var l = Host.Lesson<AR02_15TheDreamInArtGallery>(x =>
        {
            x.clips = Host.Clips("c", 10, 0.5f);
            x.Ring = C(x, "ring"); x.huaTong = C(x, "mic"); x.TheGreatWall = C(x, "wall");
            x.huabi = C(x, "brush"); x.huaBan = C(x, "board"); x.mat = new[] { m0, m1 };
            shapi = C(x, "fk02_01"); shapi.AddComponent<Animation>();
            effect = C(x, "fk02_01/effect");
            // Here the effect's target, "effectPos", is a child of "fk02_01" at world (1, 2, 0).
            C(x, "fk02_01/effectPos").transform.position = new Vector3(1, 2, 0);
            pic = C(x, "pic"); pic.AddComponent<MeshRenderer>();
            C(x, "fk02_bird"); C(x, "fk02_guaishou");
            Fixed(x);
            tap = Host.Box(x.gameObject, "shaxiaopi_01");
        });
        Host.Run(3.5f);
        Assert.True(effect.activeSelf);
        Assert.True(Host.RunUntil(() => l.TheGreatWall.activeSelf, 3));
        Assert.Equal(new Vector3(1, 2, 0), effect.transform.position);
        Assert.True(Heard("c0", 4));
        Assert.Equal(180, shapi.transform.eulerAngles.y, 1);
        // When c0 plays, the wall, brush and microphone are all hidden; the microphone shows only
        // with "ProgressBar True".
        Assert.False(l.TheGreatWall.activeSelf || l.huabi.activeSelf || l.huaTong.activeSelf);
        Assert.True(Told("ProgressBar True", 13));
        Assert.True(l.huaTong.activeSelf);
        l.Skill();
        // As in the TheMom test, the full Said list holds only the prompt and Skill's two lines;
        // this test taps nothing during recording.
        Assert.Equal(new[] { "ProgressBar True", "Skill2 False", "ProgressBar False" }, Host.Said);
        Assert.False(l.huaTong.activeSelf);
        Assert.True(Host.RunUntil(() => l.Ring.activeSelf, 1));
        Host.Tap(tap);
        Assert.True(Heard("c3", 2));
        Assert.True(Host.RunUntil(() => l.transform.Find("fk02_guaishou").gameObject.activeSelf, 3));
        // While the monster shows, FixdedPosition has left local zero; ResetAll brings it back
        // (checked after replay).
        Assert.NotEqual(Vector3.zero, Fixed(l).transform.localPosition);
        Assert.True(Heard("c4", 4));
        Assert.True(l.transform.Find("fk02_bird").gameObject.activeSelf);
        Assert.True(Heard("c5", 5));
        Assert.True(pic.activeSelf);
        Assert.Same(m0, pic.GetComponent<Renderer>().material);
        Assert.True(Told("ReGame True", 7));
        Assert.Same(m1, pic.GetComponent<Renderer>().material);
        Assert.Equal("c6", Host.Sound(0));

        l.ResetAll();
        Assert.False(pic.activeSelf || l.Ring.activeSelf);
        Assert.True(l.huabi.activeSelf && l.huaBan.activeSelf);
        Assert.Equal(Vector3.zero, Fixed(l).transform.localPosition);
        Assert.True(Host.RunUntil(() => effect.activeSelf, 4));
        Assert.True(Heard("c0", 7));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ChuangKe_ShapiDrawsAsksHearsTheAnswerThenBuildingGiraffeAndDadAndReplays()
    {
        Host.NewScene();
        GameObject tap = null;
        var l = Host.Lesson<ChuangKeAR>(x =>
        {
            // Twenty clips named v0 to v19. The story skips numbers, for example v5, v13, v6, v12,
            // v7 and then v9 at the end.
            x.playVoice = Host.Clips("v", 20, 0.5f);
            x.gameObject.AddComponent<Animation>();
            // Every public GameObject field of the lesson gets a child named after the field, so
            // each object the lesson reads exists.
            foreach (var f in typeof(ChuangKeAR).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                f.SetValue(x, C(x, f.Name));
            x.baba.AddComponent<Animation>();
            x.EffectPos.transform.position = new Vector3(2, 2, 0);
            // FixedPostion, spelled as the lesson's field, is pointed at the shared FixdedPosition
            // object.
            x.FixedPostion = Fixed(x).transform;
            tap = Host.Box(x.gameObject, "shaxiaopi_01");
        });
        var anim = l.GetComponent<Animation>();
        Host.Run(3.5f);
        // The drawing phase shows the effect and the brush, and plays the "fk02_huahua" clip on
        // the lesson's own Animation.
        Assert.True(l.Effect.activeSelf && l.huabi.activeSelf && anim.IsPlaying("fk02_huahua"));
        Assert.True(Host.RunUntil(() => l.Changcheng.activeSelf, 3));
        Assert.True(Heard("v0", 4));
        Assert.True(l.huatong.activeSelf);
        Assert.False(l.huabi.activeSelf || l.huaban.activeSelf || l.Changcheng.activeSelf);
        Assert.True(Told("ProgressBar True", 13));
        Host.Tap(tap);                          // the child taps instead of speaking: "say it aloud"
        Assert.Equal("v1", Host.Sound(0));
        Assert.Equal("Skill2 True", Host.Said.Last());
        l.gameObject.SendMessage("ReceiveVoice", null);          // the app heard the answer
        // The answer moves channel 0 to v2 at once; Skill then moves it to v3 and ends the
        // progress bar.
        Assert.Equal("v2", Host.Sound(0));
        l.Skill();
        Assert.Equal("v3", Host.Sound(0));
        Assert.Equal("ProgressBar False", Host.Said.Last());
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 6));
        Host.Tap(tap);
        Assert.True(Heard("v5", 2));
        // Right after v5, the building and the flying birds are both shown.
        Assert.True(l.lou.activeSelf && l.birdfly.activeSelf);
        Assert.True(Heard("v13", 6));
        Assert.True(Heard("v6", 8));
        Assert.True(l.changjinglu.activeSelf && l.tizi.activeSelf);
        Assert.True(Host.RunUntil(() => l.shuye.activeSelf, 6));
        Assert.True(Heard("v12", 3));
        Assert.True(Heard("v7", 6));
        Assert.True(l.baba.activeSelf);
        // When "fk02_bishengao" plays, the lesson's own object is at world (-10, 0, 0); ResetAll
        // returns it to zero.
        Assert.True(Host.RunUntil(() => anim.IsPlaying("fk02_bishengao"), 8));
        Assert.Equal(new Vector3(-10, 0, 0), l.transform.position);
        Assert.True(Told("ReGame True", 8));
        Assert.Equal("v9", Host.Sound(0));

        l.ResetAll();
        Assert.False(l.baba.activeSelf || l.Click.activeSelf || l.huatong.activeSelf);
        // The replay also restarts "fk02_huahua", and v0 comes again within 10 s.
        Assert.True(l.huaban.activeSelf && l.huabi.activeSelf);      // board and brush for the drawing again
        Assert.True(anim.IsPlaying("fk02_huahua"));
        Assert.Equal(Vector3.zero, l.transform.position);
        Assert.True(Heard("v0", 10));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LongAndLong_SheepObservesAsksRecordsThenBathEatingAndJumpRopeAndReplays()
    {
        Host.NewScene();
        GameObject sheep = null, pos = null;
        var l = Host.Lesson<LongAndLongAR>(x =>
        {
            x.playVoice = Host.Clips("v", 20, 0.5f);
            x.gameObject.AddComponent<Animation>();
            foreach (var f in typeof(LongAndLongAR).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                f.SetValue(x, C(x, f.Name));
            x.Toy_3.AddComponent<Animation>();
            // pos1 and pos2 are the water's two places: pos2 while the star shows, pos1 again
            // after replay.
            x.pos1.transform.position = new Vector3(1, 1, 0); x.pos2.transform.position = new Vector3(2, -1, 0);
            // "POS" under the lesson's grandparent is where FixdedPosition ends in world space at
            // the close of the story.
            pos = Host.Child(x.transform.parent.parent.gameObject, "POS");
            pos.transform.position = new Vector3(3, 3, -3);
            sheep = Host.Box(x.gameObject, "juanjuanyang_01", -2);
        });
        var anim = l.GetComponent<Animation>();
        Assert.True(Heard("v0", 3));
        // The opening plays v0 with the "fk03_guancha" Animation clip on the lesson.
        Assert.True(anim.IsPlaying("fk03_guancha"));
        Assert.True(Told("ProgressBar True", 13));
        Assert.True(l.HuaTong.activeSelf && !l.fangdajing.activeSelf && anim.IsPlaying("fk03_dihuatong"));
        // While recording, FixdedPosition is held at local (0, 0.7, -1); after Skill it is back at
        // local zero.
        Assert.Equal(new Vector3(0, 0.7f, -1), l.FixdedPosition.transform.localPosition);
        Assert.True(Heard("v15", 55));          // six seconds left to answer
        l.Skill();
        Assert.Equal("v3", Host.Sound(0));
        Assert.Equal("ProgressBar False", Host.Said.Last());
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        Assert.True(Host.RunUntil(() => l.Click.activeSelf, 6));
        Host.Tap(sheep);
        Assert.True(Heard("v5", 2));
        Assert.True(l.Toy_3.activeSelf);
        Assert.True(Heard("v13", 4));
        // The bath runs on Toy_3's own Animation as "fk03_xizao", during v13.
        Assert.True(l.Toy_3.GetComponent<Animation>().IsPlaying("fk03_xizao"));
        Assert.True(Heard("v14", 2));
        Assert.True(l.Water.activeSelf);
        Assert.True(Host.RunUntil(() => l.Star.activeSelf, 4));
        Assert.Equal(l.pos2.transform.position, l.Water.transform.position);
        Assert.True(Heard("v6", 2));
        Assert.True(l.Toy_4.activeSelf && l.Toy_5.activeSelf);
        Assert.True(Heard("v12", 4));
        Assert.True(anim.IsPlaying("fk03_eat"));
        Assert.True(Heard("v7", 6));
        // By v7, Toy_6 has replaced Toy_4; jump rope follows with v16 and "fk03_tiaowang".
        Assert.True(l.Toy_6.activeSelf && !l.Toy_4.activeSelf);
        Assert.True(Heard("v16", 4));
        Assert.True(anim.IsPlaying("fk03_tiaowang"));
        Assert.True(Told("ReGame True", 9));
        Assert.Equal("v9", Host.Sound(0));
        Assert.Equal(pos.transform.position, l.FixdedPosition.transform.position);

        l.ResetAll();
        // Replay hides the last toy, the star and the microphone, shows the magnifier again and
        // returns the water to pos1.
        Assert.False(l.Toy_6.activeSelf || l.Star.activeSelf || l.HuaTong.activeSelf);
        Assert.True(l.fangdajing.activeSelf);
        Assert.Equal(l.pos1.transform.position, l.Water.transform.position);
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        Assert.True(Heard("v0", 3));
        Assert.True(Host.RunUntil(() => Host.Said.Last() == "ProgressBar True", 13));
        l.Skill();
        l.ResetAll();                           // replay before the prompt: it does not show
        // Six seconds after the replay that followed Skill, the Click prompt of the old run has
        // not appeared.
        Host.Run(6);
        Assert.False(l.Click.activeSelf);
        // Two rounds of the same path. In round 0 the replay comes right after the tap, before the
        // bath. In round 1 it comes once v14 plays, while the water flows.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(Host.RunUntil(() => Host.Said.Last() == "ProgressBar True", 13));
            l.Skill();
            Assert.True(Host.RunUntil(() => l.Click.activeSelf, 6));
            Host.Tap(sheep);
            if (i == 1) Assert.True(Heard("v14", 7));
            l.ResetAll();                       // replay before the bath, then while the water flows: the story stops
            Host.Run(4);
            // Four seconds after each replay, neither the bath toy nor the star has come back, and
            // the water is at pos1. The cut story did not resume.
            Assert.False(l.Toy_3.activeSelf || l.Star.activeSelf);
            Assert.Equal(l.pos1.transform.position, l.Water.transform.position);
        }
        Assert.Empty(Host.Errors);
    }
}
