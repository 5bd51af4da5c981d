/*
 * A behaviour whose Start method is empty and does nothing.
 */
using UnityEngine;

public class Play1Start : MonoBehaviour
{
    private void Start()
    {

    }
}
