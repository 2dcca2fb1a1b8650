/*
 * Checks the static Maths helpers against values worked out by hand: point in polygon,
 * point-to-segment distance, segment intersection, the easing and angle interpolations, the main
 * camera's view rect, mesh tangents and points on a line. Vectors are compared with Near, which
 * allows an error below 1e-4 and prints the actual components in full.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MathsTests : Scene
{
    /// <summary>
    /// Vector2 arguments convert implicitly to Vector3 with z = 0, so this helper also serves 2D
    /// points.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"expected {expected}, got ({actual.x}, {actual.y}, {actual.z})"); }

    [Fact]
    public void PointInPolygonFollowsConcaveOutline()
    {
        var square = new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 2) };
        Assert.True(Maths.ContainsPoint(square, new Vector2(1, 1)));
        Assert.False(Maths.ContainsPoint(square, new Vector2(3, 1)));

        // A U shape: the notch between the arms is outside, both arms are inside.
        var u = new[] { new Vector2(0, 0), new Vector2(3, 0), new Vector2(3, 3), new Vector2(2, 3),
                        new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 3), new Vector2(0, 3) };
        // The point (1.5, 2) lies in the notch between x = 1 and x = 2 above y = 1, so a concave
        // outline must exclude it.
        Assert.False(Maths.ContainsPoint(u, new Vector2(1.5f, 2)));
        Assert.True(Maths.ContainsPoint(u, new Vector2(0.5f, 2)));
        Assert.True(Maths.ContainsPoint(u, new Vector2(2.5f, 2)));
        // An empty outline contains nothing.
        Assert.False(Maths.ContainsPoint(new Vector2[0], Vector2.zero));
    }

    [Fact]
    public void DistanceToSegmentMeasuresToTheNearestEndOrTheProjection()
    {
        Vector2 v = new Vector2(0, 0), w = new Vector2(4, 0);
        // Each case holds the segment ends, the point and the expected distance; for example (7,
        // 4) is offset (3, 4) from w, giving 5.
        var cases = new[]
        {
            (v, w, new Vector2(-3, 4), 5f),                    // before the start: to v
            (v, w, new Vector2(7, 4), 5f),                     // beyond the end: to w
            (v, w, new Vector2(2, 3), 3f),                     // onto the segment
            (new Vector2(1, 1), new Vector2(1, 1), new Vector2(4, 5), 5f), // zero-length segment
        };
        foreach (var (a, b, p, d) in cases)
        {
            Assert.Equal(d, Maths.DistancePointLineSeg(a, b, p), 4);
            // The squared distance must equal d², 25 or 9, to three decimals.
            Assert.Equal(d * d, Maths.DistanceSqrPointLineSeg(a, b, p), 3);
        }
    }

    [Fact]
    public void SegmentIntersectionGivesTheCrossingOnlyWithinBothSegments()
    {
        Vector2 pt = new Vector2(-9, -9);
        // The diagonals of the square from (0, 0) to (2, 2) cross at its centre.
        Assert.True(Maths.SegmentIntersectSegment(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), ref pt));
        Near(new Vector2(1, 1), pt);

        // The lines cross, but past the end of a, then before the start of b.
        Assert.False(Maths.SegmentIntersectSegment(new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, -1), new Vector2(2, 1), ref pt));
        Assert.False(Maths.SegmentIntersectSegment(new Vector2(0, 0), new Vector2(4, 0), new Vector2(2, 1), new Vector2(2, 3), ref pt));
        // On a miss pt keeps the earlier crossing, (1, 1).
        Near(new Vector2(1, 1), pt);

        Assert.False(Maths.SegmentIntersectSegment(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1), ref pt));
        Near(new Vector2(1, 1), pt); // parallel: left as it was

        Assert.False(Maths.SegmentIntersectSegment(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 0), new Vector2(3, 0), ref pt));
        Near(new Vector2(1, 0), pt); // coincident: midpoint of a
    }

    [Fact]
    public void EasingFunctionsHitBothEndsAndShapeTheMiddle()
    {
        // Every function must return the start at t = 0 and the end at t = 1, here 2 and 10.
        foreach (var ease in new System.Func<float, float, float, float>[] { Maths.Hermite, Maths.Sinerp, Maths.Coserp, Maths.Berp, Maths.Lerp })
        {
            Assert.Equal(2f, ease(2, 10, 0), 4);
            Assert.Equal(10f, ease(2, 10, 1), 4);
        }
        // The expected value matches t²(3 − 2t) at t = 0.25, which is 0.15625, times 10.
        Assert.Equal(1.5625f, Maths.Hermite(0, 10, 0.25f), 4);
        // Matches sin(t·π/2): sin 45° ≈ 0.7071, an ease-out.
        Assert.Equal(7.0711f, Maths.Sinerp(0, 10, 0.5f), 3);
        // Matches 1 − cos(t·π/2): 1 − 0.7071 ≈ 0.2929, an ease-in.
        Assert.Equal(2.9289f, Maths.Coserp(0, 10, 0.5f), 3);
        Assert.Equal(10.5102f, Maths.Berp(0, 10, 0.5f), 3);   // overshoots the end
        Assert.Equal(10f, Maths.Berp(0, 10, 2f), 4);          // value clamped
        Assert.Equal(15f, Maths.Lerp(0, 10, 1.5f), 4);        // not clamped

        // SmoothStep takes the value first, then the range: 2.5 in 0..10 is t = 0.25, giving
        // 0.15625; outside the range it clamps to 0 or 1.
        Assert.Equal(0.15625f, Maths.SmoothStep(2.5f, 0, 10), 5);
        Assert.Equal(0f, Maths.SmoothStep(-5, 0, 10), 5);
        Assert.Equal(1f, Maths.SmoothStep(15, 0, 10), 5);
    }

    [Fact]
    public void ClerpTakesTheShortWayAcrossZero()
    {
        // From 350 to 10 the short way is +20 through 360, so a quarter of it lands on 355.
        Assert.Equal(355f, Maths.Clerp(350, 10, 0.25f), 4);
        // From 10 to 350 the short way is −20, and a quarter of it gives 5.
        Assert.Equal(5f, Maths.Clerp(10, 350, 0.25f), 4);
        // With no wrap needed, a quarter of 40 from 10 gives 20.
        Assert.Equal(20f, Maths.Clerp(10, 50, 0.25f), 4);
    }

    [Fact]
    public void ViewRectSpansTheMainCameraFrustumAtZeroAndRestoresItsRotation()
    {
        // GetViewRect uses the camera tagged MainCamera.
        var cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.fieldOfView = 50f; cam.aspect = 1.5f;
        Quaternion turned = Quaternion.Euler(20, 30, 10);
        // The camera stands 10 units in front of the z = 0 plane and is turned on all three axes.
        cam.transform.position = new Vector3(3, 2, -10); cam.transform.rotation = turned;

        Rect rect = Maths.GetViewRect();

        // With a 50° field of view the half-height at distance 10 is 10·tan 25° ≈ 4.663, so the
        // height is about 9.326 and the width, 1.5 times that, about 13.99.
        float height = 2f * 10f * Mathf.Tan(25f * Mathf.Deg2Rad), width = height * 1.5f;
        Assert.Equal(height, rect.height, 3);
        Assert.Equal(width, rect.width, 3);
        // The expected rect is centred on the camera's x and y, (3, 2), as for a camera looking
        // straight along z, although this one is turned.
        Assert.Equal(3f - width / 2f, rect.x, 3);
        Assert.Equal(2f - height / 2f, rect.y, 3);
        Rect alternate = Maths.GetViewRectAlternate(); // the same rect, worked out from the field of view
        Assert.True(new[] { rect.x - alternate.x, rect.y - alternate.y, rect.width - alternate.width, rect.height - alternate.height }.All(e => Mathf.Abs(e) < 1e-3f), alternate.ToString());
        // After both calls the camera's rotation must match the one set above.
        Assert.True(Quaternion.Angle(turned, cam.transform.rotation) < 0.01f, cam.transform.eulerAngles.ToString());
    }

    [Fact]
    public void MeshTangentsFollowUWithHandednessFromV()
    {
        // Builds a unit quad facing −z from two triangles, with uv from the given mapping, and
        // returns the tangents calculateMeshTangents writes.
        Vector4[] Tangents(System.Func<Vector3, Vector2> uvOf)
        {
            var verts = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
            var mesh = new Mesh { vertices = verts, uv = System.Array.ConvertAll(verts, p => uvOf(p)),
                                  normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back },
                                  triangles = new[] { 0, 2, 1, 0, 3, 2 } };
            Maths.calculateMeshTangents(mesh);
            return mesh.tangents;
        }

        // With u along x every tangent points along +x with w = −1.
        foreach (Vector4 t in Tangents(p => new Vector2(p.x, p.y))) { Near(Vector3.right, t); Assert.Equal(-1f, t.w); }
        // u mirrored: the tangent turns round and the handedness flips.
        foreach (Vector4 t in Tangents(p => new Vector2(-p.x, p.y))) { Near(Vector3.left, t); Assert.Equal(1f, t.w); }
    }

    [Fact]
    public void PointsOnALineStayOnTheSegment()
    {
        Vector3 a = new Vector3(1, 2, 3), b = new Vector3(5, 2, 3);
        // A quarter of the 4-unit segment is 1 unit from a.
        Near(new Vector3(2, 2, 3), Maths.GetMidpointOnLine(a, b, 0.25f));
        // Values of t outside 0..1 clamp to the nearer end.
        Near(b, Maths.GetMidpointOnLine(a, b, 1.5f));
        Near(a, Maths.GetMidpointOnLine(a, b, -1f));

        for (int i = 0; i < 20; i++)
        {
            Vector3 p = Maths.GetRandomPointOnLine(a, b);
            // A point lies on the segment only if its distances to both ends add up to the length,
            // 4.
            Assert.Equal(4f, Vector3.Distance(a, p) + Vector3.Distance(p, b), 4);
        }
    }
}
