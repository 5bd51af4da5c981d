/*
 * Each physics step, sets one bar's width to 0.4 times average speed and the other to the car
 * image's world y, keeping heights.
 */
using UnityEngine;
using UnityEngine.UI;

public class RollercoasterPlay3EnergyAnimation : MonoBehaviour 
{
    public RectTransform kineticEnergy;
    public RectTransform potentialEnergy;

    void FixedUpdate()
    {
        kineticEnergy.sizeDelta = new Vector2(RollercoasterPlay3GameManagerNode.instance.GetCurrentAverageSpeed() * 0.4f, kineticEnergy.rect.height);
        potentialEnergy.sizeDelta = new Vector2(RollercoasterPlay3GameManagerNode.instance.carImage.transform.position.y, potentialEnergy.rect.height);
    }
}
