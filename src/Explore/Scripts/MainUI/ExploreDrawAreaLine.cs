/*
 * Draws the outline of a set of grid areas using line prefabs. An area id maps to a cell by row =
 * id / n and column = id % n, with n cells per row, each m_GridWidth wide. CreateCornerFromArea
 * walks the rows upward adding each row's left edge, then downward adding its right edge, which
 * gives a closed loop. DrawLines then joins the corners one segment at a time and links the last
 * corner back to the first. Calling DrawLines(list, width, n) clears earlier lines first, so only
 * one outline exists at a time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画显示建设区域的线条
/// </summary>
public class ExploreDrawAreaLine
{
    /// <summary>
    /// width
    /// </summary>
    int m_GridWidth;

    /// <summary>
    /// 轮廓线的拐点
    /// </summary>
    List<Vector3> m_CornerList = new List<Vector3>();

    /// <summary>
    /// 绘制的线条
    /// </summary>
    List<GameObject> m_Lines = new List<GameObject>();

    /// <summary>
    /// 横着的网格数目
    /// </summary>
    int m_GridNumberInARow = 4;

    public ExploreDrawAreaLine()
    {
    }

    /// <summary>
    /// 根据区域ID集合计算绘制轮廓线
    /// </summary>
    /// <param name="areaList"></param>
    public void DrawLines(List<int> areaList, int width, int gridNumberInARow)
    {
        ClearLines();
        m_GridWidth = width;
        m_GridNumberInARow = gridNumberInARow;

        CreateCornerFromArea(areaList);
        DrawLines();
    }

    public void ClearLines()
    {
        if (m_Lines.Count > 0)
        {
            for (int i = m_Lines.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(m_Lines[i]);
            }
            m_Lines.Clear();
        }
    }

    void CreateCornerFromArea(List<int> areaList)
    {
        m_CornerList.Clear();
        List<int> rowAreas = new List<int>();
        int cornerPosX = 0;
        // Only rows 1 to n are scanned, so the grid is taken as n by n and ids from n*n upward are
        // ignored. Example with n 4, width 10, areas {0,1,5}: row 1 holds {0,1}, left x is 0,
        // giving corners (0,0) and (0,10) in x,z. Row 2 holds {5}, left x is 10, giving (10,10)
        // and (10,20).
        for (int i = 1; i <= m_GridNumberInARow; i++)
        {
            rowAreas.Clear();
            foreach (int current in areaList)
            {
                if (current < (i * m_GridNumberInARow) && current >= ((i - 1) * m_GridNumberInARow))
                {
                    rowAreas.Add(current);
                }
            }

            if (rowAreas.Count > 0)
            {
                cornerPosX = GetXMin(rowAreas);
                m_CornerList.Add(new Vector3(cornerPosX, 0f, (i - 1) * m_GridWidth));
                m_CornerList.Add(new Vector3(cornerPosX, 0f, i * m_GridWidth));
            }
        }

        int maxCornerPosX = 0;
        //倒序添加
        for (int i = m_GridNumberInARow; i >= 1; i--)
        {
            rowAreas.Clear();
            foreach (int current in areaList)
            {
                if (current < (i * m_GridNumberInARow) && current >= ((i - 1) * m_GridNumberInARow))
                {
                    rowAreas.Add(current);
                }
            }

            if (rowAreas.Count > 0)
            {
                maxCornerPosX = GetXMax(rowAreas);
                m_CornerList.Add(new Vector3(maxCornerPosX, 0f, i * m_GridWidth));
                m_CornerList.Add(new Vector3(maxCornerPosX, 0f, (i - 1) * m_GridWidth));
            }
        }
    }

    /// <summary>
    /// -1 means no value yet, since real x values are never negative for non-negative ids. Returns
    /// the left edge of the leftmost cell, or -1 for an empty list.
    /// </summary>
    int GetXMin(List<int> area)
    {
        int cornerPosX = -1;
        foreach (int current in area)
        {
            if (cornerPosX == -1)
            {
                cornerPosX = current % m_GridNumberInARow * m_GridWidth;
            }
            else
            {
                if (current % m_GridNumberInARow * m_GridWidth < cornerPosX)
                {
                    cornerPosX = current % m_GridNumberInARow * m_GridWidth;
                    continue;
                }
            }
        }
        return cornerPosX;
    }
    /// <summary>
    /// The right edge is (column + 1) times width, e.g. column 1 with width 10 gives 20.
    /// </summary>
    int GetXMax(List<int> area)
    {
        int cornerPosX = -1;
        foreach (int current in area)
        {
            if (cornerPosX == -1)
            {
                cornerPosX = (current % m_GridNumberInARow + 1) * m_GridWidth;
            }
            else
            {
                if ((current % m_GridNumberInARow + 1) * m_GridWidth > cornerPosX)
                {
                    cornerPosX = (current % m_GridNumberInARow + 1) * m_GridWidth;
                    continue;
                }
            }
        }
        return cornerPosX;
    }

    void DrawLines()
    {
        for (int i = 0; i < m_CornerList.Count; i++)
        {
            if (i == m_CornerList.Count - 1)    //最后一个点与第一个点绘制线条
            {
                GameObject newLine = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/AreaLine"));
                ExploreAreaLine line = newLine.GetComponent<ExploreAreaLine>();
                // Segment length is the distance between corners, truncated to an int.
                line.SetLine(m_CornerList[i], m_CornerList[0], (int)(m_CornerList[0] - m_CornerList[i]).magnitude);
                m_Lines.Add(newLine);
            }
            else
            {
                GameObject newLine = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/AreaLine"));
                ExploreAreaLine line = newLine.GetComponent<ExploreAreaLine>();
                line.SetLine(m_CornerList[i], m_CornerList[i + 1], (int)(m_CornerList[i + 1] - m_CornerList[i]).magnitude);
                m_Lines.Add(newLine);
            }
        }
    }
}
