/*
 * Lays a textured strip between two points and scrolls its texture once per second; SetLine must
 * run before Update, which uses the renderer SetLine caches.
 */
using UnityEngine;

public class ExploreAreaLine : MonoBehaviour
{
    int m_Height;
    float m_Timer;
    MeshRenderer m_Render;
    public void SetLine(Vector3 startPoint, Vector3 endPoint, int width)
    {
        transform.localScale = new Vector3(0.4f, 1f, width /10f);

        transform.position = new Vector3((startPoint.x + endPoint.x) / 2, m_Height, (startPoint.z + endPoint.z) / 2);

        transform.rotation = ExploreUtils.CheckLookRotation(endPoint - startPoint, Vector3.up, transform.rotation);

        m_Render = transform.GetComponent<MeshRenderer>();
        m_Render.material.mainTextureScale = new Vector2(1, width / 5f);
        m_Timer = 0;
    }

    void Update()
    {
        m_Timer += Time.deltaTime;

        if (m_Timer > 1)
        {
            // Wraps the offset into 0..1: 0.98 plus a 0.05 frame gives 1.03, then 0.03.
            m_Timer--;
        }
        m_Render.material.mainTextureOffset = new Vector2(0, m_Timer);

    }

}
