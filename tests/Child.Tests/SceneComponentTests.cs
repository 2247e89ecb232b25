/*
 * Tests for the three question-and-answer lesson pages and for smaller scene scripts. Set writes
 * inspector fields by reflection, so public and private serialized fields are filled the same way.
 * Kids makes children named after fields and assigns them. QAPage, Record and EndAndReplay build a
 * Q&A page and walk the steps its three tests share: ask, record, remind, Skill, hint, tap, end
 * and replay. The remaining tests build their scenes by hand, naming objects as the scripts find
 * them, and register sound prefabs with PutSounds before the lesson starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SceneComponentTests
{
    // An inspector field, public or [SerializeField] private.
    static void Set(object o, string field, object v) =>
        o.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);
    // Children of c named as its GameObject fields, set into them.
    static GameObject[] Kids(Component c, params string[] fields) =>
        fields.Select(f => { var g = Host.Child(c.gameObject, f); Set(c, f, g); return g; }).ToArray();
    /// <summary>
    /// Moves g to a world position and returns it so a call can wrap creation, as in At(new
    /// GameObject("x"), 1, 2).
    /// </summary>
    static GameObject At(GameObject g, float x, float y, float z = 0)
    {
        g.transform.position = new Vector3(x, y, z);
        return g;
    }
    /// <summary>
    /// Positions are compared within 0.01 world units, since moved objects rarely land exactly.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;

    // SoundPreloadMgr keeps what it loaded across tests: the same clips are put each time, and a source is checked
    // against what the manager hands out.
    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Each path is "type/name", and the clip is named after the part after the slash; a path with
    /// no slash has no [1] and throws. The full path is the cache key, so a second test registers
    /// the same AudioClip object under it.
    /// </summary>
    static void PutSounds(params string[] paths)
    {
        foreach (var p in paths) EngineHost.Put(p, clips.TryGetValue(p, out var c) ? c : clips[p] = Host.Clip(p.Split('/')[1]));
    }
    /// <summary>
    /// Both path parts must be member names of SoundPreloadMgr's SoundType and SoundName enums, or
    /// Enum.Parse throws. The source only counts as playing the sound if it holds the very clip the
    /// manager returns and is playing.
    /// </summary>
    static bool Plays(AudioSource s, string path)
    {
        var p = path.Split('/');
        var c = SoundPreloadMgr.GetInstance().GetSoundPrefabs(Enum.Parse<SoundPreloadMgr.SoundType>(p[0]),
            Enum.Parse<SoundPreloadMgr.SoundName>(p[1]));
        return c != null && s.clip == c && s.isPlaying;
    }

    // A Q&A lesson's page: Animation on itself, playVoice v0..v19 of 0.5 s, the GameObject fields as children, the character.
    static T QAPage<T>(string character, params string[] fields) where T : ARLogicBase => Host.Lesson<T>(l =>
    {
        l.gameObject.AddComponent<Animation>();
        Set(l, "playVoice", Host.Clips("v", 20, 0.5f));
        Kids(l, fields);
        Host.Box(l.gameObject, character);
    });

    // From the question: recording (a tap then only reminds), Skill ends it, the hint 5 s later, the tap on the character.
    static void Record(ARLogicBase l, GameObject mic, GameObject click, string character)
    {
        // v19 on channel 1 is the page's background. The mic may take up to 12.1 s to appear,
        // together with the "ProgressBar True" message.
        Assert.Equal("v19", Host.Sound(1));
        Assert.True(Host.RunUntil(() => mic.activeSelf, 12.1f));
        Assert.Equal("ProgressBar True", Host.Said.Last());
        var ch = l.transform.Find(character).gameObject;
        // A tap during recording only reminds: v1 plays and "Skill2 True" is said, and recording
        // goes on.
        Host.Tap(ch);
        Assert.Equal("v1", Host.Sound(0));
        Assert.Equal("Skill2 True", Host.Said.Last());
        // Skill must say "Skill2 False" and then "ProgressBar False" as the last two messages,
        // play v3 and hide the mic.
        l.Skill();
        Assert.Equal(new[] { "Skill2 False", "ProgressBar False" }, Host.Said.Skip(Host.Said.Count - 2));
        Assert.Equal("v3", Host.Sound(0));
        Assert.False(mic.activeSelf);
        // The hint appears up to 5.1 s after Skill, and tapping the character then hides it.
        Assert.True(Host.RunUntil(() => click.activeSelf, 5.1f));
        Host.Tap(ch);
        Assert.False(click.activeSelf);
    }

    // The end (v9, ReGame True), then ResetAll: ReGame False, the hint hidden, the question again after its delay.
    static void EndAndReplay(ARLogicBase l, GameObject click, float ends, float asks)
    {
        Assert.True(Host.RunUntil(() => Host.Said.Last() == "ReGame True", ends));
        Assert.Equal("v9", Host.Sound(0));
        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.False(click.activeSelf);
        // The question plays again as v0 within asks seconds of the reset; the three pages use
        // different delays, 2.1 s or 8.1 s.
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", asks));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// TianxinAR: after the answer, the table and its v5 come within 1.1 s and the turtle with v7
    /// within 21.1 s, and then the page ends.
    /// </summary>
    [Fact]
    public void TianxinAR_AfterTheAnswerTheTableTheSchoolbagAndTheTurtleThenItEnds()
    {
        Host.NewScene();
        var l = QAPage<TianxinAR>("juanjuanyang_01", "Click", "fangdajing", "Star", "HuaTong", "canzhuo", "shubao", "lubo",
            "zhuozi", "wugui", "yan", "FixdedPosition");
        // These components are added after setup so the page finds a ParticleSystem on Star and
        // yan and an Animation on wugui.
        l.Star.AddComponent<ParticleSystem>(); l.yan.AddComponent<ParticleSystem>(); l.wugui.AddComponent<Animation>();
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", 2.1f));
        Host.Tap(l.transform.Find("juanjuanyang_01").gameObject);   // too early: it is still asking
        Assert.Empty(Host.Said);
        Record(l, l.HuaTong, l.Click, "juanjuanyang_01");
        Assert.True(Host.RunUntil(() => l.canzhuo.activeSelf, 1.1f));
        Assert.Equal("v5", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.wugui.activeSelf, 21.1f));
        Assert.Equal("v7", Host.Sound(0));
        Assert.False(l.shubao.activeSelf);
        EndAndReplay(l, l.Click, 14.1f, 2.1f);
        // Replay returns the turtle to local (-0.035, 0.003, 0.222), shows the schoolbag again and
        // hides the turtle.
        Assert.True(Near(l.wugui.transform.localPosition, new Vector3(-0.035f, 0.003f, 0.222f)));
        Assert.True(l.shubao.activeSelf);
        Assert.False(l.wugui.activeSelf);
        Record(l, l.HuaTong, l.Click, "juanjuanyang_01");   // again; play again as the turtle crawls, then just after Skill
        Assert.True(Host.RunUntil(() => l.wugui.activeSelf, 22.6f));
        Host.Run(4);
        // The message count is taken before the reset so only messages said after it are checked
        // for "ReGame True".
        int n = Host.Said.Count;
        l.ResetAll();
        Assert.True(Host.RunUntil(() => l.HuaTong.activeSelf, 14.1f));
        Host.Run(6);
        Assert.True(!l.wugui.activeSelf && !Host.Said.Skip(n).Contains("ReGame True"));
        // A reset straight after Skill must cancel the hint, which would otherwise appear about 5
        // s after Skill.
        l.Skill();
        l.ResetAll();
        Host.Run(5.1f);
        Assert.False(l.Click.activeSelf);
    }

    /// <summary>
    /// RedBalloonAR: after the answer the star comes with v5, mama appears and shrinks away, and
    /// the mirror comes with v7 as FixdedPosition moves to pos.
    /// </summary>
    [Fact]
    public void RedBalloonAR_AfterTheAnswerTheSpinMamaAndTheMirrorThenItEnds()
    {
        Host.NewScene();
        var l = QAPage<RedBalloonAR>("miaoxiaomei_01", "Click", "xingxing", "mama", "miaoxiaomei", "pos", "jingzi", "HuaTong",
            "Star", "FixdedPosition");
        l.Star.AddComponent<ParticleSystem>(); l.mama.AddComponent<Animation>();
        // pos sets the point FixdedPosition must reach within 6.1 s of the mirror; replay puts
        // FixdedPosition back at the origin.
        l.pos.transform.localPosition = new Vector3(0.5f, 1, -2);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", 3.1f));
        Record(l, l.HuaTong, l.Click, "miaoxiaomei_01");
        Assert.True(Host.RunUntil(() => l.xingxing.activeSelf, 1.1f));
        Assert.Equal("v5", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.mama.activeSelf, 8.1f));
        Assert.True(Host.RunUntil(() => !l.mama.activeSelf, 9.1f));   // she shrinks away
        Assert.True(Host.RunUntil(() => l.jingzi.activeSelf, 1.1f));
        Assert.Equal("v7", Host.Sound(0));
        Assert.True(Host.RunUntil(() => Near(l.FixdedPosition.transform.localPosition, l.pos.transform.localPosition), 6.1f));
        EndAndReplay(l, l.Click, 5.1f, 2.1f);
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        Assert.False(l.jingzi.activeSelf);
    }

    /// <summary>
    /// TriangleAR: after the answer Toy_1 and Toy_2 come with v5, Toy_3 floats, Toy_4 replaces it
    /// with v10, and v8 plays when Toy_4 goes.
    /// </summary>
    [Fact]
    public void TriangleAR_AfterTheAnswerTheTumblersAndTheApplesThenItEnds()
    {
        Host.NewScene();
        var l = QAPage<TriangleAR>("miaoxiaomei_01", "Click", "Toy_1", "Toy_2", "Toy_3", "Toy_4", "huatong", "stareffect",
            "FixdedPosition");
        l.Toy_3.AddComponent<Animation>();
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", 10.1f));
        Record(l, l.huatong, l.Click, "miaoxiaomei_01");
        Assert.True(Host.RunUntil(() => l.Toy_1.activeSelf && l.Toy_2.activeSelf, 1.1f));
        Assert.Equal("v5", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.Toy_3.activeSelf, 8.6f));
        Host.Run(0.1f);
        // A short run after Toy_3 appears, its Animation must be playing "fk04_piao01".
        Assert.True(l.Toy_3.GetComponent<Animation>().IsPlaying("fk04_piao01"));
        Assert.True(Host.RunUntil(() => l.Toy_4.activeSelf, 4.1f));
        Assert.False(l.Toy_3.activeSelf);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v10", 3.1f));
        Assert.True(Host.RunUntil(() => !l.Toy_4.activeSelf, 3.1f));
        Assert.Equal("v8", Host.Sound(0));
        // This page asks again only after up to 8.1 s, where the others allow 2.1 s.
        EndAndReplay(l, l.Click, 9.1f, 8.1f);
        Assert.False(l.stareffect.activeSelf);
        Record(l, l.huatong, l.Click, "miaoxiaomei_01");   // again; play again as the camera looks at the apple
        Assert.True(Host.RunUntil(() => l.Toy_3.activeSelf, 10.1f));
        int n = Host.Said.Count;
        l.ResetAll();
        Assert.Equal(Vector3.zero, l.FixdedPosition.transform.localPosition);
        // After a reset while Toy_3 is shown, Toy_4 must not appear in the next 19.5 s. The mic of
        // the new round appears in the following 1.1 s, and no "ReGame True" is said.
        Assert.False(Host.RunUntil(() => l.Toy_4.activeSelf, 19.5f));
        Assert.True(Host.RunUntil(() => l.huatong.activeSelf, 1.1f));
        Assert.DoesNotContain("ReGame True", Host.Said.Skip(n));
        l.Skill();   // and just after Skill
        l.ResetAll();
        Host.Run(5.1f);
        Assert.False(l.Click.activeSelf);
    }

    /// <summary>
    /// FogAR: the first choice raises a smoking factory and tints the light, and the second makes
    /// the villagers walk to their marks as the birds leave. The test also replays during each
    /// stage.
    /// </summary>
    [Fact]
    public void FogAR_TheFactoryBringsSmogThenTheVillagersLineUpAndItEnds()
    {
        Host.NewScene();
        // The setup never assigns dirLight, yet its colour is checked below, so the lesson takes
        // this scene light for it.
        new GameObject("Directional light").AddComponent<Light>();
        string[] marks = { "First", "First1", "Senond", "Senond1", "Third", "Forth", "Fifth" };
        // Seven marks at x = i-3, y -1, z 2; for example, "First" is at (-3, -1, 2), which the
        // female walks to after the second choice.
        for (int i = 0; i < marks.Length; i++) At(new GameObject(marks[i]), i - 3, -1, 2);
        var tree = new GameObject("tree_07");
        for (int i = 0; i < 3; i++) Host.Child(tree, "leaf" + i).AddComponent<MeshRenderer>();
        var b3 = new GameObject("building_03_01").AddComponent<BoxCollider>();
        (b3.enabled, b3.transform.position) = (false, new Vector3(0, -5, 0));
        Host.Box(new GameObject("walls"), "right", -3, -2).GetComponent<Collider>().isTrigger = true;
        string[] walkers = { "female", "male", "oldman", "male1", "female1", "oldman1", "oldwoman", "bird_01", "bird_02", "bird_03" };
        var l = Host.Lesson<FogAR>(f =>
        {
            for (int i = 0; i < walkers.Length; i++)
            {
                // People are at y -2 and birds at y 3. "female" (i = 0) starts at x -5, the others
                // at x = i (1 to 6), and birds at i-8, so bird_02 (i = 8) is at (0, 3). Only the
                // people get trigger colliders.
                var w = At(Kids(f, walkers[i])[0], i == 0 ? -5 : i < 7 ? i : i - 8, i < 7 ? -2 : 3);
                w.AddComponent<BoxCollider>().isTrigger = i < 7;
                w.AddComponent<Animation>();
            }
            foreach (var w in walkers)
            {
                // Every walker's FogCharMove gets a field for each of the ten walkers, so
                // FogCharMove needs a field with each walker's name.
                var m = f.transform.Find(w).gameObject.AddComponent<FogCharMove>();
                foreach (var n in walkers) Set(m, n, f.transform.Find(n).gameObject);
            }
            foreach (var r in Kids(f, "building_01", "building_02", "cloud_03_01", "cloud_03_02", "cloud_03_03", "budling03_01"))
                r.AddComponent<MeshRenderer>();
            foreach (var p in Kids(f, "partObj2", "partObj3", "partObj4", "partObj5", "partObj6")) p.AddComponent<ParticleSystem>();
            f.firstXuanqu = Host.Box(f.gameObject, "firstXuanqu", -1, 1);
            f.secondXuanqu = Host.Box(f.gameObject, "secondXuanqu", 1, 1);
            f.tex = new Texture2D(1, 1);
            (f.bgClip, f.Click, f.fogClip, f.fogClip1, f.fogClip2, f.againPlay) =
                (Host.Clip("bg", 60), Host.Clip("click"), Host.Clip("fog"), Host.Clip("fog1"), Host.Clip("fog2"), Host.Clip("again"));
        });
        var src = l.GetComponents<AudioSource>();
        // Within 2.1 s, "click" plays on src[1] while "bg" is on src[0]. By then the female,
        // starting at x -5, has met the wall at -3 and faces left.
        Assert.True(Host.RunUntil(() => Host.Playing(src[1]) == "click", 2.1f));
        Assert.Equal("bg", Host.Playing(src[0]));
        Assert.True(l.female.transform.right.x < -0.9f);   // FogCharMove: she walked into the wall "right" and turned
        Assert.True(Host.RunUntil(() => l.firstXuanqu.activeSelf, 3.1f));
        // The first choice plays fog1 on src[0]. Within 3.1 s "fog" is on src[2], building_02
        // stands at its local origin, partObj2 emits and budling03_01 shows tex.
        Host.Tap(l.firstXuanqu);
        Assert.Equal("fog1", Host.Playing(src[0]));
        Assert.True(Host.RunUntil(() => Host.Playing(src[2]) == "fog", 3.1f));   // the factory stands and smokes
        Assert.True(Near(l.building_02.transform.localPosition, Vector3.zero));
        Assert.True(l.partObj2.GetComponent<ParticleSystem>().playing);
        Assert.Same(l.tex, l.budling03_01.GetComponent<Renderer>().material.mainTexture);
        // The second choice appears within 22.1 s, with the light tinted to (0.8, 0.39, 0.59).
        Assert.True(Host.RunUntil(() => l.secondXuanqu.activeSelf, 22.1f));
        Assert.Equal(new Color(.8f, .39f, .59f), l.dirLight.color);
        // The second choice stops the female's own movement and plays fog2. By 9.1 s she stands on
        // "First", bird_01 leaves within 1 s, and the end follows.
        Host.Tap(l.secondXuanqu);
        Assert.False(l.female.GetComponent<FogCharMove>().enabled);
        Assert.Equal("fog2", Host.Playing(src[0]));
        Host.Run(9.1f);
        Assert.True(Near(l.female.transform.position, GameObject.Find("First").transform.position));
        Assert.True(Host.RunUntil(() => !l.bird_01.activeSelf, 1));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 2.1f));
        Assert.Equal("again", Host.Playing(src[1]));
        Assert.Null(Host.Playing(src[2]));
        // Replay puts the female back at (-5, -2, 0) with movement on, brings the bird back, hides
        // building_02 and restores the white light.
        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(Near(l.female.transform.position, new Vector3(-5, -2, 0)));
        Assert.True(l.female.GetComponent<FogCharMove>().enabled && l.bird_01.activeSelf && !l.building_02.activeSelf);
        Assert.True(Host.RunUntil(() => l.firstXuanqu.activeSelf, 5.1f));
        Assert.Equal(Color.white, l.dirLight.color);
        Host.Tap(l.firstXuanqu);   // play again as the factory rises, as it smokes, and amid the line-up
        Host.Run(1);
        l.ResetAll();
        Host.Run(3);
        // A reset 1 s after the first choice must leave no particles and nothing on src[2] 3 s
        // later.
        Assert.True(!l.partObj2.GetComponent<ParticleSystem>().playing && Host.Playing(src[2]) == null);
        Assert.True(Host.RunUntil(() => l.firstXuanqu.activeSelf, 2.1f));
        Host.Tap(l.firstXuanqu);
        Assert.True(Host.RunUntil(() => Host.Playing(src[2]) == "fog", 3.1f));
        Host.Run(2);
        l.ResetAll();
        Host.Run(3);
        Assert.True(!l.partObj2.GetComponent<ParticleSystem>().playing && Host.Playing(src[2]) == null);
        // A reset while the factory smokes must also stop them and turn cloud_03_01 white again.
        Assert.Equal(Color.white, l.cloud_03_01.GetComponent<Renderer>().material.color);
        Assert.True(Host.RunUntil(() => l.firstXuanqu.activeSelf, 2.1f));
        Host.Tap(l.firstXuanqu);
        Assert.True(Host.RunUntil(() => l.secondXuanqu.activeSelf, 25.1f));
        Host.Tap(l.secondXuanqu);
        Host.Run(3);
        // Counting from here, the reset 3 s into the line-up must bring the female back to y -2
        // within 10 s with the bird shown and no "ReGame True".
        int n = Host.Said.Count;
        l.ResetAll();
        Host.Run(10);
        Assert.Equal(-2, l.female.transform.position.y, 2);
        Assert.True(l.bird_01.activeSelf && !Host.Said.Skip(n).Contains("ReGame True"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// FoodSafetyCtr: a good food is eaten, an expired one makes him sick and locks the other
    /// foods, and then the lesson ends.
    /// </summary>
    [Fact]
    public void FoodSafetyCtr_AGoodFoodIsEatenAnExpiredOneMakesHimSickAndItEnds()
    {
        Host.NewScene();
        PutSounds("common/dianyixia", "FoodSafety/eat_15", "FoodSafety/unWell_15");
        // The eating clip is given a length of 1 s, which the 1.1 s wait for "New State" after
        // eating relies on.
        EngineHost.SetClipLength("eating_15_01", 1);
        At(new GameObject("Camera"), 0, 0, -10).AddComponent<Camera>();
        Animator ani = null;
        var l = Host.Lesson<FoodSafetyCtr>(f =>
        {
            Set(f, "ani", ani = Host.Add<Animator>(f.gameObject, "zhuxiaopang"));
            // The foods lie at x -2, 0 and 2: food_15_01 is tapped as the good one and food_15_03
            // as the expired one.
            f.foods = new[] { Host.Box(f.gameObject, "food_15_01", -2), Host.Box(f.gameObject, "food_15_03"),
                Host.Box(f.gameObject, "food_15_02", 2) };   // 03 and 05 are past their date
            (f.watchfoodClip, f.againClip) = (Host.Clip("watch"), Host.Clip("again"));
        });
        var adu = l.GetComponent<AudioSource>();
        Host.Run(0.02f);
        // "watch" plays first, and within 2.1 s the manager's "dianyixia" prompt follows on the
        // same source.
        Assert.Equal("watch", Host.Playing(adu));
        Assert.True(Host.RunUntil(() => Plays(adu, "common/dianyixia"), 2.1f));
        // The good food hides, "eating_15_01" plays with eat_15, and within 1.1 s he is back in
        // "New State".
        Host.Tap(l.foods[0]);   // good
        Assert.False(l.foods[0].activeSelf);
        Assert.Equal("eating_15_01", ani.currentState);
        Assert.True(Plays(adu, "FoodSafety/eat_15"));
        Assert.True(Host.RunUntil(() => ani.currentState == "New State", 1.1f));
        Host.Tap(l.foods[1]);   // expired
        Host.Tap(l.foods[2]);   // locked now: it stays
        Assert.True(l.foods[2].activeSelf);
        // The expired food gives "hungry_15_01" with unWell_15, and the end comes within 11.1 s
        // with "again".
        Assert.True(Host.RunUntil(() => ani.currentState == "hungry_15_01", 1.1f));
        Assert.True(Plays(adu, "FoodSafety/unWell_15"));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 11.1f));
        Assert.Equal("again", Host.Playing(adu));
        // Replay shows all three foods, resets the animator to "New State" and starts again from
        // "watch".
        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(l.foods.All(f => f.activeSelf) && ani.currentState == "New State");
        Assert.Equal("watch", Host.Playing(adu));
        Assert.True(Host.RunUntil(() => Plays(adu, "common/dianyixia"), 2.1f));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// DryEarthCtr with DrinkAnimation: shapi walks to the machine, the machine's animation events
    /// and taps alternate, and shapi drinks.
    /// </summary>
    [Fact]
    public void DryEarthCtr_WithDrinkAnimation_ShapiWalksUpThenTheMachineAndShapiAnswerTaps()
    {
        Host.NewScene();
        PutSounds("Dryearth/Dryearth", "Dryearth/Drink");
        // These flags are static on DryEarthCtr, so they are cleared before the scene is built.
        DryEarthCtr.isForAni = DryEarthCtr.isOver_machine = DryEarthCtr.isStart_machine = false;
        GameObject player = null, machine = null, fx1 = null, fx2 = null;
        var l = Host.Lesson<DryEarthCtr>(d =>
        {
            d.gameObject.AddComponent<AudioSource>().clip = Host.Clip("dianyixia");   // the prompt, set in the inspector
            player = At(Host.Child(d.gameObject, "shapi"), -3, -1);
            player.AddComponent<Animator>(); player.AddComponent<AudioSource>(); player.AddComponent<CharacterController>();
            Host.Box(player, "shaxiaopi_01", -3, -1);
            machine = Host.Box(d.gameObject, "machine", 2, 1);
            machine.AddComponent<AudioSource>();
            (fx1, fx2) = (Host.Child(d.gameObject, "fx1"), Host.Child(d.gameObject, "fx2"));
            // DrinkAnimation and the controller are given the same two particle objects, so either
            // one can show or hide them.
            var events = machine.AddComponent<DrinkAnimation>();
            Set(events, "particles_shapi", fx1); Set(events, "particle_machine", fx2);
            Set(d, "particles_shapi", fx1); Set(d, "particle_machine", fx2);
            Set(d, "shapi_Player", player.transform);
            Set(d, "ani_Machine", machine.AddComponent<Animator>());
            // Two walk targets, point1 at (0, -1, 0) and point2 at (0, -1, 3). Within 4 s the
            // player ends within 0.1 of point2 in "fetch_for".
            Set(d, "targetPoint1", At(Host.Child(d.gameObject, "point1"), 0, -1).transform);
            Set(d, "targetPoint2", At(Host.Child(d.gameObject, "point2"), 0, -1, 3).transform);
        });
        var (anim, machineAnim) = (player.GetComponent<Animator>(), machine.GetComponent<Animator>());
        Host.Run(0.02f);
        Assert.True(Plays(player.GetComponent<AudioSource>(), "Dryearth/Dryearth"));
        Assert.True(Host.RunUntil(() => anim.currentState == "fetch_for", 4));
        Assert.True(Vector3.Distance(player.transform.position, new Vector3(0, -1, 3)) <= 0.1f);
        machine.SendMessage("StartMachineAni", null);   // the animation events
        Assert.True(DryEarthCtr.isStart_machine && fx2.activeSelf && l.GetComponent<AudioSource>().isPlaying);
        // Tapping the machine sets "Take" and hides the machine's particles.
        Host.Tap(machine);
        Assert.Equal("Take", machineAnim.currentState);
        Assert.False(fx2.activeSelf);
        // OverMachineAni shows shapi's particles; tapping shapi then sets "fetch_01_ba" and hides
        // them.
        machine.SendMessage("OverMachineAni", null);
        Assert.True(fx1.activeSelf);
        Host.Tap(player.transform.Find("shaxiaopi_01").gameObject);
        Assert.Equal("fetch_01_ba", anim.currentState);
        Assert.False(fx1.activeSelf);
        machine.SendMessage("StartPlaySound_Drink", null);
        Assert.True(Plays(machine.GetComponent<AudioSource>(), "Dryearth/Drink"));
        // After StartForAni, another tap on shapi brings back "fetch_for" and leaves isForAni
        // false.
        machine.SendMessage("StartForAni", null);
        Host.Tap(player.transform.Find("shaxiaopi_01").gameObject);
        Assert.Equal("fetch_for", anim.currentState);
        Assert.False(DryEarthCtr.isForAni);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// PeopleMoveCtr with PeoplePosition: tapping the sea walks the people out, and tapping the
    /// house walks them back and shakes it.
    /// </summary>
    [Fact]
    public void PeopleMoveCtr_WithPeoplePosition_TheSeaCallsThePeopleOutTheHouseCallsThemBackAndShakes()
    {
        Host.NewScene();
        PutSounds("travel/travel1");
        var l = Host.Lesson<PeopleMoveCtr>(p =>
        {
            var pos = Host.Add<PeoplePosition>(p.gameObject, "People/man");
            (pos.backPosition, pos.time) = (new Vector3(1, 0, 1), 2);
            pos.gameObject.AddComponent<Animator>();
            Kids(p, "flashing", "flashing2");
            Set(p, "house", Host.Child(p.gameObject, "house").transform);
            p.point = At(Host.Child(p.gameObject, "point"), 0, 0, 5).transform;
            Host.Box(p.gameObject, "Sea", -3, -2);
            Host.Box(p.gameObject, "HouseCollider", 3, -2);
        });
        var (flashing, flashing2) = (l.transform.Find("flashing").gameObject, l.transform.Find("flashing2").gameObject);
        var (man, house, aud) = (l.transform.Find("People/man"), l.transform.Find("house"), l.GetComponent<AudioSource>());
        // bools is read live through this reference, so later checks see the current "Walk" value.
        var walk = man.GetComponent<Animator>().bools;
        Host.Run(0.02f);
        Assert.True(flashing.activeSelf && !flashing2.activeSelf);
        // Tapping the sea swaps flashing for flashing2 and sets Walk. Within 4.1 s they stop with
        // travel1 playing, and 1 s later people rests at local (0, 0.3, -1.6).
        Host.Tap(l.transform.Find("Sea").gameObject);
        Assert.True(!flashing.activeSelf && flashing2.activeSelf && walk["Walk"]);
        Assert.True(Host.RunUntil(() => !walk["Walk"], 4.1f));   // they stop at the sea, the travel sound plays
        Assert.True(Plays(aud, "travel/travel1"));
        Host.Run(1);
        Assert.True(Near(l.people.localPosition, new Vector3(0, 0.3f, -1.6f)));
        // Tapping the house hides flashing2 and walks the man back to (1, 0, 1). Within 7.1 s
        // "HouseShock" is logged.
        Host.Tap(l.transform.Find("HouseCollider").gameObject);
        Assert.True(!flashing2.activeSelf && walk["Walk"]);
        Assert.True(Host.RunUntil(() => !walk["Walk"], 2.1f));   // PeoplePosition: back home
        Assert.True(Near(man.localPosition, new Vector3(1, 0, 1)));
        Assert.True(Host.RunUntil(() => EngineHost.Log.Contains("HouseShock"), 7.1f));
        Assert.True(Plays(aud, "travel/travel1"));
        // The house is still rotated 3.5 s after the log. It is back at identity 3.6 s later, with
        // people at its local origin.
        Host.Run(3.5f);
        Assert.NotEqual(Quaternion.identity, house.localRotation);
        Host.Run(3.6f);
        Assert.Equal(Quaternion.identity, house.localRotation);
        Assert.True(Near(l.people.localPosition, Vector3.zero));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// BirdFly: the birds move left in the negative x direction and go back to the start on their
    /// own, with no calls from the test.
    /// </summary>
    [Fact]
    public void BirdFly_TheBirdsFlyLeftAndStartOverForEver()
    {
        Host.NewScene();
        var b = new GameObject("sky").AddComponent<BirdFly>();
        Kids(b, "bird1", "bird2", "bird3");
        Host.Run(10);
        Assert.InRange(b.bird1.transform.localPosition.x, -29, -1);
        Assert.True(Host.RunUntil(() => b.bird1.transform.localPosition.x > -1, 10.1f));   // its 20 s are up: again
        Host.Run(26);
        Assert.True(b.bird1.activeSelf && b.bird2.activeSelf && b.bird3.activeSelf);
        Assert.InRange(b.bird3.transform.localPosition.x, -27, -1);   // its 36 s came round too
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// ToothPaste: while held, the paste keeps the offset from its centre to the press point. After
    /// release it ignores pointer moves.
    /// </summary>
    [Fact]
    public void ToothPaste_FollowsThePointerWhileHeldAndStaysWhereDropped()
    {
        Host.NewScene();
        At(new GameObject("RenderCamera"), 0, 0, -10).AddComponent<Camera>();
        var paste = Host.Box(new GameObject("sink"), "toothpaste", -2, -1);
        paste.AddComponent<ToothPaste>();
        // The press is 0.3 to the right of the paste at (-2, -1). A move to (1.3, 2) therefore
        // puts the paste at (1, 2).
        EngineHost.Press(Camera.main.WorldToScreenPoint(new Vector3(-1.7f, -1, 0)));   // held a little right of its centre
        Host.Run(0.02f);
        EngineHost.Move(Camera.main.WorldToScreenPoint(new Vector3(1.3f, 2, 0)));
        Host.Run(0.04f);
        Assert.True(Near(paste.transform.position, new Vector3(1, 2, 0)));
        EngineHost.Release();
        Host.Run(0.04f);
        EngineHost.Move(Camera.main.WorldToScreenPoint(new Vector3(3, 3, 0)));
        Host.Run(0.04f);
        Assert.True(Near(paste.transform.position, new Vector3(1, 2, 0)));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// ScaleUIAnimationCtr scales only after ScaleAnimation(true) is called through the static
    /// m_instance; before that the scale stays one.
    /// </summary>
    [Fact]
    public void ScaleUIAnimationCtr_ShrinksToItsSizeOnlyWhenAsked()
    {
        Host.NewScene();
        var s = new GameObject("panel").AddComponent<ScaleUIAnimationCtr>();
        Set(s, "ScaleTO", 0.5f);
        Set(s, "isStart", true);   // Start switches it off
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, s.transform.localScale);
        ScaleUIAnimationCtr.m_instance.ScaleAnimation(true);
        Host.Run(1);
        // One second after the call, x and y have come down to about 0.48 on the way to ScaleTO
        // 0.5, and z stays 1.
        Assert.True(Near(s.transform.localScale, new Vector3(0.48f, 0.48f, 1)));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// ObjInCamera: only the visible positions log "In Camera", five lines in all across them.
    /// OnBecameVisible and OnBecameInvisible are each logged once, in that order.
    /// </summary>
    [Fact]
    public void ObjInCamera_LogsNearTheScreensCentreAndOnceWhenItsObjectComesIntoAndLeavesTheView()
    {
        Host.NewScene();
        var o = At(new GameObject("star"), 40, 0);   // off the screen's right edge
        o.AddComponent<MeshRenderer>();
        o.AddComponent<ObjInCamera>();
        Host.Run(0.1f);
        Assert.Empty(EngineHost.Log);
        At(o, 1, 0.5f);
        Host.Run(0.1f);
        At(o, 4, 0);   // 250 px right of the centre
        Host.Run(0.1f);
        Assert.Equal(5, EngineHost.Log.Count(x => x == "-------------In Camera-----------------"));
        At(o, 40, 0);
        Host.Run(0.1f);
        Assert.Equal(new[] { "OnBecameVisible", "OnBecameInvisible" }, EngineHost.Log.Where(x => x.StartsWith("OnBecame")));
        Assert.Empty(Host.Errors);
    }
}
