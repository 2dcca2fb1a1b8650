/*
 * Checks that DecalCreator cuts a splat mesh from the hit face of a target's mesh and mounts it on
 * a child object, plain or skinned, and that AssetBundleManager downloads, caches, loads and
 * unloads a bundle served by the fake GameServer. Box supplies the cube that the decal code cuts,
 * and the download runs as a coroutine that only moves forward as frames are pumped.
 */
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;

public class DecalTests : Scene
{
    // A unit box mesh with its faces wound as Unity draws them.
    static Mesh Box()
    {
        var vertices = new System.Collections.Generic.List<Vector3>();
        var triangles = new System.Collections.Generic.List<int>();
        foreach (Vector3 n in new[] { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left })
        {
            // u is the face's up, forward for the top and bottom faces and up otherwise; r = n ×
            // u, so for n = forward it is (-1, 0, 0).
            Vector3 u = Mathf.Abs(n.y) > 0 ? Vector3.forward : Vector3.up, r = Vector3.Cross(n, u);
            int first = vertices.Count;
            // Halving n + c puts each corner on a unit cube centred on the origin; the front
            // face's corners all sit at z = 0.5.
            foreach (Vector3 c in new[] { -r - u, -r + u, r + u, r - u }) vertices.Add((n + c) * 0.5f);
            // Two triangles per face, 0-1-2 and 0-2-3, so six faces give 24 vertices and 36
            // indices.
            triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
        }
        return new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
    }

    [Fact]
    public void SplatIsBuiltOnTheBoxFaceThatWasHitAndCarriedByADecalObject()
    {
        var box = Make<MeshFilter>("Bunker");
        box.sharedMesh = Box();
        box.transform.position = new Vector3(0, 0, 5);
        var splat = new DecalType { i_material = new Material((Shader)null) };
        var paint = new Material((Shader)null);

        // With the box at z = 5, the hit point's z of 4.5 lies on its near face at local z = -0.5,
        // which is where every decal vertex must sit.
        Mesh mesh = DecalCreator.CreateDecalMesh(splat, new Vector3(0.1f, 0.2f, 4.5f), Vector3.forward, box.gameObject);
        Assert.NotEmpty(mesh.triangles);
        Assert.All(mesh.vertices, v => Assert.Equal(-0.5f, v.z, 4));
        // The range -0.15 to 0.35 is 0.1 ± 0.25, so the splat must not reach more than 0.25 either
        // side of the hit.
        Assert.All(mesh.vertices, v => Assert.InRange(v.x, -0.15f, 0.35f));
        // Normals face back toward the shot, which travels along +z.
        Assert.All(mesh.normals, n => Assert.Equal(Vector3.back, n));

        GameObject decal = DecalCreator.CreateDynamicDecal(mesh, box.gameObject, splat, paint);
        Assert.Same(box.transform, decal.transform.parent);
        Assert.Same(mesh, decal.GetComponent<MeshFilter>().sharedMesh);
        Assert.Same(paint, decal.renderer.material);
    }

    [Fact]
    public void SkinnedTargetGetsASkinnedDecalAndOthersNone()
    {
        var body = Make<SkinnedMeshRenderer>("tps_body");
        body.sharedMesh = Box();
        var splat = new DecalType { i_material = new Material((Shader)null) };
        // (0, 0, -0.5) lies on the back face of the box at the origin.
        Mesh mesh = DecalCreator.CreateDecalMesh(splat, new Vector3(0, 0, -0.5f), Vector3.forward, body.gameObject, Vector3.zero);

        GameObject decal = DecalCreator.CreateDynamicSkinnedDecal(mesh, body.gameObject, splat, null);
        Assert.Same(mesh, decal.GetComponent<SkinnedMeshRenderer>().sharedMesh);
        // With null paint, the splat type's own material is expected on the decal.
        Assert.Same(splat.i_material, decal.renderer.material);
        // A target without a SkinnedMeshRenderer gets no decal, and null is returned.
        Assert.Null(DecalCreator.CreateDynamicSkinnedDecal(mesh, new GameObject("Rock"), splat, null));
    }

    [Fact]
    public void BundleDownloadedForAUrlIsCachedAndLoadedUntilUnloaded()
    {
        GameServer.Install();
        var runner = Make<GUIText>("Loader");
        const string url = "http://downloads.game.example/unity3d/factoryarea.unity3d";
        // Nothing is cached before the first download.
        Assert.False(AssetBundleManager.CheckBundleCacheStatus(url));

        var progress = new System.Collections.Generic.List<float>();
        runner.gameObject.AddComponent<LoaderScript>().StartCoroutine(AssetBundleManager.downloadAssetBundle(url, 1));
        // The progress is sampled over 30 frames; at least one sample strictly between 0 and 1
        // shows that the download spans frames.
        for (int i = 0; i < 30; i++) { progress.Add(AssetBundleManager.www.progress); EngineHost.Frame(); }
        Assert.Contains(progress, p => p > 0f && p < 1f);
        Assert.True(AssetBundleManager.CheckBundleCacheStatus(url));
        Assert.True(AssetBundleManager.CheckBundleLoadStatus(url));

        // Unloading drops the loaded bundle but keeps the cached copy.
        AssetBundleManager.Unload(url, 1, true);
        Assert.False(AssetBundleManager.CheckBundleLoadStatus(url));
        Assert.True(AssetBundleManager.CheckBundleCacheStatus(url));
    }

    class LoaderScript : MonoBehaviour { }
}
