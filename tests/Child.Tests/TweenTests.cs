/*
 * Checks that a Tree's local z angle stays at 0 until the EarthAR's doTreeEffct flag is set, turns
 * gradually to 90 while it stays set, is back at 0 within 0.1 s of clearing it and stays there,
 * and turns to 90 again when the flag is set once more.
 */
using UnityEngine;
using Xunit;

public class TweenTests
{
    [Fact]
    public void TreeTurnsWhileTheEarthsEffectIsOnAndIsRewoundWhenItGoesOff()
    {
        Host.NewScene();
        var earth = new GameObject("Earth").AddComponent<EarthAR>();
        var tree = new GameObject("tree_01").AddComponent<Tree>();
        Host.Run(0.5f);
        Assert.Equal(0, tree.transform.localEulerAngles.z, 3);

        earth.doTreeEffct = true;
        Host.Run(0.5f);
        float z = tree.transform.localEulerAngles.z;
        Assert.InRange(z, 1, 89);
        Host.Run(4);
        Assert.Equal(90, tree.transform.localEulerAngles.z, 2);

        earth.doTreeEffct = false;
        Host.Run(0.1f);
        Assert.Equal(0, tree.transform.localEulerAngles.z, 3);
        Host.Run(2);
        Assert.Equal(0, tree.transform.localEulerAngles.z, 3);

        earth.doTreeEffct = true;
        Host.Run(5);
        Assert.Equal(90, tree.transform.localEulerAngles.z, 2);
        Assert.Empty(Host.Errors);
    }
}
