/*
 * Builds Unity meshes either along a polyline or from fixed cube data. The tube builders walk the
 * points, get a sideways axis from the cross product of each segment with an up vector, and place
 * a ring of offset vertices around each point. They then join consecutive rings with two triangles
 * per quad. The U-prefixed builders and CreatePlaneUMesh collect UMeshTriangle objects in a
 * UMeshGenerator and return its GetMesh result. CreateCubeMeshFromLine and
 * CreateCylinderMeshFromLine instead fill vertex and index arrays themselves and let
 * RecalculateNormals shade the result. All methods are static and share no state, so call order
 * does not matter.
 */
using UnityEngine;
using System.Collections.Generic;
using ExploreExtensions;
using System;

public class MeshTool : MonoBehaviour
{
	/// <summary>
	/// Wraps a point list so the four corner rails of the box can be kept in one List and picked by
	/// number, letting (i + 1) % 4 name the next rail around the cross-section.
	/// </summary>
	public class PointList
	{
		public List<Vector3> m_List = new List<Vector3> ();
	}

	/// <summary>
	/// Builds a closed box of the given width and height along pointList, with world up always as
	/// the vertical axis. It needs at least two points: with one point the last-point branch reads
	/// index -1, and with none the cap triangles read an empty rail, and both cases throw. The
	/// result has 8 triangles per segment plus 4 cap triangles.
	/// </summary>
	public static Mesh CreateCubeUMeshFromLine(List<Vector3> pointList, float width, float height)
	{
	
		UMeshGenerator uMeshGenerator = new UMeshGenerator ();
		List <PointList> allList = new List <PointList> ();
		PointList leftList = new PointList ();
		PointList rightList = new PointList ();
		PointList topList = new PointList ();
		PointList bottomList = new PointList ();
		for (int i = 0; i < pointList.Count; i++)
		{
			// The sideways axis is horizontal and perpendicular to the segment; for a step from
			// (0,0,0) to (0,0,1), the cross product with up gives (-1,0,0).
			Vector3 dir;
			if (i < pointList.Count - 1)
			{
				dir = Vector3.Cross (pointList [i + 1] - pointList [i], Vector3.up);
			}
			else
			{
				// The last point has no following segment, so it reuses the direction of the
				// segment before it.
				dir = Vector3.Cross (pointList [i] - pointList [i - 1], Vector3.up);
			}
			// The corners go around the cross-section in order: up+side, up-side, down-side,
			// down+side. With width 2, height 2 and side (-1,0,0) at the origin, they are
			// (-1,1,0), (1,1,0), (1,-1,0) and (-1,-1,0). This cyclic order lets the side loop pair
			// rail i with rail (i + 1) % 4.
			leftList.m_List.Add (pointList[i] + Vector3.up * height * 0.5f + dir.normalized * width * 0.5f);
			rightList.m_List.Add (pointList[i] + Vector3.up * height * 0.5f - dir.normalized * width * 0.5f);
			topList.m_List.Add (pointList[i] - Vector3.up * height * 0.5f - dir.normalized * width * 0.5f);
			bottomList.m_List.Add (pointList[i] - Vector3.up * height * 0.5f + dir.normalized * width * 0.5f);
		}
		allList.Add (leftList);
		allList.Add (rightList);
		allList.Add (topList);
		allList.Add (bottomList);

		// Each pass builds one side face between rail i and the next rail, and the modulo wraps
		// rail 3 back to rail 0 to close the loop. Each segment j becomes a quad, split along the
		// diagonal from rail i point j to the next rail's point j + 1.
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < pointList.Count - 1; j++)
			{
				UMeshTriangle triangle1 = new UMeshTriangle (allList[i].m_List[j], allList[i].m_List[j + 1], allList[(i + 1) % 4].m_List[j + 1]);
				UMeshTriangle triangle2 = new UMeshTriangle (allList[i].m_List[j], allList[(i + 1) % 4].m_List[j + 1], allList[(i + 1) % 4].m_List[j]);
				uMeshGenerator.m_Triangles.Add (triangle1);
				uMeshGenerator.m_Triangles.Add (triangle2);
			}
		}
		// The four corners at the first point and at the last point each form a cap of two
		// triangles. The end cap lists its corners in the reverse order of the start cap (0,3,2
		// against 0,1,2), so the two caps wind in opposite directions.
		UMeshTriangle start1 = new UMeshTriangle (allList[0].m_List[0], allList[1].m_List[0], allList[2].m_List[0]);
		UMeshTriangle start2 = new UMeshTriangle (allList[0].m_List[0], allList[2].m_List[0], allList[3].m_List[0]);
		UMeshTriangle end1 = new UMeshTriangle (allList[0].m_List[pointList.Count - 1], allList[3].m_List[pointList.Count - 1], allList[2].m_List[pointList.Count - 1]);
		UMeshTriangle end2 = new UMeshTriangle (allList[0].m_List[pointList.Count - 1], allList[2].m_List[pointList.Count - 1], allList[1].m_List[pointList.Count - 1]);
		uMeshGenerator.m_Triangles.Add (start1);
		uMeshGenerator.m_Triangles.Add (start2);
		uMeshGenerator.m_Triangles.Add (end1);
		uMeshGenerator.m_Triangles.Add (end2);
		return uMeshGenerator.GetMesh ();
	}

	/// <summary>
	/// Stitches a strip between two parallel polylines, one quad per index step, split along the
	/// diagonal from leftList[i] to rightList[i + 1]. rightList must have at least as many points
	/// as leftList, and with fewer than two left points no triangle is made.
	/// </summary>
	public static Mesh CreatePlaneUMesh(List<Vector3> leftList, List<Vector3> rightList)
	{
		UMeshGenerator uMeshGenerator = new UMeshGenerator ();
		for (int i = 0; i < leftList.Count - 1; i++)
		{
			UMeshTriangle triangle1 = new UMeshTriangle (leftList[i], leftList[i + 1], rightList[i + 1]);
			UMeshTriangle triangle2 = new UMeshTriangle (leftList[i], rightList[i + 1], rightList[i]);
			uMeshGenerator.m_Triangles.Add (triangle1);
			uMeshGenerator.m_Triangles.Add (triangle2);
		}
		return uMeshGenerator.GetMesh ();
	}

	/// <summary>
	/// Builds a box with a square cross-section of side width along pointList, using upDir as the
	/// vertical axis. It logs an error and returns null for fewer than two points. Otherwise the
	/// result has 8 triangles per segment plus two end caps.
	/// </summary>
	public static Mesh CreateCubeMeshFromLine(List<Vector3> pointList, float width, Vector3 upDir)
	{
		if (pointList.Count > 1)
		{
			Mesh mesh = new Mesh ();
			// Holds three blocks of four corners per point, at offsets 0, Count*4 and Count*8.
			Vector3[] vertices = new Vector3[pointList.Count * 12];
			Vector3[] normals = new Vector3[pointList.Count * 12];
			// There are 24 indices per segment (four sides, two triangles each) plus 12 for the
			// two caps; for 3 points that is 2*24 + 12 = 60.
			int[] triangles = new int[(pointList.Count - 1) * 6 * 4 + 12];
			{
				Vector3 dir;
				for (int i = 0; i < pointList.Count; i++)
				{
					if (i < pointList.Count - 1)
					{
						dir = Vector3.Cross (pointList [i + 1] - pointList [i], upDir);
					}
					else
					{
						dir = Vector3.Cross (pointList [i] - pointList [i - 1], upDir);
					}
					// Corner order per point is 0 up-side, 1 up+side, 2 down+side, 3 down-side. So
					// corner k of point i is vertex i*4 + k, and the same corner of the next point
					// is i*4 + k + 4, which the index loop below relies on.
					vertices[i * 4 + 0] = pointList [i] + upDir.normalized * width*0.5f - dir.normalized * width * 0.5f;
					vertices[i * 4 + 1] = pointList [i] + upDir.normalized * width*0.5f + dir.normalized * width * 0.5f;
					vertices[i * 4 + 2] = pointList [i] - upDir.normalized * width*0.5f + dir.normalized * width * 0.5f;
					vertices[i * 4 + 3] = pointList [i] - upDir.normalized * width*0.5f - dir.normalized * width * 0.5f;

					vertices[i * 4 + pointList.Count*4] = pointList [i] + upDir.normalized * width*0.5f - dir.normalized * width * 0.5f;
					vertices[i * 4 + pointList.Count*4 + 1] = pointList [i] + upDir.normalized * width*0.5f + dir.normalized * width * 0.5f;
					vertices[i * 4 + pointList.Count*4 + 2] = pointList [i] - upDir.normalized * width*0.5f + dir.normalized * width * 0.5f;
					vertices[i * 4 + pointList.Count*4 + 3] = pointList [i] - upDir.normalized * width*0.5f - dir.normalized * width * 0.5f;

					vertices[i * 4 + pointList.Count*8] = pointList [i] + upDir.normalized * width*0.5f - dir.normalized * width * 0.5f;
					vertices[i * 4 + pointList.Count*8 + 1] = pointList [i] + upDir.normalized * width*0.5f + dir.normalized * width * 0.5f;
					vertices[i * 4 + pointList.Count*8 + 2] = pointList [i] - upDir.normalized * width*0.5f + dir.normalized * width * 0.5f;
					vertices[i * 4 + pointList.Count*8 + 3] = pointList [i] - upDir.normalized * width*0.5f - dir.normalized * width * 0.5f;
				}
			}
			for (int i = 1; i < pointList.Count - 1; i++)
			{
				normals [i * 4 + 0] = Vector3.Cross (vertices [i * 4 + 1] - vertices [i * 4 + 0], vertices [(i + 1) * 4 + 0] - vertices [i * 4 + 0]).normalized;
				normals [i * 4 + 1] = Vector3.Cross (vertices [i * 4 + 5] - vertices [i * 4 + 1], vertices [i * 4 + 0] - vertices [i * 4 + 1]).normalized;
				normals [i * 4 + 2] = Vector3.Cross (vertices [i * 4 + 3] - vertices [i * 4 + 2], vertices [i * 4 + 6] - vertices [i * 4 + 2]).normalized;
				normals [i * 4 + 3] = Vector3.Cross (vertices [i * 4 + 7] - vertices [i * 4 + 3], vertices [i * 4 + 2] - vertices [i * 4 + 3]).normalized;

				normals [i * 4 + pointList.Count * 4 + 0] = Vector3.Cross (vertices [(i-1) * 4 + 0] - vertices [i * 4 + 0], vertices [i * 4 + 1] - vertices [i * 4 + 0]).normalized;
				normals [i * 4 + pointList.Count * 4 + 1] = Vector3.Cross (vertices [i * 4 + 0] - vertices [i * 4 + 1], vertices [(i-1) * 4 + 1] - vertices [i * 4 + 1]).normalized;
				normals [i * 4 + pointList.Count * 4 + 2] = Vector3.Cross (vertices [i * 4 - 2] - vertices [i * 4 + 2], vertices [i * 4 + 3] - vertices [i * 4 + 2]).normalized;
				normals [i * 4 + pointList.Count * 4 + 3] = Vector3.Cross (vertices [i * 4 + 2] - vertices [i * 4 + 3], vertices [i * 4 - 1] - vertices [i * 4 + 3]).normalized;

				normals [i * 4 + pointList.Count * 8 + 0] = Vector3.Cross (vertices [i * 4 + 3] - vertices [i * 4 + 0], vertices [(i - 1) * 4 + 0] - vertices [i * 4 + 0]).normalized;
				normals [i * 4 + pointList.Count * 8 + 1] = Vector3.Cross (vertices [i * 4 + 2] - vertices [i * 4 + 1], vertices [i * 4 + 5] - vertices [i * 4 + 1]).normalized;
				normals [i * 4 + pointList.Count * 8 + 2] = Vector3.Cross (vertices [i * 4 + 6] - vertices [i * 4 + 2], vertices [i * 4 + 1] - vertices [i * 4 + 2]).normalized;
				normals [i * 4 + pointList.Count * 8 + 3] = Vector3.Cross (vertices [i * 4 - 1] - vertices [i * 4 + 3], vertices [i * 4 + 0] - vertices [i * 4 + 3]).normalized;
			}

			// Segment i joins corners i*4 to i*4+3 with i*4+4 to i*4+7. For i = 0, the first quad
			// uses 1,5,4 and 1,4,0, the face between the two upper corners; the next three quads
			// cover the +side, lower and -side faces in turn.
			for (int i = 0; i < pointList.Count - 1; i++)
			{
				triangles [i * 6 * 4 + 0] = i * 4 + 1;
				triangles [i * 6 * 4 + 1] = i * 4 + 5;
				triangles [i * 6 * 4 + 2] = i * 4 + 4;
				triangles [i * 6 * 4 + 3] = i * 4 + 1;
				triangles [i * 6 * 4 + 4] = i * 4 + 4;
				triangles [i * 6 * 4 + 5] = i * 4 + 0;

				triangles [i * 6 * 4 + 6] = i * 4 + 2;
				triangles [i * 6 * 4 + 7] = i * 4 + 6;
				triangles [i * 6 * 4 + 8] = i * 4 + 5;
				triangles [i * 6 * 4 + 9] = i * 4 + 2;
				triangles [i * 6 * 4 + 10] = i * 4 + 5;
				triangles [i * 6 * 4 + 11] = i * 4 + 1;

				triangles [i * 6 * 4 + 12] = i * 4 + 3;
				triangles [i * 6 * 4 + 13] = i * 4 + 7;
				triangles [i * 6 * 4 + 14] = i * 4 + 6;
				triangles [i * 6 * 4 + 15] = i * 4 + 3;
				triangles [i * 6 * 4 + 16] = i * 4 + 6;
				triangles [i * 6 * 4 + 17] = i * 4 + 2;

				triangles [i * 6 * 4 + 18] = i * 4 + 0;
				triangles [i * 6 * 4 + 19] = i * 4 + 7;
				triangles [i * 6 * 4 + 20] = i * 4 + 3;
				triangles [i * 6 * 4 + 21] = i * 4 + 0;
				triangles [i * 6 * 4 + 22] = i * 4 + 4;
				triangles [i * 6 * 4 + 23] = i * 4 + 7;
			}
			// The start cap is built from corners 0 to 3 of the first point.
			triangles [(pointList.Count - 1) * 6 * 4 + 0] = 3;
			triangles [(pointList.Count - 1) * 6 * 4 + 1] = 2;
			triangles [(pointList.Count - 1) * 6 * 4 + 2] = 1;
			triangles [(pointList.Count - 1) * 6 * 4 + 3] = 3;
			triangles [(pointList.Count - 1) * 6 * 4 + 4] = 1;
			triangles [(pointList.Count - 1) * 6 * 4 + 5] = 0;

			// The end cap uses the last point's corners, Count*4-4 through Count*4-1; for 3 points
			// these are vertices 8 to 11, listed as 10,11,8 and 10,8,9.
			triangles [(pointList.Count - 1) * 6 * 4 + 6] = pointList.Count * 4 - 2;
			triangles [(pointList.Count - 1) * 6 * 4 + 7] = pointList.Count * 4 - 1;
			triangles [(pointList.Count - 1) * 6 * 4 + 8] = pointList.Count * 4 - 4;
			triangles [(pointList.Count - 1) * 6 * 4 + 9] = pointList.Count * 4 - 2;
			triangles [(pointList.Count - 1) * 6 * 4 + 10] = pointList.Count * 4 - 4;
			triangles [(pointList.Count - 1) * 6 * 4 + 11] = pointList.Count * 4 - 3;

			mesh.vertices = vertices;
			mesh.triangles = triangles;
			// Unity derives normals from the triangles assigned above, so corners shared by a side
			// face and a cap get averaged normals.
			mesh.RecalculateNormals ();
			return mesh;
		}
		Debug.LogError ("pointList invalid, pointList.Count < 2");
		return null;
	}

	/// <summary>
	/// Widens a Vector3 into a Vector4, using the given w as the fourth component.
	/// </summary>
	static Vector4 GetVec4(Vector3 vec, float w)
	{
		return new Vector4 (vec.x, vec.y, vec.z, w);
	}

	/// <summary>
	/// Builds a tube of the given radius along pointList, with an eight-vertex ring per point.
	/// Consecutive rings are joined, but the two ends get no cap triangles. It logs an error and
	/// returns null for fewer than two points.
	/// </summary>
	public static Mesh CreateCylinderMeshFromLine(List<Vector3> pointList, float radius, Vector3 upDir)
	{
		if (pointList.Count > 1)
		{
			Mesh mesh = new Mesh ();
			Vector3[] vertices = new Vector3[pointList.Count * 8];
			// There are eight quads per segment, each two triangles of three indices, so 48
			// indices per segment.
			int[] triangles = new int[(pointList.Count - 1) * 6 * 8];
			{
				Vector3 dir;
				for (int i = 0; i < pointList.Count; i++)
				{
					if (i < pointList.Count - 1)
					{
						dir = Vector3.Cross (pointList [i + 1] - pointList [i], upDir);
					}
					else
					{
						dir = Vector3.Cross (pointList [i] - pointList [i - 1], upDir);
					}
					// The ring walks around the axis in 45-degree steps, starting at +upDir and
					// passing +side, -upDir and -side. The diagonal entries scale both axes by
					// 0.707, which puts them about radius away from the point, since 0.707² +
					// 0.707² is close to 1.
					vertices[i * 8 + 0] = pointList [i] + upDir.normalized * radius;
					vertices[i * 8 + 1] = pointList [i] + upDir.normalized * radius * 0.707f + dir.normalized * radius * 0.707f;
					vertices[i * 8 + 2] = pointList [i] + dir.normalized * radius;
					vertices[i * 8 + 3] = pointList [i] - upDir.normalized * radius * 0.707f + dir.normalized * radius * 0.707f;
					vertices[i * 8 + 4] = pointList [i] - upDir.normalized * radius;
					vertices[i * 8 + 5] = pointList [i] - upDir.normalized * radius * 0.707f - dir.normalized * radius * 0.707f;
					vertices[i * 8 + 6] = pointList [i] - dir.normalized * radius;
					vertices[i * 8 + 7] = pointList [i] + upDir.normalized * radius * 0.707f - dir.normalized * radius * 0.707f;
				}
			}
			for (int i = 0; i < pointList.Count - 1; i++)
			{
				// These are the quads between ring vertex j and j+1 for j = 0 to 6, joining ring i
				// (offset i*8) with ring i+1 (offset i*8+8). For i = 0, j = 0 the triangles are
				// 1,9,8 and 1,8,0. Since j is at most 6 the indices stay below 16, so the % 16
				// never changes them.
				for (int j = 0; j < 7; j++)
				{
					triangles [i * 6 * 8 + j * 6 + 0] = i * 8 + (1 + j) % 16;
					triangles [i * 6 * 8 + j * 6 + 1] = i * 8 + (9 + j) % 16;
					triangles [i * 6 * 8 + j * 6 + 2] = i * 8 + (8 + j) % 16;
					triangles [i * 6 * 8 + j * 6 + 3] = i * 8 + (1 + j)%16;
					triangles [i * 6 * 8 + j * 6 + 4] = i * 8 + (8 + j) % 16;
					triangles [i * 6 * 8 + j * 6 + 5] = i * 8 + (0 + j)%16;
				}
				// This seam quad closes the ring between vertex 7 and vertex 0, using ring i
				// vertex 0, ring i+1 vertex 0 (i*8+8), ring i+1 vertex 7 (i*8+15) and ring i
				// vertex 7.
				triangles [i * 6 * 8 + 42] = i * 8;
				triangles [i * 6 * 8 + 43] = i * 8 + 8;
				triangles [i * 6 * 8 + 44] = i * 8 + 15;
				triangles [i * 6 * 8 + 45] = i * 8;
				triangles [i * 6 * 8 + 46] = i * 8 + 15;
				triangles [i * 6 * 8 + 47] = i * 8 + 7;
			}

			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.RecalculateNormals ();
			return mesh;
		}
		Debug.LogError ("pointList invalid, pointList.Count < 2");
		return null;
	}
		
	/// <summary>
	/// Builds an axis-aligned unit cube from (0,0,0) to (1,1,1) out of twelve triangles, two per
	/// face, each with an explicit face normal. The triangles are added in pairs: top and -z, then
	/// +x and -x, then bottom and +z.
	/// </summary>
	public static Mesh UMeshCube()
	{
		UMeshGenerator uMeshGenerator = new UMeshGenerator ();

		// The top face (y = 1) is split along the diagonal from (0,1,0) to (1,1,1), and each later
		// face pair shares a diagonal in the same way.
		UMeshTriangle triangle1 = new UMeshTriangle ();
		triangle1.Vertices.Add (new Vector3 (0, 1, 0));
		triangle1.Vertices.Add (new Vector3 (0, 1, 1));
		triangle1.Vertices.Add (new Vector3 (1, 1, 1));
		triangle1.Normal = Vector3.up;
		UMeshTriangle triangle2 = new UMeshTriangle ();
		triangle2.Vertices.Add (new Vector3 (0, 1, 0));
		triangle2.Vertices.Add (new Vector3 (1, 1, 1));
		triangle2.Vertices.Add (new Vector3 (1, 1, 0));
		triangle2.Normal = Vector3.up;

		UMeshTriangle triangle3 = new UMeshTriangle ();
		triangle3.Vertices.Add (new Vector3 (1, 1, 0));
		triangle3.Vertices.Add (new Vector3 (1, 1, 1));
		triangle3.Vertices.Add (new Vector3 (1, 0, 1));
		triangle3.Normal = Vector3.right;
		UMeshTriangle triangle4 = new UMeshTriangle ();
		triangle4.Vertices.Add (new Vector3 (1, 1, 0));
		triangle4.Vertices.Add (new Vector3 (1, 0, 1));
		triangle4.Vertices.Add (new Vector3 (1, 0, 0));
		triangle4.Normal = Vector3.right;

		UMeshTriangle triangle5 = new UMeshTriangle ();
		triangle5.Vertices.Add (new Vector3 (0, 0, 0));
		triangle5.Vertices.Add (new Vector3 (1, 0, 0));
		triangle5.Vertices.Add (new Vector3 (1, 0, 1));
		triangle5.Normal = -Vector3.up;
		UMeshTriangle triangle6 = new UMeshTriangle ();
		triangle6.Vertices.Add (new Vector3 (0, 0, 0));
		triangle6.Vertices.Add (new Vector3 (1, 0, 1));
		triangle6.Vertices.Add (new Vector3 (0, 0, 1));
		triangle6.Normal = -Vector3.up;

		UMeshTriangle triangle7 = new UMeshTriangle ();
		triangle7.Vertices.Add (new Vector3 (0, 0, 0));
		triangle7.Vertices.Add (new Vector3 (0, 0, 1));
		triangle7.Vertices.Add (new Vector3 (0, 1, 1));
		triangle7.Normal = -Vector3.right;
		UMeshTriangle triangle8 = new UMeshTriangle ();
		triangle8.Vertices.Add (new Vector3 (0, 0, 0));
		triangle8.Vertices.Add (new Vector3 (0, 1, 1));
		triangle8.Vertices.Add (new Vector3 (0, 1, 0));
		triangle8.Normal = -Vector3.right;

		UMeshTriangle triangle9 = new UMeshTriangle ();
		triangle9.Vertices.Add (new Vector3 (0, 0, 0));
		triangle9.Vertices.Add (new Vector3 (0, 1, 0));
		triangle9.Vertices.Add (new Vector3 (1, 1, 0));
		triangle9.Normal = -Vector3.forward;
		UMeshTriangle triangle10 = new UMeshTriangle ();
		triangle10.Vertices.Add (new Vector3 (0, 0, 0));
		triangle10.Vertices.Add (new Vector3 (1, 1, 0));
		triangle10.Vertices.Add (new Vector3 (1, 0, 0));
		triangle10.Normal = -Vector3.forward;

		UMeshTriangle triangle11 = new UMeshTriangle ();
		triangle11.Vertices.Add (new Vector3 (1, 0, 1));
		triangle11.Vertices.Add (new Vector3 (1, 1, 1));
		triangle11.Vertices.Add (new Vector3 (0, 1, 1));
		triangle11.Normal = Vector3.forward;
		UMeshTriangle triangle12 = new UMeshTriangle ();
		triangle12.Vertices.Add (new Vector3 (1, 0, 1));
		triangle12.Vertices.Add (new Vector3 (0, 1, 1));
		triangle12.Vertices.Add (new Vector3 (0, 0, 1));
		triangle12.Normal = Vector3.forward;

		uMeshGenerator.m_Triangles.Add (triangle1);
		uMeshGenerator.m_Triangles.Add (triangle2);
		uMeshGenerator.m_Triangles.Add (triangle9);
		uMeshGenerator.m_Triangles.Add (triangle10);

		uMeshGenerator.m_Triangles.Add (triangle3);
		uMeshGenerator.m_Triangles.Add (triangle4);
		uMeshGenerator.m_Triangles.Add (triangle7);
		uMeshGenerator.m_Triangles.Add (triangle8);

		uMeshGenerator.m_Triangles.Add (triangle5);
		uMeshGenerator.m_Triangles.Add (triangle6);
		uMeshGenerator.m_Triangles.Add (triangle11);
		uMeshGenerator.m_Triangles.Add (triangle12);

		return uMeshGenerator.GetMesh ();
	}
}
