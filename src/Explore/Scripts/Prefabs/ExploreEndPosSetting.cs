/*
 * Places an end pad prefab, sizes its legs and feet from the pad's height, and writes a label to
 * every child text mesh. Init must run before SetTextMeshString, because the text meshes are
 * collected there.
 */
using UnityEngine;

/// <summary>
/// 终点组成
/// </summary>
public class ExploreEndPosSetting : MonoBehaviour
{
    public GameObject m_Legs;

    public GameObject m_Feet;

    /// <summary>
    /// 父组件引用
    /// </summary>
    ExploreComponent m_ParentComponent;
    public ExploreComponent ParentCom
    {
        get
        {
            return m_ParentComponent;
        }
    }

    TextMesh[] m_RegionText;

    public void Init(Vector3 pos, float eulerY, ExploreComponent com = null)
    {
        m_RegionText = GetComponentsInChildren<TextMesh>();
        transform.position = pos;
        transform.eulerAngles = new Vector3(0, eulerY, 0);

        // Height is the pad's world y. The legs move down by it and are scaled by it along local
        // z, and the feet sit at 1 minus it; e.g. y 5 puts the legs at -5, scaled 5, and the feet
        // at -4.
        float height = pos.y;

        m_Legs.transform.localPosition = new Vector3(m_Legs.transform.localPosition.x, -height, m_Legs.transform.localPosition.z);
        m_Legs.transform.localScale = new Vector3(1, 1, height);
        m_Feet.transform.localPosition = new Vector3(m_Feet.transform.localPosition.x, 1f - height, m_Feet.transform.localPosition.z);

        // The collider centre shifts by -0.3 divided by the height along the legs' local z, added
        // to whatever centre it already has.
        m_Legs.GetComponent<BoxCollider>().center = m_Legs.GetComponent<BoxCollider>().center + new Vector3(0, 0, -0.3f / Mathf.Abs(height));

        // A null component leaves any earlier parent reference in place.
        if (com != null)
        {
            m_ParentComponent = com;
        }
    }

    public void SetTextMeshString(string content)
    {
        foreach (TextMesh temp in m_RegionText)
        {
            temp.text = content;
        }
    }


}
