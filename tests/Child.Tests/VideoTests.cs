/*
 * Runs lessons that begin with a video section and checks the hand-off from video to story. The
 * Video helper renames a chosen ancestor of the lesson after the file, replaces GetMovieData's
 * static Jsoncontent with one section for that movie, and adds the player with PlayMovie under a
 * new "Plane" child. Each lesson test then advances the host and checks that the video plays
 * first, that the lesson holds back its story meanwhile, and which sounds, layers and objects
 * follow once the section ends. Because Jsoncontent is static, every test that sets it clears it
 * again.
 */
using EasyAR;
using UnityEngine;
using Xunit;

public class VideoTests
{
    // The video the app puts beside a lesson: "Plane" with EasyAR's player and PlayMovie under the "(Clone)" object
    // whose name gives the file, and the movie's section for zhuxiaopang in GetMovieData's content.
    static VideoPlayerBaseBehaviour Video(GameObject under, string file, string movie, int start, int duration)
    {
        under.name = file + "(Clone)";
        // The start and duration go in as quoted strings, and the whole content is replaced, so
        // only the latest section exists.
        GetMovieData.Jsoncontent = "{\"" + movie + "\":[{\"name\":\"zhuxiaopang\",\"start\":\"" + start + "\",\"duration\":\"" + duration + "\"}]}";
        var video = Host.Add<VideoPlayerBaseBehaviour>(under, "Plane");
        video.gameObject.AddComponent<PlayMovie>();
        return video;
    }

    [Fact]
    public void GetMovieDataFindsTheSectionOfAMovieForACharacter()
    {
        // Two JSON objects are joined by ';', with start and duration given both as quoted strings
        // and as bare numbers; the lookups below show that both forms parse and that the second
        // object is searched too.
        GetMovieData.Jsoncontent =
            "{\"A.mp4\":[{\"name\":\"zhuxiaopang\",\"start\":\"1200\",\"duration\":\"3400\"},{\"name\":\"tumeimei\",\"start\":5600,\"duration\":700}]};" +
            "{\"B.mp4\":[{\"name\":\"zhuxiaopang\",\"start\":\"10\",\"duration\":\"20\"},{\"name\":\"shaxiaopi\",\"start\":\"30\",\"duration\":\"40\"}]}";
        var data = new GetMovieData();
        data.GetData(null, "A.mp4", "tumeimei", out int start, out int duration);
        Assert.Equal((5600, 700), (start, duration));
        data.GetData(null, "B.mp4", "zhuxiaopang", out start, out duration);
        Assert.Equal((10, 20), (start, duration));
        // A movie that is present but has no section for the character gives -1 in both outputs.
        data.GetData(null, "B.mp4", "tumeimei", out start, out duration);
        Assert.Equal((-1, -1), (start, duration));
        // Cleared so this content cannot reach later tests through the static field.
        GetMovieData.Jsoncontent = null;
    }

    [Fact]
    public void LessonPlaysItsVideoSectionThenItsStoryAndAgainOnReplay()
    {
        Host.NewScene();
        GameObject model = null;
        VideoPlayerBaseBehaviour video = null;
        var lesson = Host.Lesson<PhysicalMachine>(l =>
        {
            // The lesson sits under model, which sits under the page that carries the video and
            // "PlanePosition".
            model = l.transform.parent.gameObject;
            var page = model.transform.parent.gameObject;
            // The section is keyed "model.mp4" while the file is "BS0208MK2017"; the 1.5 s per
            // round checked below matches the section's duration of 1500, so the section is still
            // found.
            video = Video(page, "BS0208MK2017", "model.mp4", 2000, 1500);
            Host.Child(page, "PlanePosition");
            Host.Add<Animator>(l.gameObject, "color mesh/AR08_che_00");
            l.gameObject.AddComponent<WindZone>();
            l.clips = Host.Clips("clip", 6);
            l.rings = new[] { Host.Child(l.gameObject, "ring0"), Host.Child(l.gameObject, "ring1"), Host.Child(l.gameObject, "ring2") };
            l.leaves = new[] { Host.Child(l.gameObject, "leaves/leaf") };
            l.leafPrefab = new GameObject("leaf");
            EngineHost.Put("leaf", l.leafPrefab);
            l.manures = new GameObject[0];
        });
        int hide = LayerMask.NameToLayer("Hide"), ar = LayerMask.NameToLayer("AR");

        // Round 1 repeats round 0 after ResetAll, so the replay must start the video again and
        // hold the sweeper and the model back once more.
        for (int round = 0; round < 2; round++)
        {
            if (round == 1) lesson.ResetAll();
            Host.Run(0.1f);
            Assert.True(video.playing);
            Assert.Equal(0f, lesson.transform.Find("color mesh/AR08_che_00").localPosition.x);   // the sweeper waits for the video
            Assert.Equal(hide, model.layer);
            Assert.False(lesson.rings[0].activeSelf);
            // The first ring stays hidden during the video and must appear within 3 s, when clip0
            // starts the story.
            Assert.True(Host.RunUntil(() => lesson.rings[0].activeSelf, 3));
            Assert.Equal("clip0", Host.Sound(0));
            // Round 0's video ends near 1.5 s, so Time.time must be 1.5 to 1.75; round 1 starts
            // from there, adds 0.1 s and another 1.5 s, so Time.time must be 3.0 to 3.35.
            Assert.InRange(Time.time - 1.5f * (round + 1), 0, 0.25f + 0.1f * round);
            Assert.False(video.playing);
            Assert.Equal(ar, model.layer);
            Assert.Equal("clip5", Host.Sound(1));
        }
        // The played path is the page's name without "(Clone)", under "/AR/", with ".mp4" added.
        Assert.EndsWith("/AR/BS0208MK2017.mp4", video.Path);
        GetMovieData.Jsoncontent = null;
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ElevatorFindsItsSectionUnderThePlayedFileAndKeepsThePageHiddenForIt()
    {
        Host.NewScene();
        var e = Host.Lesson<ElevatorSecurity>(l =>
        {
            // Here the section's key is the played file's name plus ".mp4".
            Video(l.transform.parent.gameObject, "BS0211MK2017", "BS0211MK2017.mp4", 3000, 1000);
            l.clips = Host.Clips("clip", 4);
            l.rings = Host.Child(l.gameObject, "ring");
            l.lights = new GameObject[0];
            l.spring = Host.Child(l.gameObject, "spring");
        });
        Host.Run(0.1f);
        // By 0.1 s in, the section's 3000 and 1000 have been read into the lesson's fields.
        Assert.Equal((3000, 1000), (e.moviePosition, e.duration));
        Host.Run(0.9f);
        // At 1.0 s the lesson is still on Hide; clip3 must sound within 0.3 s more, by which time
        // the lesson is back on AR.
        Assert.Equal(LayerMask.NameToLayer("Hide"), e.gameObject.layer);
        Assert.True(Host.RunUntil(() => Host.Sound(1) == "clip3", 0.3f));
        Assert.Equal(LayerMask.NameToLayer("AR"), e.gameObject.layer);
        GetMovieData.Jsoncontent = null;
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RoadCrossingReplaysItsVideoBeforeItsStory()
    {
        Host.NewScene();
        VideoPlayerBaseBehaviour video = null;
        var lesson = Host.Lesson<SafeToCrossTheRode>(l =>
        {
            video = Video(l.transform.parent.gameObject, "BS0213MK2017VKPO", "BS0213MK2017VKPO.mp4", 0, 1000);
            l.clips = Host.Clips("clip", 5);
            l.rings = new GameObject[5];
            // Each ring is a child of its own box, one box per index.
            for (int i = 0; i < 5; i++) l.rings[i] = Host.Child(Host.Box(l.gameObject, "box" + i, i), "ring");
            l.lights = new GameObject[15];
            for (int i = 0; i < 15; i++) l.lights[i] = Host.Child(l.gameObject, "light" + i);
            l.cars = new GameObject[3];
            for (int i = 0; i < 3; i++) l.cars[i] = Host.Add<Animator>(l.gameObject, "car" + i).gameObject;
            l.anims = new Animator[4];
            for (int i = 0; i < 4; i++) l.anims[i] = Host.Add<Animator>(l.gameObject, "walker" + i);
            l.Fences = new[] { Host.Child(l.gameObject, "fence0"), Host.Child(l.gameObject, "fence1") };
            l.Roads = new[] { Host.Child(l.gameObject, "road0"), Host.Child(l.gameObject, "road1") };
        });
        for (int round = 0; round < 2; round++)
        {
            if (round == 1) lesson.ResetAll();
            Host.Run(0.1f);
            Assert.True(video.playing);
            Assert.Equal((Vector3.zero, null), (lesson.cars[0].transform.localPosition, Host.Sound(0)));   // no cars during the video
            // clip3 may not be on the second sound during the video, but it must get there within
            // 2 s, with clip1 on the first.
            Assert.NotEqual("clip3", Host.Sound(1));
            Assert.True(Host.RunUntil(() => Host.Sound(1) == "clip3", 2));
            Assert.Equal("clip1", Host.Sound(0));
            // Stopping all voices clears the sounds, so round 1's check that the first sound is
            // null is not met by round 0's clip1.
            Host.Voice.StopAll();
        }
        GetMovieData.Jsoncontent = null;
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CupKeepsTheSheepsCupHiddenWhenItsVideoEnds()
    {
        Host.NewScene();
        VideoPlayerBaseBehaviour video = null;
        var cup = Host.Lesson<Cup>(l =>
        {
            // The Cup's video goes on the lesson's grandparent, not its parent.
            video = Video(l.transform.parent.parent.gameObject, "BS0201MK2017AXSB", "BS0201MK2017AXSB.mp4", 0, 500);
            var g = l.gameObject;
            Host.Add<Renderer>(g, "mesh/ar01_cup");
            Host.Add<Animator>(g, "color mesh/juanjuanyang_01");
            Host.Add<Animator>(g, "color mesh/ar01_beizi");
            Host.Child(g, "color mesh/ar01_beizi/gas");
            foreach (var f in new[] { "grape", "cantaloup", "orange" }) Host.Child(g, "mesh/" + f);
            l.clips = Host.Clips("clip", 7);
            l.cloud = Host.Child(g, "cloud");
            l.normalCups = new[] { Host.Child(g, "cup0"), Host.Child(g, "cup1") };
            l.rings = new[] { Host.Child(g, "ring0") };
        });
        Host.Run(0.1f);
        Assert.True(video.playing);
        // clip6 on the second sound within 1 s marks the story's start after the short 500
        // section.
        Assert.True(Host.RunUntil(() => Host.Sound(1) == "clip6", 1));
        Assert.Equal(LayerMask.NameToLayer("AR"), cup.normalCups[0].layer);
        Assert.Equal(LayerMask.NameToLayer("Hide"), cup.normalCups[1].layer);   // one cup, not two
        GetMovieData.Jsoncontent = null;
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DressClothKeepsItsSeasonsHiddenWhenItsVideoEnds()
    {
        Host.NewScene();
        VideoPlayerBaseBehaviour video = null;
        var dress = Host.Lesson<DressCloth>(l =>
        {
            video = Video(l.transform.parent.gameObject, "BS0211MK2017NMNY", "BS0211MK2017NMNY.mp4", 0, 500);
            var g = l.gameObject;
            l.clips = Host.Clips("clip", 7);
            l.Players = new[] { Host.Child(g, "player") };
            l.Seasons = new[] { Host.Child(g, "spring"), Host.Child(g, "winter") };
            l.Snow = Host.Child(g, "snow"); l.Rain = Host.Child(g, "rain"); l.fire = Host.Child(g, "fire");
            l.Plane = Host.Add<MeshRenderer>(g, "ground");
            l.planeMat = new[] { new Material() };
            l.Button = new SphereCollider[0];
        });
        Host.Run(0.1f);
        Assert.True(video.playing);
        Assert.True(Host.RunUntil(() => Host.Sound(1) == "clip6", 1));
        // The ground's object moves to AR once the story starts.
        Assert.Equal(LayerMask.NameToLayer("AR"), dress.Plane.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Hide"), dress.Seasons[0].layer);   // no season's scenery before its button
        Assert.Equal(LayerMask.NameToLayer("Hide"), dress.Seasons[1].layer);
        GetMovieData.Jsoncontent = null;
        Assert.Empty(Host.Errors);
    }
}
