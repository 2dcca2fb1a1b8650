using UnityEngine;

/// <summary>
/// Support class to clip bullet decals against intersecting
/// individual polygon faces, for allowing neat decal wrapping around
/// corners and curvatures.
/// </summary>
public class DecalPolygon
{
    public UnityEngine.Vector3[] normal;
    public UnityEngine.Vector3[] vertice;
    public UnityEngine.Vector4[] tangent;
    public int verticeCount;

    public DecalPolygon()
    {
        verticeCount = 0;
        // Each plane clip adds at most one vertex, so input count plus clips must stay at 9 or
        // fewer. For example, a triangle can take six planes.
        vertice = new Vector3[9];
        normal = new Vector3[9];
        tangent = new Vector4[9];
    }

    /// <summary>
    /// Clips the polygon against a plane. up to 9 points.
    /// </summary>
    /// <param name='polygon'>
    /// Polygon.
    /// </param>
    /// <param name='plane'>
    /// Plane.
    /// </param>
    public static DecalPolygon ClipPolygonAgainstPlane(DecalPolygon polygon, Vector4 plane)
    {
        // Only the first verticeCount entries are read.
        bool[] isVertItemBehind = new bool[10];
        int numVertsBehind = 0;
        Vector3 planeNormal = new Vector3(plane.x, plane.y, plane.z);

        for (int i = 0; i < polygon.verticeCount; i++)
        {
            // Behind means the signed distance n·v + w is below zero. A vertex exactly on the
            // plane counts as in front.
            isVertItemBehind[i] = Vector3.Dot(polygon.vertice[i], planeNormal) + plane.w < 0;
            if (isVertItemBehind[i])
            {
                numVertsBehind++;
            }
        }

        // All vertices behind gives null, and so does an empty polygon, since 0 equals 0.
        if (numVertsBehind == polygon.verticeCount)
        {
            return null;
        }
        else if (numVertsBehind == 0)
        {
            // The same instance is returned, not a copy, so later edits to the result change the
            // input.
            return polygon;
        }
        else
        {
            DecalPolygon cleanPolygon = new DecalPolygon();
            cleanPolygon.verticeCount = 0;

            for (int i = 0; i < polygon.verticeCount; i++)
            {
                // Previous vertex, wrapping so the closing edge from the last vertex to the first
                // is tested too.
                int oldIndex = (i == 0) ? polygon.verticeCount - 1 : (i - 1);

                // if current vertex is in the plane...
                if (isVertItemBehind[i])
                {
                    // add the point on the line (p1, p2) that intersects with the plane
                    if (!isVertItemBehind[oldIndex])
                    {
                        // The edge leaves the front side, so only the crossing point is emitted
                        // and the behind vertex is dropped.
                        Vector3 p1 = polygon.vertice[i];
                        Vector3 p2 = polygon.vertice[oldIndex];
                        Vector3 rayDir = (p2 - p1).normalized;
                        // t = -(n·p1 + w) / (n·d). For example, n = (0,1,0), w = 0, p1.y = -2 and
                        // d.y = 0.5 give t = 4. The divisor is nonzero because the endpoints lie
                        // on opposite sides.
                        float distance = -(Vector3.Dot(planeNormal, p1) + plane.w) / Vector3.Dot(planeNormal, rayDir);
                        // Tangent and normal move the same distance t toward the other endpoint's
                        // value, and the normal is not renormalized.
                        cleanPolygon.tangent[cleanPolygon.verticeCount] = polygon.tangent[i] + (polygon.tangent[oldIndex] - polygon.tangent[i]).normalized * distance;
                        cleanPolygon.vertice[cleanPolygon.verticeCount] = p1 + (p2 - p1).normalized * distance; //new point at the intersection with plane
                        cleanPolygon.normal[cleanPolygon.verticeCount] = polygon.normal[i] + (polygon.normal[oldIndex] - polygon.normal[i]).normalized * distance;
                        cleanPolygon.verticeCount++;
                    }
                }
                else
                {
                    // add the point that is on the other side from old point
                    if (isVertItemBehind[oldIndex])
                    {
                        // The edge enters the front side, so the crossing is emitted before the
                        // front vertex, which keeps the winding order.
                        Vector3 p1 = polygon.vertice[oldIndex];
                        Vector3 p2 = polygon.vertice[i];
                        Vector3 rayDir = (p2 - p1).normalized;
                        float distance = -(Vector3.Dot(planeNormal, p1) + plane.w) / Vector3.Dot(planeNormal, rayDir);
                        cleanPolygon.tangent[cleanPolygon.verticeCount] = polygon.tangent[oldIndex] + (polygon.tangent[i] - polygon.tangent[oldIndex]).normalized * distance;
                        cleanPolygon.vertice[cleanPolygon.verticeCount] = p1 + (p2 - p1).normalized * distance; //new point at the intersection with plane
                        cleanPolygon.normal[cleanPolygon.verticeCount] = polygon.normal[oldIndex] + (polygon.normal[i] - polygon.normal[oldIndex]).normalized * distance;
                        cleanPolygon.verticeCount++;
                    }

                    // add this inside vertex
                    cleanPolygon.tangent[cleanPolygon.verticeCount] = polygon.tangent[i];
                    cleanPolygon.vertice[cleanPolygon.verticeCount] = polygon.vertice[i];
                    cleanPolygon.normal[cleanPolygon.verticeCount] = polygon.normal[i];
                    cleanPolygon.verticeCount++;
                }
            }

            // The result holds the front vertices plus one crossing point for each edge that
            // changes side.
            return cleanPolygon;
        }
    }
}
