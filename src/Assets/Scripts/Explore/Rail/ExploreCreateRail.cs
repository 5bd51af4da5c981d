/*
 * Builds a rail track as a chain of component prefabs, each placed at the end point of the one
 * before. Player additions go through TryCreateComponent, which checks build mode, open
 * collisions, disabled lists, special-component stock and slope rules before instantiating, then
 * bound-checks the path. Saved tracks are rebuilt by CreateComponents without spending stock.
 * Deletion trims from an index to the end, refunding stock and pruning collision pairs and level
 * start indices. Each change places support pillars by horizontal spacing and recomputes the slope
 * status that drives the connection rules; player changes then update the building UI, camera and
 * save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Miroza.UI;

/// <summary>
/// 轨道生成：在当前轨道末端按组件预制生成轨道，删除最后的轨道，记录组件列表和特殊组件的库存
/// </summary>
public class ExploreCreateRail
{
    /// <summary>
    /// 当前轨道末端的状态（坡度）
    /// </summary>
    public enum RailStatus
    {
        Straight,
        Up30,
        Up60,
        Down30,
        Down60,
        NotFlat
    }

    /// <summary>
    /// Slope at the track end, recomputed by UpdateRailStatus from the end transform. CouldConnect
    /// and the button refresh read it.
    /// </summary>
    public RailStatus m_RailStatus = RailStatus.Straight;

    /// <summary>
    /// 轨道预制的路径
    /// </summary>
    const string RailPrefabPath = "Explore/Rails/";

    /// <summary>
    /// 第一个特殊组件的ID（8020001 = Big_Horizontal_Helix）
    /// </summary>
    public const int FirstSpecialComponentID = 8020001;
    /// <summary>
    /// Ids in this range map, in order, onto component types counted from Big_Horizontal_Helix.
    /// </summary>
    public const int LastSpecialComponentID = 8020009;

    /// <summary>
    /// The side length of the build area is m_GridWidth times m_GridNumberInARow; InsideLimits uses
    /// it.
    /// </summary>
    int m_GridWidth;
    int m_GridNumberInARow;

    List<ExploreComponent> m_ComponentList = new List<ExploreComponent>();
    public List<ExploreComponent> ComponentList
    {
        get { return m_ComponentList; }
    }

    public int ComponentNumber
    {
        get { return m_ComponentList.Count; }
    }

    /// <summary>
    /// Stock of each special component, keyed by id string. Types without an id are never
    /// stock-checked.
    /// </summary>
    Dictionary<string, Int> m_ComponentLeftNumber = new Dictionary<string, Int>();
    /// <summary>
    /// 特殊组件的剩余数量，key为组件ID
    /// </summary>
    public Dictionary<string, Int> ComponentLeftNumber
    {
        get { return m_ComponentLeftNumber; }
    }

    Transform m_StartPoint;
    /// <summary>
    /// 当前轨道末端：最后一个组件的终点，没有组件时为起点
    /// </summary>
    public Transform CurrentRailEndPos
    {
        // With no components, the end is the start point given through the setter, so the setter
        // must run before the first component is created.
        get { return m_ComponentList.Count > 0 ? m_ComponentList[m_ComponentList.Count - 1].EndPoint : m_StartPoint; }
        set { m_StartPoint = value; }
    }

    Transform m_CurrentLevelDestinationPoint;
    /// <summary>
    /// 当前关卡的终点接口
    /// </summary>
    public Transform CurrentLevelDestinationPoint
    {
        get { return m_CurrentLevelDestinationPoint; }
        set { m_CurrentLevelDestinationPoint = value; }
    }

    /// <summary>
    /// 上一个支柱的位置，支柱按水平间距放置
    /// </summary>
    Vector3 m_LastPillarPos;
    /// <summary>
    /// Pillar spacing restarts from this point whenever the pillars are recalculated after a
    /// deletion.
    /// </summary>
    Vector3 m_FirstPillarPos;

    /// <summary>
    /// 互相碰撞的轨道
    /// </summary>
    List<KeyValuePair<ExploreComponent, ExploreComponent>> m_Collisions = new List<KeyValuePair<ExploreComponent, ExploreComponent>>();

    public ExploreCreateRail(int gridWidth, int gridNumberInARow)
    {
        m_GridWidth = gridWidth;
        m_GridNumberInARow = gridNumberInARow;
        // Every special id starts with zero stock until SetComponentNumber fills it.
        for (int i = FirstSpecialComponentID; i <= LastSpecialComponentID; i++)
        {
            m_ComponentLeftNumber.Add(i.ToString(), new Int(0));
        }
    }

    ExploreBuildingNode BuildingNode
    {
        // Looked up on the current page at each access, so it follows page changes but needs that
        // page to hold the node.
        get { return PageManager.Instance.CurrentPage.GetNode<ExploreBuildingNode>(); }
    }

    /// <summary>
    /// 组件ID对应的组件名（建造界面的按钮名）
    /// </summary>
    public string GetComponentNameByID(string id)
    {
        // Counts from Big_Horizontal_Helix: id 8020003 gives the type two places after it, and
        // that type's name is the button name.
        int index = int.Parse(id) - FirstSpecialComponentID + (int)ExploreComponent.ComponentType.Big_Horizontal_Helix;
        return ((ExploreComponent.ComponentType)index).ToString();
    }

    static string GetComponentIDByType(ExploreComponent.ComponentType type)
    {
        // Types outside the special range have no id and return null, which callers read as not
        // stock-limited.
        if (type < ExploreComponent.ComponentType.Big_Horizontal_Helix || type > ExploreComponent.ComponentType.Resistance)
        {
            return null;
        }
        return (FirstSpecialComponentID + (int)type - (int)ExploreComponent.ComponentType.Big_Horizontal_Helix).ToString();
    }

    /// <summary>
    /// 读取组件库存 "8020001;n|8020002;n|"
    /// </summary>
    public void SetComponentNumber(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            // Each '|' piece is "id;count". Counts overwrite the defaults, and a null or empty
            // string leaves them unchanged.
            foreach (string item in data.Split('|'))
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                string[] kv = item.Split(';');
                m_ComponentLeftNumber[kv[0]] = new Int(int.Parse(kv[1]));
            }
        }
        // All stocks are pushed to the UI afterwards, including ids the data left untouched.
        foreach (var kv in m_ComponentLeftNumber)
        {
            BuildingNode.SetComponentLeftNumber(GetComponentNameByID(kv.Key), kv.Value.ToInt());
        }
    }

    /// <summary>
    /// 按组件类型字符串 "3|0|5|" 生成轨道（读取存档，不消耗库存）
    /// </summary>
    public void CreateComponents(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        // Saved types are stored as enum integers; for example, "3|0|" rebuilds type 3 and then
        // type 0, each at the new end.
        foreach (string item in data.Split('|'))
        {
            if (string.IsNullOrEmpty(item))
            {
                continue;
            }
            ExploreComponent com = CreateComponent((ExploreComponent.ComponentType)int.Parse(item));
            AddComponent(com);
        }
        // Status is updated once after the whole chain is rebuilt; no save or UI refresh happens
        // here.
        UpdateRailStatus();
    }

    /// <summary>
    /// 玩家生成一个组件
    /// </summary>
    public void TryCreateComponent(string comName)
    {
        if (ExploreManager.Instance.m_Status != ExploreManager.ExploreStatus.Building)
        {
            return;
        }
        // New pieces are refused while any collision pair is open, so the player must delete back
        // first.
        if (m_Collisions.Count > 0)
        {
            ExploreManager.Instance.Tip(ExploreStrings.RailCollision);
            return;
        }
        ExploreComponent.ComponentType type;
        // EndRail is refused as a player choice even though it parses.
        if (!Enum.TryParse(comName, out type) || type == ExploreComponent.ComponentType.EndRail)
        {
            LogManager.LogError("unknown rail component: " + comName);
            return;
        }
        string id = GetComponentIDByType(type);
        List<string> disable = GetDisableComponents();
        // A disabled name, a special with zero stock or a slope mismatch is refused before
        // anything is instantiated.
        if ((disable != null && disable.Contains(comName)) || (id != null && m_ComponentLeftNumber[id].ToInt() <= 0) || !CouldConnect(type))
        {
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
            return;
        }

        ExploreComponent com = CreateComponent(type);
        // The path nodes exist only once the prefab is placed, so the bound check follows creation
        // and the object is destroyed on failure.
        if (!InsideLimits(com))
        {
            UnityEngine.Object.Destroy(com.gameObject);
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
            return;
        }
        AddComponent(com);
        // Stock is spent only after the piece is accepted, and the button count is updated under
        // the same name.
        if (id != null)
        {
            m_ComponentLeftNumber[id]--;
            BuildingNode.SetComponentLeftNumber(comName, m_ComponentLeftNumber[id].ToInt());
        }
        AfterChange();
    }

    /// <summary>
    /// 删除最后一个组件
    /// </summary>
    public void DeleteCurrentComponent()
    {
        if (ExploreManager.Instance.m_Status != ExploreManager.ExploreStatus.Building || m_ComponentList.Count == 0)
        {
            return;
        }
        // Passing true refunds stock and saves.
        DeleteComponentFromIndex(m_ComponentList.Count - 1, true);
    }

    /// <summary>
    /// 删除从idx开始的所有组件；save时退回特殊组件并存档
    /// </summary>
    public void DeleteComponentFromIndex(int idx, bool save)
    {
        bool collided = m_Collisions.Count > 0;
        // Walks backwards from the end so RemoveAt never shifts items not yet visited; an idx
        // below 0 clears the whole list.
        for (int i = m_ComponentList.Count - 1; i >= idx && i >= 0; i--)
        {
            ExploreComponent com = m_ComponentList[i];
            // Pairs that involve a removed piece are dropped so they can't keep blocking building.
            m_Collisions.RemoveAll(pair => pair.Key == com || pair.Value == com);
            string id = GetComponentIDByType(com.Type);
            if (save && id != null)
            {
                m_ComponentLeftNumber[id]++;
                BuildingNode.SetComponentLeftNumber(com.Type.ToString(), m_ComponentLeftNumber[id].ToInt());
            }
            m_ComponentList.RemoveAt(i);
            UnityEngine.Object.Destroy(com.gameObject);
        }
        if (ExploreManager.Instance != null)
        {
            // Keys are copied first because removing from the dictionary while enumerating it
            // would throw. A level whose first-piece index is now at or past the count is
            // forgotten; for example, with 5 pieces left, a level starting at 5 is removed.
            List<int> levels = new List<int>(ExploreManager.Instance.LevelStartComponentID.Keys);
            foreach (int level in levels)
            {
                if (ExploreManager.Instance.LevelStartComponentID[level] >= m_ComponentList.Count)
                {
                    ExploreManager.Instance.LevelStartComponentID.Remove(level);
                }
            }
        }
        // Pillars on removed pieces are gone, so the last shown pillar is searched again, starting
        // from the first pillar.
        ReCalculatePillarProgress();
        if (save)
        {
            // The clear tip shows only when this deletion resolved the last collision.
            if (collided && m_Collisions.Count == 0)
            {
                ExploreManager.Instance.Tip(ExploreStrings.RailCollisionClear);
            }
            AfterChange();
        }
    }

    /// <summary>
    /// 刷新建造界面的按钮可用状态
    /// </summary>
    public void UpdateComponentButtonDisable()
    {
        // Refreshes the slope status first so the button states match the current end.
        UpdateRailStatus();
        ExploreBuildingNode node = BuildingNode;
        node.SetSpecialComponentsDisable(m_RailStatus == RailStatus.Straight);
        node.RefreshDisableComponents();
    }

    /// <summary>
    /// 设置当前关卡禁用的组件
    /// </summary>
    public void SetComponentDisable()
    {
        BuildingNode.SetDisableComponents(GetDisableComponents());
    }

    List<string> GetDisableComponents()
    {
        if (ExploreManager.Instance is ExploreTeachManager)
        {
            return (ExploreManager.Instance as ExploreTeachManager).CurrentHelperLevelInfo.m_DisableComponents;
        }
        if (ExploreManager.Instance is ExploreChallengeManager)
        {
            return (ExploreManager.Instance as ExploreChallengeManager).CurrentChallengeLevelInfo.m_DisableComponents;
        }
        // Other modes return null, which means nothing is disabled.
        return null;
    }

    #region 支柱
    public void SetLastPillarPos(Vector3 pos)
    {
        // Sets both positions, so recalculation after a deletion restarts from the same point.
        m_FirstPillarPos = pos;
        m_LastPillarPos = pos;
    }

    /// <summary>
    /// 新关卡从当前轨道末端重新计算支柱间距
    /// </summary>
    public void ResetLastPillarPosition()
    {
        // Spacing for a new level starts from the track end instead of from the last pillar.
        m_LastPillarPos = CurrentRailEndPos.position;
    }

    /// <summary>
    /// 删除组件后，从剩下的支柱中找到最后一个
    /// </summary>
    public void ReCalculatePillarProgress()
    {
        m_LastPillarPos = m_FirstPillarPos;
        foreach (ExploreComponent com in m_ComponentList)
        {
            foreach (GameObject pillar in com.Pillars)
            {
                // Only active pillars count, matching the ones SetPillars chose to show.
                if (pillar != null && pillar.activeSelf)
                {
                    m_LastPillarPos = pillar.transform.position;
                }
            }
        }
    }

    void SetPillars(ExploreComponent com)
    {
        float distance = ExploreSettings.Instance.m_PillarHorizontalDistance;
        foreach (GameObject pillar in com.Pillars)
        {
            // Spacing is horizontal only, because y is zeroed. With spacing 5, last pillar (0,3,0)
            // and pillar (3,1,4), the offset is (3,0,4) with length 5, so the pillar shows if its
            // y is above 0.
            Vector3 offset = pillar.transform.position - m_LastPillarPos;
            offset.y = 0;
            bool show = offset.magnitude >= distance && pillar.transform.position.y > 0;
            pillar.SetActive(show);
            if (show)
            {
                // Each shown pillar becomes the reference for the next one, across components.
                m_LastPillarPos = pillar.transform.position;
            }
        }
    }
    #endregion

    #region 碰撞
    /// <summary>
    /// 两个不相邻的轨道重叠
    /// </summary>
    public void RailCollision(ExploreComponent com1, ExploreComponent com2)
    {
        int index1 = m_ComponentList.IndexOf(com1);
        int index2 = m_ComponentList.IndexOf(com2);
        // Neighbours touch at their joint and are ignored, as are pieces not in the list; indices
        // 4 and 5 don't count, but 4 and 6 do.
        if (index1 < 0 || index2 < 0 || Mathf.Abs(index1 - index2) <= 1)
        {
            return;
        }
        // A pair is recorded only once, in either order.
        foreach (var pair in m_Collisions)
        {
            if ((pair.Key == com1 && pair.Value == com2) || (pair.Key == com2 && pair.Value == com1))
            {
                return;
            }
        }
        m_Collisions.Add(new KeyValuePair<ExploreComponent, ExploreComponent>(com1, com2));
        // The pair is kept in any mode, but the tip shows only while building.
        if (ExploreManager.Instance.m_Status == ExploreManager.ExploreStatus.Building)
        {
            ExploreManager.Instance.Tip(ExploreStrings.RailCollision);
        }
    }

    public void RailCollisionExit(ExploreComponent com)
    {
        int count = m_Collisions.Count;
        m_Collisions.RemoveAll(pair => pair.Key == com || pair.Value == com);
        // The clear tip shows only when this exit removed the last open pair.
        if (count > 0 && m_Collisions.Count == 0)
        {
            ExploreManager.Instance.Tip(ExploreStrings.RailCollisionClear);
        }
    }
    #endregion

    ExploreComponent CreateComponent(ExploreComponent.ComponentType type)
    {
        // The prefab path is the folder plus the type name, so each type needs a prefab with that
        // name.
        GameObject obj = UnityEngine.Object.Instantiate(ResourceLoadUtils.Load<GameObject>(RailPrefabPath + type.ToString()));
        obj.name = type.ToString();
        GameObject root = GameObject.Find("TempRoot");
        if (root != null)
        {
            // Passing false keeps the prefab's local transform values under TempRoot.
            obj.transform.SetParent(root.transform, false);
        }
        ExploreComponent com = obj.GetComponent<ExploreComponent>();
        // The new piece is placed from the current end, so the order of creation sets the track
        // shape.
        com.Init(CurrentRailEndPos, ExploreManager.Instance.CurrentLevelID);
        return com;
    }

    void AddComponent(ExploreComponent com)
    {
        // The first piece added for a level records its index; adding level 3's first piece to a
        // 7-piece track maps level 3 to 7.
        if (!ExploreManager.Instance.LevelStartComponentID.ContainsKey(com.LevelID))
        {
            ExploreManager.Instance.LevelStartComponentID.Add(com.LevelID, m_ComponentList.Count);
        }
        m_ComponentList.Add(com);
        SetPillars(com);
    }

    void AfterChange()
    {
        // Runs after every player change: button states first, then the camera moves to the new
        // end, then the save.
        UpdateComponentButtonDisable();
        ExploreManager.Instance.CameraControl.MoveToPos(CurrentRailEndPos.position);
        ExploreManager.Instance.SaveData();
    }

    /// <summary>
    /// 组件的路径要在区域内、高度限制内
    /// </summary>
    bool InsideLimits(ExploreComponent com)
    {
        // The area is a square from 0 to width times count on x and z; width 10 and 8 per row give
        // 0 to 80. Both bounds and the height limits are inclusive.
        float size = m_GridWidth * m_GridNumberInARow;
        foreach (ExploreComponent.PathNode node in com.PathNodeList)
        {
            Vector3 pos = node.Position;
            if (pos.x < 0 || pos.z < 0 || pos.x > size || pos.z > size)
            {
                return false;
            }
            if (pos.y < ExploreSettings.Instance.m_MinHeight || pos.y > ExploreSettings.Instance.m_MaxHeight)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 当前末端的坡度（度），水平为0
    /// </summary>
    float CurrentPitch()
    {
        Transform end = CurrentRailEndPos;
        // Pitch is the arcsine of the forward vector's y, in degrees, so y 0.5 gives 30. The clamp
        // stops rounding past ±1 from giving NaN.
        return Mathf.Asin(Mathf.Clamp(end.forward.y, -1f, 1f)) * Mathf.Rad2Deg;
    }

    void UpdateRailStatus()
    {
        // Without an end transform, the previous status is kept.
        if (CurrentRailEndPos == null)
        {
            return;
        }
        float pitch = CurrentPitch();
        float small = ExploreSettings.Instance.m_SmallComponentAngle;
        float big = ExploreSettings.Instance.m_BigComponentAngle;
        float offset = ExploreSettings.Instance.m_AngleOffset;
        // An end whose up vector points level or downward counts as NotFlat before any angle test.
        if (CurrentRailEndPos.up.y <= 0)
            m_RailStatus = RailStatus.NotFlat;
        else if (Mathf.Abs(pitch) <= offset)
            m_RailStatus = RailStatus.Straight;
        else if (Mathf.Abs(pitch - small) <= offset)
            m_RailStatus = RailStatus.Up30;
        else if (Mathf.Abs(pitch + small) <= offset)
            m_RailStatus = RailStatus.Down30;
        else if (Mathf.Abs(pitch - big) <= offset)
            m_RailStatus = RailStatus.Up60;
        else if (Mathf.Abs(pitch + big) <= offset)
            m_RailStatus = RailStatus.Down60;
        else
            m_RailStatus = RailStatus.NotFlat;
    }

    /// <summary>
    /// 轨道衔接规则：转弯和特殊组件只能接在水平的轨道后；坡道只能从水平开始，或者回到水平
    /// </summary>
    bool CouldConnect(ExploreComponent.ComponentType type)
    {
        // Status is refreshed here so the check never uses a stale slope.
        UpdateRailStatus();
        switch (type)
        {
            case ExploreComponent.ComponentType.Straight_Line:
                return true;
            case ExploreComponent.ComponentType.Small_Up_Hill:
                // An up slope may start from flat or follow the matching down slope; Small_Up_Hill
                // after Down30 brings the track back to level.
                return m_RailStatus == RailStatus.Straight || m_RailStatus == RailStatus.Down30;
            case ExploreComponent.ComponentType.Big_Up_Hill:
                return m_RailStatus == RailStatus.Straight || m_RailStatus == RailStatus.Down60;
            case ExploreComponent.ComponentType.Small_Down_Hill:
                return m_RailStatus == RailStatus.Straight || m_RailStatus == RailStatus.Up30;
            case ExploreComponent.ComponentType.Big_Down_Hill:
                return m_RailStatus == RailStatus.Straight || m_RailStatus == RailStatus.Up60;
            default:
                // All other types, including turns and specials, need a flat end.
                return m_RailStatus == RailStatus.Straight;
        }
    }
}
