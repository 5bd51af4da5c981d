/*
 * Drives a camera that follows a target by easing toward a pose each physics step. Callers pick
 * the mode through the setters, and FixedUpdate checks the modes in a fixed order: hover first,
 * then moveStdObj, then beginObj, then endObj. The setters SetBeginInfo and SetEndObj clear the
 * other reference fields, but the hover flag stays on until ClearHover. The offset, speed and
 * angle fields are shared by every mode, so whatever a setter last wrote carries over when the
 * mode changes.
 */
using UnityEngine;

/// <summary>
/// 相机跟随脚本
/// </summary>
public class FollowMoveObj : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake and cleared in OnDestroy; if several copies exist, the last one
    /// awakened wins.
    /// </summary>
    public static FollowMoveObj instance;
    public GameObject moveObj;
    public Transform completePos;

    /// <summary>
    /// 头盔终点位置是否播放动画
    /// </summary>
    bool completeAni;

    /// <summary>
    /// 平滑的比例
    /// </summary>
    public float posSmooth = 10;
    public float rotSmooth = 3;

    [Header("中心点的偏移量与速度的比例")]
    public float forwardScale = 0.1f;

    [Header("摄像机与物体的位置关系，x为向前，y为向上")]
    public Vector3 downOffsetVal = new Vector3(0, 0.9f, -1.2f);
    public Vector3 upOffsetVal = new Vector3(0, 1.2f, -1.2f);

    Vector3 stdOffset = Vector3.zero;
    Vector3 beginOffset = new Vector3(0, 1, -1);
    Vector3 curOffset = Vector3.zero;
    Vector3 centerOffset = new Vector3(0, 0, 1);

    /// <summary>
    /// Downward tilt in degrees about the target's right axis; it stays 0 until SetBeginInfo or
    /// ClearHover sets it.
    /// </summary>
    float angle = 0;
    bool isHover;
    Transform moveStdObj;
    Transform beginObj;
    Transform endObj;
    float curSpeed;

    void Awake()
    {
        instance = this;
    }
    void OnDestroy()
    {
        instance = null;
    }
    void FixedUpdate()
    {
        // Hover adds stdOffset in world space after the local transform, so the shift ignores the
        // target's rotation.
        if (isHover)
        {
            Vector3 pos = moveObj.transform.TransformPoint(curOffset + centerOffset * curSpeed) + stdOffset;
            // The lerp factor is fixedDeltaTime times posSmooth, e.g. 0.02 * 10 = 0.2, so the
            // camera closes 20% of the gap each step.
            transform.position = Vector3.Slerp(transform.position, pos, Time.fixedDeltaTime * posSmooth);

            Quaternion rot = Quaternion.AngleAxis(angle, moveObj.transform.right) * moveObj.transform.rotation;
            rot = Quaternion.Slerp(transform.rotation, rot, Time.fixedDeltaTime * rotSmooth);
            transform.rotation = rot;
            return;
        }

        if (moveStdObj != null)
        {
            Vector3 pos = moveStdObj.transform.TransformPoint(curOffset + centerOffset * curSpeed);
            transform.position = Vector3.Slerp(transform.position, pos, Time.fixedDeltaTime * posSmooth);

            Quaternion rot = Quaternion.AngleAxis(angle, moveStdObj.transform.right) * moveStdObj.transform.rotation;
            rot = Quaternion.Slerp(transform.rotation, rot, Time.fixedDeltaTime * rotSmooth);
            transform.rotation = rot;
            return;
        }
        else if (beginObj != null)
        {
            Vector3 pos = beginObj.transform.TransformPoint(curOffset);
            transform.position = Vector3.Slerp(transform.position, pos, Time.fixedDeltaTime * posSmooth);

            Quaternion rot = Quaternion.AngleAxis(angle, beginObj.transform.right) * beginObj.transform.rotation;
            rot = Quaternion.Slerp(transform.rotation, rot, Time.fixedDeltaTime * rotSmooth);
            transform.rotation = rot;
        }
        else if (endObj != null)
        {
            // The end mode snaps straight to completePos with no smoothing.
            transform.position = completePos.position;
            transform.rotation = completePos.rotation;

            Animator ani = moveObj.GetComponentInChildren<Animator>();
            // completeAni keeps the trigger to a single firing, since nothing shown sets it back
            // to false.
            if (ani != null && completeAni == false)
            {
                ani.SetTrigger("lol");
                completeAni = true;
            }
        }
    }

    public void SetMoveStdInfo(Transform stdObj)
    {
        moveStdObj = stdObj;
        curOffset = downOffsetVal;
    }

    public void SetMoveDirAndSpeed(bool isUp, float speed)
    {
        curOffset = isUp ? upOffsetVal : downOffsetVal;
        // Scales the speed into a forward push along local z; speed 10 gives curSpeed 1.5, moving
        // the target point 1.5 units ahead.
        curSpeed = speed * 0.15f;
    }

    public void SetBeginInfo(Transform stdObj)
    {
        moveStdObj = null;
        endObj = null;

        beginObj = stdObj;

        // The tilt matches the offset's slope: atan(1 / -1) is -45°, and Abs makes it 45°.
        angle = Mathf.Abs(Mathf.Atan(beginOffset.y / beginOffset.z)) * Mathf.Rad2Deg;
        curOffset = beginOffset;
    }

    public void SetEndObj(Transform obj)
    {
        beginObj = null;
        moveStdObj = null;

        endObj = obj;
    }

    public void SetHover(Vector3 stdOffVal)
    {
        isHover = true;
        stdOffset = stdOffVal;
    }

    public void ClearHover()
    {
        isHover = false;

        forwardScale = 0.1f;
        // The tilt returns to the slope of downOffsetVal: atan(0.9 / -1.2) is about -36.87°,
        // giving about 36.87°.
        angle = Mathf.Abs(Mathf.Atan(downOffsetVal.y / downOffsetVal.z)) * Mathf.Rad2Deg;
    }
}
