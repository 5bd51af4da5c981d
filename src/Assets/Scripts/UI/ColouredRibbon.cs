/*
 * Drives one falling confetti piece. On enable it picks a random start along the top edge of the
 * screen, a sideways drift, a scale, a tilt, a colour and, half the time, a spin. Update then
 * moves it down to the bottom over a fixed number of frames. When it arrives, the object disables
 * itself, and disabling destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ColouredRibbon : MonoBehaviour
{
    float startPositionX;
    float startPositionY;
    float progress = 0;
    float offsetX;
    
    Vector3 rotateSpeed;

    private void OnEnable()
    {
        // Random.Range with int arguments excludes the upper bound, so this is 0 or 1. Each spin
        // component is a whole number from -10 to 9 degrees per frame.
        if (UnityEngine.Random.Range(0,2) == 1)
        {
            rotateSpeed = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10));
        }
        else
        {
            rotateSpeed = Vector3.zero;
        }
        offsetX = UnityEngine.Random.Range(-200, 200);
        startPositionX = UnityEngine.Random.Range(0, Screen.width);
        startPositionY = Screen.height;
        transform.localScale = new Vector3(UnityEngine.Random.Range(0.2f, 1.5f), 1f, UnityEngine.Random.Range(0.5f, 1.5f));
        transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(0f, 60f), UnityEngine.Random.Range(0f, 60f), UnityEngine.Random.Range(0f, 60f));
        GetComponent<Image>().color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
    }

    private void Update()
    {
        // Progress grows per frame rather than with Time.deltaTime, so the piece keeps falling
        // while the result nodes hold Time.timeScale at 0. It reaches 1 after about 334 frames (1
        // / 0.003 ≈ 333.3).
        progress += 0.003f;
        // Vector2.right times a value gives (value, 0). The piece therefore travels from (startX,
        // Screen.height) to (startX + offsetX, 0). For example, 100 with an offset of -50 ends at
        // (50, 0).
        transform.position = Vector2.Lerp(new Vector2(startPositionX, startPositionY), Vector2.right * (startPositionX + offsetX), progress);
        if (progress >= 1)
        {
            gameObject.SetActive(false);
        }

        transform.Rotate(rotateSpeed);
    }

    /// <summary>
    /// Deactivation is the only exit from Update, so each piece destroys itself once its fall ends.
    /// </summary>
    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
