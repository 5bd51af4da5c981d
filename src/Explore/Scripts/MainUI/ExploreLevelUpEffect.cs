/*
 * Plays the level-up background effect around grid areas. For each area id the cell centre is
 * found from its row and column. Four effect prefabs are then placed at the midpoints of the
 * cell's edges and scaled to the grid width. Every spawned object is kept until CloseAllEffect
 * destroys it, so repeated creates pile up.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 升级的背景特效
/// </summary>
public class ExploreLevelUpEffect
{
    /// <summary>
    /// 原始的块宽度（20）
    /// </summary>
    const float m_OriginGridWidth = 20f;
    
    /// <summary>
    /// 生成的特效
    /// </summary>
    List<GameObject> m_EffectObjs = new List<GameObject>();

    public ExploreLevelUpEffect()
    {

    }

    /// <summary>
    /// 创建需要播放的升级的背景效果
    /// </summary>
    /// <param name="areas"></param>
    /// <param name="gridWidth"></param>
    /// <param name="gridInARow"></param>
    public void CreateLevelUpEffect(List<int> areas, int gridWidth, int gridInARow)
    {
        Vector3 centerPos = new Vector3();
        int row, col;
        foreach (int area in areas)
        {
            // Row = id / n and column = id % n. E.g. id 5, with 4 per row and width 10, is row 1,
            // column 1, centre (15, 0, 15).
            row = area / gridInARow;
            col = area % gridInARow;            
            centerPos = new Vector3((col + 0.5f) * gridWidth, 0, (row + 0.5f) * gridWidth);
            CreateEffectFromCenterPos(centerPos, gridWidth);
        }
    }

    /// <summary>
    /// 根据中心点创建四个特效
    /// </summary>
    /// <param name="centerPos"></param>
    /// <param name="gridWidth"></param>
    void CreateEffectFromCenterPos(Vector3 centerPos, int gridWidth)
    {
        // E.g. width 40 gives 2: particles start at size 2, and child 1 is stretched twice as long
        // along z.
        float currentScale = gridWidth / m_OriginGridWidth;

        GameObject effectTemp0 = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/LevelUpEffect"));
        // Edge midpoints in order +z, +x, -z, -x. The two x-side copies are turned to 270 degrees
        // about y, while the z-side copies keep the prefab rotation.
        effectTemp0.transform.position = centerPos + new Vector3(0, 0, gridWidth * 0.5f);
        ParticleSystem.MainModule main = effectTemp0.transform.GetChild(0).GetComponent<ParticleSystem>().main;
        main.startSize = currentScale;
        effectTemp0.transform.GetChild(1).localScale = new Vector3(1, 1, effectTemp0.transform.GetChild(1).localScale.z * currentScale);
        // Child 0 carries both the particle system and the Animator that plays the LevelUpEffect
        // state.
        effectTemp0.transform.GetChild(0).GetComponent<Animator>().Play("LevelUpEffect");

        GameObject effectTemp1 = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/LevelUpEffect"));
        effectTemp1.transform.position = centerPos + new Vector3(gridWidth * 0.5f, 0, 0);
        main = effectTemp1.transform.GetChild(0).GetComponent<ParticleSystem>().main;
        main.startSize = currentScale;
        effectTemp1.transform.GetChild(1).localScale = new Vector3(1, 1, effectTemp1.transform.GetChild(1).localScale.z * currentScale);
        effectTemp1.transform.eulerAngles = new Vector3(effectTemp1.transform.eulerAngles.x, 270f, 0);
        effectTemp1.transform.GetChild(0).GetComponent<Animator>().Play("LevelUpEffect");

        GameObject effectTemp2 = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/LevelUpEffect"));
        effectTemp2.transform.position = centerPos + new Vector3(0, 0, -gridWidth * 0.5f);
        main = effectTemp2.transform.GetChild(0).GetComponent<ParticleSystem>().main;
        main.startSize = currentScale;
        effectTemp2.transform.GetChild(1).localScale = new Vector3(1, 1, effectTemp2.transform.GetChild(1).localScale.z * currentScale);
        effectTemp2.transform.GetChild(0).GetComponent<Animator>().Play("LevelUpEffect");

        GameObject effectTemp3 = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/LevelUpEffect"));
        effectTemp3.transform.position = centerPos + new Vector3(-gridWidth * 0.5f, 0, 0);
        main = effectTemp3.transform.GetChild(0).GetComponent<ParticleSystem>().main;
        main.startSize = currentScale;
        effectTemp3.transform.GetChild(1).localScale = new Vector3(1, 1, effectTemp3.transform.GetChild(1).localScale.z * currentScale);
        effectTemp3.transform.eulerAngles = new Vector3(effectTemp3.transform.eulerAngles.x, 270f, 0);
        effectTemp3.transform.GetChild(0).GetComponent<Animator>().Play("LevelUpEffect");

        m_EffectObjs.Add(effectTemp0);
        m_EffectObjs.Add(effectTemp1);
        m_EffectObjs.Add(effectTemp2);
        m_EffectObjs.Add(effectTemp3);
    }

    /// <summary>
    /// 关闭所有的创建的升级特效
    /// </summary>
    public void CloseAllEffect()
    {
        // Destroys the objects in reverse order and empties the list, so the next
        // CreateLevelUpEffect starts fresh.
        if (m_EffectObjs.Count > 0)
        {
            for (int i = m_EffectObjs.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(m_EffectObjs[i]);
            }
            m_EffectObjs.Clear();
        }
    }
}
