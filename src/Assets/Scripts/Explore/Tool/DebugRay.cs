/*
 * Keeps a list of rays and draws each one on every frame with Debug.DrawRay. Callers add DebugRays
 * through GetRays and remove them all with ClearAllRays. The first access to Instance creates the
 * host GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugRay : MonoBehaviour
{

    private static DebugRay m_Instance;
    public static DebugRay Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Not kept with DontDestroyOnLoad, so a scene change destroys it; Unity's null
                // check then makes the next access create a new one.
                GameObject GO = new GameObject();
                GO.name = "DebugRay";
                m_Instance = GO.AddComponent<DebugRay>();
            }
            return m_Instance;
        }
    }

    private List<DebugRays> m_Rays = new List<DebugRays>();
    public List<DebugRays> GetRays
    {
        get { return m_Rays; }
    }

    public void ClearAllRays()
    {
        m_Rays.Clear();
    }

    void Update()
    {
        if (m_Rays.Count > 0)
        {
            foreach (var item in m_Rays)
            {
                // With no duration the line lasts a single frame, so it is drawn again on every
                // Update.
                Debug.DrawRay(item.m_StartPoint, item.m_Dir);
            }
        }
    }
    /// <summary>
    /// DrawRay draws from the start point to start plus the direction, so m_Dir's length sets the
    /// line's length.
    /// </summary>
    public struct DebugRays
    {
        public Vector3 m_StartPoint;
        public Vector3 m_Dir;

        public DebugRays(Vector3 start, Vector3 dir)
        {
            m_StartPoint = start;
            m_Dir = dir;
        }
    }
}
