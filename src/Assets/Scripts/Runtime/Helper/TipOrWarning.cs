/*
 * Animates a UI Text each time its object is enabled. The Text jumps to startPoint, then moves
 * toward targetPoint while its black colour fades from startAlpha toward targetAlpha in steps of
 * intervalTime seconds. At the end it snaps to the target alpha and flips the object's active
 * state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TipOrWarning : MonoBehaviour
{
	public Vector3 startPoint;
	public Vector3 targetPoint;
	public float startAlpha = 1;
	public float targetAlpha = 1;
	public float time = 1.0f;
	public float intervalTime = 0.01f;
	public bool useWorld;

	void OnEnable()
	{
		if (useWorld)
		{
			transform.position = startPoint;
		}
		else
		{
			transform.localPosition = startPoint;
		}

		transform.GetComponent<Text> ().color = new Color (0, 0, 0, startAlpha);

		StartCoroutine (Move ());
	}

	/// <summary>
	/// Each step adds intervalTime / time of the move and of the alpha change, then restarts
	/// itself; with time 1 and intervalTime 0.01, that is 1/100 per step, about 100 steps. When
	/// both alphas are equal, it stops on distance travelled instead.
	/// </summary>
	IEnumerator Move()
	{
		if (useWorld)
		{
			transform.position += (targetPoint - startPoint) * (intervalTime / time);
		}
		else
		{
			transform.localPosition += (targetPoint - startPoint) * (intervalTime / time);
		}
		Text text = transform.GetComponent<Text> ();

		text.color += new Color (0, 0, 0, (targetAlpha - startAlpha) * (intervalTime / time));
		yield return new WaitForSeconds (intervalTime);

		if (targetAlpha > startAlpha)
		{
			if (transform.GetComponent<Text>().color.a < targetAlpha)
			{
				StartCoroutine (Move ());
			}
			else
			{
				transform.GetComponent<Text> ().color = new Color (0, 0, 0, targetAlpha);
				gameObject.SetActive (!gameObject.activeSelf);
			}
		}
		else
		{
			if(transform.GetComponent<Text>().color.a > targetAlpha || (targetAlpha == startAlpha && Vector3.Distance(useWorld ? transform.position : transform.localPosition, startPoint) < Vector3.Distance(targetPoint, startPoint)))
			{
				StartCoroutine (Move ());
			}
			else
			{
				transform.GetComponent<Text> ().color = new Color (0, 0, 0, targetAlpha);
				gameObject.SetActive (!gameObject.activeSelf);
			}

		}
	}
}
