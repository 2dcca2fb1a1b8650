/*
 * Tests small scene scripts one at a time. Each test builds only the objects and components a
 * script touches, advances frames (1/60 s unless given), and checks positions, rotations, layers,
 * enabled flags, logs or destruction. Assert.True(obj) and Assert.False(obj) rely on Unity's bool
 * conversion, which is false once an object has been destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneHelperTests : Scene
{
    /// <summary>
    /// UIRepeatButton reports clicks as OnClick messages; this component counts how many arrive.
    /// </summary>
    class ClickCounter : MonoBehaviour { public int clicks; void OnClick() { clicks++; } }

    [Fact]
    public void GameObjectAtPointPlacesACopyAndDestroysItAfterTheDelay()
    {
        GameObject prefab = EngineHost.Prefab("Splat");
        // The copy is destroyed after 0.5 s: it still exists after 20 frames (about 0.33 s) and is
        // gone after 35 (about 0.58 s), while the prefab itself survives.
        GameObject copy = UnityEx.GameObjectAtPoint(prefab, new Vector3(1, 2, 3), 0.5f);
        Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);
        Frames(20);
        Assert.True(copy);
        Frames(15);
        Assert.False(copy);
        Assert.True(prefab);
    }

    [Fact]
    public void AtlasMakerGivesChildrenThePackedAtlas()
    {
        var maker = Make<TexAtlasMaker>("Atlas");
        maker.m_subTextures = new[] { new Texture2D(64, 64), new Texture2D(32, 32) };
        var children = Enumerable.Range(0, 2).Select(i => Make<MeshRenderer>("Child" + i)).ToList();
        children.ForEach(c => c.transform.parent = maker.transform);
        // One frame runs the maker's start-up packing: one rect per sub-texture, and the atlas is
        // assigned to every child renderer.
        EngineHost.Frame();

        Assert.Equal(2, maker.m_rects.Length);
        Assert.All(children, c => Assert.Same(maker.m_atlas, c.material.mainTexture));
        Assert.Equal("atlasTex", maker.m_atlas.name);
    }

    [Fact]
    public void DecalReceiverCollectsItsOwnAndPlayerRenderersOnlyWhenItHasSome()
    {
        // The receiver list is static, and NewGame does not clear it, so it is emptied here before
        // counting.
        DacalReceiver.ClearInternalList();
        var player = Make<MeshRenderer>("Player");
        player.tag = "Player";
        var wall = Make<MeshRenderer>("Wall");
        DacalReceiver receiver = wall.gameObject.AddComponent<DacalReceiver>();
        DacalReceiver empty = new GameObject("Empty").AddComponent<DacalReceiver>();
        Frames(1);

        // The list holds the receiver's own renderer first, then the renderer tagged Player. The
        // receiver that found a renderer removes itself, while the one with none stays.
        Assert.Equal(new[] { (MeshRenderer)wall, player }, DacalReceiver.renderers);
        Assert.False(receiver);
        Assert.True(empty);
    }

    [Fact]
    public void SplatIsDestroyedAfterItsTime()
    {
        var splat = new GameObject("Splat");
        var script = Make<DestroySplat>("Holder");
        script.splat = splat;
        script.timeTillDead = 1f;
        // With timeTillDead 1, the splat survives 30 frames (0.5 s) and is gone by 70 (about 1.17
        // s). The holder script outlives it and is destroyed by frame 130 (about 2.17 s).
        Frames(30);
        Assert.True(splat);
        Frames(40);
        Assert.False(splat);
        Assert.True(script);
        Frames(60);
        Assert.False(script);
    }

    [Fact]
    public void LayerOverrideSetsItsLayer()
    {
        var layer = Make<LayerOverride>();
        EngineHost.Frame();
        // After its first frame the object is on layer 8.
        Assert.Equal(8, layer.gameObject.layer);
    }

    [Fact]
    public void ContainerRotatesAtItsSpeed()
    {
        var container = Make<RotateContainer>();
        container.x = 0f;
        // With x at 0, 60 frames (one second) turn the container to 100 degrees about z.
        Frames(60);
        Assert.Equal(100f, container.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void UnParentDetachesAndPutsTheOffsetIntoWorldSpace()
    {
        var parent = new GameObject("Parent");
        parent.transform.position = new Vector3(10, 0, 0);
        var child = new GameObject("Child");
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(1, 2, 3);
        var script = child.AddComponent<UnParent>();
        // The child was at local (1,2,3) under a parent at x = 10. After detaching, its world
        // position is (1,2,3) rather than (11,2,3), so the local offset itself is used as the
        // world position, and the script removes itself.
        Frames(1);

        Assert.Null(child.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), child.transform.position);
        Assert.False(script);
    }

    [Fact]
    public void TwistSpreadsOverTheSpineBones()
    {
        var twist = Make<TwistController>();
        twist.m_hips = new GameObject("Hips").transform;
        twist.m_spineBones = Enumerable.Range(0, 3).Select(i => new GameObject("Spine" + i).transform).ToArray();
        // A 30-degree twist: the hips turn 30 degrees about y, and the three spine bones get 0, 10
        // and 20 degrees about z, i.e. index × 30 / 3, rounded against float noise.
        twist.m_twist = 30f;
        Frames(1);

        Assert.Equal(30f, twist.m_hips.eulerAngles.y, 2);
        Assert.Equal(new[] { 0f, 10f, 20f }, twist.m_spineBones.Select(b => Mathf.Round(b.eulerAngles.z)));
    }

    [Fact]
    public void GroundControllerFollowsTriggers()
    {
        var feet = Make<BoxCollider>("Feet");
        feet.gameObject.AddComponent<CharacterGroundController>();
        var ground = Make<BoxCollider>("Ground");
        ground.isTrigger = true;
        // The unit boxes overlap with the ground raised 0.5, so the controller logs grounded (with
        // three spaces); at height 5 they no longer touch.
        ground.transform.position = new Vector3(0, 0.5f, 0);
        Frames(2);
        Assert.Equal("isGrounded   True", EngineHost.Logs.Last());

        ground.transform.position = new Vector3(0, 5, 0);
        Frames(2);
        Assert.Equal("isGrounded   False", EngineHost.Logs.Last());
    }

    [Fact]
    public void RepeatButtonClicksAndTurnsWhilePressed()
    {
        var target = new GameObject("Bunker");
        var button = Make<UIRepeatButton>("RotateLeft");
        var counter = button.gameObject.AddComponent<ClickCounter>();
        button.left = true;
        button.objectToRotate = target;
        button.SendMessage("OnPress", true);
        // Ten frames held give ten clicks and a 10-degree turn about y. The five frames after
        // release add nothing.
        Frames(10);
        button.SendMessage("OnPress", false);
        Frames(5);

        Assert.Equal(10, counter.clicks);
        Assert.Equal(10f, target.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void RankLineSnapsOntoTheIndicator()
    {
        var line = Make<MovePlayerLine>("PlayerRankLine");
        line.transform.localPosition = new Vector3(5, 5, 5);
        line.transform.localRotation = Quaternion.Euler(0, 45, 0);
        EngineHost.Frame();
        // Whatever its start pose, one frame puts the line at local (0,0,-35) with no rotation.
        Assert.Equal(new Vector3(0, 0, -35), line.transform.localPosition);
        Assert.Equal(Quaternion.identity, line.transform.localRotation);
    }

    [Fact]
    public void BunkerKeepsItsTypeWhenPlaced()
    {
        // The private type field is set on the prefab, so the instance must carry "3" across
        // Instantiate and be placed after its first frame.
        GameObject prefab = EngineHost.Prefab("Bunker", go => Set(go.AddComponent<ObjectManager>(), "type", "3"));
        var bunker = ((GameObject)Object.Instantiate(prefab)).GetComponent<ObjectManager>();
        EngineHost.Frame();
        Assert.Equal("3", bunker.GetBunkerType());
        Assert.True(bunker.IsPlaced);
    }

    [Fact]
    public void CollectedItemHidesForFifteenSecondsThenComesBack()
    {
        var item = Make<BoxCollider>("grenadeContainer");
        var child = Make<MeshRenderer>("Mesh");
        child.transform.parent = item.transform;
        var collectable = item.gameObject.AddComponent<CollectableItem>();
        // The item type comes from the object's name: "grenadeContainer" gives "GC", as
        // "PaintBallContainer" gives "PC" below.
        Assert.Equal("GC", collectable.collectableItemType);

        // ResetItem hides the child renderer and disables the collider. With one-second frames the
        // item is still hidden at 14 s and is back by 16 s.
        Call(collectable, "ResetItem");
        Assert.False(child.enabled || item.enabled);
        Frames(14, 1f);
        Assert.False(child.enabled);
        Frames(2, 1f);
        Assert.True(child.enabled && item.enabled);
    }

    [Fact]
    public void CollectedItemWithoutChildrenHidesItsOwnRenderer()
    {
        var item = Make<MeshRenderer>("PaintBallContainer");
        var box = item.gameObject.AddComponent<BoxCollider>();
        var collectable = item.gameObject.AddComponent<CollectableItem>();
        Assert.Equal("PC", collectable.collectableItemType);
        Call(collectable, "ResetItem");
        // With no child renderer, the item's own renderer is hidden along with its collider.
        Assert.False(item.enabled || box.enabled);
    }

    [Fact]
    public void SmokeIsRemovedNineSecondsAfterDestroySmoke()
    {
        var smoke = Make<GrenadeSmokeScript>("Smoke");
        // One-second frames: the smoke remains after 8 s and is gone by 10 s.
        Call(smoke, "DestroySmoke");
        Frames(8, 1f);
        Assert.True(smoke);
        Frames(2, 1f);
        Assert.False(smoke);
    }
}
