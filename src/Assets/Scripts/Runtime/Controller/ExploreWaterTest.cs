/*
 * MonoBehaviour whose Start method, which Unity calls, does nothing.
 */
using UnityEngine;
			
public class ExploreWaterTest:MonoBehaviour
{
	void Start ()
	{
	}
}
