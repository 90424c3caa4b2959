using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Merges the meshes of its children into its own MeshFilter's mesh, placed as the children sit,
/// then sets done.
/// </summary>
public class CombineChildren : MonoBehaviour
{
    public bool done;

    void Start()
    {
        MeshFilter own = GetComponent<MeshFilter>();
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        foreach (MeshFilter part in GetComponentsInChildren<MeshFilter>())
        {
            if (part == own)
                continue;
            foreach (int index in part.mesh.triangles)
                triangles.Add(vertices.Count + index);
            foreach (Vector3 vertex in part.mesh.vertices)
                vertices.Add(vertex + part.transform.position - transform.position);
        }
        own.mesh = new Mesh();
        own.mesh.vertices = vertices.ToArray();
        own.mesh.triangles = triangles.ToArray();
        done = true;
    }
}
