/*
 * Builds a Unity Mesh from a list of triangles, each holding three corners and a face normal,
 * giving every triangle its own vertices.
 */
using System.Collections.Generic;
using UnityEngine;

public class UMeshTriangle
{
    public List<Vector3> Vertices = new List<Vector3>(); 
    public Vector3 Normal;

    /// <summary>
    /// Leaves Vertices empty; GetMesh reads three corners, so three must be added first.
    /// </summary>
    public UMeshTriangle(){}

    public UMeshTriangle(Vector3 v1, Vector3 v2, Vector3 v3) {
        Vertices.Add(v1);
        Vertices.Add(v2);
        Vertices.Add(v3);

        // Example: v1 (1,0,0), v2 (0,1,0), v3 (0,0,0) gives (0,0,1); collinear corners give a zero
        // vector.
        Normal = Vector3.Cross(v1 - v3, v2 - v3).normalized;
    }
}

public class UMeshGenerator
{
    public List<UMeshTriangle> m_Triangles = new List<UMeshTriangle>();

    public Mesh GetMesh()
    {
        Mesh mesh = new Mesh();

        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var indices = new List<int>();

        // Indices run in order, so two triangles give vertices 0 to 5 and triangles [0,1,2,3,4,5].
        var indice = 0;
        for (var i = 0; i < m_Triangles.Count; i++) {
            for (var j = 0; j < 3; j++) {
                vertices.Add(m_Triangles[i].Vertices[j]);
                normals.Add(m_Triangles[i].Normal);
                indices.Add(indice++);
            }
        }

        // Vertices go in before triangles, whose indices must be within the vertex count.
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();

        mesh.triangles = indices.ToArray();

        // Replaces the normals set above; with no shared vertices each one gets the normal of its
        // own triangle.
        mesh.RecalculateNormals();
        return mesh;
    }
}
