/*
 * Watches the car each frame while the game is in the gaming state. When the car is above and to
 * the left of the loop's centre and closer than the radius (half the rect height in world units),
 * child 1 is shown and child 2 is hidden. Nothing here ever reverses that switch.
 */
using UnityEngine;
public class RollercoasterPlay3RoundOrbital : MonoBehaviour
{
    private Transform rollercoasterCar;
    private float radiu;

    void Start()
    {
        radiu = transform.GetComponent<RectTransform>().rect.height * 0.5f * RollercoasterPlay3GameManagerNode.pageCanvasScale;
    }

    void Update()
    {
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
        {
            rollercoasterCar = RollercoasterPlay3GameManagerNode.instance.rollercoasterCar.transform;
            // 左上方
            if (rollercoasterCar.position.x < transform.position.x)
            {

                if (rollercoasterCar.position.y > transform.position.y)
                {
                    // Comparing squared lengths avoids taking a square root.
                    if ((rollercoasterCar.position - transform.position).sqrMagnitude < radiu * radiu)
                    {
                        transform.GetChild(1).gameObject.SetActive(true);
                        transform.GetChild(2).gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
