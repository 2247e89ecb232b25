/*
 * Checks how SnailHouse colours its two meshes from the AR camera image, in a scene built by hand.
 * ColouredPage builds the scene and keeps the render camera, the CreateARTexture and the page in
 * static fields. AssertCornersSeenFrom reads those fields to compare a material's corner vectors
 * with the page's corners, projected from a given camera position. One test moves the camera while
 * switching the lesson's fix on and off; the other follows the model as its page moves.
 */
using EasyAR;
using UnityEngine;
using Xunit;

public class ColouringTests
{
    static Camera render;
    static CreateARTexture reality;
    static GameObject page;

    // The AR scene around a coloured page: ARCamera, CameraDevice, RenderCamera looking down at the page, RealityPlane;
    // then SnailHouse's model under its ImageTarget, with two coloured meshes under "color mesh".
    static SnailHouse ColouredPage(out Material[] meshes)
    {
        Host.NewScene();
        new GameObject("ARCamera").AddComponent<ARCameraBaseBehaviour>();
        new GameObject("CameraDevice").AddComponent<CameraDeviceBaseBehaviour>().CameraSize = new Vector2(64, 48);
        render = new GameObject("RenderCamera").AddComponent<Camera>();
        render.transform.position = new Vector3(0.3f, 5, -0.2f);
        render.transform.rotation = Quaternion.Euler(90, 0, 0);
        var plane = new GameObject("RealityPlane");
        plane.AddComponent<MeshRenderer>();
        reality = plane.AddComponent<CreateARTexture>();
        Host.Run(0.02f);
        var lesson = Host.Lesson<SnailHouse>(l =>
        {
            page = l.transform.parent.parent.gameObject;
            // Size 2 × 1.5 gives the half extents 1 and 0.75 that AssertCornersSeenFrom places
            // around the page's position.
            page.AddComponent<ImageTargetBaseBehaviour>().Size = new Vector2(2, 1.5f);
            var snail = Host.Add<SkinnedMeshRenderer>(l.gameObject, "color mesh/ar02_talk_01").gameObject;
            snail.AddComponent<Animator>();
            snail.AddComponent<Coloring3D>();
            Host.Add<MeshRenderer>(l.gameObject, "color mesh/yun_01").gameObject.AddComponent<Coloring3D>();
            l.clips = Host.Clips("clip", 4);
            l.rings = new[] { Host.Child(l.gameObject, "ring0"), Host.Child(l.gameObject, "ring1") };
            l.star = Host.Child(l.gameObject, "star");
            l.trees = Host.Child(l.gameObject, "trees");
        });
        meshes = new[] { lesson.transform.Find("color mesh/ar02_talk_01").GetComponent<Renderer>().material,
                         lesson.transform.Find("color mesh/yun_01").GetComponent<Renderer>().material };
        return lesson;
    }

    // The page's four corners as the render camera sees them, as the colouring shader takes them.
    static void AssertCornersSeenFrom(Vector3 cameraPosition, Material mat)
    {
        // The camera moves only while the corners are projected and is put back afterwards, so the
        // caller's later frames still see its own camera position.
        var at = render.transform.position;
        render.transform.position = cameraPosition;
        for (int i = 0; i < 4; i++)
        {
            // Corners in x and z: 0 is (-1, -0.75), 1 is (1, -0.75), 2 is (-1, 0.75) and 3 is (1,
            // 0.75). With the page at (0.2, 0, 0.1), corner 3 is (1.2, 0, 0.85).
            var corner = new Vector3((i % 2 == 1 ? 1 : -1) * 1f, 0, (i < 2 ? -1 : 1) * 0.75f) + page.transform.position;
            Vector3 v = render.WorldToViewportPoint(corner);
            Vector4 p = mat.GetVector("p" + i);
            // p0..p3 hold the viewport point times its depth, with y flipped, so p.x / p.z and p.y
            // / p.z give back v.x and 1 - v.y; each is compared to four decimals.
            Assert.Equal(v.x * v.z, p.x, 4);
            Assert.Equal((1 - v.y) * v.z, p.y, 4);
            Assert.Equal(v.z, p.z, 4);
        }
        render.transform.position = at;
    }

    [Fact]
    public void TheColouringFollowsTheCameraAndIsKeptWhileTheModelIsFixed()
    {
        var lesson = ColouredPage(out var meshes);
        page.transform.position = new Vector3(0.2f, 0, 0.1f);   // off the world's centre, frame after frame
        Vector3 first = render.transform.position, second = first + new Vector3(0.5f, 0, 0.4f);
        Host.Run(0.1f);
        foreach (var mat in meshes)
        {
            AssertCornersSeenFrom(first, mat);
            Assert.Same(reality.GetRenderTexture(), mat.mainTexture);
        }

        lesson.SetObjFix(false);
        Host.Run(0.2f);
        render.transform.position = second;
        Host.Run(0.1f);
        AssertCornersSeenFrom(second, meshes[0]);

        lesson.SetObjFix(true);
        // Fixing reports IsLose at once, before any frame runs. The asserts below expect the
        // corners as seen from first and the fix texture, even though the camera now stands 1 to
        // the left.
        Assert.True(lesson.IsLose());
        render.transform.position = first + new Vector3(-1, 0, 0);
        Host.Run(0.1f);
        foreach (var mat in meshes)
        {
            AssertCornersSeenFrom(first, mat);
            Assert.Same(reality.GetFixTexture(), mat.mainTexture);
        }

        lesson.SetObjFix(false);
        Host.Run(0.2f);
        // 0.2 s after unfixing, tracking is back: the second mesh follows the camera's current
        // position and shows the render texture again.
        Assert.False(lesson.IsLose());
        AssertCornersSeenFrom(first + new Vector3(-1, 0, 0), meshes[1]);
        Assert.Same(reality.GetRenderTexture(), meshes[1].mainTexture);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheModelFollowsItsPageUntilTheLessonIsFixed()
    {
        var lesson = ColouredPage(out _);
        var model = lesson.transform.parent;
        var arCamera = GameObject.Find("ARCamera").GetComponent<ARCameraBaseBehaviour>();
        model.GetComponent<MoveModelToCamera>().SetImageTarget(page);
        page.transform.position = new Vector3(1, 0, 2);
        Host.Run(1);
        // After a second the model has left the ImageTarget (it has no parent), sits within 0.01
        // of the page, and the AR camera is the world centre.
        Assert.Null(model.parent);
        Assert.Equal(ARCameraBaseBehaviour.CenterMode.Camera, arCamera.WorldCenter);
        Assert.True(Vector3.Distance(model.position, page.transform.position) < 0.01f);

        lesson.SetObjFix(true);
        page.transform.position = new Vector3(-2, 0, 0);
        Host.Run(1);
        Assert.Equal(new Vector3(1, 0, 2), model.position);

        lesson.SetObjFix(false);
        Host.Run(0.1f);
        // 0.1 s after unfixing, x lies between -1.9 and 0.9: the model has started from 1 towards
        // the page at -2 but has not reached it.
        Assert.InRange(model.position.x, -1.9f, 0.9f);
        model.gameObject.SetActive(false);
        Assert.Equal(ARCameraBaseBehaviour.CenterMode.FirstTarget, arCamera.WorldCenter);
    }
}
