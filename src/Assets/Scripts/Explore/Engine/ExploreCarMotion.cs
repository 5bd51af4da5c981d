/*
 * Moves the Player object along a chain of track components. While Update runs, it lerps position
 * and slerps rotation from the car's current spot toward one path node at a time. Speed comes from
 * a per-unit-mass energy balance: half the speed squared, minus G times the height gained, reduced
 * each frame by friction scaled by distance travelled and by a load estimate that CheckIfDerail
 * leaves in shared fields. When that check fires, the car switches to ballistic flight. An outside
 * collision check then calls BackToRailCheck, which either puts the car back on a nearby node or
 * bounces it. Init must run before StartRunning so that the Player object exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour, so Unity calls Update once per frame; the Status field alone decides what that
/// frame does.
/// </summary>
public class ExploreCarMotion : MonoBehaviour
{
    /// <summary>
    /// The object that is actually moved and rotated. Init finds it by the name "Player", or
    /// instantiates the prefab and gives it that name, so every other method assumes it is set.
    /// </summary>
    private GameObject m_Player;
    public GameObject Player
    {
        get { return m_Player; }
    }

    /// <summary>
    /// Scalar speed along the track. CalcFriction rewrites it each running frame from EK,
    /// Rerailling takes it from the flight velocity, and StartRunningAtLevel and ResetSpeed load it
    /// from ExploreSettings.
    /// </summary>
    private float m_Speed = 5;
    public float Speed
    {
        get { return m_Speed; }
    }
    public float m_DefaultSpeed = 5;
    /// <summary>
    /// Fixed speed used on the two power-up hill component types. There CarPhysics assigns it
    /// directly and skips the energy and friction calculation.
    /// </summary>
    private const float m_PowerSpeed = 5;
    private const float m_CarMass = 100f;
    /// <summary>
    /// Gravity for the energy equations, which treat the car as unit mass: EK = 0.5 * v * v - G *
    /// heightGain.
    /// </summary>
    private const float G = 9.8f;
    /// <summary>
    /// Multiplied by distance travelled and forceAll in CalcFriction while the car moves forward.
    /// </summary>
    private const float f = 0.015f;//阻力摩擦力常数
    /// <summary>
    /// Used instead of f while moving backward. At ten times f, a car rolling back loses energy ten
    /// times as fast over the same distance and load.
    /// </summary>
    private const float fBack = 0.15f;

    /// <summary>
    /// Derail limits compared against force terms in CheckIfDerail. SideMaxForce applies to Left
    /// and Right components; UpMaxForce applies to Down components, to inverted cars and to flat
    /// track.
    /// </summary>
    public float SideMaxForce = 30;
    public float UpMaxForce = 20;

    //derail & rerail
    private const float BackToRailDistance = 30;
    /// <summary>
    /// BackToRailCheck needs the closest node to be within BackToRailDistance, and the dot of its
    /// up vector with the car's up to exceed this value (about 45.6 degrees), before it rerails
    /// instead of bouncing.
    /// </summary>
    private const float BackToRailAngle = 0.7f;
    private const float BackToRailTimeLength = 0.1f;

    /// <summary>
    /// Car position at the end of the previous physics step. Height and distance differences
    /// against it drive the energy and friction per frame, and it is reset wherever the car is
    /// placed or snapped.
    /// </summary>
    private Vector3 m_CarPosition;

    private List<ExploreComponent.PathNode> m_CurrentPathNodeList = new List<ExploreComponent.PathNode>();
    /// <summary>
    /// Index of the node being approached, not the one just left; a segment runs from m_LastPos to
    /// the node at this index.
    /// </summary>
    private int m_CurrentPathNodeIndex;
    private int m_CurrentComponentIndex;
    private List<ExploreComponent> m_CurrentComponentList = new List<ExploreComponent>();
    /// <summary>
    /// Length of the current segment; m_CurrentProcess is how far along it the car has moved, and
    /// Going uses their ratio as the lerp factor.
    /// </summary>
    private float m_CurrentDistance;
    private float m_CurrentProcess;
    private Vector3 m_LastPos;
    private Vector3 m_NextPos;
    private Quaternion m_LastQuaternion;
    private Quaternion m_NextQuaternion;

    //derail
    private Vector3 m_FlyingVelocity;
    /// <summary>
    /// Position in the previous flight frame, so Flying can turn the car to face along its actual
    /// displacement.
    /// </summary>
    private Vector3 m_FlyingLastPos;

    //runStatus
    private ExploreComponent.ComponentType m_CurrentComponentType;
    private Status m_Status;
    /// <summary>
    /// Status before Pause, restored by Recover.
    /// </summary>
    private Status m_LastStatus;

    private bool m_MovingForward; //direction of driving
    private bool m_CarHeadDirectionConsistentWithVelocity; //if "if the head of the car is consistent with the direction of car" == "if the velocity is consistetn with the direction of car"
    /// <summary>
    /// Speed and height captured when a component is entered, and handed to m_ComponentCompleted
    /// when the car leaves it moving forward.
    /// </summary>
    private float m_EnterSpeed;
    private float m_EnterHeight;

    /// <summary>
    /// Raised only from the forward branch of GetNextPos, after the last node of a component is
    /// passed. It is invoked without a null check, so it must be assigned before a run reaches a
    /// component end.
    /// </summary>
    public delegate void ComponentCompleteCallBack(ExploreComponent.ComponentType type, float enterSpeed, float enterHeight);
    public ComponentCompleteCallBack m_ComponentCompleted;
    /// <summary>
    /// Raised by Going when GetNextPos runs past either end of the whole component list, in either
    /// direction. It must also be assigned before that happens.
    /// </summary>
    public delegate void AllCompleteCallBack();
    public AllCompleteCallBack m_AllCompleted;

    /// <summary>
    /// Picks which formula GetDerailHeightDelta uses to compute m_DerailDeltaHeight.
    /// </summary>
    private enum DerailType
    {
        None,
        G_Consistent_With_Circle_And_Enough,
        G_Consistent_With_Circle_But_Not_Enough,
        G_DifferentWith_Circle
    }

    private enum Status
    {
        Idle,
        Running,
        Derailed,
        Rerailling,
        Pausing
    }

    /// <summary>
    /// A component's run starts at node 0 and targets node 1, so a list needs at least
    /// LeastNodeNumber nodes to form one segment. The same value also serves as the offset for
    /// entering a component backward at node Count - 2.
    /// </summary>
    private const int FirstTarget = 1;
    private const int LeastNodeNumber = 2;
    private const int InvalidComponentIndex = -1;

    /// <summary>
    /// internal member for reduce new calcaltion
    /// </summary>
    private Vector3 horizontalCheck;
    /// <summary>
    /// Scratch values shared between methods rather than locals. CarPhysics fills EK and dis;
    /// CalcFriction then uses the forceAll left by the previous frame's CheckIfDerail;
    /// GetDerailHeightDelta reads the cosWithG just set by CheckIfDerail; and
    /// CheckDerailWhileComponent reads m_DerailDeltaHeight.
    /// </summary>
    private float upDirCheck;
    private float forwardCheck;
    private float EK;
    private float dis;
    private float fCircle;
    private float cosWithG;
    private float forceAll;
    private float newSpeed;
    private float m_DerailDeltaHeight;

    /// <summary>
    /// Must run before any run starts. Every other method dereferences m_Player, and only this
    /// method assigns it.
    /// </summary>
    public void Init()
    {
        m_Status = Status.Idle;
        m_Player = GameObject.Find("Player");
        if (m_Player == null)
        {
            m_Player = Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/Player", false));
            m_Player.name = "Player";
        }
    }

    /// <summary>
    /// Clears the node list to null along with the indices. Update does nothing while Idle, so the
    /// list is not touched until StartGoThroughComponent or StartRunningAtLevel sets it again.
    /// </summary>
    public void Idle()
    {
        m_Status = Status.Idle;
        m_CurrentPathNodeList = null;
        m_CurrentComponentIndex = 0;
        m_CurrentPathNodeIndex = 0;
        AudioManager.Instance.PlayMusic("Explore");
    }

    /// <summary>
    /// The order matters: CarPhysics settles this frame's speed and sets m_CarPosition before
    /// GoingThroughComponent advances the car with that speed and runs the derail check against the
    /// new height.
    /// </summary>
    void Update()
    {
        if (m_Status != Status.Pausing)
        {
            if (m_Status == Status.Running)
            {
                CarPhysics();
                GoingThroughComponent();
            }

            if (m_Status == Status.Derailed)
            {
                Flying(Time.deltaTime);
            }
        }
    }


    public void Pause()
    {
        // The guard keeps a second Pause from saving Pausing as the last status. If it did,
        // Recover would restore Pausing and the car would stay frozen.
        if (m_Status != Status.Pausing)
        {
            m_LastStatus = m_Status;
            m_Status = Status.Pausing;
        }
    }

    public void Recover()
    {
        if (m_Status == Status.Pausing)
        {
            m_Status = m_LastStatus;
        }
    }

    //开车
    public void StartRunning(List<ExploreComponent> list)
    {
        StartRunningAtLevel(list,0);
    }

    /// <summary>
    /// componentID must be a valid index into list. StartGoThroughComponent teleports the car
    /// first, and only then is m_CarPosition read. This way the first energy step measures height
    /// from the start position rather than from wherever the car was before.
    /// </summary>
    public void StartRunningAtLevel(List<ExploreComponent> list,int componentID)
    {
        m_Speed = ExploreSettings.Instance.m_DefaultSpeed;
        m_CurrentComponentList = list;
        m_CurrentComponentIndex = componentID;
        StartGoThroughComponent(m_CurrentComponentList[m_CurrentComponentIndex]);
        m_CarPosition = m_Player.transform.position;
        m_MovingForward = true;
        m_CarHeadDirectionConsistentWithVelocity = true;

        AudioManager.Instance.PlayMusic("Track");
    }
    //停止开车
    public void StopRunning()
    {
        // Idle nulls the node list, then the car is sent to the world origin with no rotation.
        Idle();
        m_Player.transform.position = Vector3.zero;
        m_Player.transform.eulerAngles = Vector3.zero;
    }

    //上车动画的回调 动画完事干啥
    public void OnTerrain()
    {
        // Leaves the car idle and switches the camera to the third-person view.
        Idle();
        ExploreManager.Instance.CameraControl.ThirdPersonView();
    }

    public void ResetSpeed()
    {
        m_Speed = ExploreSettings.Instance.m_DefaultSpeed;
    }

    //开始跑一圈
    public void StartGoThroughComponent(ExploreComponent component)
    {
        // Always places the car at ExploreManager's DefaultPos and aims it from node 0 toward node
        // 1. Later components are entered by GetNextPos without teleporting. The segment length is
        // measured between nodes 0 and 1 even though the lerp starts at DefaultPos.
        m_CurrentPathNodeList = component.PathNodeList;
        m_CurrentComponentType = component.Type;
        // A list with fewer than two nodes has no segment, so the run is logged and dropped to
        // Idle instead of indexing past the end.
        if (m_CurrentPathNodeList.Count >= LeastNodeNumber)
        {
            m_Player.transform.position = (ExploreManager.Instance.DefaultPos.position);
            m_EnterSpeed = m_Speed;
            m_EnterHeight = m_Player.transform.position.y;

            m_Player.transform.eulerAngles = ExploreManager.Instance.DefaultPos.eulerAngles;
            m_CurrentPathNodeIndex = FirstTarget;
            m_LastPos = m_Player.transform.position;
            m_NextPos = m_CurrentPathNodeList[FirstTarget].Position;
            m_LastQuaternion = m_Player.transform.rotation;
            m_NextQuaternion = ExploreUtils.CheckLookRotation(m_CurrentPathNodeList[FirstTarget].Position - m_CurrentPathNodeList[FirstTarget - 1].Position, m_CurrentPathNodeList[FirstTarget - 1].UpDirection, m_NextQuaternion);
            m_CurrentDistance = (m_CurrentPathNodeList[FirstTarget].Position - m_CurrentPathNodeList[FirstTarget - 1].Position).magnitude;
            m_CurrentProcess = 0;
            m_Status = Status.Running;
        }
        else
        {
            Debug.Log("The path Node list length is not valid");
            Idle();
        }
    }

    private void ChangeCarToDerailStatus()
    {
        // Flight starts along the car's nose, or along its tail when the head faces against
        // travel, with magnitude m_Speed. CheckDerailWhileComponent rescales this magnitude right
        // after the call.
        m_Status = Status.Derailed;
        //derail，计算进入飞行状态的速度
        //注意设定derail的速度的方向
        if (m_CarHeadDirectionConsistentWithVelocity)
        {
            m_FlyingVelocity = m_Player.transform.forward * m_Speed;
        }
        else
        {
            m_FlyingVelocity = -m_Player.transform.forward * m_Speed;
        }
        m_FlyingLastPos = m_Player.transform.position;
    }

    /// <summary>
    /// Explicit Euler step. Vertical velocity drops by G * dt (0.196 for dt = 0.02), and the car
    /// then moves by velocity * dt in world space. It is then rotated to face its displacement
    /// since the last call, or the opposite way when the head faces against travel, keeping its
    /// current up as the hint.
    /// </summary>
    private void Flying(float deltaTime)
    {
        //derail时的运动
        m_FlyingVelocity = new Vector3(m_FlyingVelocity.x, m_FlyingVelocity.y - G * deltaTime, m_FlyingVelocity.z);


        m_Player.transform.Translate(m_FlyingVelocity * deltaTime, Space.World);

        if (m_CarHeadDirectionConsistentWithVelocity)
        {
            m_Player.transform.rotation = ExploreUtils.CheckLookRotation(m_Player.transform.position - m_FlyingLastPos, m_Player.transform.up, m_Player.transform.rotation);
        }
        else
        {
            m_Player.transform.rotation = ExploreUtils.CheckLookRotation(m_FlyingLastPos - m_Player.transform.position, m_Player.transform.up, m_Player.transform.rotation);
        }
        m_FlyingLastPos = m_Player.transform.position;
    }

    /// <summary>
    /// Multiplier on how far the car advances per frame in GoingThroughComponent. It is not part of
    /// the energy balance, so it changes travel rate without changing m_Speed.
    /// </summary>
    private float m_PowerUpSpeed = 1;
    public float PowerUpSpeed
    {
        get { return m_PowerUpSpeed; }
    }

    public void SetPowerUpSpeed(float speed)
    {
        m_PowerUpSpeed = speed;
    }

    private void GoingThroughComponent()
    {
        // Distance added this frame. With dt = 0.02, speed 5 and both multipliers at 1, the car
        // gains 0.1 units along the segment.
        m_CurrentProcess += (Time.deltaTime * m_Speed * m_PowerUpSpeed * ExploreSettings.Instance.m_DebugSpeed);
        Going();
    }

    private void Going()
    {
        // Needed because Going calls itself after GetNextPos, which may have put the car into Idle
        // or Derailed.
        if (m_Status != Status.Running)
        {
            return;
        }
        float ratio = 0;
        // A zero-length segment counts as already finished, which avoids dividing by zero and
        // moves straight on to the next node.
        if (m_CurrentDistance == 0)
        {
            ratio = 1;
        }
        else
        {
            ratio = m_CurrentProcess / m_CurrentDistance;
        }
        // ratio can exceed 1 when the frame overshoots. Lerp and Slerp clamp it, so the car lands
        // exactly on the target node and its rotation.
        m_Player.transform.position = Vector3.Lerp(m_LastPos, m_NextPos, ratio);
        m_Player.transform.rotation = Quaternion.Slerp(m_LastQuaternion, m_NextQuaternion, ratio);
        if (ratio >= 1)
        {
            // Carries the overshoot into the next segment. For example, with a distance of 2 and
            // progress of 2.3, the next segment starts at 0.3.
            if (m_CurrentProcess >= m_CurrentDistance)
            {
                m_CurrentProcess = m_CurrentProcess - m_CurrentDistance;
            }

            bool completeComponent;
            bool completeAll = false;
            bool derail = false;
            //find next position
            GetNextPos(out completeComponent, out completeAll, out derail);
            if (!derail)
            {
                if (completeAll)
                {
                    m_AllCompleted();
                    Idle();
                }
                else
                {
                    // Recursing spends the carried-over progress across as many short segments as
                    // it covers in one frame, stopping once a segment is not finished or the
                    // status changes.
                    Going();
                }
            }
        }
        else
        {
            // The derail test runs only while the car is between nodes; component boundaries are
            // tested inside GetNextPos.
            CheckDerailWhileComponent();
        }
    }

    /// <summary>
    /// Estimates speed at the car's new position from energy alone, without friction, using the
    /// height change since m_CarPosition. If CheckIfDerail fires, it moves the car back to an
    /// estimated derail point and starts the flight from there.
    /// </summary>
    private void CheckDerailWhileComponent()
    {
        if (m_Status == Status.Running)
        {
            //计算速度
            EK = 0.5f * m_Speed * m_Speed - G * (m_Player.transform.position.y - m_CarPosition.y);
            // Climbing higher than the energy allows would give a negative value, and Mathf.Sqrt
            // of that returns NaN, so it is floored at zero.
            if (EK < 0)
            {
                EK = 0;
            }
            newSpeed = Mathf.Sqrt(EK * 2);

            //计算是否Derail
            if (CheckIfDerail(newSpeed))
            {
                Debug.Log("the speed while derailed:" + m_Speed);
                // Fraction of this frame's height change that m_DerailDeltaHeight represents,
                // clamped to 0..1. For example, a height change of 0.4 and a delta of 0.1 give
                // 0.25, so progress is pulled back by 0.75 of this frame's step, and the flight
                // below runs for 0.25 of the frame time.
                float rateOfProcess = Mathf.Clamp01(Mathf.Abs(m_DerailDeltaHeight / (m_Player.transform.position.y - m_CarPosition.y)));
                float process = m_CurrentProcess - Time.deltaTime * m_Speed * (1 - rateOfProcess);
                Vector3 pos = Vector3.Lerp(m_LastPos, m_NextPos, process / m_CurrentDistance);
                Quaternion quaternion = Quaternion.Slerp(m_LastQuaternion, m_NextQuaternion, process / m_CurrentDistance);
                float deltaTime = Time.deltaTime * rateOfProcess;

                // Speed at that point, taken from energy with m_DerailDeltaHeight as the height
                // gain and floored at zero before the square root.
                EK = 0.5f * m_Speed * m_Speed - G * m_DerailDeltaHeight;
                newSpeed = Mathf.Sqrt(Mathf.Max(EK, 0) * 2);

                // The car must already hold the pulled-back pose before ChangeCarToDerailStatus,
                // because the flight direction is read from its forward axis.
                m_Player.transform.position = pos;
                m_Player.transform.rotation = quaternion;

                ChangeCarToDerailStatus();
                // Keeps the direction from ChangeCarToDerailStatus but replaces its magnitude with
                // the speed at the derail point. The last flight position is set to the derail
                // point so the first Flying step turns the car along its true motion.
                m_FlyingVelocity = m_FlyingVelocity.normalized * newSpeed;
                m_FlyingLastPos = pos;
                Flying(deltaTime);
            }
        }
    }

    private float GetDerailPoint()
    {
        float rateOfProcess = 0;



        return rateOfProcess;
    }
    /// <summary>
    /// Steps the node index one way according to m_MovingForward and rolls into the neighbouring
    /// component at an end. It reports through its out flags whether the component or the whole run
    /// finished, or whether the car derailed at the boundary. Only the forward path fires
    /// m_ComponentCompleted, records entry values and tests for derail at the boundary.
    /// </summary>
    private void GetNextPos(out bool completeComponent, out bool completeAll, out bool derail)
    {
        completeComponent = false;
        completeAll = false;
        derail = false;
        bool ifNext = false;
        //判断当前状态-> componentPart变化 -> componentOver && gameOver
        if (m_MovingForward)
        {
            m_CurrentPathNodeIndex++;
            if (m_CurrentPathNodeIndex < m_CurrentPathNodeList.Count)
            {
                ifNext = true;
            }
            else
            {
                completeComponent = true;
                m_ComponentCompleted(m_CurrentComponentType, m_EnterSpeed, m_EnterHeight);
                // Moving forward into the next component starts at node 1, since the car already
                // stands on the end node of the previous one.
                m_CurrentComponentIndex++;
                if (m_CurrentComponentIndex < m_CurrentComponentList.Count)
                {
                    m_CurrentPathNodeList = m_CurrentComponentList[m_CurrentComponentIndex].PathNodeList;
                    m_CurrentComponentType = m_CurrentComponentList[m_CurrentComponentIndex].Type;
                    m_CurrentPathNodeIndex = FirstTarget;
                    m_EnterSpeed = m_Speed;
                    m_EnterHeight = m_Player.transform.position.y;

                    // Tested with the current speed, but against the new component's radius and
                    // centripetal side, because the component index has already advanced.
                    if (CheckIfDerail(m_Speed))
                    {
                        ChangeCarToDerailStatus();
                        derail = true;
                        return;

                    }
                    else if (m_CurrentPathNodeList.Count < LeastNodeNumber)
                    {
                        Debug.Log("The path Node list length is not valid");
                        Idle();
                    }
                    else
                    {
                        ifNext = true;
                    }
                }
                else
                {
                    completeAll = true;
                    // Steps the index back to a valid entry. For example, with three components it
                    // goes from 3 back to 2, so later reads such as CheckIfDerail's list lookup
                    // stay in range.
                    m_CurrentComponentIndex--; //为了防止溢出
                }

            }
        }
        else
        {
            m_CurrentPathNodeIndex--;
            if (m_CurrentPathNodeIndex >= 0)
            {
                ifNext = true;
            }
            else
            {
                completeComponent = true;
                m_CurrentComponentIndex--;
                if (m_CurrentComponentIndex >= 0)
                {
                    m_CurrentPathNodeList = m_CurrentComponentList[m_CurrentComponentIndex].PathNodeList;
                    m_CurrentComponentType = m_CurrentComponentList[m_CurrentComponentIndex].Type;
                    // Moving backward, the car enters the previous component at its second-to-last
                    // node, because it stands on that component's end node. A one-node list gives
                    // -1 here, but the check below sends that case to Idle before the index is
                    // used.
                    m_CurrentPathNodeIndex = m_CurrentPathNodeList.Count - LeastNodeNumber; //从倒数第二个位置开始
                    if (m_CurrentPathNodeList.Count < LeastNodeNumber)
                    {
                        Debug.Log("The path Node list length is not valid");
                        Idle();
                    }
                    else
                    {
                        ifNext = true;
                    }
                }
                else
                {
                    completeAll = true;
                    m_CurrentComponentIndex++; //为了防止溢出
                }

            }
        }

        if (ifNext)
        {
            // The new segment starts from the car's current transform rather than from the
            // previous node, so any offset left by a rerail or a reversal is absorbed into this
            // segment.
            m_LastPos = m_Player.transform.position;
            m_NextPos = m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position;
            m_LastQuaternion = m_Player.transform.rotation;
            // The target rotation depends only on the head flag. It looks toward the target node
            // when the head matches travel, away from it otherwise, and uses the target node's up
            // vector. The travel direction is already reflected in which node is targeted.
            if (m_MovingForward)
            {
                if (m_CarHeadDirectionConsistentWithVelocity)
                {
                    m_NextQuaternion = ExploreUtils.CheckLookRotation((m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position - m_Player.transform.position), m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
                }
                else
                {
                    m_NextQuaternion = ExploreUtils.CheckLookRotation(m_Player.transform.position - m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position, m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
                }
            }
            else
            {
                if (m_CarHeadDirectionConsistentWithVelocity)
                {
                    m_NextQuaternion = ExploreUtils.CheckLookRotation((m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position - m_Player.transform.position), m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
                }
                else
                {
                    m_NextQuaternion = ExploreUtils.CheckLookRotation(m_Player.transform.position - m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position, m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
                }
            }

            // Measured from the car's actual position so that progress and ratio match the lerp
            // start.
            m_CurrentDistance = (m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position - m_Player.transform.position).magnitude;
        }
    }


    //入轨回调，在入轨检测中调用，判断是否需要入轨修正，可以回调给游戏逻辑的碰撞事件
    public void BackToRailCheck(ExploreComponent com)
    {
        // Only acts while flying. It finds the nearest node of the component that was hit, works
        // out the track directions on both sides of that node, and then either rerails onto a node
        // or bounces the car off the track.
        if (m_Status == Status.Derailed)
        {
            //判断与当前component的碰撞距离
            int targetPointIndex = FindClosestPointToCollisionPoint(com);

            Vector3 vecForward;
            Vector3 vecBackward;
            ExploreComponent.PathNode forwardNode;
            ExploreComponent.PathNode backwardNode;
            bool toNextCom = false;
            bool toBackCom = false;
            // At a component's first node, the backward direction points to the previous
            // component's second-to-last node. For the first component, it comes from the
            // StartPoint child transform instead. Assigning fields one at a time to an unassigned
            // local works because PathNode is a struct.
            if (targetPointIndex == 0)   //靠后点
            {
                if(m_CurrentComponentIndex > 0)
                {
                    vecForward = com.PathNodeList[targetPointIndex + 1].Position - com.PathNodeList[targetPointIndex].Position;
                    forwardNode = com.PathNodeList[targetPointIndex + 1];

                    ExploreComponent lastCom = m_CurrentComponentList[m_CurrentComponentIndex - 1];
                    vecBackward = lastCom.PathNodeList[lastCom.PathNodeList.Count - 2].Position - com.PathNodeList[targetPointIndex].Position;
                    backwardNode = lastCom.PathNodeList[lastCom.PathNodeList.Count - 2];
                    toBackCom = true;
                }
                else
                {
                    vecForward = com.PathNodeList[targetPointIndex + 1].Position - com.PathNodeList[targetPointIndex].Position;
                    forwardNode = com.PathNodeList[targetPointIndex + 1];

                    vecBackward = com.transform.Find("StartPoint").forward;
                    backwardNode.Position = com.transform.Find("StartPoint").position;
                    backwardNode.UpDirection = com.transform.Find("StartPoint").up;
                }
            }
            else if (targetPointIndex == com.PathNodeList.Count - 1) //靠前点
            {
                if (m_CurrentComponentIndex < m_CurrentComponentList.Count - 1)
                {
                    vecForward = m_CurrentComponentList[m_CurrentComponentIndex + 1].PathNodeList[1].Position - com.PathNodeList[targetPointIndex].Position;
                    forwardNode = m_CurrentComponentList[m_CurrentComponentIndex + 1].PathNodeList[1];

                    vecBackward = com.PathNodeList[targetPointIndex - 1].Position - com.PathNodeList[targetPointIndex].Position;
                    backwardNode = com.PathNodeList[targetPointIndex - 1];

                    toNextCom = true;
                }
                else
                {
                    vecForward = com.transform.Find("EndPoint").forward;
                    forwardNode.Position = com.transform.Find("EndPoint").position;
                    forwardNode.UpDirection = com.transform.Find("EndPoint").up;

                    vecBackward = com.PathNodeList[targetPointIndex - 1].Position - com.PathNodeList[targetPointIndex].Position;
                    backwardNode = com.PathNodeList[targetPointIndex - 1];
                }
            }
            else
            {
                vecForward = com.PathNodeList[targetPointIndex + 1].Position - com.PathNodeList[targetPointIndex].Position;
                forwardNode = com.PathNodeList[targetPointIndex + 1];

                vecBackward = com.PathNodeList[targetPointIndex - 1].Position - com.PathNodeList[targetPointIndex].Position;
                backwardNode = com.PathNodeList[targetPointIndex - 1];
            }

            //碰撞距离足够近且角度足够对
            float distance = (com.PathNodeList[targetPointIndex].Position - m_Player.transform.position).magnitude;
            float angle = Vector3.Dot(com.PathNodeList[targetPointIndex].UpDirection, m_Player.transform.up);
            if (distance < BackToRailDistance && angle > BackToRailAngle)
            {
                // Three tests decide the case. The first is whether the flight velocity runs along
                // vecForward or along vecBackward, which sets the travel direction. The second is
                // whether the nose points along vecForward, which sets head consistency. The third
                // is which side of the nearest node the car is on, which picks the target. If the
                // velocity runs along neither direction, nothing is done and the car keeps flying.
                if (Vector3.Dot(m_FlyingVelocity, vecForward) > 0)
                {
                    if (Vector3.Dot(m_Player.transform.forward, vecForward) > 0)
                    {
                        // The car is already past the nearest node in the direction of travel, so
                        // the target is the next node ahead.
                        if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecForward) > 0)
                        {
                            if (toNextCom)
                            {
                                // Rerailling reloads the node list from m_CurrentComponentIndex,
                                // so the index moves to the next component first, and the target
                                // is that component's node 1, matching forwardNode.
                                m_CurrentComponentIndex++;
                                Rerailling(forwardNode.Position, ExploreUtils.CheckLookRotation(vecForward.normalized, forwardNode.UpDirection, m_NextQuaternion), true, true, FirstTarget);
                            }
                            else
                            {
                                Rerailling(forwardNode.Position, ExploreUtils.CheckLookRotation(vecForward.normalized, forwardNode.UpDirection, m_NextQuaternion), true, true, targetPointIndex + 1);
                            }
                        }
                        else if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecBackward) > 0)
                        {
                            Rerailling(com.PathNodeList[targetPointIndex].Position, ExploreUtils.CheckLookRotation(vecForward.normalized, com.PathNodeList[targetPointIndex].UpDirection, m_NextQuaternion), true, true, targetPointIndex);
                        }
                    }
                    else if (Vector3.Dot(-m_Player.transform.forward, vecForward) > 0)
                    {
                        if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecForward) > 0)
                        {
                            if (toNextCom)
                            {
                                m_CurrentComponentIndex++;
                                Rerailling(forwardNode.Position, ExploreUtils.CheckLookRotation(vecBackward.normalized, forwardNode.UpDirection, m_NextQuaternion), true, false, FirstTarget);
                            }
                            else
                            {
                                Rerailling(forwardNode.Position, ExploreUtils.CheckLookRotation(vecBackward.normalized, forwardNode.UpDirection, m_NextQuaternion), true, false, targetPointIndex + 1);
                            }
                        }
                        else if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecBackward) > 0)
                        {
                            Rerailling(com.PathNodeList[targetPointIndex].Position, ExploreUtils.CheckLookRotation(vecBackward.normalized, com.PathNodeList[targetPointIndex].UpDirection, m_NextQuaternion), true, false, targetPointIndex);
                        }
                    }
                }
                else if (Vector3.Dot(m_FlyingVelocity, vecBackward) > 0)
                {
                    if (Vector3.Dot(m_Player.transform.forward, vecForward) > 0)
                    {
                        if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecForward) > 0)
                        {
                            Rerailling(com.PathNodeList[targetPointIndex].Position, ExploreUtils.CheckLookRotation(vecForward.normalized, com.PathNodeList[targetPointIndex].UpDirection, m_NextQuaternion), false, false, targetPointIndex);
                        }
                        else if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecBackward) > 0)
                        {
                            if (toBackCom)
                            {
                                // Steps back into the previous component first, so that Count - 2
                                // indexes the same node as backwardNode.
                                m_CurrentComponentIndex--;
                                Rerailling(backwardNode.Position, ExploreUtils.CheckLookRotation(vecForward.normalized, backwardNode.UpDirection, m_NextQuaternion), false, false, m_CurrentComponentList[m_CurrentComponentIndex].PathNodeList.Count - 2);
                            }
                            else
                            {
                                Rerailling(backwardNode.Position, ExploreUtils.CheckLookRotation(vecForward.normalized, backwardNode.UpDirection, m_NextQuaternion), false, false, targetPointIndex - 1);
                            }
                        }
                    }
                    else if (Vector3.Dot(-m_Player.transform.forward, vecForward) > 0)
                    {
                        // Moving backward with the nose pointing backward counts as head
                        // consistent with velocity.
                        if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecForward) > 0)
                        {
                            Rerailling(com.PathNodeList[targetPointIndex].Position, ExploreUtils.CheckLookRotation(vecBackward.normalized, com.PathNodeList[targetPointIndex].UpDirection, m_NextQuaternion), false, true, targetPointIndex);
                        }
                        else if (Vector3.Dot(m_Player.transform.position - com.PathNodeList[targetPointIndex].Position, vecBackward) > 0)
                        {
                            if (toBackCom)
                            {
                                m_CurrentComponentIndex--;
                                Rerailling(backwardNode.Position, ExploreUtils.CheckLookRotation(vecBackward.normalized, backwardNode.UpDirection, m_NextQuaternion), false, true, m_CurrentComponentList[m_CurrentComponentIndex].PathNodeList.Count - 2);
                            }
                            else
                            {
                                Rerailling(backwardNode.Position, ExploreUtils.CheckLookRotation(vecBackward.normalized, backwardNode.UpDirection, m_NextQuaternion), false, true, targetPointIndex - 1);
                            }
                        }
                    }
                }
            }
            else
            {
                // Too far away or too tilted relative to the track, so the car bounces instead of
                // rerailing.
                CarBounce(com.PathNodeList[targetPointIndex]);
            }
        }
    }

    //车体撞上轨道的反弹逻辑
    private void CarBounce(ExploreComponent.PathNode node)
    {

        //计算碰撞后的车尾朝向速度方向作为飞行方向
        Vector3 newFlyingVelocity;
        // The new flight direction is the node's up vector rotated toward the incoming velocity,
        // or toward its mirror image, by about 90 degrees. The rotation is adjusted by a fifth of
        // the angle the velocity makes with the track plane, and the speed is halved.
        Vector3 newUpDirection;
        float velocityAngle = 0;

        Vector3 carUp = m_Player.transform.up;
        // Velocity already points away from the surface side of the node. It is mirrored across
        // the plane whose normal is the node's up vector, and the result is used as the rotation
        // target, so the car keeps leaving that side.
        if (Vector3.Dot(node.UpDirection, m_FlyingVelocity) > 0)
        {
            velocityAngle = 90 - Vector3.Angle(node.UpDirection, m_FlyingVelocity);
            newUpDirection = Vector3.Reflect(m_FlyingVelocity, node.UpDirection) * 0.5f;
            newFlyingVelocity = Vector3.RotateTowards(node.UpDirection, newUpDirection, Mathf.Deg2Rad * (90 + velocityAngle / 5), 0f).normalized * m_FlyingVelocity.magnitude * 0.5f;
        }
        else
        {
            // Velocity points into the surface. For example, hitting at 30 degrees below the plane
            // gives an angle of 120 from up and a velocityAngle of 30. The up vector is turned 84
            // degrees toward the velocity, so the car leaves 6 degrees above the plane at half
            // speed.
            velocityAngle = Vector3.Angle(node.UpDirection, m_FlyingVelocity) - 90;
            newFlyingVelocity = Vector3.RotateTowards(node.UpDirection, m_FlyingVelocity, Mathf.Deg2Rad * (90 - velocityAngle / 5), 0f).normalized * m_FlyingVelocity.magnitude * 0.5f;
        }

        m_FlyingVelocity = newFlyingVelocity;
        // m_FlyingVelocity already holds the new value here. The up hint is that velocity turned
        // 90 degrees toward the car's previous up vector, or onto it if closer, which keeps the
        // roll roughly continuous.
        m_Player.transform.rotation = ExploreUtils.CheckLookRotation(newFlyingVelocity, Vector3.RotateTowards(m_FlyingVelocity, carUp, Mathf.PI / 2, 0), m_Player.transform.rotation);
    }

    //车回到赛道修正
    private void Rerailling(Vector3 nextPos, Quaternion nextQuaternion, bool ifMovingForward, bool carHeadConsistentWithVelocity, int pathNodeIndex)
    {
        // The caller must set m_CurrentComponentIndex first, because the node list and type are
        // reloaded from it. Speed continues from the flight speed, and the new segment runs from
        // the car's current pose to nextPos.
        m_Status = Status.Running;
        //init derail velocity
        m_Speed = m_FlyingVelocity.magnitude;

        m_LastPos = m_Player.transform.position;
        m_NextPos = nextPos;
        m_LastQuaternion = m_Player.transform.rotation;
        m_NextQuaternion = nextQuaternion;
        m_MovingForward = ifMovingForward;
        m_CarHeadDirectionConsistentWithVelocity = carHeadConsistentWithVelocity;

        m_CurrentDistance = (m_NextPos - m_LastPos).magnitude;
        m_CurrentProcess = 0;
        m_CurrentPathNodeIndex = pathNodeIndex;
        m_CurrentPathNodeList = m_CurrentComponentList[m_CurrentComponentIndex].PathNodeList;
        m_CurrentComponentType = m_CurrentComponentList[m_CurrentComponentIndex].Type;

        // Resetting the energy reference to the car's current position means the first running
        // frame measures height change from the point of rerailing rather than from where the car
        // left the track.
        m_CarPosition = m_Player.transform.position;
    }

    //寻找最短距离找到targetPoint
    private int FindClosestPointToCollisionPoint(ExploreComponent com)
    {
        // Also sets m_CurrentComponentIndex and the node list to com's entry, or the index to -1
        // if com is not in the list. It returns the index of the nearest node by a linear scan.
        // Ties keep the lower index because the comparison is strict, and a list with fewer than
        // two nodes returns 0.
        int pointIndex = 0;
        float distance = 0;
        float newDistance = 0;

        m_CurrentComponentIndex = InvalidComponentIndex;
        for (int i = 0; i < m_CurrentComponentList.Count; i++)
        {
            if (com == m_CurrentComponentList[i])
            {
                m_CurrentComponentIndex = i;
                m_CurrentPathNodeList = m_CurrentComponentList[m_CurrentComponentIndex].PathNodeList;
                break;
            }
        }
        if (m_CurrentComponentIndex == InvalidComponentIndex)
        {
            Debug.Log("component invalid!!");
        }

        if (com.PathNodeList.Count < LeastNodeNumber)
        {
            Debug.Log(com.gameObject.name + ": component path node list invalid");
        }
        else
        {
            distance = (com.PathNodeList[0].Position - m_Player.transform.position).magnitude;
            for (int i = 0; i < com.PathNodeList.Count; i++)
            {
                newDistance = (com.PathNodeList[i].Position - m_Player.transform.position).magnitude;
                if (newDistance < distance)
                {
                    distance = newDistance;
                    pointIndex = i;
                }
            }
        }

        return pointIndex;
    }



    /// <summary>
    /// Derail相关
    /// </summary>
    private void CarPhysics()
    {
        //特殊情况的速度不衰减
        if (m_CurrentComponentType == ExploreComponent.ComponentType.Big_Power_Up_Hill ||
            m_CurrentComponentType == ExploreComponent.ComponentType.Small_Power_Up_Hill)
        {
            // On power-up hills the speed is pinned and the energy reference follows the car, so
            // leaving the hill starts the energy balance fresh from there.
            m_Speed = m_PowerSpeed;
            m_CarPosition = m_Player.transform.position;
        }
        else
        {
            //速度计算
            EK = 0.5f * m_Speed * m_Speed - G * (m_Player.transform.position.y - m_CarPosition.y);
            // Worked case: at speed 5, climbing 0.5 gives EK = 12.5 - 4.9 = 7.6, which is about
            // 3.9 after friction-free conversion. dis is the straight-line distance covered since
            // the last frame, which CalcFriction multiplies in.
            dis = (m_Player.transform.position - m_CarPosition).magnitude;

            //阻力摩擦力
            CalcFriction();
        }
    }

    //至少要有向心力的作用
    private bool CheckIfDerail(float speed)
    {
        // For a curved component (R not zero), fCircle is 0.5 * v * v / R. cosWithG is the cosine
        // between straight down and the car axis on the side the centripetal force points. The
        // method then compares the gravity term G * cosWithG with fCircle to decide derail, and
        // stores a load estimate in forceAll for the next frame's friction.
        bool ifDerail = false;
        if (m_CurrentComponentList[m_CurrentComponentIndex].R != 0)
        {
            // For example, speed 10 and radius 20 give 0.5 * 100 / 20 = 2.5.
            fCircle = 0.5f * speed * speed / m_CurrentComponentList[m_CurrentComponentIndex].R;
            switch (m_CurrentComponentList[m_CurrentComponentIndex].FCentripetal)
            {
                case ExploreComponent.FCentripetalDirection.UP:
                    cosWithG = Vector3.Dot(-Vector3.up, m_Player.transform.up);
                    break;
                // For Right and Left, the side is the car's right axis when the travel direction
                // and head flag agree, and its left axis when they disagree. Both cases choose it
                // the same way.
                case ExploreComponent.FCentripetalDirection.Right:
                    if (m_MovingForward)
                    {
                        if (m_CarHeadDirectionConsistentWithVelocity)
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, m_Player.transform.right);
                        }
                        else
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, -m_Player.transform.right);
                        }
                    }
                    else
                    {
                        if (m_CarHeadDirectionConsistentWithVelocity)
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, -m_Player.transform.right);
                        }
                        else
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, m_Player.transform.right);
                        }
                    }
                    break;
                case ExploreComponent.FCentripetalDirection.Down:
                    cosWithG = Vector3.Dot(-Vector3.up, -m_Player.transform.up);
                    break;
                case ExploreComponent.FCentripetalDirection.Left:
                    if (m_MovingForward)
                    {
                        if (m_CarHeadDirectionConsistentWithVelocity)
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, m_Player.transform.right);
                        }
                        else
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, -m_Player.transform.right);
                        }
                    }
                    else
                    {
                        if (m_CarHeadDirectionConsistentWithVelocity)
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, -m_Player.transform.right);
                        }
                        else
                        {
                            cosWithG = Vector3.Dot(-Vector3.up, m_Player.transform.right);
                        }
                    }
                    break;
                default:
                    cosWithG = Vector3.Dot(-Vector3.up, m_Player.transform.up);
                    break;
            }

            // Gravity has a component toward the centripetal side and exceeds the speed term. A
            // derail is possible here only when the car is also upside down and the excess is
            // above UpMaxForce.
            if (cosWithG > 0)
            {
                if (G * cosWithG > fCircle)
                {
                    // Mathf.Acos returns NaN above 1, which floating error on a dot product can
                    // produce, so the sine term is skipped there.
                    if (cosWithG >= 1)
                    {
                        forceAll = G * cosWithG - fCircle;
                    }
                    else
                    {
                        // The sine term is G times the component of gravity across that side. For
                        // example, a cosine of 0.6 gives a sine of 0.8 and adds 7.84.
                        forceAll = G * cosWithG - fCircle + Mathf.Abs(Mathf.Sin(Mathf.Acos(cosWithG)) * G);
                    }

                    float dot = Vector3.Dot(-Vector3.up, m_Player.transform.up);
                    if (dot > 0)
                    {
                        if (G * cosWithG - fCircle > UpMaxForce)
                        {
                            GetDerailHeightDelta(DerailType.G_Consistent_With_Circle_And_Enough);
                            ifDerail = true;
                        }
                    }
                }
                else
                {
                    // Gravity points toward the centripetal side but falls short of the speed
                    // term. Left, Right and Down derail once that shortfall exceeds their limit;
                    // other directions only update forceAll.
                    switch (m_CurrentComponentList[m_CurrentComponentIndex].FCentripetal)
                    {
                        case ExploreComponent.FCentripetalDirection.Right:
                        case ExploreComponent.FCentripetalDirection.Left:
                            if ((fCircle - Mathf.Abs(G * cosWithG)) > SideMaxForce)
                            {
                                GetDerailHeightDelta(DerailType.G_Consistent_With_Circle_But_Not_Enough);
                                ifDerail = true;
                            }
                            break;
                        case ExploreComponent.FCentripetalDirection.Down:
                            if ((fCircle - Mathf.Abs(G * cosWithG)) > UpMaxForce)
                            {
                                GetDerailHeightDelta(DerailType.G_Consistent_With_Circle_But_Not_Enough);
                                ifDerail = true;
                            }
                            break;
                    }

                    if (cosWithG >= 1)
                    {
                        forceAll = fCircle - G * cosWithG;
                    }
                    else
                    {
                        forceAll = fCircle - G * cosWithG + Mathf.Abs(Mathf.Sin(Mathf.Acos(cosWithG)) * G);
                    }
                }
            }
            else
            {
                // Gravity points away from the centripetal side. Left and Right derail when
                // gravity plus the speed term exceeds SideMaxForce, and Down derails
                // unconditionally.
                switch (m_CurrentComponentList[m_CurrentComponentIndex].FCentripetal)
                {
                    case ExploreComponent.FCentripetalDirection.Right:
                    case ExploreComponent.FCentripetalDirection.Left:
                        if (((Mathf.Abs(G * cosWithG) + fCircle) > SideMaxForce))
                        {
                            GetDerailHeightDelta(DerailType.G_DifferentWith_Circle);
                            ifDerail = true;
                        }
                        break;
                    case ExploreComponent.FCentripetalDirection.Down:
                        GetDerailHeightDelta(DerailType.G_DifferentWith_Circle);
                        ifDerail = true;
                        break;
                }

                forceAll = Mathf.Abs(G * cosWithG) + Mathf.Abs(Mathf.Sin(Mathf.Acos(cosWithG)) * G) + fCircle;
            }
        }
        else
        {
            // Flat track derails only when the car is inverted and G times the inversion cosine
            // exceeds UpMaxForce. That product is at most 9.8, so with the default limit of 20
            // this needs a lower UpMaxForce.
            upDirCheck = Vector3.Dot(-Vector3.up, m_Player.transform.up);
            if (upDirCheck > 0 && G * upDirCheck > UpMaxForce)
            {
                ifDerail = true;
            }
            else
            {
                fCircle = 0;
                cosWithG = Vector3.Dot(-Vector3.up, m_Player.transform.up);
                if (cosWithG >= 1)
                {
                    forceAll = Mathf.Abs(G * cosWithG) + Mathf.Abs(Mathf.Sin(Mathf.Acos(cosWithG)) * G);
                }
                else
                {
                    forceAll = Mathf.Abs(G * cosWithG) + Mathf.Abs(Mathf.Sin(Mathf.Acos(cosWithG)) * G);
                }
            }
        }

        return ifDerail;
    }

    /// <summary>
    /// Turns the force excess for the given case into m_DerailDeltaHeight as (deltaForce * R - 0.5
    /// * m_Speed * m_Speed) / G. For example, deltaForce 5, R 10 and speed 6 give (50 - 18) / 9.8,
    /// about 3.27. It uses m_Speed, not the speed that was passed to CheckIfDerail.
    /// </summary>
    private void GetDerailHeightDelta(DerailType type)
    {
        float deltaForce = 0;
        switch (type)
        {
            case DerailType.G_Consistent_With_Circle_And_Enough:
                deltaForce = G * cosWithG - UpMaxForce;
                break;
            case DerailType.G_Consistent_With_Circle_But_Not_Enough:
                if (m_CurrentComponentList[m_CurrentComponentIndex].FCentripetal == ExploreComponent.FCentripetalDirection.Down)
                {
                    deltaForce = Mathf.Abs(G * cosWithG) + UpMaxForce;
                }
                else
                {
                    deltaForce = Mathf.Abs(G * cosWithG) + SideMaxForce;
                }
                break;
            case DerailType.G_DifferentWith_Circle:
                deltaForce = (m_CurrentComponentList[m_CurrentComponentIndex].FCentripetal == ExploreComponent.FCentripetalDirection.Down ? UpMaxForce : SideMaxForce) - Mathf.Abs(G * cosWithG);
                break;
        }

        m_DerailDeltaHeight = (deltaForce * m_CurrentComponentList[m_CurrentComponentIndex].R - 0.5f * m_Speed * m_Speed) / G;
    }

    private void CalcFriction()
    {
        // Energy lost is distance times coefficient times load. Resistance components take their
        // coefficient from ExploreSettings; otherwise forward or backward travel picks f or fBack.
        if (m_CurrentComponentType == ExploreComponent.ComponentType.Resistance)
        {
            EK -= dis * ExploreSettings.Instance.m_FrictionOfResistance * forceAll;
        } else if (m_MovingForward)
        {
            EK -= dis * f * forceAll;
        }
        else
        {
            EK -= dis * fBack * forceAll;
        }

        if (EK < 0)
        {
            EK = 0;
        }

        // Speed follows from EK = 0.5 * v * v. For example, EK of 7.6 gives about 3.9.
        m_Speed = Mathf.Sqrt(EK * 2);
        if (Mathf.Approximately(m_Speed, 0))
        {
            //终于停下了
            if (Mathf.Abs(Vector3.Dot(m_Player.transform.up, Vector3.up) - 1) < 0.08f
                || Mathf.Abs(Vector3.Dot(m_Player.transform.forward, Vector3.up)) < 0.08f)
            {
                UnityEngine.MonoBehaviour.print("可以静止了！！");
                AudioManager.Instance.StopSfx();
                ExploreManager.Instance.Idle();
                Idle();
                
            }
            else
            {
                GoOppsiteDirection();
                ExploreManager.Instance.CameraControl.ThirdPersonView();
            }
        }

        // Updated last so that next frame's height change and distance cover only that frame.
        m_CarPosition = m_Player.transform.position;
    }

    //折返开
    private void GoOppsiteDirection()
    {
        // Flips both the travel direction and the head flag, so the car keeps its orientation and
        // simply moves the other way. The speed of 0.01 is non-zero, so Mathf.Approximately does
        // not immediately treat the car as stopped again, and next frame's energy step can build
        // speed on the way down.
        UnityEngine.MonoBehaviour.print("Go Oppsite?");
        m_MovingForward = !m_MovingForward;
        m_CarHeadDirectionConsistentWithVelocity = !m_CarHeadDirectionConsistentWithVelocity;
        m_Speed = 0.01f;
        m_CurrentProcess = 0;
        m_LastPos = m_Player.transform.position;
        m_LastQuaternion = m_Player.transform.rotation;
        // Moving forward, the index points at the node ahead; moving backward, at the node behind.
        // So stepping it one place toward the new direction targets the node on the other side of
        // the car.
        if (m_MovingForward)
        {
            m_CurrentPathNodeIndex++;
            if (m_CarHeadDirectionConsistentWithVelocity)
            {
                m_NextQuaternion = ExploreUtils.CheckLookRotation(m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position - m_LastPos, m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
            }
            else
            {
                m_NextQuaternion = ExploreUtils.CheckLookRotation(m_LastPos - m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position, m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
            }
        }
        else
        {
            m_CurrentPathNodeIndex--;
            if (m_CarHeadDirectionConsistentWithVelocity)
            {
                m_NextQuaternion = ExploreUtils.CheckLookRotation(m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position - m_LastPos, m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
            }
            else
            {
                m_NextQuaternion = ExploreUtils.CheckLookRotation(m_LastPos - m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position, m_CurrentPathNodeList[m_CurrentPathNodeIndex].UpDirection, m_NextQuaternion);
            }
        }
        // The segment is measured from the car's present position, and progress was reset to zero,
        // so the lerp restarts cleanly toward the node in the reversed direction.
        m_CurrentDistance = (m_LastPos - m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position).magnitude;
        m_NextPos = m_CurrentPathNodeList[m_CurrentPathNodeIndex].Position;
    }
}
