/*
 * Passes rail-box contacts on a pillar to the ParentCom of the ExploreEndPosSetting on the
 * pillar's parent.
 */
using UnityEngine;

public class ExplorePillarTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "RailBox")
        {
            // Skips rail boxes that belong to the pillar's own grandparent object.
            if (other.transform.parent.gameObject != transform.parent.parent.gameObject)
            {
                ExploreEndPosSetting setting = transform.parent.GetComponent<ExploreEndPosSetting>();
                setting.ParentCom.PillarTrigger(setting);
            }
        }

    }
}
