using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds paint splats: the part of the target's mesh that lies in a box around the hit point,
/// facing the shot, clipped to that box with DecalPolygon and textured across it.
/// </summary>
public static class DecalCreator
{
    // Width, height and depth of the box a splat covers, in world units.
    private const float SplatSize = 0.5f;

    public static Mesh CreateDecalMesh(DecalType decal, Vector3 point, Vector3 dir, GameObject target)
    {
        return CreateDecalMesh(decal, point, dir, target, Vector3.zero);
    }

    /// <summary>
    /// The mesh is in the target's local space; offset moves the box from the hit point.
    /// </summary>
    public static Mesh CreateDecalMesh(DecalType decal, Vector3 point, Vector3 dir, GameObject target, Vector3 offset)
    {
        Mesh source = TargetMesh(target);
        Matrix4x4 decalToWorld = Matrix4x4.TRS(point + offset, Quaternion.LookRotation(dir == Vector3.zero ? Vector3.forward : dir), Vector3.one);
        Matrix4x4 targetToDecal = decalToWorld.inverse * target.transform.localToWorldMatrix;
        Matrix4x4 decalToTarget = targetToDecal.inverse;

        Vector3[] corners = source != null ? source.vertices : new Vector3[] { new Vector3(-1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0) };
        int[] triangles = source != null ? source.triangles : new int[] { 0, 1, 2, 0, 2, 3 };
        if (source == null)
        {
            // Without a mesh the splat is a square on the hit point, facing the shot.
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = decalToTarget.MultiplyPoint3x4(corners[i] * SplatSize);
            }
        }

        float half = SplatSize * 0.5f;
        Vector4[] planes =
        {
            new Vector4(1, 0, 0, half), new Vector4(-1, 0, 0, half),
            new Vector4(0, 1, 0, half), new Vector4(0, -1, 0, half),
            new Vector4(0, 0, 1, half), new Vector4(0, 0, -1, half),
        };

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector4> tangents = new List<Vector4>();
        List<Vector2> uv = new List<Vector2>();
        List<int> indices = new List<int>();

        for (int t = 0; t + 2 < triangles.Length; t += 3)
        {
            DecalPolygon polygon = new DecalPolygon();
            for (int k = 0; k < 3; k++)
            {
                polygon.vertice[k] = targetToDecal.MultiplyPoint3x4(corners[triangles[t + k]]);
            }
            Vector3 normal = Vector3.Cross(polygon.vertice[1] - polygon.vertice[0], polygon.vertice[2] - polygon.vertice[0]).normalized;
            // Only faces turned toward the shooter take paint.
            if (normal.z >= 0f)
            {
                continue;
            }
            for (int k = 0; k < 3; k++)
            {
                polygon.normal[k] = normal;
                polygon.tangent[k] = new Vector4(1, 0, 0, 1);
            }
            polygon.verticeCount = 3;

            for (int p = 0; p < planes.Length && polygon != null; p++)
            {
                polygon = DecalPolygon.ClipPolygonAgainstPlane(polygon, planes[p]);
            }
            if (polygon == null)
            {
                continue;
            }

            int first = vertices.Count;
            for (int k = 0; k < polygon.verticeCount; k++)
            {
                Vector3 v = polygon.vertice[k];
                vertices.Add(decalToTarget.MultiplyPoint3x4(v));
                normals.Add(decalToTarget.MultiplyVector(polygon.normal[k]).normalized);
                tangents.Add(polygon.tangent[k]);
                uv.Add(new Vector2(v.x / SplatSize + 0.5f, v.y / SplatSize + 0.5f));
            }
            for (int k = 1; k + 1 < polygon.verticeCount; k++)
            {
                indices.Add(first);
                indices.Add(first + k);
                indices.Add(first + k + 1);
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = "Decal";
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.tangents = tangents.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = indices.ToArray();
        return mesh;
    }

    /// <summary>
    /// A decal object on the target carrying the mesh, drawn with the given material or the splat's.
    /// </summary>
    public static GameObject CreateDynamicDecal(Mesh mesh, GameObject target, DecalType decal, Material material)
    {
        if (mesh.vertexCount == 0)
        {
            return null;
        }
        GameObject decalObject = Attach(target);
        decalObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        decalObject.AddComponent<MeshRenderer>().material = material != null ? material : decal.i_material;
        return decalObject;
    }

    /// <summary>
    /// The same on a skinned target, so the splat moves with the character; none without a skin.
    /// </summary>
    public static GameObject CreateDynamicSkinnedDecal(Mesh mesh, GameObject skinned, DecalType decal, Material material)
    {
        if (mesh.vertexCount == 0 || skinned.GetComponent<SkinnedMeshRenderer>() == null)
        {
            return null;
        }
        GameObject decalObject = Attach(skinned);
        SkinnedMeshRenderer skin = decalObject.AddComponent<SkinnedMeshRenderer>();
        skin.sharedMesh = mesh;
        skin.material = material != null ? material : decal.i_material;
        return decalObject;
    }

    private static Mesh TargetMesh(GameObject target)
    {
        MeshFilter filter = target.GetComponent<MeshFilter>();
        if (filter != null)
        {
            return filter.sharedMesh;
        }
        SkinnedMeshRenderer skin = target.GetComponent<SkinnedMeshRenderer>();
        return skin != null ? skin.sharedMesh : null;
    }

    private static GameObject Attach(GameObject target)
    {
        GameObject decalObject = new GameObject("Decal");
        decalObject.transform.parent = target.transform;
        decalObject.transform.localPosition = Vector3.zero;
        decalObject.transform.localRotation = Quaternion.identity;
        decalObject.transform.localScale = Vector3.one;
        return decalObject;
    }
}
