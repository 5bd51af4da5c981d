/*
 * Spins the object about its vertical axis at an adjustable rate.
 */
using UnityEngine;

public class ModuleStarRotate : MonoBehaviour {
    public float RotateSpeed = 1f;
	void Update ()
    {
        // Scaled by frame time, so RotateSpeed is in degrees per second; 90 gives a quarter turn
        // each second.
        transform.Rotate(new Vector3(0, RotateSpeed * Time.deltaTime, 0));
	}
}
