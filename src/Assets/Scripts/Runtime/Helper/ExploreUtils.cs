/*
 * Builds a look rotation toward a direction, or returns the caller's rotation unchanged when that
 * direction is the zero vector.
 */
using UnityEngine;

public class ExploreUtils {

	public static Quaternion CheckLookRotation(Vector3 targetDirection,Vector3 upwards,Quaternion original)
	{
		Quaternion localQuaternion = default (Quaternion);
		// Exact zero is excluded because Quaternion.LookRotation has no defined facing for a zero
		// direction.
		if (targetDirection != Vector3.zero) {
			localQuaternion = Quaternion.LookRotation (targetDirection, upwards);
		} else {
			localQuaternion = original;
		}
		return localQuaternion;
	}
}
