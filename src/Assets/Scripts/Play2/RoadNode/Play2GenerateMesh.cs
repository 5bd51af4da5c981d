/*
 * Builds and caches the strip mesh for one lane of a three-lane road. SetRoadMesh picks a
 * straight, sideways-curve or up-and-down bend generator from the section type's name and puts the
 * result on the MeshFilter. Each generator lays two rows of vertices along the lane's two edges
 * and inserts a duplicated vertex pair at each seam so the texture can restart. It sets v between
 * beginUV and endUV, or to 0 and 1 at extended ends, and joins the rows with two triangles per
 * step. Finished meshes go into the static meshDic under a key built from the parameters, so
 * callers with matching parameters get the same Mesh object. The vertex, uv, triangle and mesh
 * fields are scratch space that each generation overwrites.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///生成道路Mesh
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Play2GenerateMesh : MonoBehaviour
{
    /// <summary>
    /// Where a section sits in its run. Begin and AllOne pull the first edge back by overBeginEnd
    /// and give it v = 0. End and AllOne push the last edge forward and give it v = 1. The other
    /// ends keep beginUV or endUV.
    /// </summary>
    public enum RoadAppendType
    {
        Begin,//起点
        Normal,//中间
        AllOne,
        End,//终点
    }

    public AppendTracks.RoadSectionType roadType;

    /// <summary>
    /// Lane index. Each step moves the strip one width (0.5) across the road, and each generator
    /// puts it in its cache key.
    /// </summary>
    [Header("从右到左为0、1、2")]
    public int offsetVal;

    /// <summary>
    /// 缓存道具Mesh
    /// </summary>
    public static Dictionary<string, Mesh> meshDic = new Dictionary<string, Mesh>();


    Mesh mesh;
    Vector3[] verticies;
    Vector2[] uvs;
    int[] triangles;

    /// <summary>
    /// 角度切分单位
    /// </summary>
    int unit = 5;

    /// <summary>
    /// 道路宽度
    /// </summary>
    float width = 0.5f;

    /// <summary>
    /// The v range of one repeated tile. The bands 0–0.2 and 0.8–1 are only reached at extended
    /// Begin and End edges.
    /// </summary>
    float beginUV = 0.2f;
    float endUV = 0.8f;

    /// <summary>
    /// How far an open end is pushed along the road, and how far each lane edge is pushed outward,
    /// so neighbouring pieces and lanes overlap slightly.
    /// </summary>
    float overBeginEnd = 0.05f;
    float overHorizontal = 0.035f;


    /// <summary>
    /// 设置道路的mesh
    /// </summary>
    public void SetRoadMesh(RoadAppendType appendType, AppendTracks.RoadSectionType roadType, float radius, int deg)
    {
        Mesh mesh = null;
        // Matching is done on substrings of the enum name, in this order. A name that matches none
        // of the four is built as a straight piece of length 1.
        if (roadType.ToString().Contains("CurveRight"))
        {
            // Adding 1.5 widths (0.75) makes the three lanes together span the given radius ±0.75.
            // See the row radii in GenerateCurveBorder.
            mesh = GenerateCurveBorder(deg, radius + width * 1.5f, 1, offsetVal, appendType);
        }
        else if (roadType.ToString().Contains("CurveLeft"))
        {
            mesh = GenerateCurveBorder(deg, radius + width * 1.5f, -1, offsetVal, appendType);
        }
        else if (roadType.ToString().Contains("Concave"))
        {
            mesh = GenerateBendBorder(deg, radius, 1, offsetVal, appendType);
        }
        else if (roadType.ToString().Contains("Convex"))
        {
            mesh = GenerateBendBorder(deg, radius, -1, offsetVal, appendType);
        }
        else
        {
            mesh = GenerateStraightBorder(1, offsetVal, appendType);
        }

        // sharedMesh assigns the cached object itself, so no per-renderer copy is made.
        GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    /// <summary>
    /// 生成直线路的mesh
    /// </summary>
    /// <param name="length">道路长度</param>
    /// <param name="offVal"></param>
    Mesh GenerateStraightBorder(float length, int offVal, RoadAppendType appendType)
    {
        // A cache hit returns the stored mesh and skips every step below.
        string key = "Straight_" + length + "_" + offVal + "_" + appendType;
        if (meshDic.ContainsKey(key))
        {
            return meshDic[key];
        }

        mesh = new Mesh();
        mesh.name = key;

        //宽度为1,每0.5长度分割一次,首尾不除以2;
        int unitTri = 1;
        // Each interior seam is counted twice because it gets a duplicated vertex pair. For length
        // 1: 1 + 2 + 2 = 5, and an exact multiple of width removes one, giving 4 vertices per row
        // at x = 0, 0.5, 0.5, 1.
        unitTri += Mathf.CeilToInt(length / width);
        unitTri += Mathf.CeilToInt(length / width);

        if (length % width == 0)
            unitTri--;

        // Row i occupies indices i*unitTri to i*unitTri+unitTri-1. Row 0 is the far edge and row 1
        // the near edge.
        verticies = new Vector3[unitTri * 2];
        uvs = new Vector2[verticies.Length];
        triangles = new int[2 * (unitTri - 1) * 3];
        for (int i = 0; i < 2; i++)
        {
            // Row 0 is pushed to larger z and row 1 to smaller z, so the strip is widened on both
            // sides.
            float overHor = i == 0 ? overHorizontal : -overHorizontal;
            for (int j = 0; j < unitTri; j++)
            {
                if (j == 0)
                {
                    // Row 0 sits at (offVal+1)*width and row 1 at offVal*width. For offVal 1 that
                    // is z = 1.035 and z = 0.465 after the widening.
                    verticies[i * unitTri + j] = new Vector3(0, 0, (1 - i + offVal) * width + overHor);
                    switch (appendType)
                    {
                        case RoadAppendType.Begin:
                            uvs[i * unitTri + j] = new Vector2(1 - i, 0);
                            verticies[i * unitTri + j] += new Vector3(-overBeginEnd, 0, 0);
                            break;
                        case RoadAppendType.Normal:
                            uvs[i * unitTri + j] = new Vector2(1 - i, beginUV);
                            break;
                        case RoadAppendType.AllOne:
                            uvs[i * unitTri + j] = new Vector2(1 - i, 0);
                            verticies[i * unitTri + j] += new Vector3(-overBeginEnd, 0, 0);
                            break;
                        case RoadAppendType.End:
                            uvs[i * unitTri + j] = new Vector2(1 - i, beginUV);
                            break;
                    }
                }
                else if (j == unitTri - 1)
                {
                    verticies[i * unitTri + j] = new Vector3(length, 0, (1 - i + offVal) * width + overHor);
                    switch (appendType)
                    {
                        case RoadAppendType.Begin:
                            uvs[i * unitTri + j] = new Vector2(1 - i, endUV);
                            break;
                        case RoadAppendType.Normal:
                            uvs[i * unitTri + j] = new Vector2(1 - i, endUV);
                            break;
                        case RoadAppendType.AllOne:
                            uvs[i * unitTri + j] = new Vector2(1 - i, 1);
                            verticies[i * unitTri + j] += new Vector3(overBeginEnd, 0, 0);
                            break;
                        case RoadAppendType.End:
                            uvs[i * unitTri + j] = new Vector2(1 - i, 1);
                            verticies[i * unitTri + j] += new Vector3(overBeginEnd, 0, 0);
                            break;
                    }
                }
                else
                {
                    // An odd j and the even j after it share one x. For j = 1 and 2 both are 0.5.
                    // The odd vertex takes endUV to close a tile and the even one takes beginUV to
                    // open the next. The quad between them has zero length, so the jump in v is
                    // not visible.
                    float xPos = width * (j % 2 == 0 ? j / 2 : (j + 1) / 2);
                    verticies[i * unitTri + j] = new Vector3(xPos, 0, (1 - i + offVal) * width + overHor);
                    uvs[i * unitTri + j] = new Vector2(1 - i, j % 2 == 0 ? beginUV : endUV);
                }
            }
        }

        int triIndex = 0;
        // Each step x makes the quad (x, x+1, x+unitTri, x+unitTri+1) from two triangles that
        // share the x+1 / x+unitTri diagonal.
        for (int x = 0; x < unitTri - 1; x++)
        {
            triangles[triIndex] = x;
            triangles[triIndex + 1] = x + 1;
            triangles[triIndex + 2] = x + unitTri;
            triangles[triIndex + 3] = x + 1;
            triangles[triIndex + 4] = x + unitTri + 1;
            triangles[triIndex + 5] = x + unitTri;
            triIndex += 6;
        }

        mesh.vertices = verticies;
        mesh.triangles = triangles;
        mesh.uv = uvs;

        // Dictionary.Add is safe here because the key was checked at the top of the method.
        meshDic.Add(key, mesh);
        return mesh;
    }

    /// <summary>
    /// 生成弯道的mesh
    /// </summary>
    /// <param name="deg">具体角度</param>
    /// <param name="radius">内心半径</param>
    /// <param name="coc">凹凸情况</param>
    /// <param name="offVal"></param>
    Mesh GenerateBendBorder(int deg, float radius, int coc, int offVal, RoadAppendType appendType)
    {
        // The radius is rounded to a whole number in the key, so radii that round alike reuse one
        // cached mesh.
        string key = "Bend_" + deg + "_" + radius.ToString("f0") + "_" + coc + "_" + offsetVal + "_" + appendType;
        if (meshDic.ContainsKey(key))
        {
            return meshDic[key];
        }

        mesh = new Mesh();
        mesh.name = key;

        // Sample angles in radians: every 5°, plus a pair at each point where the arc length
        // reaches a multiple of width. For radius 2 and deg 15 the list sorts to 0, 0.0873,
        // 0.1745, 0.25, 0.2501, 0.2618, so num = 6.
        List<float> radList = new List<float>();
        radList.Add(0);
        int indexOfWid = 1;
        for (int i = 1; i <= deg / unit; i++)
        {
            float curRad = i * unit * Mathf.Deg2Rad;

            // At most one seam is added per 5° step, so a step that covers more than one width
            // adds only the first of them.
            if (curRad * radius > width * indexOfWid)
            {
                float val = width * indexOfWid / radius;
                radList.Add(val);
                // The 0.0001 copy is the second vertex of the seam pair that restarts the texture.
                radList.Add(val + 0.0001f);
                indexOfWid++;
            }

            radList.Add(i * unit * Mathf.Deg2Rad);
        }
        radList.Sort();

        //宽度为1,每0.5长度分割一次,首尾不除以2;
        int num = radList.Count;

        verticies = new Vector3[num * 2];
        uvs = new Vector2[verticies.Length];
        triangles = new int[2 * (num - 1) * 3];
        bool preEnd = false;
        for (int i = 0; i < 2; i++)
        {
            // Row 0 lies at offVal*width minus overHorizontal, and row 1 one width further out
            // plus overHorizontal.
            float overHor = i == 0 ? -overHorizontal : overHorizontal;
            for (int j = 0; j < num; j++)
            {
                float curRad = radList[j];
                // The bend lies in the x–y plane around the origin, starting straight above or
                // below it. coc = 1 puts the start at +radius in y and coc = -1 puts it at
                // -radius.
                Vector3 orginPos = new Vector3(radius * Mathf.Sin(curRad), radius * Mathf.Cos(curRad) * coc, (i + offVal) * width + overHor);
                verticies[i * num + j] = GetBendLimitVector3(orginPos, radius, curRad, coc);
                if (j == 0)
                {
                    switch (appendType)
                    {
                        case RoadAppendType.Begin:
                            uvs[i * num + j] = new Vector2(1 - i, 0);
                            verticies[i * num + j] += new Vector3(-overBeginEnd, 0, 0);
                            break;
                        case RoadAppendType.Normal:
                            uvs[i * num + j] = new Vector2(1 - i, beginUV);
                            break;
                        case RoadAppendType.AllOne:
                            uvs[i * num + j] = new Vector2(1 - i, 0);
                            verticies[i * num + j] += new Vector3(-overBeginEnd, 0, 0);
                            break;
                        case RoadAppendType.End:
                            uvs[i * num + j] = new Vector2(1 - i, beginUV);
                            break;
                    }
                }
                else if (j == num - 1)
                {
                    switch (appendType)
                    {
                        case RoadAppendType.Begin:
                            uvs[i * num + j] = new Vector2(1 - i, endUV);
                            break;
                        case RoadAppendType.Normal:
                            uvs[i * num + j] = new Vector2(1 - i, endUV);
                            break;
                        case RoadAppendType.AllOne:
                            uvs[i * num + j] = new Vector2(1 - i, 1);
                            // (cos deg, -coc·sin deg) is the direction of travel at the end angle,
                            // so the last edge is pushed forward along the road rather than along
                            // x.
                            verticies[i * num + j] += new Vector3(Mathf.Cos(deg * Mathf.Deg2Rad), -coc * Mathf.Sin(deg * Mathf.Deg2Rad), 0) * overBeginEnd;
                            break;
                        case RoadAppendType.End:
                            uvs[i * num + j] = new Vector2(1 - i, 1);
                            verticies[i * num + j] += new Vector3(Mathf.Cos(deg * Mathf.Deg2Rad), -coc * Mathf.Sin(deg * Mathf.Deg2Rad), 0) * overBeginEnd;
                            break;
                    }
                }
                else
                {
                    // A vertex whose arc length is a whole number of widths is a seam. Seams
                    // alternate endUV then beginUV through preEnd, so the pair at val and
                    // val+0.0001 closes one tile and opens the next. Any other vertex
                    // interpolates: arc 0.1745 gives v = 0.2 + 0.349·0.6 ≈ 0.409.
                    if (curRad * radius % width < 0.001f)
                    {
                        if (preEnd == false)
                        {
                            uvs[i * num + j] = new Vector2(1 - i, endUV);
                            preEnd = true;
                        }
                        else
                        {
                            uvs[i * num + j] = new Vector2(1 - i, beginUV);
                            preEnd = false;

                            //倒数第二个强制End
                            if (j == num - 2)
                            {
                                uvs[i * num + j] = new Vector2(1 - i, endUV);
                            }
                        }
                    }
                    else
                    {
                        uvs[i * num + j] = new Vector2(1 - i, beginUV + (curRad * radius % width) / width * (endUV - beginUV));
                    }
                }
            }
        }

        int triIndex = 0;
        for (int x = 0; x < num - 1; x++)
        {
            // The triangle order is the reverse of the straight piece, because these rows run from
            // near to far in z.
            triangles[triIndex] = x;
            triangles[triIndex + 1] = x + num;
            triangles[triIndex + 2] = x + 1;
            triangles[triIndex + 3] = x + 1;
            triangles[triIndex + 4] = x + num;
            triangles[triIndex + 5] = x + num + 1;
            triIndex += 6;
        }

        mesh.vertices = verticies;
        mesh.triangles = triangles;
        mesh.uv = uvs;

        meshDic.Add(key, mesh);
        return mesh;
    }

    /// <summary>
    /// 获取一个向量的上边界
    /// </summary>
    /// <param name="orginPos">原始向量</param>
    /// <param name="radius">半径</param>
    /// <param name="rad">角度</param>
    /// <param name="coc">凹凸情况</param>
    Vector3 GetBendLimitVector3(Vector3 orginPos, float radius, float rad, int coc)
    {
        // The polygon step angle is 5°, or 3.75° when the radius is exactly 4. Float equality is
        // used, so other radii keep 5°.
        float baseRad = 5;

        if (radius == 2)
            baseRad = 5;
        else if (radius == 4)
            baseRad = 3.75f;

        // The distance from the centre to the middle of each polygon edge.
        float baseRadius = Mathf.Cos(baseRad * Mathf.Deg2Rad) * radius;

        // The angle from rad to the nearest edge midpoint. Midpoints sit at odd multiples of
        // baseRad and corners at even multiples.
        float editRad = (int)(rad / (baseRad * Mathf.Deg2Rad)) % 2 == 0 ? baseRad * Mathf.Deg2Rad - rad % (baseRad * Mathf.Deg2Rad) : rad % (baseRad * Mathf.Deg2Rad);

        // A point at that angle on a straight edge is baseRadius / cos(editRad) from the centre.
        // With radius 2: rad 0 gives 2 (a corner on the circle), and rad 5° gives 1.992 (an edge
        // midpoint). Only coc = -1 uses this, so convex vertices follow chords while concave ones
        // stay on the circle.
        float realRadius = baseRadius / Mathf.Cos(editRad);
        if (coc == -1)
        {
            float yVal = realRadius * Mathf.Sin(rad);
            float zVal = realRadius * Mathf.Cos(rad);

            orginPos.x = yVal;
            orginPos.y = -zVal;
        }

        return orginPos;
    }

    /// <summary>
    /// 生成弯道的mesh
    /// </summary>
    /// <param name="deg">具体角度</param>
    /// <param name="radius">半径</param>
    /// <param name="lr">左正右负</param>
    /// <param name="offVal"></param>
    Mesh GenerateCurveBorder(int deg, float radius, int lr, int offVal, RoadAppendType appendType)
    {
        // As in the bend, the radius is rounded in the key.
        string key = "Circle_" + deg + "_" + radius.ToString("f0") + "_" + lr + "_" + offVal + "_" + appendType;
        if (meshDic.ContainsKey(key))
        {
            return meshDic[key];
        }

        mesh = new Mesh();
        mesh.name = key;

        List<float> radList = new List<float>();
        radList.Add(0);

        // Seam angles are gathered for both edge radii, because the same arc length is reached at
        // different angles on the inner and outer edge.
        for (int i = 0; i < 2; i++)
        {
            int indexOfWid = 1;
            for (int j = 1; j <= deg / unit; j++)
            {
                // With lr = 1, row 0 is radius - (3-offVal)*width. For offVal 0 and a widened
                // radius R+0.75, the rows are R-0.75 and R-0.25. With lr = -1 lane 0 is the
                // outermost instead.
                float curR = lr == 1 ? (radius - (3 - offVal - i) * width) : (radius - (offVal + i) * width);
                float curRad = j * unit * Mathf.Deg2Rad;

                if (curRad * curR > width * indexOfWid)
                {
                    float val = width * indexOfWid / curR;
                    radList.Add(val);
                    radList.Add(val + 0.0001f);
                    indexOfWid++;
                }

                // Only exact-duplicate 5° grid angles are skipped. Seam angles from the two edges
                // differ and are all kept.
                if (!radList.Contains(j * unit * Mathf.Deg2Rad))
                {
                    radList.Add(j * unit * Mathf.Deg2Rad);
                }
            }
        }
        radList.Sort();

        //宽度为1,每0.5长度分割一次,首尾不除以2;
        int num = radList.Count;

        verticies = new Vector3[num * 2];
        uvs = new Vector2[verticies.Length];
        triangles = new int[2 * (num - 1) * 3];
        bool preEnd = false;
        for (int i = 0; i < 2; i++)
        {
            // Multiplying by lr makes the offset always push the edge with the larger radius
            // outward and the smaller one inward.
            float overHor = (i == 0 ? -overHorizontal : overHorizontal) * lr;
            for (int j = 0; j < num; j++)
            {
                float curRad = radList[j];
                float curR = lr == 1 ? (radius - (3 - offVal - i) * width) : (radius - (offVal + i) * width);
                // The curve lies in the x–z plane. lr mirrors z, turning the road to one side or
                // the other.
                verticies[i * num + j] = new Vector3((curR + overHor) * Mathf.Sin(curRad), 0, (curR + overHor) * Mathf.Cos(curRad) * lr);
                if (j == 0)
                {
                    switch (appendType)
                    {
                        case RoadAppendType.Begin:
                            uvs[i * num + j] = new Vector2(1 - i, 0);
                            verticies[i * num + j] += new Vector3(-overBeginEnd, 0, 0);
                            break;
                        case RoadAppendType.Normal:
                            uvs[i * num + j] = new Vector2(1 - i, beginUV);
                            break;
                        case RoadAppendType.AllOne:
                            uvs[i * num + j] = new Vector2(1 - i, 0);
                            verticies[i * num + j] += new Vector3(-overBeginEnd, 0, 0);
                            break;
                        case RoadAppendType.End:
                            uvs[i * num + j] = new Vector2(1 - i, beginUV);
                            break;
                    }
                }
                else if (j == num - 1)
                {
                    switch (appendType)
                    {
                        case RoadAppendType.Begin:
                            uvs[i * num + j] = new Vector2(1 - i, endUV);
                            break;
                        case RoadAppendType.Normal:
                            uvs[i * num + j] = new Vector2(1 - i, endUV);
                            break;
                        case RoadAppendType.AllOne:
                            uvs[i * num + j] = new Vector2(1 - i, 1);
                            // This is the tangent at the end angle in the x–z plane, so the
                            // extension follows the direction of travel.
                            verticies[i * num + j] += new Vector3(Mathf.Cos(deg * Mathf.Deg2Rad), 0, -lr * Mathf.Sin(deg * Mathf.Deg2Rad)) * overBeginEnd;
                            break;
                        case RoadAppendType.End:
                            uvs[i * num + j] = new Vector2(1 - i, 1);
                            verticies[i * num + j] += new Vector3(Mathf.Cos(deg * Mathf.Deg2Rad), 0, -lr * Mathf.Sin(deg * Mathf.Deg2Rad)) * overBeginEnd;
                            break;
                    }
                }
                else
                {
                    // The seam and interpolation test measures arc length with the radius
                    // parameter, not with this row's curR.
                    if (curRad * radius % width < 0.001f)
                    {
                        if (preEnd == false)
                        {
                            uvs[i * num + j] = new Vector2(1 - i, endUV);
                            preEnd = true;
                        }
                        else
                        {
                            uvs[i * num + j] = new Vector2(1 - i, beginUV);
                            preEnd = false;

                            //倒数第二个强制End
                            if (j == num - 2)
                            {
                                uvs[i * num + j] = new Vector2(1 - i, endUV);
                            }
                        }
                    }
                    else
                    {
                        uvs[i * num + j] = new Vector2(1 - i, beginUV + (curRad * radius % width) / width * (endUV - beginUV));
                    }
                }
            }
        }

        int triIndex = 0;
        for (int x = 0; x < num - 1; x++)
        {
            triangles[triIndex] = x;
            triangles[triIndex + 1] = x + num;
            triangles[triIndex + 2] = x + 1;
            triangles[triIndex + 3] = x + 1;
            triangles[triIndex + 4] = x + num;
            triangles[triIndex + 5] = x + num + 1;
            triIndex += 6;
        }

        mesh.vertices = verticies;
        mesh.triangles = triangles;
        mesh.uv = uvs;

        meshDic.Add(key, mesh);
        return mesh;
    }
}
