/*
 * Checks MeshCombineUtility.Combine and DecalPolygon.ClipPolygonAgainstPlane on small hand-built
 * shapes with exact expected numbers. Combine is fed mesh-and-matrix pairs built by At, and Near
 * compares its results vertex by vertex within 1e-4. Strip makes a mesh whose strip simply runs
 * from 0 to length-1, so the joined index sequences show offsets and degenerate joins plainly.
 * Triangle supplies a polygon with normals and tangents for the clipping cases.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MeshTests : Scene
{
    /// <summary>
    /// Prints the components one by one, since Vector3's default formatting rounds them and would
    /// hide small misses.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"expected {expected}, got ({actual.x}, {actual.y}, {actual.z})"); }

    static MeshCombineUtility.MeshInstance At(Mesh mesh, Matrix4x4 transform) { return new MeshCombineUtility.MeshInstance { mesh = mesh, transform = transform }; }

    static Mesh Strip(int length)
    {
        var mesh = new Mesh { vertices = new Vector3[length] };
        mesh.SetTriangleStrip(Enumerable.Range(0, length).ToArray(), 0);
        return mesh;
    }

    [Fact]
    public void CombinedListsMoveVerticesOffsetIndicesAndTurnNormals()
    {
        Vector3 slant = new Vector3(1, 1, 0).normalized;
        var tri = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) },
                             normals = new[] { Vector3.forward, Vector3.forward, Vector3.forward }, triangles = new[] { 0, 1, 2 } };
        var quad = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) },
                              normals = new[] { slant, slant, slant, slant }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
        quad.tangents = Enumerable.Repeat(new Vector4(1, -1, 0, -1), 4).ToArray();
        // The quad is stretched 2x along x, turned 90 degrees about z (x goes to y) and moved up 5.
        Matrix4x4 quadAt = Matrix4x4.TRS(new Vector3(0, 5, 0), Quaternion.Euler(0, 0, 90), new Vector3(2, 1, 1));

        Mesh combined = MeshCombineUtility.Combine(new[]
        {
            At(tri, Matrix4x4.TRS(new Vector3(10, 0, 0), Quaternion.identity, Vector3.one)),
            At(null, Matrix4x4.identity),
            At(quad, quadAt),
        }, false);

        // The null mesh in the middle is skipped: 3 + 4 vertices give 7, and the quad's indices
        // are shifted by 3. Quad vertex (1,0,0) becomes (2,0,0) after scaling, (0,2,0) after
        // turning and (0,7,0) after the lift, matching vertex 4; (1,1,0) likewise ends at
        // (-1,7,0).
        Assert.Equal(7, combined.vertexCount);
        Near(new Vector3(10, 0, 0), combined.vertices[0]);
        Near(new Vector3(10, 1, 0), combined.vertices[2]);
        Near(new Vector3(0, 5, 0), combined.vertices[3]);
        Near(new Vector3(0, 7, 0), combined.vertices[4]);
        Near(new Vector3(-1, 7, 0), combined.vertices[5]);
        Near(new Vector3(-1, 5, 0), combined.vertices[6]);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 3, 5, 6 }, combined.triangles);
        Near(Vector3.forward, combined.normals[0]);
        // Normals go through the inverse transpose: (1,1) scaled by 1/2 in x gives (1,2), turned to (-2,1).
        Near(new Vector3(-2, 1, 0).normalized, combined.normals[3]);
        Near(new Vector3(-2, 1, 0).normalized, combined.normals[6]);
        // Tangents take the transform itself and stay in the surface: (1,-1) stretched to (2,-1), turned to (1,2).
        Vector4 t = combined.tangents[3];
        Near(new Vector3(1, 2, 0).normalized, new Vector3(t.x, t.y, t.z));
        // The handedness sign in w passes through unchanged.
        Assert.Equal(-1f, t.w);
    }

    [Fact]
    public void CombinedStripsAreJoinedWithDegenerateIndicesKeepingTheWinding()
    {
        // After the odd 5-strip, the join repeats 4 and then 5 twice, one degenerate more to keep
        // the winding parity. After the even 4-strip, it repeats 8 and 9 once each.
        Mesh combined = MeshCombineUtility.Combine(new[]
        {
            At(Strip(5), Matrix4x4.identity), At(Strip(4), Matrix4x4.identity), At(Strip(3), Matrix4x4.identity),
        }, true);

        // 5 + 3 + 4 = 12 after an odd strip, then 12 + 2 + 3 = 17 after an even one.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 4, 5, 5, 5, 6, 7, 8, 8, 9, 9, 10, 11 }, combined.GetTriangleStrip(0));
        // The vertex count is just 5 + 4 + 3, since degenerates add indices but no vertices.
        Assert.Equal(12, combined.vertexCount);
    }

    [Fact]
    public void AMeshWithoutAStripMakesCombineFallBackToLists()
    {
        var list = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };

        // One list mesh turns the whole result into triangle lists. The strip 0,1,2,3 becomes
        // 0,1,2 and 2,1,3, the second one flipped to keep the winding, and the list follows offset
        // by 4.
        Mesh combined = MeshCombineUtility.Combine(new[] { At(Strip(4), Matrix4x4.identity), At(list, Matrix4x4.identity) }, true);

        Assert.Empty(combined.GetTriangleStrip(0));
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 3, 4, 5, 6 }, combined.triangles);
    }

    static DecalPolygon Triangle()
    {
        // The triangle has its top at (0,1), its right corner at (1,-1) and its left at (-1,-1),
        // faces back, and has the same tangent at every vertex.
        var polygon = new DecalPolygon { verticeCount = 3 };
        new[] { new Vector3(0, 1, 0), new Vector3(1, -1, 0), new Vector3(-1, -1, 0) }.CopyTo(polygon.vertice, 0);
        for (int i = 0; i < 3; i++) { polygon.normal[i] = Vector3.back; polygon.tangent[i] = new Vector4(1, 0, 0, 1); }
        return polygon;
    }

    [Fact]
    public void PolygonWhollyOnOneSideIsKeptAsItIsOrDropped()
    {
        DecalPolygon polygon = Triangle();
        // A plane (a,b,c,d) keeps points where a*x+b*y+c*z+d is at least 0. With y+2 all three
        // vertices are inside, and the same object comes back. With y+1 the bottom two sit at
        // exactly 0 and still count as inside. With y-5 all are outside, and null is returned.
        Assert.Same(polygon, DecalPolygon.ClipPolygonAgainstPlane(polygon, new Vector4(0, 1, 0, 2)));
        Assert.Same(polygon, DecalPolygon.ClipPolygonAgainstPlane(polygon, new Vector4(0, 1, 0, 1))); // two vertices on the plane
        Assert.Null(DecalPolygon.ClipPolygonAgainstPlane(polygon, new Vector4(0, 1, 0, -5)));
    }

    [Fact]
    public void TriangleAcrossThePlaneIsCutAtTheCrossings()
    {
        // The plane y >= 0 crosses the right edge at (0.5,0) and the left edge at (-0.5,0). The
        // kept piece is a triangle that starts at the left crossing.
        DecalPolygon top = DecalPolygon.ClipPolygonAgainstPlane(Triangle(), new Vector4(0, 1, 0, 0));
        Assert.Equal(3, top.verticeCount);
        Near(new Vector3(-0.5f, 0, 0), top.vertice[0]);
        Near(new Vector3(0, 1, 0), top.vertice[1]);
        Near(new Vector3(0.5f, 0, 0), top.vertice[2]);

        // The flipped plane keeps y <= 0: a quad of the two crossings and the two bottom corners,
        // with normals and tangents carried to the new vertices.
        DecalPolygon bottom = DecalPolygon.ClipPolygonAgainstPlane(Triangle(), new Vector4(0, -1, 0, 0));
        Assert.Equal(4, bottom.verticeCount);
        Near(new Vector3(-0.5f, 0, 0), bottom.vertice[0]);
        Near(new Vector3(0.5f, 0, 0), bottom.vertice[1]);
        Near(new Vector3(1, -1, 0), bottom.vertice[2]);
        Near(new Vector3(-1, -1, 0), bottom.vertice[3]);
        Near(Vector3.back, bottom.normal[0]);
        Assert.Equal(new Vector4(1, 0, 0, 1), bottom.tangent[1]);
    }
}
