/*
 * Drives the Play3 ball. This object's Rigidbody2D is the physics body, and the car transform
 * follows it while turning smoothly toward the angle of the last track touched. The collision
 * callbacks act only in the gaming status, and they choose a behaviour from the prefix of the
 * track's name. Uniform tracks switch off gravity and slide the body along the car's heading,
 * accelerate tracks push it along the track, and braking tracks add drag. ChangeCarAngle sets
 * targetAngle, currentAngle and progress, which FixedUpdate reads to do the turning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RollercoasterPlay3CollisionHandle : MonoBehaviour {

	public static RollercoasterPlay3CollisionHandle instance;

	private float progress;		//car的旋转进度
	private Vector3 targetAngle;        //car旋转的终值
	private Vector3 currentAngle;       //car的当前欧拉角度

	public Transform car;
	public float carRotateSpeed = 0.35f;		//car的旋转速度
	public float uniformOrbitalSpeed = 2f;		//平行轨道上小球的速度
    public float forceScale = 1f;               //施加力的大小
    public float brakingResistance = 100f;      //刹车阻力
    public float shortExerciseTime = 0.2f;      //短暂强制位移的运行时间
    public float verticalDistanceErrorValue = 18.5f;    //垂直转角的误差值
    public float maxDpi = 480f;                         //调整轨道平移速度的Dpi

    void OnEnable()
    {
        targetAngle = Vector3.zero;         //初始角度为0
        currentAngle = Vector3.zero;
    }

    void Start()
	{
		instance = this;
		targetAngle = Vector3.zero;  /*初始角度为0*/
        // Screens denser than maxDpi get double the uniform-track speed; this is applied once
        // here, and OnEnable does not undo it.
        if (Screen.dpi > maxDpi)
        {
            uniformOrbitalSpeed = uniformOrbitalSpeed * 2;
        }
	}

	void OnCollisionEnter2D(Collision2D collisionInfo2d)
	{ 
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
        {
            ChangeCarAngle(collisionInfo2d);
            // Only a front-side hit on a uniform track snaps the car straight onto the track angle
            // and skips the smooth turn.
            if (GetOrbitalNo(collisionInfo2d.transform.name) == RollercoasterPlay3Tool.orbitalNo_uniform && ColliderPointIsFront(collisionInfo2d))
            {
                car.transform.localEulerAngles = collisionInfo2d.transform.localEulerAngles;    //将车立刻放在轨道上（设置局部坐标系欧拉角）
            }
        }
	}

	void OnCollisionStay2D(Collision2D collisionInfo2d)
	{
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
        {
            if (GetOrbitalNo(collisionInfo2d.transform.name) == RollercoasterPlay3Tool.orbitalNo_uniform && ColliderPointIsFront(collisionInfo2d))
            {
                // On a uniform track, high drag and zero gravity hold the body still, and it is
                // moved by hand along the car's heading by uniformOrbitalSpeed each physics step.
                var rg2d = GetComponent<Rigidbody2D>();
                rg2d.drag = brakingResistance;
                rg2d.gravityScale = 0;
                transform.Translate(RollercoasterPlay3Orbital.GetNormalized(car.transform.localEulerAngles.z) * uniformOrbitalSpeed);
            }
            else if (GetOrbitalNo(collisionInfo2d.transform.name) == RollercoasterPlay3Tool.orbitalNo_accelerate)
            {
                Vector2 v2 = RollercoasterPlay3Orbital.GetNormalized(collisionInfo2d.transform.localEulerAngles.z);
                GetComponent<Rigidbody2D>().AddForce(v2 * forceScale);
            }
            else if (GetOrbitalNo(collisionInfo2d.transform.name) == RollercoasterPlay3Tool.orbitalNo_braking)
            {
                GetComponent<Rigidbody2D>().drag = brakingResistance;
            }
        }
	}

	/// <summary>
	/// Unity runs this callback as a coroutine, which lets it wait one physics step after gravity
	/// is restored before LastAccelerate starts.
	/// </summary>
	IEnumerator OnCollisionExit2D(Collision2D collisionInfo2d)
	{
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
        {
            if (GetOrbitalNo(collisionInfo2d.transform.name) == RollercoasterPlay3Tool.orbitalNo_uniform && ColliderPointIsFront(collisionInfo2d))
            {
                var rg2d = gameObject.GetComponent<Rigidbody2D>();
                rg2d.drag = 0;
                rg2d.gravityScale = 100;
                yield return new WaitForFixedUpdate();
                StartCoroutine(LastAccelerate(shortExerciseTime));
            }
            else if (GetOrbitalNo(collisionInfo2d.transform.name) == RollercoasterPlay3Tool.orbitalNo_braking)
            {
                GetComponent<Rigidbody2D>().drag = 0;
            }
        }
	}
    /// <summary>
    /// 离开平行轨道后，强制位移一小段
    /// </summary>
    IEnumerator LastAccelerate(float remainingTime)
    {
        // Each call waits one physics step, moves the body along car.right and restarts itself
        // while time remains; with shortExerciseTime 0.2 and a fixed step of 0.02 that makes about
        // ten moves.
        remainingTime -= Time.fixedDeltaTime;
        yield return new WaitForFixedUpdate();
        transform.Translate(car.right * uniformOrbitalSpeed);
        if (remainingTime > 0)
        {
            StartCoroutine(LastAccelerate(remainingTime));
        }
        else
        {
            remainingTime = shortExerciseTime;
        }
    }

	void FixedUpdate () 
	{
        // The car always follows the body's position, even outside the gaming status; only the
        // rotation is gated.
        car.position = transform.position;
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
        {
            //对车身平稳旋转到终值的处理
            if (progress < 1)
            {
                // progress grows by carRotateSpeed each step, and Vector3.Lerp clamps its factor
                // to 1, so at 0.35 the turn completes on the third step (0.35, 0.7, 1.05).
                progress += carRotateSpeed;
            }
            car.localEulerAngles = Vector3.Lerp(currentAngle, targetAngle, progress);
        }
	}

    //车头角度变换
    private void ChangeCarAngle(Collision2D collisionInfo2d)
    {
        if (collisionInfo2d.transform.tag != "Play3_supplementOrbital")
        {
            var orbitalAngle = collisionInfo2d.transform.localEulerAngles;
            // For tracks other than round ones, a contact above the body's centre is ignored, so
            // touching a track from below does not turn the car.
            if (collisionInfo2d.contacts[0].point.y > transform.position.y && collisionInfo2d.transform.tag != "Play3_roundOrbital")
            {
                return;
            }
            if (collisionInfo2d.transform.tag == "Play3_roundOrbital")
            {
                // Angle in degrees between the car heading and the track direction, taken from the
                // dot product of the two GetNormalized vectors; a front-side hit at 90 to just
                // under 180 degrees ends the game as a crush.
                var cosValue = Mathf.Acos(Vector2.Dot(RollercoasterPlay3Orbital.GetNormalized(car.localEulerAngles.z), 
                        RollercoasterPlay3Orbital.GetNormalized(collisionInfo2d.transform.localEulerAngles.z))) * Mathf.Rad2Deg;
                if (cosValue >= 90 && cosValue < 180 && ColliderPointIsFront(collisionInfo2d))
                {
                    RollercoasterPlay3GameManagerNode.instance.GameOver((int)RollercoasterPlay3GameOverResultType.crush);
                }
            }
            // The turn restarts only when the target changes, with progress reset to 0 and the
            // car's present angle as the start.
            if (targetAngle != orbitalAngle)
            {
                progress = 0;
                targetAngle = orbitalAngle;               //设置终值
                currentAngle = car.localEulerAngles;    //当先角度
                if (!ColliderPointIsFront(collisionInfo2d))
                {
                    // A back-side contact means the car runs the track the other way, so the
                    // target turns by 180 and stays within 0..360: 200 becomes 20, and 30 becomes
                    // 210.
                    targetAngle += targetAngle.z >= 180 ? -Vector3.forward * 180 : Vector3.forward * 180;   //车头向反方向180度
                }
                // Shifts the start by 360 so Lerp takes the short way across 0: a turn from 350 to
                // 10 runs from -10 to 10, only 20 degrees, and a turn from 10 to 350 runs from 370
                // to 350.
                if (currentAngle.z > 270 && targetAngle.z < 90)
                {
                    currentAngle = currentAngle - Vector3.forward * 360;  
                }
                else if (targetAngle.z > 270 && currentAngle.z < 90)
                {
                    currentAngle = Vector3.forward * 360 + currentAngle;  
                }
            }
        }
    }

    //判断碰撞点是否属于轨道前面的一点
    private bool ColliderPointIsFront(Collision2D collisionInfo2d)
    {
        // Decides which side of the track the first contact lies on. Tracks at exactly 90 or 270
        // degrees compare x with the track position. Other tracks compare the contact with the
        // height of the track's line through its position at the contact's x. Front means on or
        // above that line for tracks pointing right and below it for tracks pointing left (90 to
        // 270). At angle 0 and origin, (1,0.5) is front and (1,-0.5) is not.
        var angle = collisionInfo2d.transform.localEulerAngles.z;
        var contactV2 = collisionInfo2d.contacts[0].point;
        var centroid = (Vector2)collisionInfo2d.transform.position; /*轨道质点（此处为轨道的position）*/
        if (angle == 90)
        {
            if (contactV2.x < centroid.x)
            {
                return true;
            }
            return false;
        }
        if (angle == 270)
        {
            if (contactV2.x < centroid.x)
            {
                return false;
            }
            return true;
        }
        var upJuge = ((contactV2.x - centroid.x) * Mathf.Tan(angle * Mathf.Deg2Rad) + centroid.y) > contactV2.y;
        var angleJuge = angle > 90 && angle < 270;
        if ((upJuge && angleJuge) || (!upJuge && !angleJuge))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the name up to its first '_', so "3_a" gives "3", or the whole name when there is no
    /// '_'; the caller compares the result with the RollercoasterPlay3Tool track numbers.
    /// </summary>
    private string GetOrbitalNo(string name)
    {
        if(name.IndexOf('_') >= 0)
        {
            name = name.Substring(0, name.IndexOf('_'));
        }
        return name;
    }
}
