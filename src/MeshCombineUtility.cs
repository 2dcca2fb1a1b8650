using UnityEngine;

/// <summary>
/// Merges several meshes, each with its own transform and submesh, into one mesh with a single
/// submesh.
/// </summary>
public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>
    /// Vertex data is laid out in input order, and each mesh's indices are shifted by the vertices
    /// placed before it. Entries with no mesh are skipped in every pass.
    /// </summary>
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        // Figure out how many vertices and indices we need...
        int vertexCount = 0;
        int indexCount = 0;
        int stripCount = 0;
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                vertexCount += combine.mesh.vertexCount;
                if (generateStrips)
                {
                    int len = combine.mesh.GetTriangleStrip(combine.subMeshIndex).Length;
                    if (len > 0)
                    {
                        // Strips are joined with degenerate triangles; an odd length needs one
                        // extra index to keep the winding. Example: strips of 5 and 4 indices give
                        // 5 + 3 + 4 = 12.
                        if (stripCount > 0)
                        {
                            if ((stripCount & 1) == 1)
                            {
                                // add three degenerate triangles
                                stripCount += 3;
                            }
                            else
                            {
                                // Add two degenerate triangles
                                stripCount += 2;
                            }
                        }
                        stripCount += len;
                    }
                    else
                    {
                        // couldn't generate triangle strips for this mesh, revert to triangles!
                        generateStrips = false;
                    }
                }
            }
        }
        // If any mesh yields no strip, strips are dropped for all meshes and plain triangle lists
        // are used instead.
        if (!generateStrips)
        {
            foreach (MeshInstance combine in combines)
            {
                if (combine.mesh)
                {
                    indexCount += combine.mesh.GetTriangles(combine.subMeshIndex).Length;
                }
            }
        }

        // Allocate mesh data.
        Vector3[] vertices = new Vector3[vertexCount];
        Vector3[] normals = new Vector3[vertexCount];
        Vector4[] tangents = new Vector4[vertexCount];
        Vector2[] uv = new Vector2[vertexCount];
        Vector2[] uv1 = new Vector2[vertexCount];
        Vector2[] uv2 = new Vector2[vertexCount];
        Color[] colors = new Color[vertexCount];
        // Only one of these index arrays is filled, depending on generateStrips.
        int[] indices = new int[indexCount];
        int[] stripIndices = new int[stripCount];

        int index = 0;

        // Copy vertices into mesh
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                // Each copy advances the offset by vertexCount even when a source array is
                // shorter, such as a mesh without colors, so the gaps keep default zeros and
                // attributes stay aligned per vertex.
                Copy(combine.mesh.vertexCount, combine.mesh.vertices, vertices, ref index, combine.transform);
            }
        }
        index = 0;
        // Copy normals into mesh
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                Matrix4x4 invTranspose = combine.transform;
                // Normals use the inverse transpose so they stay perpendicular to surfaces under
                // non-uniform scale; MultiplyVector ignores translation.
                invTranspose = invTranspose.inverse.transpose;
                CopyNormal(combine.mesh.vertexCount, combine.mesh.normals, normals, ref index, invTranspose);
            }
        }
        index = 0;
        // Copy tangents into mesh
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                // Tangents lie in the surface, so they take the transform itself.
                CopyTangents(combine.mesh.vertexCount, combine.mesh.tangents, tangents, ref index, combine.transform);
            }
        }

        index = 0;
        // Copy uv into mesh
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                Copy(combine.mesh.vertexCount, combine.mesh.uv, uv, ref index);
            }
        }
        index = 0;
        // Copy uv1 into mesh
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                Copy(combine.mesh.vertexCount, combine.mesh.uv1, uv1, ref index);
            }
        }
        float v = 0f;
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                // Total bounding-box volume, used to split the uv2 u-range between meshes.
                v += combine.mesh.bounds.size.x * combine.mesh.bounds.size.y * combine.mesh.bounds.size.z;
            }
        }
        index = 0;
        float vx = 0f;
        // Copy uv2 into mesh
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                float vCurr = combine.mesh.bounds.size.x * combine.mesh.bounds.size.y * combine.mesh.bounds.size.z;
                // Each mesh gets a share of the u-range by volume. Example: volumes 2 and 6 give
                // factors 0.25 and 0.75, so the second mesh starts at u = 0.25. If every volume is
                // zero, 0/0 makes the factor NaN.
                float uvFactor = vCurr/v;
                CopyUV2(combine.mesh.vertexCount, combine.mesh.uv2, uv2, ref index, uvFactor, vx);
                vx += uvFactor;                
            }
        }
        index = 0;
        // Copy colors into mesh
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                CopyColors(combine.mesh.vertexCount, combine.mesh.colors, colors, ref index);
            }
        }

        // Assign triangles.
        int triangleCount = 0;
        int groupTriCount = 0;
        int indexOffset = 0;
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh)
            {
                if (generateStrips)
                {
                    int[] stripIndex = combine.mesh.GetTriangleStrip(combine.subMeshIndex);
                    // This linking must add exactly the indices counted in the first pass, or
                    // writes run past the end of stripIndices.
                    if (groupTriCount > 0)
                    {
                        // Repeat last vertex of previous strip and first vertex of
                        // current strip to link them
                        if ((groupTriCount & 1) == 1)
                        {
                            // strip so far ends at an odd boundary, invert the next
                            // strip triangle by repeating the first vertex

                            // two redundant triangles:
                            // last triangle of prev strip, first triangle of current strip
                            stripIndices[groupTriCount] = stripIndices[groupTriCount-1];
                            stripIndices[groupTriCount+1] = stripIndex[0] + indexOffset;
                            stripIndices[groupTriCount+2] = stripIndex[0] + indexOffset;
                            groupTriCount += 3;
                        }
                        else
                        {
                            // no winding change, just repeat the last vertex of
                            // prev strip and first vertex of current strip

                            // single redundant triangle
                            stripIndices[groupTriCount] = stripIndices[groupTriCount-1];
                            stripIndices[groupTriCount+1] = stripIndex[0] + indexOffset;
                            groupTriCount += 2;
                        }
                    }

                    for (int i = 0; i < stripIndex.Length; i++)
                    {
                        stripIndices[i + groupTriCount] = stripIndex[i] + indexOffset;
                    }
                    groupTriCount += stripIndex.Length;

                }
                else
                {
                    int[] tris = combine.mesh.GetTriangles(combine.subMeshIndex);
                    for (int i = 0; i < tris.Length; i++)
                    {
                        indices[i + triangleCount] = tris[i] + indexOffset;
                    }
                    triangleCount += tris.Length;
                }
                // Example: after a mesh of 4 vertices, the next mesh's index 0 becomes 4.
                indexOffset += combine.mesh.vertexCount;
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = "Combined Mesh";
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.colors = colors;
        mesh.uv = uv;
        mesh.uv1 = uv1;
        mesh.uv2 = uv2;
        mesh.tangents = tangents;
        if (generateStrips)
        {
            mesh.SetTriangleStrip(stripIndices, 0);
        }
        else
        {
            mesh.triangles = indices;
        }

        return mesh;
    }

    static void Copy(int vertexcount, Vector3[] src, Vector3[] dst, ref int offset, Matrix4x4 transform)
    {
        for (int i=0;i<src.Length;i++)
        {
            // MultiplyPoint applies translation, so positions land in the shared space given by
            // each transform.
            dst[i+offset] = transform.MultiplyPoint(src[i]);
        }
        offset += vertexcount;
    }

    static void CopyNormal(int vertexcount, Vector3[] src, Vector3[] dst, ref int offset, Matrix4x4 transform)
    {
        for (int i=0;i<src.Length;i++)
        {
            dst[i+offset] = transform.MultiplyVector(src[i]).normalized;
        }
        offset += vertexcount;
    }

    static void Copy(int vertexcount, Vector2[] src, Vector2[] dst, ref int offset)
    {
        for (int i=0;i<src.Length;i++)
        {
            dst[i+offset] = src[i];
        }
        offset += vertexcount;
    }

    // only difference to the regular Copy() is that it applies a u-
    // offset per influence to any lightmap or secondary uv mesh component.
    // it's a shame but you need to duplicate quite a bit of code.
    static void CopyUV2(int vertexcount, Vector2[] src, Vector2[] dst, ref int offset, float influence, float x)
    {
        for (int i=0;i<src.Length;i++)
        {
            dst[i+offset] = src[i]*influence + new Vector2(x,0); ;
        }
        offset += vertexcount;
    }

    static void CopyColors(int vertexcount, Color[] src, Color[] dst, ref int offset)
    {
        for (int i=0;i<src.Length;i++)
        {
            dst[i+offset] = src[i];
        }
        offset += vertexcount;
    }
    
    static void CopyTangents(int vertexcount, Vector4[] src, Vector4[] dst, ref int offset, Matrix4x4 transform)
    {
        for (int i=0;i<src.Length;i++)
        {
            Vector4 r = src[i];
            Vector3 r2 = new Vector3(r.x, r.y, r.z);
            r2 = transform.MultiplyVector(r2).normalized;
            // w is kept as it is because it holds the tangent's handedness sign, not a direction.
            dst[i+offset] = new Vector4(r2.x, r2.y, r2.z, r.w);
        }
        offset += vertexcount;
    }
}
