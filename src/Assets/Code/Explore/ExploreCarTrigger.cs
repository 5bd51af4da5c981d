/*
 * Routes the car's trigger contacts to the explore manager by collider name or tag, forwarding
 * Star only in challenge mode. Leaving a Rail arms a flag, and Update then times how long the car
 * stays off the rails.
 */
using UnityEngine;

public class ExploreCarTrigger : MonoBehaviour {

	private bool m_CouldBackToRail;

	private float m_Timer = 0;

	private const float ExitTimer = 0.3f;

	// Use this for initialization
	void Start () {
		m_CouldBackToRail = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.name == "EndPos")
		{
			ExploreManager.Instance.TriggerEndPoint(other.gameObject);
		}

		if(other.name == "Area")
		{
			ExploreManager.Instance.TriggerCollisionTerrain();
		}

		// Any rail re-entry disarms the flag, but only after at least 0.3 s off the rails is the
		// rail's parent ExploreComponent passed to BackToRailCheck.
		if (other.tag == "Rail" && m_CouldBackToRail) {
			m_CouldBackToRail = false;
			if (m_Timer >= ExitTimer) {
				ExploreComponent component = other.gameObject.transform.parent.GetComponent<ExploreComponent> ();
				if (component != null) {
					ExploreManager.Instance.CarMotion.BackToRailCheck (component);
				} else {
					Debug.Log ("rail Data error!!");
				}
			}
		}

		if(other.name == "Star")
		{
			if(ExploreManager.Instance is ExploreChallengeManager)
			{
				(ExploreManager.Instance as ExploreChallengeManager).CollectStar(other.gameObject);
			}
		}
	}

	void Update()
	{
		if (m_CouldBackToRail) {
			m_Timer += Time.deltaTime;
		} else {
			m_Timer = 0;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Rail") {
			m_CouldBackToRail = true;
		}
	}
}
