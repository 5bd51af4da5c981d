/*
 * Places the camera once from the screen's aspect ratio. It also keeps each listed Animator firing
 * a short "start" pulse at random intervals until the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class AnimationControl : MonoBehaviour {

	public Camera _camera;

	public Animator[] _tipballs;

	// X轴移动距离
	[Header("X轴移动范围")]
	public Vector2 _cameraXLerp = new Vector2(5.73f,5.73f);
	// Y轴移动距离
	[Header("Y轴移动范围")]
	public Vector2 _cameraYLerp = new Vector2(10.1f,8.05f);

	//Z轴移动距离
	[Header("Z轴移动范围")]
	public Vector2 _cameraZLerp = new Vector2(75.2f,71.39f);

	// Use this for initialization
	void Start () {
		
		SetCameraPosition();
		
		for(int i=0;i<_tipballs.Length;i++){
			StartCoroutine(RandomAnimation(_tipballs[i]));
		}
	}

	IEnumerator RandomAnimation(Animator animator){
		
		// Each cycle waits 2 to 7 seconds, holds "start" true for one second, then queues itself
		// again as a new coroutine; only StopAllCoroutines in OnDisable ends the loop.
		float timespan= Random.Range(2.0f,7.0f);
		
		yield return new WaitForSeconds(timespan);

		animator.SetBool("start",true);

		yield return new WaitForSeconds(1.0f);

		animator.SetBool("start",false);

		StartCoroutine(RandomAnimation(animator));
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	void SetCameraPosition(){
		float minRatio = 4.0f/3.0f;
		float maxRatio = 16.0f/9.0f;
		float ratio = Screen.width*1.0f/(Screen.height*1.0f);

		// Maps 4:3 to 0 and 16:9 to 1, and Mathf.Lerp clamps, so other ratios use the nearer end.
		// A 16:10 screen (1.6) gives 0.6, so Y = 10.1 + (8.05 − 10.1) × 0.6 ≈ 8.87.
		float ratioProgress = (ratio-minRatio)/(maxRatio-minRatio);

		
		float xValue = Mathf.Lerp(_cameraXLerp.x,_cameraXLerp.y,ratioProgress);
		float yValue = Mathf.Lerp(_cameraYLerp.x,_cameraYLerp.y,ratioProgress);

		float zValue = Mathf.Lerp(_cameraZLerp.x,_cameraZLerp.y,ratioProgress);
		
		_camera.transform.localPosition = new Vector3(xValue,yValue,zValue);
		
	}




}
