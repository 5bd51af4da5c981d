/*
 * Keeps a child named "Shadow" lying flat while the object's Animator plays triggered clips. The
 * finished flag is read once in Start. When it is set, the shadow stays at a fixed world point;
 * otherwise it stays at a fixed height under its own x and z.
 */
using UnityEngine;

public class ModuleTipBallAnimator : MonoBehaviour
{
    Transform shadow;
    Animator anim;

    private bool _isFinish;

    private Vector3 _shadowPosition;
    private Quaternion _shadowRotation;

    void Start()
    {
        anim = this.GetComponent<Animator>();

        shadow = this.transform.FindChild("Shadow");

        // Read only here, so a later change to the finished flag has no effect until Start runs
        // again.
        _isFinish = ModuleLocalData.Instance.IsFinish;

        if (_isFinish)
        {
            // Taken from the object's position at Start; an object at (2, 1, 3) puts the shadow at
            // (1.9, 0.86, 2.9).
            _shadowPosition=new Vector3(transform.position.x-0.1f,0.86f,transform.position.z-0.1f);
        }
        // 90 degrees about X lays the shadow flat on the ground in both modes.
        _shadowRotation = Quaternion.Euler(90, 0, 0);
    }

    void Update()
    {
        if (_isFinish)
        {
            shadow.transform.position = _shadowPosition;
            shadow.transform.rotation = _shadowRotation;
        }
        else
        {
            // Keeps the shadow's own x and z and only forces its height.
            shadow.transform.position = new Vector3(shadow.transform.position.x, 0.55f, shadow.transform.position.z);
            shadow.transform.rotation = _shadowRotation;
        }
    }

    /// <summary>
    /// The name must match a trigger parameter in the Animator controller.
    /// </summary>
    public void SetAnimation(string name)
    {
        anim.SetTrigger(name);
    }

    /// <summary>
    /// 待机
    /// </summary>
    public void idle()
    {
    }

    /// <summary>
    /// 生气
    /// </summary>
    public void angry() { }

    /// <summary>
    /// 笑话
    /// </summary>
    public void lol() { }

    /// <summary>
    /// 伤心
    /// </summary>
    public void sad() { }

    /// <summary>
    /// 微笑
    /// </summary>
    public void smile() { }

    /// <summary>
    /// 惊喜
    /// </summary>
    public void surprise() { }
}
