/*
 * Drives an exploration camera rig in which the main camera's parent transform sets position and
 * yaw, while the camera itself sits on a quarter circle around that parent. Init must run first:
 * it finds the camera, its parent and the object named "Player", resets the rig and starts an auto
 * move. Each frame, Update reads mouse or touch input by platform, then runs the handler for the
 * current Status, and finally re-places the camera from radius and pitch. Public calls switch
 * Status to follow the player, glide to a position or a configured pose, or spin during a
 * level-up; finished glides return the rig to Building.
 */
using UnityEngine;
using Miroza.Config;
using Miroza.Document;

public class ExploreCameraControl : MonoBehaviour
{
    /// <summary>
    /// Building is the free-control state; only Building and ThirdViewing accept rotate and zoom
    /// input, and only Building accepts panning, so every Auto state locks out manual control until
    /// it ends.
    /// </summary>
    private enum Status
    {
        Building,
        AutoFirstView,
        AutoConfigMove,
        AutoLevelUPRotate,
        AutoMove,
        ThirdViewing,
    }




    /// <summary>
    /// Degrees of yaw per pixel of horizontal drag, before the extra 0.5 factor in RotateCamera.
    /// </summary>
    public float m_RotateSpeed = 0.5f;
    /// <summary>
    /// Change in m_PitchingValue per pixel of vertical drag, before the extra 0.5 factor in
    /// RotateCamera.
    /// </summary>
    public float m_PitchingSpeed = 0.01f;
    /// <summary>
    /// Progress per second of an auto move; at 5 a move from progress 0 to 1 takes 0.2 seconds.
    /// </summary>
    public float m_AutoMoveSpeed = 5.0f;//自动移动速度

    private Camera m_MainCamera;
    private Transform m_CameraTransform;     //cameraTransform 只能调整FOV或进行一些动画效果
    private Transform m_CameraParentTransform;       //父节点只能控制 往哪其转 看哪里， x 轴当不能动的
    private Transform m_Player;               //世界地图 使用获得入口人的位置

    //相机
    private Status m_Status = Status.Building;
    /// <summary>
    /// Distance from the parent to the camera; manual zoom keeps it between 10 and 80.
    /// </summary>
    private float m_CameraRadius = 40;
    private Vector3 m_ThirdPersonViewPos = new Vector3(40f, 2.0f, 0f);                
    //跟随视角的时候 相机的相对玩家的位置, (设置为N-摄像头位置，会旋转，看着的位置一直是玩家)
    private float m_PitchingValue = 0.33f;

    //相机节点的rotation 只能控制左右摆动
    private Vector3 m_LevelUPStartCameraRotation;			   //升级前的相机角度(以便最后能还原相机位置)

    /// <summary>
    /// Update does nothing until Init has set this, so the transforms it uses are assigned first.
    /// </summary>
    private bool m_Inited = false;

    /// <summary>
    /// Last pointer position, shared by rotate, pan and touch handling so each frame uses only the
    /// movement since the previous one.
    /// </summary>
    private Vector2 m_LastMousePos;
    private readonly int FirstTouchIndex = 0;
    private Vector2 m_FirstTouchPointPressPoint = new Vector2();
    private Vector2 m_SecondTouchPointPressPoint = new Vector2();
    /// <summary>
    /// Finger spacing and radius captured when a two-finger gesture starts; pinch zoom scales from
    /// these.
    /// </summary>
    private float m_StartPressDistance = 0.0f;
    private float m_StartPressRadius = 0.0f;

    private bool m_CouldRotate = true;

    private System.Action m_AutoMoveCallBack = null;
    private Vector3 m_MoveDestPos = new Vector3();
    private Quaternion m_MoveDestRot = new Quaternion();
    private Vector3 m_StartMovePos = new Vector3();
    private Quaternion m_StartMoveRot = new Quaternion();
    private float m_StartPitchValue = 0.3f;
    private float m_MoveDestPitchValue = 0.3f;
    private float m_StartRadius = 40f;
    private float m_MoveDestRadius = 40f;
    /// <summary>
    /// Interpolation factor for auto moves; it grows past 1 on the last frame, and the Lerp calls
    /// clamp it so the rig lands exactly on the target.
    /// </summary>
    private float m_MoveProcess = 0.0f;

    private Vector3 m_LevelUPTargetPos = new Vector3();

    private readonly int RightButton = 1;
    private readonly int SecondTouchIndex = 1;
    private readonly int TwoTouchCounts = 2;
    private readonly int OneTouchCount = 1;
    private readonly float FingerAngle = 90.0f;

    public Transform CameraParent
    {
        get
        {
            return m_CameraParentTransform;
        }
    }

    /// <summary>
    /// targetPos becomes the first auto-move destination, so the rig glides there from the origin
    /// rather than jumping.
    /// </summary>
    public void Init(Vector3 targetPos)
    {
        this.m_MainCamera = Camera.main;
        this.m_CameraParentTransform = this.m_MainCamera.transform.parent;
        this.m_CameraTransform = this.m_MainCamera.transform;
        this.m_MoveDestPos = targetPos;
        this.m_CouldRotate = true;
        // Throws if no object named "Player" exists.
        this.m_Player = GameObject.Find("Player").transform;

        SetCameraToDefaultPos();
        MoveToPos(m_MoveDestPos);
        this.m_Inited = true;
    }

    void Update()
    {
        if (!this.m_Inited)
        {
            return;
        }

        // Platforms not listed get no input handling, but the status handlers and pitch placement
        // still run.
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXPlayer:
                UseMouseInput();
                break;
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                UseTouchInput();
                break;
        }

        switch (this.m_Status)
        {
            case Status.AutoFirstView:
                this.FirstViewing();
                break;
            case Status.AutoConfigMove:
            case Status.AutoMove:
            case Status.AutoLevelUPRotate:
                this.AutoMoving();
                break;
            case Status.ThirdViewing:
                this.CameraTracing();
                break;
        }

        // Runs after the state handler so the camera's local placement reflects any radius or
        // pitch the handler changed this frame.
        ChangeCameraPitching();
    }
    //--------------------------------------------------------
    public float CameraRadiu
    {
        get { return m_CameraRadius; }
    }

    public float PitchingValue
    {
        get { return m_PitchingValue; }
    }
    /// <summary>
    /// Does nothing if the parent is missing; otherwise restores the same radius and pitch the
    /// fields start with and leaves the rig in Building.
    /// </summary>
    public void SetCameraToDefaultPos()
    {
        if (m_CameraParentTransform != null)
        {
            m_CameraParentTransform.localPosition = Vector3.zero;
            m_CameraParentTransform.localRotation = Quaternion.identity;
            m_CameraTransform.localEulerAngles = Vector3.zero;
            m_CameraRadius = 40.0f;
            m_PitchingValue = 0.33f;
            this.m_Status = Status.Building;
        }
    }
    /// <summary>
    /// 改变相机的摆动方法
    /// </summary>
    public void ChangeCameraPitching()
    {
        // Skipped in first-person mode, where the camera must stay at the parent's origin as
        // FirstPersonView set it.
        if (m_CameraParentTransform && m_Status != Status.AutoFirstView  )
        {
            // An out-of-range value is reported and the camera keeps its last placement for this
            // frame.
            if (m_PitchingValue < 0.0f || m_PitchingValue > 1.0f)
            {
                LogManager.LogError("input pitching value is invalid!!!!");
                return;
            }

            // Pitch 0 gives 90 degrees (camera directly above, looking straight down) and pitch 1
            // gives 0 degrees (level, behind the parent). With the default 0.33 and radius 40,
            // angle is about 60.3 degrees, so the camera sits about 34.7 up and 19.8 back, tilted
            // down by the same angle.
            float angle = (1 - m_PitchingValue) * Mathf.PI / 2;
            m_CameraTransform.localPosition = new Vector3(0, m_CameraRadius * Mathf.Sin(angle), -m_CameraRadius * Mathf.Cos(angle));
            m_CameraTransform.localEulerAngles = new Vector3(angle * Mathf.Rad2Deg, 0, 0);
        }
    }

    /// <summary>
    /// Re-enabling resyncs the last pointer position, so the first rotate after unlocking measures
    /// from here and does not jump by movement made while locked.
    /// </summary>
    public void SetCouldRotate(bool could)
    {
        m_CouldRotate = could;
        if (could)
        {
            m_LastMousePos = new Vector2(InputUtils.GetTouchPosition(0).x, InputUtils.GetTouchPosition(0).y);
        }
    }

    private void UseMouseInput()
    {
        // Recording the press point on either button makes the first drag frame start from zero
        // offset.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(this.RightButton))
        {
            this.m_LastMousePos = InputUtils.GetTouchPosition(0);
        }

        if (Input.GetMouseButton(0))
        {
            this.RotateCamera();
        }
        if (Input.GetMouseButton(this.RightButton))
        {
            //  属性不一样， 这里就会 移动了
            this.MoveCamera();
        }

        if (Input.mouseScrollDelta.y != 0)
        {
            this.ZoomCamera();
        }
    }

    /// <summary>
    /// Both fingers' press points, their spacing and the current radius are captured when either
    /// finger touches down, giving the baseline for ZoomCameraTouchPad.
    /// </summary>
    private void UseTouchInput()
    {
        if (Input.touchCount == this.TwoTouchCounts)
        {
            if (InputUtils.OnPressed(this.FirstTouchIndex) || InputUtils.OnPressed(this.SecondTouchIndex))
            {
                this.m_FirstTouchPointPressPoint = InputUtils.GetTouchPosition(this.FirstTouchIndex);
                this.m_SecondTouchPointPressPoint = InputUtils.GetTouchPosition(this.SecondTouchIndex);
                this.m_StartPressDistance = (this.m_FirstTouchPointPressPoint - this.m_SecondTouchPointPressPoint).magnitude;
                this.m_LastMousePos = InputUtils.GetTouchPosition(0);
                this.m_StartPressRadius = m_CameraRadius;
                MoveCamera();
            }

            Vector2 firstTouchPointCurPos = InputUtils.GetTouchPosition(this.FirstTouchIndex) - this.m_FirstTouchPointPressPoint;
            Vector2 secondTouchCurPos = InputUtils.GetTouchPosition(this.SecondTouchIndex) - this.m_SecondTouchPointPressPoint;
            // Each finger's movement is measured from its press point; an angle above 90 degrees
            // means they move in roughly opposite directions, which is treated as a pinch.
            if (Vector2.Angle(firstTouchPointCurPos, secondTouchCurPos) > this.FingerAngle)
            {
                this.ZoomCameraTouchPad();
            }
        }
        else if (Input.touchCount == this.OneTouchCount)
        {
            // A new press only records the position; rotation starts on later held frames so the
            // first delta is measured from the touch point.
            if (InputUtils.OnPressed(0))
            {
                this.m_LastMousePos = InputUtils.GetTouchPosition(0);
            }
            else if (InputUtils.OnHeld(0))
            {
                //移动屏幕
                this.RotateCamera();
            }
        }
    }

    public void FirstPersonView()
    {
        // Guarded so repeated calls do not reset a first-person view already running.
        if (this.m_Status != Status.AutoFirstView)
        {
            this.m_CameraTransform.localPosition = Vector3.zero;
            this.m_CameraTransform.localEulerAngles = Vector3.zero;

            this.m_Status = Status.AutoFirstView;
        }
    }

    public void ThirdPersonView()
    {
        if (this.m_Status != Status.ThirdViewing)
        {
            // Resets the parent's world rotation to zero before placing the camera at the fixed
            // offset and aiming it at the parent.
            this.m_CameraParentTransform.eulerAngles = Vector3.zero;
            this.m_CameraTransform.localPosition = this.m_ThirdPersonViewPos;
            this.m_CameraTransform.LookAt(this.m_CameraParentTransform);

            this.m_Status = Status.ThirdViewing;
        }
    }

    private void FirstViewing()
    {
        if (this.m_Status == Status.AutoFirstView)
        {
            // Each frame the parent sits one unit along the player's up axis and copies the
            // player's rotation, so the camera sees what the player faces.
            this.m_CameraParentTransform.position = this.m_Player.position + this.m_Player.up;
            this.m_CameraParentTransform.eulerAngles = this.m_Player.eulerAngles;
        }
    }

    private void CameraTracing()
    {
        if (this.m_Status == Status.ThirdViewing)
        {
            // Only position follows the player; yaw stays under input control.
            this.m_CameraParentTransform.position = this.m_Player.position;
        }
    }

    private void RotateCamera()
    {
        if (this.m_Status == Status.Building || this.m_Status == Status.ThirdViewing)
        {
            if (this.m_CouldRotate)
            {
                // Example: a 20-pixel drag right with m_RotateSpeed 0.5 yaws 5 degrees, and a
                // 20-pixel drag up with m_PitchingSpeed 0.01 adds 0.1 to the pitch.
                Vector2 offset = new Vector2(InputUtils.GetTouchPosition(0).x, InputUtils.GetTouchPosition(0).y) - this.m_LastMousePos;
                this.m_CameraParentTransform.Rotate(0, offset.x * this.m_RotateSpeed * 0.5f, 0);
                this.m_PitchingValue += offset.y * this.m_PitchingSpeed * 0.5f;

                // Clamping keeps the pitch within the range ChangeCameraPitching accepts.
                if (this.m_PitchingValue < 0)
                {
                    this.m_PitchingValue = 0;
                }
                if (this.m_PitchingValue > 1.0f)
                {
                    this.m_PitchingValue = 1.0f;
                }
                this.m_LastMousePos = new Vector2(InputUtils.GetTouchPosition(0).x, InputUtils.GetTouchPosition(0).y);
            }
        }
    }
    // 按住鼠标右键拖拽视角  比重手机版，直接来区分
    private void MoveCamera()
    {
        // Offsets are scaled by 0.05 and negated, so dragging 100 pixels right moves the parent 5
        // units left in its own yawed space, with vertical drag mapped onto the local z axis.
        if (this.m_Status == Status.Building)  //只有建造状态才可以拖拽
        {
            Vector2 offset = InputUtils.GetTouchPosition(0) - this.m_LastMousePos;
            offset = offset * 0.05f;
            Vector3 dir = new Vector3(-offset.x, 0, -offset.y);
            this.m_CameraParentTransform.Translate(dir, Space.Self);
            this.m_LastMousePos = InputUtils.GetTouchPosition(0);
        }
    }

    private void ZoomCamera()
    {
        if (this.m_Status == Status.Building || this.m_Status == Status.ThirdViewing)
        {
            float zoom = Input.mouseScrollDelta.y;
            // Scrolling up by 1 shortens the radius by 1.5, pulling the camera closer; the result
            // is clamped to 10 to 80.
            this.m_CameraRadius -= zoom * 1.5f;

            if (this.m_CameraRadius > 80f)
            {
                this.m_CameraRadius = 80f;
            }
            else if (this.m_CameraRadius < 10f)
            {
                this.m_CameraRadius = 10f;
            }
        }
    }
    private void ZoomCameraTouchPad()
    {
        if (this.m_Status == Status.Building || this.m_Status == Status.ThirdViewing)
        {
            float pressDistance = (InputUtils.GetTouchPosition(this.FirstTouchIndex) - InputUtils.GetTouchPosition(this.SecondTouchIndex)).magnitude;
            // Radius scales inversely with finger spacing: starting at 200 pixels and radius 40,
            // spreading to 400 pixels gives ratio 0.5 and radius 20, while pinching in raises the
            // radius.
            float ratio = this.m_StartPressDistance / pressDistance;
            m_CameraRadius = ratio * this.m_StartPressRadius;

            // At either limit the finger points and spacing are recaptured, while
            // m_StartPressRadius keeps its value from the gesture start.
            if (m_CameraRadius < 10.0f)
            {
                m_CameraRadius = 10.0f;
                this.m_FirstTouchPointPressPoint = InputUtils.GetTouchPosition(this.FirstTouchIndex);
                this.m_SecondTouchPointPressPoint = InputUtils.GetTouchPosition(this.SecondTouchIndex);
                this.m_StartPressDistance = (this.m_FirstTouchPointPressPoint - this.m_SecondTouchPointPressPoint).magnitude;
            }
            if (m_CameraRadius > 80.0f)
            {
                m_CameraRadius = 80.0f;
                this.m_FirstTouchPointPressPoint = InputUtils.GetTouchPosition(this.FirstTouchIndex);
                this.m_SecondTouchPointPressPoint = InputUtils.GetTouchPosition(this.SecondTouchIndex);
                this.m_StartPressDistance = (this.m_FirstTouchPointPressPoint - this.m_SecondTouchPointPressPoint).magnitude;
            }
        }
    }
    //-----------------------自动移动------------------------
    //外部直接接口，直接挪动
    public void MoveToPos(Vector3 pos)
    {
        // Starts from the parent's current position; rotation, pitch and radius are left as they
        // are, and m_AutoMoveCallBack is not assigned here.
        this.m_Status = Status.AutoMove;
        m_StartMovePos = this.m_CameraParentTransform.position;
        m_MoveProcess = 0;
        this.m_MoveDestPos = pos;
    }

    private void AutoMoving()
    {
        // Advanced for every auto state, though AutoLevelUPRotate never reads it.
        this.m_MoveProcess += Time.deltaTime * this.m_AutoMoveSpeed;
        switch (this.m_Status)
        {
            case Status.AutoMove:
                {
                    this.m_CameraParentTransform.position = Vector3.Lerp(this.m_StartMovePos, m_MoveDestPos, this.m_MoveProcess);
                }
                break;
            case Status.AutoConfigMove:
                {
                    this.m_CameraParentTransform.position = Vector3.Lerp(this.m_StartMovePos, m_MoveDestPos, this.m_MoveProcess);
                    this.m_CameraParentTransform.rotation = Quaternion.Lerp(this.m_StartMoveRot, m_MoveDestRot, this.m_MoveProcess);
                    this.m_PitchingValue = Mathf.Lerp(this.m_StartPitchValue, this.m_MoveDestPitchValue, this.m_MoveProcess);
                    this.m_CameraRadius = Mathf.Lerp(this.m_StartRadius, this.m_MoveDestRadius, this.m_MoveProcess);
                }
                break;
            case Status.AutoLevelUPRotate:
                {
                    // Spins the parent at 10 degrees per second while pinning it to the target;
                    // the early return means this state never ends by progress and lasts until
                    // StopLevelUPRotate.
                    this.m_CameraParentTransform.Rotate(0, Time.deltaTime * 10f, 0);
                    this.m_CameraParentTransform.position = this.m_LevelUPTargetPos;
                }
                return;
        }

        // Reached only by the two glide states; the callback fires once and is then cleared.
        if (this.m_MoveProcess >= 1)
        {
            this.m_Status = Status.Building;
            if (this.m_AutoMoveCallBack != null)
            {
                this.m_AutoMoveCallBack();
                this.m_AutoMoveCallBack = null;
            }
        }
    }

    //外部直接接口，直接挪动
    public void MoveToConfigPos(int levelID, System.Action completeCallback)
    {
        // The helper table is used when the active manager is an ExploreTeachManager; both
        // branches capture the same start values from the current rig and read the same target
        // fields.
        if (ExploreManager.Instance is ExploreTeachManager)
        {
            var data = ConfigUtils.GetConfig<ExploreHelperConfig>().Get(levelID);

            this.m_StartMovePos = this.m_CameraParentTransform.position;
            this.m_StartMoveRot = this.m_CameraParentTransform.rotation;
            this.m_MoveDestPos = data.m_CameraParentPos;
            this.m_MoveDestRot = data.m_CameraParentRot;
            this.m_StartPitchValue = m_PitchingValue;
            this.m_MoveDestRadius = data.m_CameraRadius;
            // The configured value becomes the pitching value target, so it must lie between 0 and
            // 1 or ChangeCameraPitching will log errors during the glide.
            this.m_MoveDestPitchValue = data.m_CameraPitchAngle;
            this.m_StartRadius = m_CameraRadius;
        }
        else
        {
            var data = ConfigUtils.GetConfig<ExploreConfig>().Get(levelID);

            this.m_StartMovePos = this.m_CameraParentTransform.position;
            this.m_StartMoveRot = this.m_CameraParentTransform.rotation;
            this.m_MoveDestPos = data.m_CameraParentPos;
            this.m_MoveDestRot = data.m_CameraParentRot;
            this.m_StartPitchValue = m_PitchingValue;
            this.m_MoveDestRadius = data.m_CameraRadius;
            this.m_MoveDestPitchValue = data.m_CameraPitchAngle;
            this.m_StartRadius = m_CameraRadius;
        }
        this.m_AutoMoveCallBack = completeCallback;
        m_MoveProcess = 0;
        this.m_Status = Status.AutoConfigMove;
    }

    public void StartLevelUPRotate(Vector3 targetPos)  //升级 摄像机自动转的时候
    {
        // Guarded so a second call does not overwrite the rotation saved by the first.
        if (this.m_Status != Status.AutoLevelUPRotate)
        {
            this.m_Status = Status.AutoLevelUPRotate;
            this.m_LevelUPTargetPos = targetPos;
            this.m_LevelUPStartCameraRotation = this.m_CameraParentTransform.transform.eulerAngles;
        }
    }

    public void StopLevelUPRotate()  //升级自动 完成
    {
        // Restores only the saved rotation; the parent stays at the level-up target position.
        if (this.m_Status == Status.AutoLevelUPRotate)
        {
            this.m_Status = Status.Building;
            this.m_CameraParentTransform.transform.eulerAngles = this.m_LevelUPStartCameraRotation;
        }
    }
}
