/*
 * Loops a star animation. The star waits a random 2 to 8 seconds, then grows by a random step each
 * physics tick until its x scale reaches 1. It then shrinks and spins until the scale reaches 0.
 * At that point it rerolls its timing, step and spin and jumps to a random place taken from the
 * game manager node's rect. Start rolls the first set of values.
 */
using UnityEngine;
/// <summary>
/// 星星的动画效果，随机时间，放大不同的比例，旋转不同角度
/// </summary>
public class RollercoasterPlay3StarAnimation : MonoBehaviour
{
    /// <summary>
    /// 动画间隔
    /// </summary>
    private float randomTime = 3;
    /// <summary>
    /// Time.time when the current idle wait began.
    /// </summary>
    private float lastTime;
    private bool isAnimation = false;
    //动画时放大的倍数
    private float zoomSpeed = 0.01f;
    //动画时星星旋转的角度
    private float rotateSpeed = 5;
    //是否是放大效果
    private bool isEnlarge = true;

    void Start()
    {
        lastTime = Time.time;
        ChangeRandomTime();
        ChangeRandomZoomSpeed();
        ChangeRandomRotateSpeed();
    }

    void FixedUpdate ()
    {
        if (Time.time - lastTime >= randomTime && isAnimation == false)
        {
            isAnimation = true;
        }
        if(isAnimation){
            // With zoomSpeed 0.03 the scale goes from 0 past 1 after about 34 ticks. A star whose
            // scale is already 1 or more shrinks without growing first.
            if (transform.localScale.x >= 1)
            {
                isEnlarge = false;
            }
            if (isEnlarge)
            {
                transform.localScale += Vector3.one * zoomSpeed;
            }
            else {
                transform.localScale -= Vector3.one * zoomSpeed;
                transform.Rotate(Vector3.forward * rotateSpeed);
                if (transform.localScale.x <= 0)
                {
                    lastTime = Time.time;
                    isAnimation = false;
                    isEnlarge = true;
                    ChangeRandomTime();
                    ChangeRandomZoomSpeed();
                    ChangeRandomRotateSpeed();
                    ChangeStarPosition();
                    // The last shrink step can go below zero, so the scale is clamped back to
                    // exactly zero for the next round.
                    transform.localScale = Vector3.zero;
                }
            }
        }
	}
    /// <summary>
    /// 随机改变动画间隔时间
    /// </summary>
    private void ChangeRandomTime() {
        // The float overload is used, so any value from 2 to 8 seconds can come up.
        randomTime = Random.Range(2f, 8);
    }
    /// <summary>
    /// 随机改变动画时星星放大或缩小的倍数
    /// </summary>
    private void ChangeRandomZoomSpeed() {
        zoomSpeed = Random.Range(0.01f, 0.05f);
    }
    /// <summary>
    /// 随机改变动画时旋转倍数
    /// </summary>
    private void ChangeRandomRotateSpeed() {
        // The int overload excludes its maximum, so the spin step is a whole number from 3 to 9
        // degrees per tick.
        rotateSpeed = Random.Range(3,10);
    }
	 
	/// <summary>
	/// 改变星的坐标，随机
	/// </summary>
	private void ChangeStarPosition(){
		float w = RollercoasterPlay3GameManagerNode.instance.gameObject.GetComponent<RectTransform>().rect.width;
		float h = RollercoasterPlay3GameManagerNode.instance.gameObject.GetComponent<RectTransform>().rect.height;
		// x falls anywhere within half the node's width on either side of 0, and y from 0 up to
		// half its height.
		transform.localPosition = new Vector2(Random.Range(-w*0.5f,w*0.5f),Random.Range(0,h*0.5f));	
	 
	}
}
