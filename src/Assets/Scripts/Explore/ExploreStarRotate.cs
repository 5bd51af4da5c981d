/*
 * Resets the object's rotation on start, then turns it about the Y axis by m_RotateSpeed degrees
 * every frame.
 */
using UnityEngine;

public class ExploreStarRotate : MonoBehaviour
{
    public float m_RotateSpeed = 1;
    public int LevelID
    {
        get;
        set;
    }

    void Start()
    {
        transform.eulerAngles = new Vector3(0, 0, 0);
    }

    void Update()
    {
        transform.Rotate(new Vector3(0, m_RotateSpeed, 0));
    }
}
