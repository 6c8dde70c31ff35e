/*
 * Checks that a pooled object returns after PoolDestroy, with its entity component told of the
 * removal and then of the reuse.
 */
using Framework;
using UnityEngine;
using Xunit;

/// <summary>F8: the shared object pool.</summary>
public class PoolTests
{
    class Pooled : MonoBehaviour, IObjectPoolEntity
    {
        public int inits, removes;
        public object __Key { get; set; }
        public void __OnInit() { inits++; }
        public void __OnRemove() { removes++; }
    }

    [Fact]
    public void ADeletedObjectComesBackWithItsInitNotice()
    {
        Harness.Launch("UITestFramework");
        var go = Common.PoolCreate("Test/cube");
        var pooled = go.AddComponent<Pooled>();
        Common.PoolDestroy(go);
        Assert.Equal(1, pooled.removes);
        // The same instance comes back, and __OnInit has been called once.
        Assert.Same(go, Common.PoolCreate("Test/cube"));
        Assert.Equal(1, pooled.inits);
        // With the one released object already taken, a second create builds a new object named
        // after the path.
        var second = Common.PoolCreate("Test/cube");
        Assert.NotSame(go, second);
        Assert.Equal("Test/cube", second.name);
    }
}
