/*
 * Plays feelings lessons through whole turns of their stories in the host scene, checking what
 * shows, which animations and clips play and what the UI is told, each within the time its assert
 * allows. Page fills a lesson's public fields by reflection before the lesson is activated. Ask,
 * Again and End are the shared steps: the first question and answer, a replay's steps up to the
 * tap, and the end with ResetAll and the next prompt. Several tests also call ResetAll in the
 * middle of a turn and check that the old turn's timers and tweens no longer act. Host.Said is
 * never cleared within a test, so checks on it see everything told since the scene began.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FeelingsLessonTests
{
    /// <summary>The inspector, filled as the lessons' code reads it: each GameObject/Transform field a child named like
    /// the field (with a ParticleSystem and an Animation, which PlayParticle and the clips look for), each clip a blank
    /// one named like the field, playVoice as v0..v19; an Animation on the lesson itself.</summary>
    static T Page<T>(System.Action<T> more = null) where T : Component => Host.Lesson<T>(l =>
    {
        l.gameObject.AddComponent<Animation>();
        // Every public field is visited; fields of other types are left for more to set.
        foreach (var f in typeof(T).GetFields())
        {
            if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform))
            {
                var g = Host.Child(l.gameObject, f.Name);
                g.AddComponent<ParticleSystem>();
                g.AddComponent<Animation>();
                // A Transform field gets the child's transform and a GameObject field gets the
                // child itself; both get the same ParticleSystem and Animation.
                f.SetValue(l, f.FieldType == typeof(Transform) ? g.transform : g);
            }
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(l, Host.Clip(f.Name, 0.5f));
            else if (f.FieldType == typeof(AudioClip[])) f.SetValue(l, Host.Clips("v", 20, 0.5f));
        }
        // more runs after the loop and before activation, so it can set the arrays the loop skips
        // and place or add colliders to the children the loop made.
        more?.Invoke(l);
    });

    /// <summary>
    /// Reads a public field by name and casts it, so it fails if the field is missing or is not a
    /// GameObject.
    /// </summary>
    static GameObject Get(Component l, string field) => (GameObject)l.GetType().GetField(field).GetValue(l);

    /// <summary>The Q&A part: music, the question, the recording the skip button ends, the hint, the tap on the
    /// character, then the story runs to ReGame true and the last clip.</summary>
    static void Ask(ARLogicBase l, GameObject character, float questionBy, System.Action recording = null)
    {
        Assert.Equal("v19", Host.Sound(1));
        // RunUntil steps 0.02 s frames, so a questionBy of 4 allows about 200 frames before the
        // first prompt v0 must be heard.
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", questionBy));
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ProgressBar True"), 20));
        recording?.Invoke();
        l.Skill();
        // Exactly three messages: nothing else reached the UI since NewScene, so Ask only fits a
        // lesson's first turn.
        Assert.Equal(new[] { "ProgressBar True", "Skill2 False", "ProgressBar False" }, Host.Said);
        Assert.Equal("v3", Host.Sound(0));
        var click = Get(l, "Click");
        // The hint Click must show within 5.1 s of the skip, and Tap's own two frames must be
        // enough to hide it.
        Assert.True(Host.RunUntil(() => click.activeSelf, 5.1f));
        Host.Tap(character);
        Assert.False(click.activeSelf);
    }

    /// <summary>A replay's Q&A up to the tap on the character: the recording starts, the skip button, the hint.</summary>
    static void Again(ARLogicBase l, GameObject character, float recordBy)
    {
        // Last, not Contains, because ProgressBar True was already told in earlier turns. With a
        // recordBy of 0 the RunUntil loop never steps, and the condition is checked once without a
        // frame.
        Assert.True(Host.RunUntil(() => Host.Said.Last() == "ProgressBar True", recordBy));
        l.Skill();
        Assert.True(Host.RunUntil(() => Get(l, "Click").activeSelf, 5.1f));
        Host.Tap(character);
    }

    /// <summary>
    /// Waits up to within seconds for ReGame True and expects v9 as the last speech. ResetAll must
    /// answer at once with ReGame False, and the next turn's firstPrompt must follow within
    /// promptBy.
    /// </summary>
    static void End(ARLogicBase l, float within, string firstPrompt = "v0", float promptBy = 15)
    {
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), within));
        Assert.Equal("v9", Host.Sound(0));
        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        Assert.True(Host.RunUntil(() => Host.Sound(0) == firstPrompt, promptBy));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void YuanyuanDrawsTheWallAsksThenDreamsOfStarsWhenShapiIsTapped()
    {
        Host.NewScene();
        // Box puts a collider on the child shaxiaopi_01, which is taken below as GetChild(0) and
        // tapped.
        var l = Page<YuanyuanAR>(y => Host.Box(y.shaxiaopi, "shaxiaopi_01"));
        var anim = l.GetComponent<Animation>();
        // Changcheng must show within 6.1 s, before the question.
        Host.Run(6.1f);
        Assert.True(l.Changcheng.activeSelf);
        var shapi = l.shaxiaopi.transform.GetChild(0).gameObject;
        Ask(l, shapi, 4, () =>
        {
            Host.Run(0.1f);
            Assert.True(anim.IsPlaying("fk15_dihuatong"));      // the child sees the microphone lifted first
            Host.Run(1);
            Assert.True(anim.IsPlaying("fk15_dihuatongxunhuan") && l.huatong.activeSelf);
        });
        // XingXing, then chuang, then fk14_fly on feichuan, each within its own bound after the
        // one before.
        Assert.True(Host.RunUntil(() => l.XingXing.activeSelf, 2));
        Assert.True(Host.RunUntil(() => l.chuang.activeSelf, 10));
        Assert.True(Host.RunUntil(() => anim.IsPlaying("fk15_shuijiao") && Host.Sound(0) == "v6", 1));
        Assert.True(Host.RunUntil(() => !l.shaxiaopi.activeSelf, 12));
        Assert.True(l.feichuan.GetComponent<Animation>().IsPlaying("fk14_fly"));
        End(l, 6, "v0", 25);
        Assert.True(l.shaxiaopi.activeSelf && !l.huaban.activeSelf);   // back at the question, Shapi there again
        Assert.True(l.tiaosepan.activeSelf);
        // In the next turn the recording starts within 12.1 s of End hearing v0.
        Assert.True(Host.RunUntil(() => Host.Said.Last() == "ProgressBar True", 12.1f));
        l.ResetAll();                                   // mid-recording: the rig turns back, its timers stop
        // ResetAll turns FixedPostion's rotation back to zero at once, with no frame run.
        Assert.Equal(Vector3.zero, l.FixedPostion.localEulerAngles);
        Host.Run(30.1f);
        // Said holds the whole test, so Skill2 True was never told, not even after 30.1 s of
        // frames.
        Assert.DoesNotContain("Skill2 True", Host.Said);
        // A recordBy of 0 means the new turn's recording must already be the last thing said after
        // those 30.1 s.
        Again(l, shapi, 0);
        Assert.True(Host.RunUntil(() => l.XingXing.activeSelf, 1.1f));
        l.ResetAll();                                   // mid-stars: the dream does not go on
        Assert.False(Host.RunUntil(() => l.chuang.activeSelf, 7.5f));
        l.ResetAll();                                   // mid-turn: the old turn does not ask the question
        // The new turn asks v0 between 8.9 and 9.1 s after this reset; a prompt from the old turn
        // would come too early.
        Assert.False(Host.RunUntil(() => Host.Sound(0) == "v0", 8.9f));
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", 0.2f));
    }

    [Fact]
    public void CupTumeimeiAndFriendsOpenTheTreasureChestsAfterTheRecording()
    {
        Host.NewScene();
        var l = Page<CupAR>(c =>
        {
            // baoxiang is an array, which Page's loop leaves alone, so two chests are made here.
            c.baoxiang = new[] { Host.Child(c.gameObject, "box1"), Host.Child(c.gameObject, "box2") };
            Host.Box(c.tumeimei, "tumeimei_01");
        });
        var rig = l.FixdedPosition.transform;
        Ask(l, l.tumeimei.transform.GetChild(0).gameObject, 3, () =>
            Assert.True(!l.zuqiu.activeSelf && l.huatong.activeSelf && rig.localPosition == new Vector3(0, 0.7f, -1)));
        // Both chests show within 1.1 s of the tap, with v5 as the speech.
        Assert.True(Host.RunUntil(() => l.baoxiang.All(b => b.activeSelf), 1.1f));
        Assert.Equal("v5", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.tumeimei.GetComponent<Animation>().IsPlaying("fk13_tumeimei_kaibaoxiang"), 3.1f));
        Assert.True(Host.RunUntil(() => l.juanjuanyang.GetComponent<Animation>().IsPlaying("fk13_juanjuanyang_kaibaoxiang"), 15));
        // After juanjuanyang's chest animation the rig stands at (-1, 0.837, -1.64); after End it
        // must be back at zero.
        Assert.Equal(new Vector3(-1, 0.837f, -1.64f), rig.localPosition);
        End(l, 9, "v0", 2.2f);
        Assert.True(l.zuqiu.activeSelf && !l.baoxiang[0].activeSelf && rig.localPosition == Vector3.zero);
        Host.Run(0.5f);
        Assert.True(l.tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].time > 0);   // played forwards again
        Again(l, l.tumeimei.transform.GetChild(0).gameObject, 10.1f);
        Assert.True(Host.RunUntil(() => l.baoxiang[0].activeSelf, 1.1f));
        l.ResetAll();                                   // mid-chests: the old chain stops
        // For 12 s after this reset the rig stays at zero, although the old chain would have moved
        // it after the chests.
        Assert.False(Host.RunUntil(() => rig.localPosition != Vector3.zero, 12));
    }

    [Fact]
    public void FriendsTappingTheMonkeyTakesTheCameraToTumeimeiPlayingFootballThenToTheHug()
    {
        Host.NewScene();
        var l = Page<FriendsAR>(f =>
        {
            Host.Box(f.gameObject, "Box001");
            // POS1 and POS2 are Transforms that Page made at zero; here they get world positions 4
            // apart in x, so the rig's move to each can be told apart.
            f.POS1.position = new Vector3(2, 1, -3);
            f.POS2.position = new Vector3(-2, 1, -3);
        });
        var rig = l.FixdedPosition.transform;
        var scene = l.Scene.GetComponent<Animation>();
        Ask(l, l.transform.Find("Box001").gameObject, 3.1f, () => Assert.False(l.HuaBi.activeSelf || l.yun.activeSelf));
        // The tap hides Box001; End's reset shows it again.
        Assert.False(l.transform.Find("Box001").gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => l.tumeimei.activeSelf && l.ball.activeSelf, 2.1f));
        // The rig takes POS1's world position (2, 1, -3) once tumeimei and the ball show, and
        // later takes POS2's (-2, 1, -3) for zhuxiaopang.
        Assert.Equal(l.POS1.position, rig.position);
        Assert.True(Host.RunUntil(() => scene.IsPlaying("fk11_tumeimei_football"), 2));
        Assert.True(Host.RunUntil(() => l.StarEffect.activeSelf && !l.ball.activeSelf, 4));
        Assert.True(Host.RunUntil(() => l.zhuxiaopang.activeSelf && l.floor.activeSelf, 12));
        Assert.Equal(l.POS2.position, rig.position);
        Assert.True(Host.RunUntil(() => scene.IsPlaying("fk11_yongbao"), 3));
        End(l, 6, "v0", 3.1f);
        Assert.True(l.transform.Find("Box001").gameObject.activeSelf && l.HuaBi.activeSelf && !l.tumeimei.activeSelf);
        Assert.Equal(Vector3.zero, rig.localPosition);
    }

    /// <summary>
    /// A walker for TravelAR: a child at the lesson's origin with an Animator and a PeopleMove
    /// whose two positions lie at x, at 1 and 2 along z, with times of 2 and 2. Its localPosition
    /// starts at zero, not at firstPosition, which the check after the mid-sunset reset relies on.
    /// </summary>
    static GameObject Villager(GameObject parent, string name, float x)
    {
        var g = Host.Child(parent, name);
        g.AddComponent<Animator>();
        var m = g.AddComponent<PeopleMove>();
        m.firstPosition = new Vector3(x, 0, 1); m.secondPosition = new Vector3(x, 0, 2); m.time1 = 2; m.time2 = 2;
        return g;
    }

    [Fact]
    public void TravelVillagersWalkHomeAtSunsetOnlyOnceEachHintInvitesTheTap()
    {
        Host.NewScene();
        // Its colour is checked: black at night, white after ResetAll.
        var light = new GameObject("Directional light").AddComponent<Light>();
        var l = Page<TravelAR>(t =>
        {
            foreach (var h in new[] { t.house1, t.house2, t.house3 }) h.AddComponent<Animator>();
            foreach (var r in new[] { t.yun, t.yun1, t.NightMask }) r.AddComponent<MeshRenderer>();
            t.peopleSea = new[] { Villager(t.gameObject, "fisher", 1) };
            t.peopleHouse = new[] { Villager(t.gameObject, "wife", 2), Villager(t.gameObject, "son", 3) };
        });
        // Unit boxes 6 apart in x, so a tap on the centre of one cannot land on the other.
        var sea = Host.Box(l.gameObject, "Sea", -3);
        var house = Host.Box(l.gameObject, "house_16_01", 3);
        Host.Run(0.1f);
        // The lesson's second AudioSource carries the story clips; the first must be playing too.
        var travel = l.GetComponents<AudioSource>()[1];
        var mask = l.NightMask.GetComponent<Renderer>().material;
        Assert.True(l.GetComponents<AudioSource>()[0].isPlaying && travel.isPlaying && travel.clip.name == "travel1Clip");
        Assert.Equal("idel_01", l.peopleSea[0].GetComponent<Animator>().currentState);
        Host.Tap(sea);                                   // before the hint: nothing happens
        Host.Tap(house);
        Assert.False(l.peopleHouse[0].activeSelf || l.zhishiSea.activeSelf);
        // The sea hint shows within 11 s; only after that does a tap on the sea act.
        Assert.True(Host.RunUntil(() => l.zhishiSea.activeSelf, 11));
        Host.Tap(sea);
        Assert.False(l.zhishiSea.activeSelf);
        Assert.True(l.peopleHouse.All(p => p.activeSelf && p.GetComponent<Animator>().currentState == "walk_01"));
        // After 4.1 s the wife stands at her secondPosition (2, 0, 2) and idles again.
        Host.Run(4.1f);
        Assert.Equal(new Vector3(2, 0, 2), l.peopleHouse[0].transform.localPosition);
        Assert.Equal("idel_01", l.peopleHouse[0].GetComponent<Animator>().currentState);
        Assert.True(Host.RunUntil(() => l.zhishiHouse.activeSelf, 7));
        Host.Tap(house);
        Assert.Equal("travel2Clip", travel.clip.name);
        Assert.True(Host.RunUntil(() => l.starts.activeSelf, 5.1f));
        // At sunset the sun and the house villagers go, while the fisher stands at his
        // firstPosition (1, 0, 1).
        Assert.True(Host.RunUntil(() => !l.sun.activeSelf && l.peopleHouse.All(p => !p.activeSelf), 2.1f));
        Assert.Equal(new Vector3(1, 0, 1), l.peopleSea[0].transform.localPosition);
        Host.Run(6);
        // Six seconds later it is night: black light, mask alpha 0.6, and house3 in Take 001.
        Assert.Equal(Color.black, light.color);
        Assert.Equal(0.6f, mask.GetFloat("_AlphaScale"));
        Assert.Equal("Take 001", l.house3.GetComponent<Animator>().currentState);
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 14));
        Assert.Equal("againClip", travel.clip.name);
        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        // ResetAll restores the day at once: the sun, white light, mask alpha 0, house1 in New
        // State and travel1Clip playing again.
        Assert.True(l.sun.activeSelf && light.color.Equals(Color.white) && mask.GetFloat("_AlphaScale") == 0);
        Assert.Equal("New State", l.house1.GetComponent<Animator>().currentState);
        Assert.True(travel.isPlaying && travel.clip.name == "travel1Clip");
        Assert.True(Host.RunUntil(() => l.zhishiSea.activeSelf, 11.1f));
        Host.Tap(sea);
        Assert.True(Host.RunUntil(() => l.zhishiHouse.activeSelf, 11.1f));
        Host.Tap(house);
        Host.Run(2);
        l.ResetAll();                                   // mid-sunset: the old tweens and waits stop
        Host.Run(26);
        // After 26 s more, nothing of the old sunset has come back. ReGame True was told only once
        // in the whole test, so the cut-short round never reached its end.
        Assert.True(l.sun.activeSelf && light.color.Equals(Color.white) && mask.GetFloat("_AlphaScale") == 0);
        Assert.Equal(Vector3.zero, l.peopleSea[0].transform.localPosition);
        Assert.Equal("New State", l.house1.GetComponent<Animator>().currentState);
        Assert.Equal(1, Host.Said.Count(s => s == "ReGame True"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WorryRenovationThenThreeNoisyCarsUpsetTumeimeiUntilTheLastCarHasPassed()
    {
        Host.NewScene();
        var l = Page<WorryAR>(w =>
        {
            foreach (var g in new[] { w.tumeimei, w.car1, w.car2, w.car3 }) g.AddComponent<Animator>();
            Host.Box(w.gameObject, "ClickPosition", -2);
            w.zhishi = Host.Child(w.gameObject, "ClickPosition/zhishi");
        });
        var first = l.transform.Find("ClickPosition").gameObject;
        var second = Host.Box(l.gameObject, "ClickPosition1 ", 2);   // the name the code compares, trailing space and all
        var tu = l.tumeimei.GetComponent<Animator>();
        Host.Run(0.1f);
        var aud = l.GetComponents<AudioSource>();
        // The first two sources start with bgClip and worry05; the second switches to clickClip
        // when the hint shows.
        Assert.Equal(new[] { "bgClip", "worry05" }, aud.Take(2).Select(a => a.clip.name));
        Assert.Equal("art_13_01", tu.currentState);
        Assert.True(Host.RunUntil(() => l.zhishi.activeSelf, 2.5f));
        Assert.Equal("clickClip", aud[1].clip.name);
        Host.Run(3);
        // A tap 3 s after the hint shows drill, brick and tu, puts tumeimei in crazy_13_01 and
        // switches the sources to worry06 and decorateClip.
        Host.Tap(first);
        Assert.True(!l.zhishi.activeSelf && l.drill.activeSelf && l.brick.activeSelf && l.tu.activeSelf);
        Assert.Equal(new[] { "worry06", "decorateClip" }, aud.Take(2).Select(a => a.clip.name));
        Assert.Equal("crazy_13_01", tu.currentState);
        Assert.True(Host.RunUntil(() => l.zhishi1.activeSelf, 5));
        Host.Tap(second);
        // The second tap brings car3 and anger. car1 leaves within 6 s and car3 within 14 s more,
        // after which tumeimei is in New State 0, anger is hidden and car3 stands at local (7.5,
        // 0, 0.64).
        Assert.True(!l.zhishi1.activeSelf && l.car3.activeSelf && l.anger.activeSelf);
        Assert.True(Host.RunUntil(() => !l.car1.activeSelf, 6));
        Assert.True(Host.RunUntil(() => !l.car3.activeSelf, 14));
        Assert.True(tu.currentState == "New State 0" && !l.anger.activeSelf);
        Assert.Equal(new Vector3(7.5f, 0, 0.64f), l.car3.transform.localPosition);
        Assert.True(Host.RunUntil(() => Host.Said.Contains("ReGame True"), 2.1f));
        Assert.Equal("againClip", aud[1].clip.name);
        l.ResetAll();
        Assert.Equal("ReGame False", Host.Said.Last());
        // The reset hides drill and returns art_13_01 and worry05; the hint and clickClip come
        // back within 2.6 s, as they did within 2.5 s at the start.
        Assert.True(!l.drill.activeSelf && tu.currentState == "art_13_01" && aud[1].clip.name == "worry05");
        Assert.True(Host.RunUntil(() => l.zhishi.activeSelf && aud[1].clip.name == "clickClip", 2.6f));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void VaseCricketRunsThenZhuxiaopangFiresTheWaterGunAndItRains()
    {
        Host.NewScene();
        var l = Page<VaseAR>();
        var target = Host.Box(l.gameObject, "tumeimei_01");
        var rig = l.FixdedPosition.transform;
        // During the recording HuaTong shows and the lesson plays fk11_give01.
        Ask(l, target, 2.2f, () => Assert.True(l.HuaTong.activeSelf && l.GetComponent<Animation>().IsPlaying("fk11_give01")));
        Assert.True(Host.RunUntil(() => l.shaxiaopi.GetComponent<Animation>().IsPlaying("fk11_run"), 3.1f));
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v6", 7));
        // While v6 plays the rig is at (1.62, 1.05, -2.138); it is back at zero once the rain and
        // v10 come.
        Assert.Equal(new Vector3(1.62f, 1.05f, -2.138f), rig.localPosition);
        Assert.True(Host.RunUntil(() => l.gunG.activeSelf && l.water.activeSelf, 4.3f));
        Assert.Equal("v12", Host.Sound(0));
        Assert.True(l.zhuxiaopang.GetComponent<Animation>().IsPlaying("ar11_sheji"));
        Assert.True(Host.RunUntil(() => !l.zhuxiaopang.activeSelf && l.StarEffectBall.activeSelf, 3.1f));
        Assert.True(Host.RunUntil(() => l.Rain.activeSelf, 5.1f));
        Assert.Equal("v10", Host.Sound(0));
        Assert.Equal(Vector3.zero, rig.localPosition);
        End(l, 7.1f, "v0", 2.2f);
        Assert.True(!l.Rain.activeSelf && !l.Click.activeSelf && !l.StarEffect.activeSelf);
        // The replay's recording must start within 12.1 s of End hearing v0.
        Again(l, target, 12.1f);
        Assert.True(Host.RunUntil(() => l.gunG.activeSelf, 14.1f));
        l.ResetAll();                                   // mid-show: the water gun and the rain do not come
        // ResetAll hides zhuxiaopang and the gun at once, and for 12 s afterwards neither water
        // nor Rain shows.
        Assert.False(l.zhuxiaopang.activeSelf || l.gunG.activeSelf);
        Assert.False(Host.RunUntil(() => l.water.activeSelf || l.Rain.activeSelf, 12));
    }

    [Fact]
    public void WatermelonPeelTianxinmaoPicksUpLitterThenTheBagGoesOnTheHeadAndRoadSignsShow()
    {
        Host.NewScene();
        var l = Page<WatermeionPeelAR>();
        var target = Host.Box(l.gameObject, "zhuxiaopang_01");
        var anim = l.GetComponent<Animation>();
        Host.Run(0.1f);
        // v12 is the opening speech, heard before xiguapi shows and xigua hides.
        Assert.Equal("v12", Host.Sound(0));
        Assert.True(Host.RunUntil(() => l.xiguapi.activeSelf && !l.xigua.activeSelf, 3.1f));
        Ask(l, target, 1.2f, () => Assert.True(l.huatong.activeSelf));
        Assert.True(Host.RunUntil(() => l.tianxinmao.activeSelf, 4.1f));
        Assert.True(Host.RunUntil(() => l.tianxinmao.GetComponent<Animation>().IsPlaying("fk09_jianlaji"), 1.1f));
        Assert.True(Host.RunUntil(() => !l.tianxinmao.activeSelf, 5.1f));
        Assert.True(Host.RunUntil(() => l.rain.activeSelf && Host.Sound(0) == "v11", 6.1f));
        Assert.True(Host.RunUntil(() => l.suliaodai.activeSelf && anim.IsPlaying("fk09_jianqi"), 1.1f));
        Assert.True(Host.RunUntil(() => anim.IsPlaying("fk09_run01"), 2.1f));
        Assert.True(Host.RunUntil(() => l.lubiao1.activeSelf && l.lubiao3.activeSelf && !l.rain.activeSelf, 9));
        Assert.True(Host.RunUntil(() => anim.IsPlaying("fk09_jizaiyiqi01"), 3.1f));
        // firstPrompt v12 within 0.1 s: after ResetAll the opening speech starts at once, and v0
        // follows within 6.1 s.
        End(l, 8.1f, "v12", 0.1f);
        Assert.True(l.xigua.activeSelf && !l.xiguapi.activeSelf && !l.lubiao1.activeSelf);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v0", 6.1f));
    }

    [Fact]
    public void ParkJuanjuanyangEatsGrapesTakesTheBrushAndTianxiaomiaoWalksIn()
    {
        Host.NewScene();
        // tianxiaomiao starts at 2 along z; by v14 it must stand at 0.
        var l = Page<ParkAR>(p => p.tianxiaomiao.transform.localPosition = new Vector3(0, 0, 2));
        var target = Host.Box(l.gameObject, "juanjuanyang_01");
        var anim = l.GetComponent<Animation>();
        var rig = l.FixdedPosition.transform;
        Ask(l, target, 2.1f, () =>
        {
            Assert.True(!l.fangdajing.activeSelf && l.HuaTong.activeSelf && anim.IsPlaying("fk07_dihuatong"));
            Assert.True(Host.RunUntil(() => anim.IsPlaying("fk07_xunhuan"), 1.1f));
        });
        // After the tap, yan shows and zhuozi hides with v5; then putao01 and chazi show with v16
        // while fk07_eat plays.
        Assert.True(Host.RunUntil(() => l.yan.activeSelf && !l.zhuozi.activeSelf && Host.Sound(0) == "v5", 1.1f));
        Assert.True(Host.RunUntil(() => l.putao01.activeSelf && l.chazi.activeSelf && Host.Sound(0) == "v16", 3.1f));
        Assert.True(anim.IsPlaying("fk07_eat"));
        Assert.True(Host.RunUntil(() => l.bihe.activeSelf && !l.putao01.activeSelf, 9.1f));
        Assert.True(Host.RunUntil(() => l.huabi.activeSelf && anim.IsPlaying("fk07_nahuabi"), 3.1f));
        Assert.True(Host.RunUntil(() => l.tianxiaomiao.activeSelf, 13.1f));
        // When tianxiaomiao shows, the rig stands at (0.3, 0.82, -1.58); End's reset returns it to
        // zero.
        Assert.Equal(new Vector3(0.3f, 0.82f, -1.58f), rig.localPosition);
        Assert.True(Host.RunUntil(() => Host.Sound(0) == "v14", 4.1f));
        Assert.Equal(0, l.tianxiaomiao.transform.localPosition.z);
        End(l, 7.1f, "v0", 2.1f);
        Assert.True(l.fangdajing.activeSelf && l.zhuozi.activeSelf && !l.tianxiaomiao.activeSelf && rig.localPosition == Vector3.zero);
        Assert.Equal(2, l.tianxiaomiao.transform.localPosition.z);   // back where it walks in from
    }
}
