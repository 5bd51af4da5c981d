/*
 * Reports rail overlaps to the shared ExploreManager: touching another rail box, or another
 * component's Rail collider, calls RailCollision with both components. Leaving a rail box calls
 * RailCollisionExit.
 */
using UnityEngine;

public class ExploreRailTrigger : MonoBehaviour
{
    private ExploreComponent m_Component;
    public ExploreComponent GetCom
    {
        get { return m_Component; }
    }
    void Start()
    {
        // Cached in Start, so collisions are reported with the component on this trigger's parent.
        m_Component = transform.parent.GetComponent<ExploreComponent>();
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "RailBox")//轨道碰撞的轨道触发器
        {
            // Assumes every RailBox collider carries its own ExploreRailTrigger.
            ExploreRailTrigger rt = other.GetComponent<ExploreRailTrigger>();
            ExploreManager.Instance.RailCollision(m_Component, rt.GetCom);
        }
        //轨道碰撞的组件触发器
        if (other.tag == "Rail" && other.transform.parent != transform.parent)
        {
            // The parent check above keeps a component from colliding with its own Rail collider.
            ExploreComponent com = other.transform.parent.GetComponent<ExploreComponent>();
            ExploreManager.Instance.RailCollision(m_Component, com);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "RailBox")
        {
            // Reports only this component, not the one it left.
            ExploreManager.Instance.RailCollisionExit(m_Component);
        }
    }
}
