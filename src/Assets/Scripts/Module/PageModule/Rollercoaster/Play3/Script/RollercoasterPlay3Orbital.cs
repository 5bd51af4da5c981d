/*
 * Turns pointer strokes into roller-coaster track on a UI canvas. While the game state is edit,
 * each frame reads press, hold and release to lay a chain of preview segments, snapping the
 * stroke's two ends to nearby adsorb points. On release, outside editor mode, the chain is rebuilt
 * as real segments under a new group: corners are trimmed and filled with arc pieces, long
 * segments are split, colliders are sized and brackets are raycast underneath. Stroke state is
 * kept in instance fields across frames, and ResetAdsorbPoint rebuilds the adsorb-point list after
 * every release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Other scripts reach this component through the static instance. Start must run before any
/// drawing, because it scales the track height and prefab sizes by the canvas scale.
/// </summary>
public class RollercoasterPlay3Orbital : MonoBehaviour
{

    /// <summary>
    /// A join found at a snapped endpoint: the track object whose start or end equals
    /// adsorbPosition. GetAdsorbOrbital builds it, and CreateRealOrbital uses it to add an arc
    /// where the new stroke meets old track.
    /// </summary>
    private class OrbitalInfo
    {
        //当前吸附点连接的轨道
        public GameObject orbital = null;
        //当前吸附点位置
        public Vector2 adsorbPosition = Vector2.zero;
    }

    //通过单例来获取管理轨道的脚本组件
    public static RollercoasterPlay3Orbital instance;

    //轨道预制体
    public GameObject previewOrbitalPrefab;
    /// <summary>
    /// Instantiated for every real segment. It needs a RectTransform and a BoxCollider2D, because
    /// SetRealOrbitalBoxCollider resizes that collider.
    /// </summary>
    public GameObject realOrbitalPrefab;
    /// <summary>
    /// Arc piece for corners that turn anticlockwise. CreateSupplementOrbital sets its Image
    /// fillAmount to the corner angle over 360.
    /// </summary>
    public GameObject supplementOrbitalUpPrefab;
    /// <summary>
    /// Arc piece for corners that turn clockwise, shifted to the other side of the track than the
    /// up piece.
    /// </summary>
    public GameObject supplementOrbitalDownPrefab;
    //预览轨道的母物体
    public Transform previewOrbitalListGb;
    //正常轨道的母物体
    public Transform realOrbitalListGb;
    //预设关卡中轨道的母物体
    public Transform presetOrbitalListGb;
    //支架的母物体
    public Transform bracketListGb;
    /// <summary>
    /// Parent used by CreateBracket when it is called with isPresetOrbital set to true.
    /// </summary>
    public Transform presetBracketListGb;
    //支架预制体
    public GameObject bracketPrefab;
    /// <summary>
    /// Used together with the right prefab: CreateObliquelBracket alternates between the two on
    /// every rung of its zigzag.
    /// </summary>
    public GameObject obliqueBracketLeftPrefab;
    public GameObject obliqueBracketRightPrefab;


    //当前预览轨道的索引
    private static GameObject currentPreviewOrbital = null;
    //当前预览轨道的起始点
    private Vector2 currentPreviewOrbitalStartPoint;

    
    //存储路径点周围的轨道圆球
    private GameObject[] roundOrbitals;
    //存储地图上轨道的圆球
    private static GameObject roundOrbital;

    /// <summary>
    /// Pre-incremented into each preview name as "prefab_N", so the first piece is 1; nothing shown
    /// resets it. Real and arc names copy the text after the first underscore.
    /// </summary>
    private int currentPreviewOrbitalIndex = 0;

    //可吸附的预览轨道
    private OrbitalInfo orbitalConnect;
    //可吸附的结尾轨道
    private OrbitalInfo endOrbitalConnect;

    //预览轨道最大长度
    public float orbitalMaxLength = 30f;
    //轨道高度
    public float orbitalHeight = 15f;
    //临界角度判定条件
    public float supplementOrbitalCriticalAngle = 160f;
    //预览轨道最小距离
    public float orbitalMinLength = 10f;
    //支架角度限制
    public float orbitalAngleRestriction = 15f;
    //支架限制范围
    public float bracketLimitRange = 200f;
    //支架限制数量
    public float bracketLimitNum = 6f;
    //支架标准间距
    public float bracketStandardDistance = 150f;
    //支架宽度
    public float bracketWidth = 5f;
    //吸附条件
    public float adsorbCondition = 40f;
    //生成预览轨道的起始点的偏移距离
    [Range(0f, 300.0f)]
    public float offsetPositionPrecentX = 1f;
    /// <summary>
    /// Like the X value, this is added to the pointer position only on iPhone and Android (see
    /// GetOffsetTouchPosition).
    /// </summary>
    [Range(0f, 300.0f)]
    public float offsetPositionPrecentY = 1f;

    //存储可吸附点的列表
    public List<Vector2> allOrbitalAdsorbPoint = new List<Vector2>();
    //存储关卡中的所有轨道支架
    public List<GameObject> allBracketList = new List<GameObject>();
    //存储关卡中所有的正常轨道物体
    public List<GameObject> allRealOrbitalList = new List<GameObject>();
    //当前预览轨道的吸附起点
    private Vector2 currentStartAdsorbPoint = Vector2.zero;
    //存储当前的所有预览轨道
    private List<GameObject> previewOrbitalList = new List<GameObject>();
    
    //存储当前的所有正常轨道
    private List<GameObject> currentRealOrbitalList = new List<GameObject>();

    //轨道所在的layer
    private const int orbitalLayer = 1 << 8;

    /// <summary>
    /// Sets the singleton before any Start runs, so other scripts can use it from their own Start.
    /// </summary>
    private void Awake()
    {
        // If more than one instance exists, the one whose Awake runs last is kept.
        instance = this;
    }
    void Start()
    {
        // In editor mode the release branch skips real-track creation, so pieces drawn while
        // editing stay as previews.
        if (RollercoasterPlay3GameManagerNode.instance.isEditor)
        {
            // Those previews are parented under the preset container, so they stay as preset
            // track.
            previewOrbitalListGb = presetOrbitalListGb;
        }

        // Every later thickness calculation uses this scaled value: segment heights, corner cut
        // lengths and arc offsets.
        orbitalHeight *= RollercoasterPlay3GameManagerNode.pageCanvasScale;

        // Scales the referenced prefabs' sizes here, so every later Instantiate inherits the
        // scaled size.
        supplementOrbitalUpPrefab.GetComponent<RectTransform>().sizeDelta *= RollercoasterPlay3GameManagerNode.pageCanvasScale;
        supplementOrbitalDownPrefab.GetComponent<RectTransform>().sizeDelta *= RollercoasterPlay3GameManagerNode.pageCanvasScale;
        previewOrbitalPrefab.GetComponent<RectTransform>().sizeDelta *= RollercoasterPlay3GameManagerNode.pageCanvasScale;
        previewOrbitalPrefab.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta *= RollercoasterPlay3GameManagerNode.pageCanvasScale;
        // The field is static, so it outlives this instance; clearing it stops a stale segment
        // from counting as an active stroke.
        currentPreviewOrbital = null;
    }

    // Update is called once per frame
    void Update()
    {
        //游戏状态为正常才可画圈
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == GameState.edit)
        {
            // New stroke groups are created under realOrbitalListGb, which ResetAdsorbPoint and
            // OrbitalBackspace later scan.
            DrawOrbital(realOrbitalListGb);
        }
    }

    //创建轨道
    private void CreatePreviewOrbital()
    {
        //实例化预览轨道
        GameObject newOrbital = Instantiate(previewOrbitalPrefab);
        newOrbital.name = previewOrbitalPrefab.name + "_" + (++currentPreviewOrbitalIndex);
        newOrbital.transform.localScale = new Vector3(1, 1, 1);
        newOrbital.transform.SetParent(previewOrbitalListGb);
        // The segment's pivot is its start point, and its width grows along local x.
        // SetRealOrbitalBoxCollider assumes the same, since it offsets the collider by half the
        // width.
        newOrbital.transform.position = currentPreviewOrbitalStartPoint;
        previewOrbitalList.Add(newOrbital);
        // The hold branch stretches this segment until the pointer moves past orbitalMaxLength.
        currentPreviewOrbital = newOrbital;
	}

    //在预览列表轨道中，去掉下一个之后的2个预览轨道
    private void AdjustPreviewOrbital()
    {
        // Thins out the start of the stroke. Example with pieces A B C D E F: B and C are removed,
        // and A is re-aimed at D's start, giving A D E F. Four is still more than three, so E is
        // removed and D is re-aimed at F's start, giving A D F.
        if (previewOrbitalList.Count > 3)
        {
            Destroy(previewOrbitalList[1]);
            Destroy(previewOrbitalList[2]);
            previewOrbitalList.RemoveRange(1, 2);
            // Resizes and turns segment 0 so it ends exactly where the next remaining segment
            // begins, closing the gap the removal left.
            SetPreviewOrbitalTransform(previewOrbitalList[0].transform.position, previewOrbitalList[1].transform.position, previewOrbitalList[0]);

            if (previewOrbitalList.Count > 3)
            {
                Destroy(previewOrbitalList[2]);
                previewOrbitalList.RemoveAt(2);
                // Same repair for the second segment after the extra removal.
                SetPreviewOrbitalTransform(previewOrbitalList[1].transform.position, previewOrbitalList[2].transform.position, previewOrbitalList[1]);
            }
        }
    }

    //在指定索引之后每次轨道间角度差都小于3的轨道进行调整
    private void AdjustPreviewOrbital(int beginIndex)
    {
        List<GameObject> judgeOrbitalList = new List<GameObject>();
        bool isBeginAdjust = false;
        int newBeginIndex = Mathf.Max(beginIndex, 1);
        
        int lateBeginAdjustIndex = -1;
        for (int i = newBeginIndex; i < previewOrbitalList.Count - 1; i++){

            //判断角度差是否小于3
            if (Mathf.Abs(previewOrbitalList[i].transform.eulerAngles.z - previewOrbitalList[i + 1].transform.eulerAngles.z) < 3f)
            {
                if (!isBeginAdjust)
                {
                    isBeginAdjust = true;
                    judgeOrbitalList.Add(previewOrbitalList[i - 1]);
                }
                judgeOrbitalList.Add(previewOrbitalList[i]);
            }
            else
            {
                if (isBeginAdjust)
                {
                    lateBeginAdjustIndex = i;
                    break;
                }
            }
        }

        if (judgeOrbitalList.Count == 2)
        {
            judgeOrbitalList[1].transform.localEulerAngles = judgeOrbitalList[0].transform.localEulerAngles;
        }
        else if (judgeOrbitalList.Count > 2)
        {
            Vector3 changeVector = (judgeOrbitalList[judgeOrbitalList.Count - 1].transform.localEulerAngles - judgeOrbitalList[0].transform.localEulerAngles) / (judgeOrbitalList.Count - 1);
            //调整轨道角度
            for (int i = 1; i < judgeOrbitalList.Count; i++)
            {
                judgeOrbitalList[i].transform.localEulerAngles = judgeOrbitalList[0].transform.localEulerAngles + changeVector;
            }
        }

        if (lateBeginAdjustIndex != -1)
        {
            AdjustPreviewOrbital(lateBeginAdjustIndex);
        }
    }

    //设置轨道的角度与缩放
    private void SetPreviewOrbitalTransform(Vector2 startPoint, Vector2 endPoint, GameObject orbital = null)
    {
        // When an explicit segment is passed, it is adjusted in place of the active preview.
        GameObject currentShowOrbital = currentPreviewOrbital;
        if (orbital != null)
        {
            currentShowOrbital = orbital;
        }
        //大小
        currentShowOrbital.GetComponent<RectTransform>().sizeDelta = new Vector2(Vector2.Distance(startPoint, endPoint), orbitalHeight);
        //角度
        if (endPoint.y - startPoint.y > 0)
        {
            // Vector3.Angle is unsigned (0 to 180), so the sign comes from the y difference.
            // Example: start (0,0), end (-10,-10) gives 135, negated to -135, which Unity later
            // reads back as 225 through localEulerAngles.
            currentShowOrbital.transform.localEulerAngles = new Vector3(0, 0, Vector3.Angle(endPoint - startPoint, Vector3.right));
        }
        else
        {
            // A purely leftward drag gives -180, which reads back as 180. That value falls inside
            // the 90–270 leftward band that CreateRealOrbital tests.
            currentShowOrbital.transform.localEulerAngles = new Vector3(0, 0, -Vector3.Angle(endPoint - startPoint, Vector3.right));
        }
    }


    private Vector2 GetOffsetTouchPosition()
    {
        var offset = Vector2.zero;
        // Only iPhone and Android get the configured offset. The desktop cases, and any platform
        // not listed, leave it at zero.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                break;
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                offset = new Vector2(offsetPositionPrecentX, offsetPositionPrecentY);
                break;
        }
        // The same offset is applied on press, hold and release, so every point of a mobile stroke
        // shifts by one vector.
        return offset + InputUtils.GetTouchPosition();
    }

    /// <summary>
    /// 画圈（添加预览轨道）
    /// </summary>
    private void DrawOrbital(Transform parent)
    {
        //touch结束后
        //约定物理输入等于触屏和点击
        if (InputUtils.OnReleased())
        {

            // Runs before any check below reads previewOrbitalList, so those checks work on the
            // thinned chain.
            AdjustPreviewOrbital();

            // A release with no active stroke (for example, a press that started on UI) goes
            // straight to ResetAdsorbPoint.
            if (currentPreviewOrbital != null)
            {
                //显示UI
                RollercoasterPlay3GameManagerNode.instance.DisableOrDisplayUI(true);

                Vector2 touchPosition = GetOffsetTouchPosition();

                // With several segments, the end may snap to an adsorb point. A single segment
                // only gets the minimum-length check.
                if (previewOrbitalList.Count > 1)
                {
                    //如果结尾点吸附上了
                    Vector2 orbitalEndPoint = GetCurrentAdsorbPoint(touchPosition);
                    // GetCurrentAdsorbPoint returns Vector2.zero to mean that no point lies within
                    // adsorbCondition.
                    if (orbitalEndPoint != Vector2.zero)
                    {


                        // This is the start of the last segment. Below, its heading is compared
                        // with the unsigned 0–180 angle from here to the snap point. If one points
                        // rightward and the other leftward, the snap is refused and the raw
                        // release point is recorded instead.
                        Vector3 currentPos = currentPreviewOrbital.transform.position;

                        //判断结尾的吸附点是否符合起始点的要求
                        //获取开始点的角度
                        float beginEulerAngles = currentPreviewOrbital.transform.localEulerAngles.z;
                        //获取结尾点与开始点的角度
                        float endEulerAngles = Mathf.Acos(Vector2.Dot(Vector2.right, ((orbitalEndPoint - (Vector2)currentPos)).normalized)) * Mathf.Rad2Deg;

                        //如果起始点与吸附点可以衔接，通过角度来判断
                        if (((beginEulerAngles <= 90 || beginEulerAngles >= 270) &&
                            (endEulerAngles >= 90 && endEulerAngles <= 270))
                            ||
                            ((endEulerAngles <= 90 || endEulerAngles >= 270)
                            && (beginEulerAngles >= 90 && beginEulerAngles <= 270)))
                        {
                            //往吸附点队列里添加点击屏幕的位置，不需要吸附
                            allOrbitalAdsorbPoint.Add(touchPosition);
                        }
                        else
                        {
                            //计算角度
                            if (orbitalEndPoint.y < currentPos.y)
                            {
                                // Acos only gives 0 to 180, so the angle is negated when the snap
                                // point is below. Example: a point 30 degrees below-right becomes
                                // -30.
                                endEulerAngles = -endEulerAngles;
                            }

                            //设置预览轨道的大小角度
                            currentPreviewOrbital.GetComponent<RectTransform>().sizeDelta
                            = new Vector2(Vector2.Distance(currentPos, orbitalEndPoint),
                            orbitalHeight);
                            // The last segment is stretched and turned so it ends exactly on the
                            // snap point, replacing the transform set while holding.
                            currentPreviewOrbital.transform.localEulerAngles = Vector3.forward * endEulerAngles;

                            //吸附可连接的轨道
                            endOrbitalConnect = GetAdsorbOrbital(orbitalEndPoint);
                        }

                        
                    }
                    else
                    {
                        //如果画的轨道过短，则不生成预览轨道
                        if (currentPreviewOrbital.GetComponent<RectTransform>().rect.width <= 0 || (touchPosition - currentPreviewOrbitalStartPoint).sqrMagnitude < orbitalMinLength * orbitalMinLength)
                        {
                            // The last segment is dropped if its width is not positive or the
                            // release is closer than orbitalMinLength to its start. Example with
                            // 10: 6 units gives 36 < 100. Its start, where the previous segment
                            // ended, is recorded as an adsorb point instead.
                            allOrbitalAdsorbPoint.Add(currentPreviewOrbital.transform.position);
                            previewOrbitalList.Remove(currentPreviewOrbital);
                            Destroy(currentPreviewOrbital);
                        }
                        else
                        {
                            //往吸附点队列里添加点击屏幕的位置,不需要吸附
                            allOrbitalAdsorbPoint.Add(touchPosition);
                        }
                    }
                }
                else
                {
                    //如果画的轨道过短，则不生成预览轨道
                    if (currentPreviewOrbital.GetComponent<RectTransform>().rect.width <= 0 || (touchPosition - currentPreviewOrbitalStartPoint).sqrMagnitude < orbitalMinLength * orbitalMinLength)
                    {
						//删除之前吸附的点
						if (currentStartAdsorbPoint == Vector2.zero)
                        {
							// If the press was not snapped, the press branch appended the raw
							// press point, and nothing adds points while holding. So the last
							// entry is that press point, and it is removed together with the
							// too-short stroke.
							allOrbitalAdsorbPoint.RemoveAt(allOrbitalAdsorbPoint.Count - 1);
                        }
                        previewOrbitalList.Remove(currentPreviewOrbital);
                        Destroy(currentPreviewOrbital);
                    }
                    else
                    {
                        //往吸附点队列里添加点击屏幕的位置,不需要吸附
                        allOrbitalAdsorbPoint.Add(touchPosition);
                    }
                }

                // Clears the snap marker so the next press starts fresh.
                currentStartAdsorbPoint = Vector2.zero;

                //创建真实轨道
                //编辑模式下，预览轨道有效，而非游戏模式
                if (!RollercoasterPlay3GameManagerNode.instance.isEditor)
                {
                    // Previews can all be dropped by the length checks, so real track is built
                    // only if at least one remains.
                    if (previewOrbitalList.Count > 0)
                    {
                        // Each stroke gets its own group object. ResetAdsorbPoint reads two
                        // endpoints per group, and OrbitalBackspace deletes a whole group.
                        CreateRealOrbital(currentRealOrbitalList, previewOrbitalList, CreateRealOrbitalGroup(parent));

						// Brackets are placed from currentRealOrbitalList, so this call must
						// follow CreateRealOrbital.
						CreateBracket();
					}

					//删除预览轨道列表的物体
					foreach (Transform child in previewOrbitalListGb)
                    {
                        if (RollercoasterPlay3GameManagerNode.instance.isEditor)
                        {
                            //橡皮擦
                            if (child.name.Substring(0, child.name.IndexOf("_")) == RollercoasterPlay3Tool.orbitalNo_preview)
                            {
                                child.GetComponent<Image>().color = Color.white;
                                DestroyImmediate(child.GetChild(0).GetComponent<Image>());
                                child.GetChild(0).gameObject.SetActive(false);
                                child.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
							// The previews are removed once their real copies exist. Destroy is
							// deferred to the end of the frame.
							Destroy(child.gameObject);
                        }
                       
                    }
                }

                // Clears all stroke state, including joins that no arc used, so the next press
                // starts clean.
                currentPreviewOrbital = null;
                previewOrbitalList.Clear();
                orbitalConnect = null;
                endOrbitalConnect = null;

                
            }

            // Runs on every release, even with no stroke. It rebuilds the adsorb list so the new
            // group's endpoints can be snapped to.
            ResetAdsorbPoint();
        }
        else if (InputUtils.OnPressed())
        {
            //判断是否是轨道锚点
            if (currentPreviewOrbital == null && EventSystem.current != null)
            {
                // A press on an object in layer 5, Unity's built-in UI layer, does not start a
                // stroke, so button taps leave the track alone.
                if (EventSystem.current.currentSelectedGameObject == null
                || EventSystem.current.currentSelectedGameObject.layer != 5)
                {


                    //隐藏UI
                    RollercoasterPlay3GameManagerNode.instance.DisableOrDisplayUI(false);

                    currentPreviewOrbitalStartPoint = GetOffsetTouchPosition();

                    //如果起始点吸附上了
                    Vector2 adsorbPoint = GetCurrentAdsorbPoint(currentPreviewOrbitalStartPoint);
                    // When snapped, the stroke starts exactly on the existing point and the track
                    // there is remembered as the start join.
                    if (adsorbPoint != Vector2.zero)
                    {
                        // Moving the start onto the snap point lets GetAdsorbOrbital find the
                        // track by exact equality.
                        currentPreviewOrbitalStartPoint = adsorbPoint;
                        //吸附可连接的轨道
                        orbitalConnect = GetAdsorbOrbital(currentPreviewOrbitalStartPoint);
                    }
                    else
                    {
                        //往吸附点队列里添加点击屏幕的位置，不需要吸附
                        allOrbitalAdsorbPoint.Add(currentPreviewOrbitalStartPoint);
                    }

                    // Read on release to tell whether the press point was appended, and so whether
                    // it must be removed again.
                    currentStartAdsorbPoint = adsorbPoint;

                    //通过单例创建一个轨道组件
                    CreatePreviewOrbital();

                    currentPreviewOrbital.transform.GetChild(0).gameObject.SetActive(false);
                }
                

            }
        }
        else if (InputUtils.OnHeld() && currentPreviewOrbital != null)
        {
            // While held, the active segment keeps stretching and turning from its start toward
            // the pointer.
            Vector2 touchPosition = GetOffsetTouchPosition();

            //当手长按的时候,通过点击的点的坐标来控制物体的宽高
            SetPreviewOrbitalTransform(currentPreviewOrbitalStartPoint, touchPosition);
			

			// Squared distances avoid a square root (30 becomes 900). Past the limit, the segment
			// just set stays ending at the pointer, and a new one starts there, so a long drag
			// becomes a chain of pieces each about orbitalMaxLength long.
			if ((touchPosition - currentPreviewOrbitalStartPoint).sqrMagnitude > orbitalMaxLength * orbitalMaxLength)
            {
                //把点击的位置作为下一个轨道的起始点
                currentPreviewOrbitalStartPoint = touchPosition;

                //获取一个轨道组件
                CreatePreviewOrbital();
            }
        }
    }


    /// <summary>
    /// 创建轨道组
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    public Transform CreateRealOrbitalGroup(Transform parent)
    {
        // The group is a plain RectTransform holder placed at zero local position and scale one.
        GameObject realOrbitalGroup = new GameObject();
        realOrbitalGroup.name = "orbitalGroup";
        realOrbitalGroup.transform.SetParent(parent);
        realOrbitalGroup.transform.localScale = Vector3.one;
        realOrbitalGroup.transform.localPosition = Vector3.zero;
        var rectTransform = realOrbitalGroup.AddComponent<RectTransform>();
        rectTransform.anchoredPosition = Vector2.zero;
        // Sized to the parent's rect so the group's children share the parent's layout space.
        rectTransform.sizeDelta = realOrbitalGroup.transform.parent.GetComponent<RectTransform>().rect.size;
        return realOrbitalGroup.transform;
    }


    /// <summary>
    /// 根据预览轨迹获取真实轨迹(总调用)
    /// </summary>
    /// <param name="realOrbitalList">真实轨迹列表(处理恶搞,需要保存真实轨迹)</param>
    /// <param name="previewOrbitalList">预览轨迹列表</param>
    /// <param name="parent">轨迹父级</param>
    public void CreateRealOrbital(List<GameObject> realOrbitalList, List<GameObject> previewOrbitalList, Transform parent, bool isPresetOrbital = false)
    {
        // The list is cleared so it holds only this stroke's segments. DivisionsLongOrbital adds
        // its pieces to currentRealOrbitalList itself, whatever list was passed in.
        if(realOrbitalList != null)
        {
            realOrbitalList.Clear();
        }
        
        //逆向标志
        bool isConvert = false;

        //处理特殊轨道(将轨道颠倒)
        if ((previewOrbitalList.Count == 1
                && (previewOrbitalList[0].transform.localEulerAngles.z < 270 && previewOrbitalList[0].transform.localEulerAngles.z > 90)) ||
            (previewOrbitalList.Count > 1
                && previewOrbitalList[1].transform.localEulerAngles.z < 270 && previewOrbitalList[1].transform.localEulerAngles.z > 90
                && previewOrbitalList[0].transform.localEulerAngles.z < 270 && previewOrbitalList[0].transform.localEulerAngles.z > 90))
        {
            // Leftward strokes are flipped: the first segment (or the first two) must head between
            // 90 and 270. Each pivot moves to the segment's far end and its rotation turns by 180.
            // Example: width 30 at 180 degrees, pivot at x=100, moves to x=70 and turns to 0.
            for(int i = 0;i < previewOrbitalList.Count; i++)
            {
                //UI调整
                previewOrbitalList[i].transform.position
                    += (Vector3) GetNormalized(previewOrbitalList[i].transform.localEulerAngles.z)
                    * previewOrbitalList[i].GetComponent<RectTransform>().rect.width;
                // Adds 180 below 180 and subtracts it otherwise, keeping z inside 0–360. Example:
                // 120 becomes 300, and 200 becomes 20.
                previewOrbitalList[i].transform.localEulerAngles += previewOrbitalList[i].transform.localEulerAngles.z < 180 ? (Vector3.forward * 180) : (-Vector3.forward * 180);
            }

            //dlist反转
            previewOrbitalList.Reverse();

            // After the reversal, the start join sits at the chain's last segment and the end join
            // at its first. The join checks below choose by this flag.
            isConvert = true;
        }

        //补充轨道计算
        //计算当前轨道与起始点连接轨道的夹角，若不为关键夹角则不生成补充轨道
        float angle = 0;
        // Start join on an unflipped stroke: an arc joins the old track to the first segment. The
        // corner must be strictly between 0 and the critical angle. Example with 160: old track at
        // 0 and first segment at 40 gives 40, so an arc is made.
        if (orbitalConnect != null)
        {
            angle = GetLegalAngle(orbitalConnect.orbital.transform.localEulerAngles.z, previewOrbitalList[0].transform.localEulerAngles.z);
            if (angle > 0 && angle < supplementOrbitalCriticalAngle && !isConvert)
            {
                CreateSupplementOrbital(orbitalConnect.orbital, previewOrbitalList[0], parent);
                orbitalConnect = null;
            }
        }
        // On a flipped stroke, the end join now meets the first segment, so its arc is made here.
        if (endOrbitalConnect != null)
        {
            angle = GetLegalAngle(previewOrbitalList[0].transform.localEulerAngles.z, endOrbitalConnect.orbital.transform.localEulerAngles.z);
            if (angle > 0 && angle < supplementOrbitalCriticalAngle && isConvert)
            {
                CreateSupplementOrbital(endOrbitalConnect.orbital, previewOrbitalList[0], parent);
                endOrbitalConnect = null;
            }
        }

        //根据预览轨道创建真实轨道
        for(int i = 0; i < previewOrbitalList.Count; i++)
        {
            // Each pass handles the corner between segment i and i+1 and builds the real copy of
            // segment i+1. The pass with i of 0 also builds segment 0.
            if(previewOrbitalList.Count > i + 1)
            {
                //创建关卡中真实存在的轨道
                GameObject realOrbital = Instantiate(realOrbitalPrefab);
                // Named from the preview it copies, for example a preview ending in _7 gives a
                // real piece ending in _7.
                realOrbital.name = GetRealOrbitalName(realOrbitalPrefab.name, previewOrbitalList[i + 1].name);

                //当前轨迹角度及下一个轨迹角度
                Vector3 currentPreviewOrbitalEulerAngles = previewOrbitalList[i].transform.localEulerAngles;
                Vector3 nextPreviewOrbitalEulerAngles = previewOrbitalList[i + 1].transform.localEulerAngles;
                Vector2 nextOrbitalNormal = GetNormalized(nextPreviewOrbitalEulerAngles.z);

                //计算真实轨道所需信息
                float cornerAngle = GetLegalAngle(currentPreviewOrbitalEulerAngles.z, nextPreviewOrbitalEulerAngles.z);

                // Only the first segment has no corner before it, so it is copied here and
                // shortened at its far end by the corner cut. Example: height 15 and a 60 degree
                // corner give tan 30 times 7.5, about 4.33.
                if (i == 0)
                {
                    GameObject normalReal = Instantiate(realOrbitalPrefab);
                    normalReal.name = GetRealOrbitalName(realOrbitalPrefab.name, previewOrbitalList[i].name);
                    SetRealOrbitalTransform(previewOrbitalList[i], normalReal, parent);
                    normalReal.GetComponent<RectTransform>().sizeDelta -= Vector2.right * GetCornerSubtenseLength(cornerAngle);

                    // Long copies are split. DivisionsLongOrbital destroys the copy and registers
                    // the pieces itself, so the copy is not added here.
                    if (normalReal.GetComponent<RectTransform>().rect.width > orbitalMaxLength)
                    {
                        DivisionsLongOrbital(normalReal, GetNormalized(currentPreviewOrbitalEulerAngles.z), parent);
                    }
                    else if (realOrbitalList != null)
                    {
                        realOrbitalList.Add(normalReal);
                    }
                    if(realOrbitalList != null)
                    {
                        // SetRealOrbitalTransform sized the collider before the width was cut, so
                        // it is resized here.
                        SetRealOrbitalBoxCollider(normalReal);
                    }
                }

                //根据分割角度对当前轨道及补充轨迹处理(30 - 90) overAngle(90-170) 其他
                if(cornerAngle > 0 && cornerAngle < supplementOrbitalCriticalAngle)
                {
                    //创建补充轨道
                    CreateSupplementOrbital(previewOrbitalList[i], previewOrbitalList[i + 1], parent);
                }

                // Corners strictly between 0 and the critical angle got an arc just above. The
                // next segment's copy starts from its preview transform and is trimmed below.
                SetRealOrbitalTransform(previewOrbitalList[i + 1], realOrbital, parent);

                // The cut length is removed from the start, both from the width and by moving the
                // pivot forward along the segment. The copy then begins where the arc ends. At 0
                // degrees the cut length is 0.
                if (cornerAngle < supplementOrbitalCriticalAngle)
                {
                    realOrbital.GetComponent<RectTransform>().sizeDelta -= Vector2.right * GetCornerSubtenseLength(cornerAngle);
                    realOrbital.transform.position += (Vector3)(GetCornerSubtenseLength(cornerAngle) * nextOrbitalNormal);

                    if(previewOrbitalList.Count > i + 2)
                    {
                        // The acos of the dot product of two unit vectors gives the same 0–180
                        // corner as GetLegalAngle. The far end is trimmed too, ready for the next
                        // corner's arc.
                        float superAngle = Mathf.Acos(Vector2.Dot(nextOrbitalNormal, GetNormalized(previewOrbitalList[i + 2].transform.localEulerAngles.z))) * Mathf.Rad2Deg;
                        if (superAngle < supplementOrbitalCriticalAngle)
                        {
                            realOrbital.GetComponent<RectTransform>().sizeDelta -= Vector2.right * GetCornerSubtenseLength(superAngle);
                        }
                    }
                }

                // Same splitting rule as for the first segment, using the trimmed width.
                if (realOrbital.GetComponent<RectTransform>().rect.width > orbitalMaxLength)
                {
                    DivisionsLongOrbital(realOrbital, nextOrbitalNormal, parent);
                }
                else if(realOrbitalList != null)
                {
                    realOrbitalList.Add(realOrbital);
                }

                if(realOrbitalList != null)
                {
                    SetRealOrbitalBoxCollider(realOrbital);
                }
                
            }
            else if(previewOrbitalList.Count == 1)
            {
                //只有1个轨道创建非补充轨道
                //创建关卡中真实存在的轨道
                GameObject realOrbital = Instantiate(realOrbitalPrefab);
                // A single-segment stroke gets one untrimmed copy, with no arc and no splitting.
                // Its collider was set inside SetRealOrbitalTransform.
                realOrbital.name = GetRealOrbitalName(realOrbitalPrefab.name, previewOrbitalList[i].name);

                SetRealOrbitalTransform(previewOrbitalList[i], realOrbital, parent);

                if (realOrbitalList != null)
                {
                    realOrbitalList.Add(realOrbital);
                }
            }
        }

        // On a flipped stroke the start join is now at the last segment. Its arc runs from that
        // segment into the old track and is placed from the join's adsorb position.
        if (orbitalConnect != null)
        {
            angle = GetLegalAngle(orbitalConnect.orbital.transform.localEulerAngles.z, previewOrbitalList[previewOrbitalList.Count - 1].transform.localEulerAngles.z);
            if (angle > 0 && angle < supplementOrbitalCriticalAngle && isConvert)
            {
                CreateSupplementOrbital(previewOrbitalList[previewOrbitalList.Count - 1], orbitalConnect.orbital, parent, orbitalConnect);
                orbitalConnect = null;
            }
        }
        // On an unflipped stroke the end join meets the last segment, with its arc placed the same
        // way.
        if (endOrbitalConnect != null)
        {
            angle = GetLegalAngle(endOrbitalConnect.orbital.transform.localEulerAngles.z, previewOrbitalList[previewOrbitalList.Count - 1].transform.localEulerAngles.z);
            if (angle > 0 && angle < supplementOrbitalCriticalAngle && !isConvert)
            {
                CreateSupplementOrbital(previewOrbitalList[previewOrbitalList.Count - 1], endOrbitalConnect.orbital, parent, endOrbitalConnect);
                endOrbitalConnect = null;
            }
        }

        //将该关卡的轨道列表添加到总轨道表中，只有玩家自己创建的才会添加到轨道表中，预设关卡的不会
        if(currentRealOrbitalList != null && !isPresetOrbital)
        {
            // Adds the field list, which also holds split pieces, to the running total. Preset
            // track is left out.
            allRealOrbitalList.AddRange(currentRealOrbitalList);
        }
        

    }

    //获取真实轨道的名字
    private string GetRealOrbitalName(string realOrbitalPrefabName, string previewOrbitalName)
    {
        // Example: prefab "real" and preview "preview_7" give "real_7". Without an underscore,
        // IndexOf gives -1, so the whole preview name is kept.
        return realOrbitalPrefabName + "_" + previewOrbitalName.Substring(previewOrbitalName.IndexOf("_") + 1);
    }

    /// <summary>
    /// 创建补充轨迹
    /// </summary>
    /// <param name="currentPreviewOrbital"></param>
    /// <param name="nextPreviewOrbital"></param>
    /// <param name="parent"></param>
    /// <param name="info"></param>
    private void CreateSupplementOrbital(GameObject currentPreviewOrbital, GameObject nextPreviewOrbital, Transform parent, OrbitalInfo info = null)
    {
        //优化:用角度判断生成补充轨迹的上凸下凹
        //获取两个预览轨道的角度
        Vector3 currentPreviewOrbitEulerAngles = currentPreviewOrbital.transform.localEulerAngles;
        // The arc sits at the corner: one cut length along the second piece, measured from its
        // start, or from the join position when info is given. It is then shifted half a track
        // height to one side and filled to angle/360 of a circle.
        Vector3 nextPreviewOrbiEulerAngles = nextPreviewOrbital.transform.localEulerAngles;
        //获取下一个小轨道的向量
        Vector2 nextOrbitalNormal = GetNormalized(nextPreviewOrbiEulerAngles.z);
        //计算并获取两条轨迹需生成补充轨迹的极小夹角
        float angle = GetLegalAngle(currentPreviewOrbitEulerAngles.z, nextPreviewOrbiEulerAngles.z);

        //获取轨迹拐角垂直轨迹方向角度
        Vector2 orbitalVertical = -Vector3.Cross(nextOrbitalNormal, Vector3.forward).normalized;

        //计算补充轨迹生成位置
        Vector2 supplementOriginalPosition = Vector2.zero;
        // The sideways direction is the next direction turned 90 degrees anticlockwise. Crossing
        // (x,y) with forward and negating gives (-y,x), so (1,0) becomes (0,1).
        if(info == null)
        {
            supplementOriginalPosition = (Vector2)nextPreviewOrbital.transform.position + GetCornerSubtenseLength(angle) * nextOrbitalNormal;
        }
        else
        {
            supplementOriginalPosition = info.adsorbPosition + GetCornerSubtenseLength(angle) * nextOrbitalNormal;
        }

        //获取补充轨迹角度
        Vector3 supplementOrbitalRotation = currentPreviewOrbitEulerAngles;

        //生成预览轨道
        GameObject supplementOrbital;

        float angleDifference = nextPreviewOrbiEulerAngles.z - currentPreviewOrbitEulerAngles.z;
        // A difference in (-180,0) or (180,360) is a clockwise turn and uses the down piece with
        // the current rotation. Example: 0 then 330 gives 330, so down. Everything else, including
        // exactly 0 or 180, uses the up piece.
        if ((angleDifference > -180 && angleDifference < 0) || (angleDifference > 180 && angleDifference < 360))
        {
            supplementOriginalPosition -= orbitalVertical * orbitalHeight * 0.5f;
            supplementOrbital = Instantiate(supplementOrbitalDownPrefab);
            supplementOrbital.name = supplementOrbitalDownPrefab.name;
        }
        else
        {
            supplementOriginalPosition += orbitalVertical * orbitalHeight * 0.5f;
            // The up piece is turned back by 180 minus the corner. Example: 0 then 30 gives a
            // rotation of -150.
            supplementOrbitalRotation = currentPreviewOrbitEulerAngles - Vector3.forward * (180 - angle);
            supplementOrbital = Instantiate(supplementOrbitalUpPrefab);
            supplementOrbital.name = supplementOrbitalUpPrefab.name;
        }
        supplementOrbital.transform.localScale = new Vector3(1, 1, 1);
        string currentSuffix = currentPreviewOrbital.name.Substring(currentPreviewOrbital.name.IndexOf("_") + 1);
        string nextSuffix = nextPreviewOrbital.name.Substring(nextPreviewOrbital.name.IndexOf("_") + 1);
        // Example: prefab "arc" between pieces _3 and _4 gives "arc_3_4". For a join, the suffix
        // comes from the old track's name.
        supplementOrbital.name += "_" + currentSuffix + "_" + nextSuffix;
        // Position is set in world space first, and SetParent keeps the world position.
        supplementOrbital.transform.position = supplementOriginalPosition;
        supplementOrbital.transform.SetParent(parent);
        supplementOrbital.transform.localEulerAngles = supplementOrbitalRotation;
        // The visible arc covers the corner angle: 90 degrees fills a quarter.
        supplementOrbital.GetComponent<Image>().fillAmount = angle / 360;

        CreateSupplementOrbitalCollider(supplementOrbital, angle);
    }

    /// <summary>
    /// 创建补充轨迹的碰撞体
    /// </summary>
    /// <param name="supplementOrbital"></param>
    /// <param name="angle"></param>
    private void CreateSupplementOrbitalCollider(GameObject supplementOrbital, float angle)
    {
        float radius = supplementOrbital.GetComponent<RectTransform>().rect.width * 0.5f;

		PolygonCollider2D polygonCollider = supplementOrbital.AddComponent<PolygonCollider2D>();

        //精度值
        int lineControl = 10;

        //扇形顶点数
        int pointsCount = (int)angle % lineControl;
        // Integer ceiling of angle/10 (fractions are truncated first). Example: 45 gives 5%10 > 0,
        // so 4+1 = 5, while 40 gives 4.
        pointsCount = pointsCount > 0 ? (int)angle / lineControl + 1 : (int)angle / lineControl;

        //points
        Vector2[] points = new Vector2[pointsCount + 2];
        // A fan shape: the centre, then rim points every 10 degrees starting at 90 minus the
        // angle. Example: angle 40 gives 50, 60, 70 and 80.
        points[0] = Vector2.zero;
        for (int i = 1; i < points.Length; i++)
        {
            if (i < points.Length - 1)
            {
                points[i] = GetNormalized((i - 1) * lineControl + 90 - angle) * radius;
            }
            else
            {
                // The closing rim point is always at 90 degrees, because angle + 90 - angle is 90.
                points[i] = GetNormalized(angle + 90 - angle) * radius;
            }
        }

        polygonCollider.points = points;
    }

    /// <summary>
    /// 分割combox太长的轨道
    /// </summary>
    /// <param name="currentRealOrbital"></param>
    private void DivisionsLongOrbital(GameObject currentRealOrbital, Vector3 orbitalNormal, Transform parent)
    {
        float width = currentRealOrbital.GetComponent<RectTransform>().rect.width;
        // Pieces = whole multiples, plus one if the remainder is more than half. Example with 30:
        // width 80 gives 2, remainder 20 > 15, so 3 pieces of about 26.7. Width 70 gives 2 pieces
        // of 35.
        int count = (int)(width / orbitalMaxLength);
        if(width % orbitalMaxLength > orbitalMaxLength * 0.5f)
        {
            count++;
        }

        Vector3 nextPosition = Vector3.zero;

        for (int i = 0; i < count; i++)
        {
            GameObject newOrbital = Instantiate(realOrbitalPrefab);
            newOrbital.name = currentRealOrbital.name + "." + i;
            // Every piece copies the original's rotation. The first keeps its position, and each
            // later one starts where the previous ended.
            SetRealOrbitalTransform(currentRealOrbital, newOrbital, parent);
            if (i > 0)
            {
                newOrbital.transform.position = nextPosition;
            }
            // Steps one piece length along the direction from this piece's start.
            nextPosition = newOrbital.transform.position + orbitalNormal * width / count;
            newOrbital.GetComponent<RectTransform>().sizeDelta = new Vector2(width / count, orbitalHeight);
            //设置碰撞体
            SetRealOrbitalBoxCollider(newOrbital);
            // Pieces always go into the field list, which CreateBracket and the running total
            // read.
            currentRealOrbitalList.Add(newOrbital);
        }

        // The original is no longer needed once the pieces exist. Destroy removes it at the end of
        // the frame.
        Destroy(currentRealOrbital);
    }

    /// <summary>
    /// 获取当前角度轨迹拐角顶点到边线中点的距离
    /// </summary>
    /// <returns></returns>
    private float GetCornerSubtenseLength(float angle)
    {
        // The half-angle tangent grows without bound toward 90, so corners above 179 get no cut.
        if (angle > 179)
        {
            return 0;
        }
        // Distance from the corner to where the two edges meet. Example: height 15 and a 90 degree
        // corner give tan 45 times 7.5 = 7.5.
        return Mathf.Tan(angle * 0.5f * Mathf.Deg2Rad) * orbitalHeight * 0.5f;
    }

    /// <summary>
    /// 将输入的角度转化为向量
    /// </summary>
    public static Vector2 GetNormalized(float angle)
    {
        // Degrees to a unit direction, for example 90 gives (0,1) and 180 gives (-1,0).
        return new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)).normalized;
    }

    /// <summary>
    /// 设置真实轨迹坐标
    /// </summary>
    /// <param name="sourceOrbital"></param>
    /// <param name="targetOrbital"></param>
    /// <param name="parent"></param>
    private void SetRealOrbitalTransform(GameObject sourceOrbital, GameObject targetOrbital, Transform parent)
    {
        targetOrbital.transform.localScale = new Vector3(1, 1, 1);
        targetOrbital.transform.SetParent(parent);
        targetOrbital.transform.position = sourceOrbital.transform.position;
        targetOrbital.transform.localEulerAngles = sourceOrbital.transform.localEulerAngles;
        targetOrbital.GetComponent<RectTransform>().sizeDelta = sourceOrbital.GetComponent<RectTransform>().rect.size;
        // The collider matches the copied size. Callers that change the width afterwards resize it
        // again.
        SetRealOrbitalBoxCollider(targetOrbital);
    }

    /// <summary>
    /// 设置真实轨道碰撞体
    /// </summary>
    /// <param name="targetOrbital"></param>
    private void SetRealOrbitalBoxCollider(GameObject targetOrbital)
    {
        Vector2 size = targetOrbital.GetComponent<RectTransform>().rect.size;
        targetOrbital.GetComponent<BoxCollider2D>().size = size;
        // The pivot is at the left end, so the box is centred half a width to the right. Example:
        // width 30 puts it at x 15.
        targetOrbital.GetComponent<BoxCollider2D>().offset = Vector2.right * size.x * 0.5f;
    }

	/// <summary>
	/// 创建支架
	/// </summary>
	public void CreateBracket(bool isPresetOrbital = false)
    {
        Transform parent;
        if (isPresetOrbital)
        {
            parent = presetBracketListGb;
        }
        else
        {
            parent = bracketListGb;
        }
        // Only this stroke's brackets go here. They are added to allBracketList at the end.
        List<GameObject> bracketList = new List<GameObject>();
        // 0 starts a fresh run. 2 means the last vertical bracket has no oblique partner yet. 1
        // means the last pair was just braced.
        int rule = 0;//1:落差支架 2:普通支架
        // Starts at index 1, so the stroke's first segment never gets a bracket.
        for (int i = 1; i < currentRealOrbitalList.Count; i++)
        {
            // Only segments heading right, with z in [0,90) or (270,360], get brackets. Any other
            // heading resets the run.
            float currentAngle = currentRealOrbitalList[i].transform.localEulerAngles.z;
            //轨道角度来进行支架的生成
            if ((currentAngle < 90 && currentAngle >= 0) || (currentAngle <= 360 && currentAngle > 270))
            {
                float currentPositionX = currentRealOrbitalList[i].transform.position.x;
                //限制角度优化性能
                if (!GetAllowCreateBracket(currentAngle, currentPositionX, bracketList))
                {
                    // A refused segment also resets the run, so the next bracket is not braced to
                    // an earlier one.
                    rule = 0;
                    continue;
                }

                //支架规则生成
                if (rule == 0)
                {
                    if(i + 1 < currentRealOrbitalList.Count)
                    {
                        // A fresh run places its bracket under the following segment and skips it.
                        // The loop's own increment then moves past it.
                        i++;
                    }
                    GameObject verticalBracket = CreateVerticalBracket(currentRealOrbitalList[i].transform.position.x, parent);
                    if (verticalBracket == null)
                    {
                        // With no hit on this stroke's segments above x, nothing is placed and the
                        // rule stays unchanged.
                        continue;
                    }
                    bracketList.Add(verticalBracket);
                    rule = 2;
                }
                else
                {
                    float lastBracketPositionX = bracketList[bracketList.Count - 1].transform.position.x;

                    // A bracket is added only when the segment is within bracketStandardDistance
                    // of the last one and the next segment is past that distance or turns back
                    // left. Example with 150: last at 100, current 220, next 260 gives a bracket
                    // at 220. The final segment never qualifies.
                    if (i + 1 < currentRealOrbitalList.Count && currentPositionX - lastBracketPositionX < bracketStandardDistance)
                    {
                        float nextPointPositionX = currentRealOrbitalList[i + 1].transform.position.x;
                        if (nextPointPositionX - lastBracketPositionX > bracketStandardDistance || nextPointPositionX < currentPositionX)
                        {
                            GameObject verticalBracket = CreateVerticalBracket(currentRealOrbitalList[i].transform.position.x, parent);
                            if (verticalBracket == null)
                            {
                                continue;
                            }
                            bracketList.Add(verticalBracket);
                            if (rule == 2)
                            {
                                // Oblique bracing goes only between every other pair of verticals,
                                // because the rule alternates between 2 and 1.
                                CreateObliquelBracket(bracketList[bracketList.Count - 1], bracketList[bracketList.Count - 2], parent);
                                rule = 1;
                            }
                            else
                            {
                                rule = 2;
                            }
                        }
                    }

                }
            }
            else
            {
                rule = 0;
            }
        }

        allBracketList.AddRange(bracketList);
    }

    /// <summary>
    /// 是否允许创建支架
    /// </summary>
    /// <param name="positionX"></param>
    /// <returns></returns>
    private bool GetAllowCreateBracket(float orbitalEulerAngles, float positionX, List<GameObject> currentBracketList)
    {
        //限制轨道角度
        if (orbitalEulerAngles % 180 > orbitalAngleRestriction && Mathf.Abs(orbitalEulerAngles) % 90 < orbitalAngleRestriction)
        {
            // For the angles CreateBracket passes, this refuses only z just above 270
            // (near-vertical drops). Example with 15: 275 gives 95 and 5, so it is refused. 300
            // gives 120 and 30, so it is allowed. z in [0,90) can never meet both tests.
            return false;
        }

        //先判断当前点已有的支架数量
        int rangeIndex = (int)(positionX / bracketLimitRange);//当前位置处于第几组

        //计算目前区间内支架的数量
        int sumBracketNum = 0;

        //判断现有支架是否已经达到数量,currentBracketList 为了在后期支架删除时可以判断
        foreach (GameObject bracket in currentBracketList)
        {
            // A destroyed GameObject tests false, so erased brackets free their place in the band.
            if (bracket)
            {
                if (bracket.transform.position.x >= rangeIndex * bracketLimitRange && bracket.transform.position.x < (rangeIndex + 1) * bracketLimitRange)
                {
                    ++sumBracketNum;
                }
            }
        }
        foreach (GameObject bracket in allBracketList)
        {
            if (bracket)
            {
                if (bracket.transform.position.x >= rangeIndex * bracketLimitRange && bracket.transform.position.x < (rangeIndex + 1) * bracketLimitRange)
                {
                    ++sumBracketNum;
                }
            }
        }

        // Counts both this stroke's brackets and earlier ones, so the cap holds across strokes.
        if (sumBracketNum >= bracketLimitNum)
        {
            return false;
        }

        return true;
    }

    //生成竖支架
    public GameObject CreateVerticalBracket(float positionX, Transform parent, GameObject prop = null)
    {
        GameObject result = null;
        // The ray is cast straight up from (x,0), so a bracket reaches from the bottom up to the
        // track above it.
        RaycastHit2D[] leftPositionRaycastHits2D = Physics2D.RaycastAll(Vector2.right * positionX, Vector2.up);
        foreach (RaycastHit2D item in leftPositionRaycastHits2D)
        {
            // Without prop, only this stroke's segments count as hits. With prop, only that object
            // counts.
            if ((prop == null && currentRealOrbitalList.Contains(item.collider.gameObject)) || (prop == item.collider.gameObject))
            {
                var bracket = Instantiate(bracketPrefab);
                bracket.name = item.collider.name;
                bracket.transform.SetParent(parent);
                bracket.transform.position = Vector2.right * positionX;//支架基础定位
                float offset = 1.5f * 2;
                // Height is the hit's y times the bracket's current y scale plus 3. It is computed
                // before the scale is reset to one.
                bracket.GetComponent<RectTransform>().sizeDelta = new Vector2(bracketWidth, item.point.y * bracket.transform.localScale.y + offset);
                bracket.transform.localScale = Vector3.one;
                result = bracket;
                break;
            }
        }
        // Null when no hit matched. Callers then skip the bracket.
        return result;
    }

    //生成斜支架
    public void CreateObliquelBracket(GameObject currentBracket, GameObject lastBracket, Transform parent)
    {
        // A rung with equal run and drop is √2 times its horizontal run. The rungs below are sized
        // this way and drop by their run.
        float sqrt2 = 1.4143f;
        float offset = 11f;
        // Heights are multiplied by pageCanvasScale, like the widths below, so heights and x gaps
        // use one unit.
        float hCurrent = currentBracket.GetComponent<RectTransform>().rect.height * RollercoasterPlay3GameManagerNode.pageCanvasScale;
        float hLast = lastBracket.GetComponent<RectTransform>().rect.height * RollercoasterPlay3GameManagerNode.pageCanvasScale;
        float horizontalDistance = Mathf.Abs(currentBracket.transform.position.x - lastBracket.transform.position.x) - bracketWidth * RollercoasterPlay3GameManagerNode.pageCanvasScale * 0.75f;
        float rightX = currentBracket.transform.position.x - bracketWidth * RollercoasterPlay3GameManagerNode.pageCanvasScale * 0.25f;
        float leftX = lastBracket.transform.position.x + bracketWidth * RollercoasterPlay3GameManagerNode.pageCanvasScale * 0.5f;
        float currentY;
        float currentX;
        float constOffset = 10;
        bool isLeft;
        // The zigzag starts 10 below the top of the shorter bracket, on that bracket's side.
        if (hCurrent < hLast)
        {
            currentY = hCurrent - constOffset;
            currentX = rightX;
            isLeft = false;
        }
        else
        {
            currentY = hLast - constOffset;
            currentX = leftX;
            isLeft = true;
        }

        // The loop always places at least one rung, even when the start height is at or below 0.
        do
        {
            //根据现在y来判断生成左支架还是右支架
            GameObject bracket;
            if (isLeft)
            {
                bracket = Instantiate(obliqueBracketLeftPrefab);
            }
            else
            {
                bracket = Instantiate(obliqueBracketRightPrefab);
            }

            bracket.name = currentBracket.name + "+" + lastBracket.name;
            bracket.transform.SetParent(parent);
            bracket.transform.localScale = Vector3.one;
            bracket.transform.position = new Vector2(currentX, currentY);
            // Length is converted back to canvas units, plus 11 so the rungs overlap the
            // verticals.
            bracket.GetComponent<RectTransform>().sizeDelta = new Vector2(horizontalDistance * sqrt2 / RollercoasterPlay3GameManagerNode.pageCanvasScale + offset, bracket.GetComponent<RectTransform>().rect.height);
            // Each rung drops by its horizontal run plus 5.5, keeping the 45-degree step. Rungs
            // stop once y falls to 0.
            currentY -= horizontalDistance + offset * 0.5f;
            currentX = currentX == rightX ? leftX : rightX;
            isLeft = !isLeft;
        } while (currentY > 0);
    }

    /// <summary>
    /// 获取于触点距离最近的吸附点
    /// </summary>
    /// <param name="currentConditionPoint"></param>
    /// <returns></returns>
    public Vector2 GetCurrentAdsorbPoint(Vector2 currentConditionPoint)
    {
        // Stays zero when the list is empty or nothing is close enough. Callers read zero as no
        // snap.
        Vector2 result = Vector2.zero;

        float minDistanceSqr = 0;

        for (int i = 0; i < allOrbitalAdsorbPoint.Count; i++)
        {
            float distanceSqr = (currentConditionPoint - allOrbitalAdsorbPoint[i]).sqrMagnitude;

            //第一次吸附点的距离直接赋值给保存距离的遍历
            if (i == 0)
            {
                // Seeded with the first point's distance. A candidate must be within
                // adsorbCondition and no farther than the best so far, and the later point wins a
                // tie. Example with 40: points at 50 and 30 pick the one at 30.
                minDistanceSqr = distanceSqr;
            }

            if (distanceSqr <= adsorbCondition * adsorbCondition && distanceSqr <= minDistanceSqr)
            {
                minDistanceSqr = distanceSqr;
                result = allOrbitalAdsorbPoint[i];
            }
        }

        return result;
    }


    /// <summary>
    /// 重置博爱是吸附点，去除所有的正常Orbital吸附点
    /// </summary>
    public void ResetAdsorbPoint()
    {
        Vector2 result = Vector2.zero;

        if (allOrbitalAdsorbPoint.Count > 2)
        {
            // Keeps the first two entries and drops the rest, including raw press and release
            // points from drawing, before re-adding track endpoints.
            allOrbitalAdsorbPoint.RemoveRange(2, allOrbitalAdsorbPoint.Count - 2);
        }

        

        //获取正常的Orbital吸附点
        for (int i = 0; i < realOrbitalListGb.childCount; i++)
        {
            // Groups left empty (for example by erasing) are destroyed and add no points.
            if(realOrbitalListGb.GetChild(i).childCount < 1)
            {
                Destroy(realOrbitalListGb.GetChild(i).gameObject);
                continue;
            }

            //圆球轨道
            if (realOrbitalListGb.GetChild(i).tag == "Play3_roundOrbital")
            {
                //Start
                result = RollercoasterPlay3Prop.GetRoundOrbitalAdsorbPoint(realOrbitalListGb.GetChild(i).gameObject, 1);
                allOrbitalAdsorbPoint.Add(result);

                //End
                result = RollercoasterPlay3Prop.GetRoundOrbitalAdsorbPoint(realOrbitalListGb.GetChild(i).gameObject, 2);
                allOrbitalAdsorbPoint.Add(result);
            }
            //小车
            else if(realOrbitalListGb.GetChild(i).tag == "Play3_prop")
            {
                //Start
                result = RollercoasterPlay3Prop.GetPropAdsorbPoint(realOrbitalListGb.GetChild(i).gameObject, 1);
                allOrbitalAdsorbPoint.Add(result);

                //End
                result = RollercoasterPlay3Prop.GetPropAdsorbPoint(realOrbitalListGb.GetChild(i).gameObject, 2);
                allOrbitalAdsorbPoint.Add(result);
            }
            else
            {
                //记录第一个轨道片段的点
                result = realOrbitalListGb.GetChild(i).GetChild(0).position;
                allOrbitalAdsorbPoint.Add(result);

                //记录最后一个轨道片段的点
                result = RollercoasterPlay3Eraser.GetOrbitalEndPoint(realOrbitalListGb.GetChild(i).GetChild(realOrbitalListGb.GetChild(i).childCount - 1));
                allOrbitalAdsorbPoint.Add(result);
            }

        }

    }

    /// <summary>
    /// 轨道吸附回退
    /// </summary>
    public void OrbitalBackspace()
    {
        // Undo works only in edit or erase state.
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == GameState.edit || RollercoasterPlay3GameManagerNode.instance.playingStatu == GameState.erase)
        {
            // The newest stroke or object is the last child, because groups are appended as
            // strokes are drawn.
            int tempCount = realOrbitalListGb.childCount;
            if (tempCount > 0)
            {
                if (realOrbitalListGb.GetChild(tempCount - 1).tag == "Play3_prop" 
                    || realOrbitalListGb.GetChild(tempCount - 1).tag == "Play3_roundOrbital")
                {
                    RollercoasterPlay3Eraser.DeleteAnyTypeOrbital(realOrbitalListGb.GetChild(tempCount - 1).gameObject);
                }
                else
                {
                    // Segments are deleted from the last one backward, one call per child.
                    for (int i = realOrbitalListGb.GetChild(tempCount - 1).childCount - 1; i >= 0; i--)
                    {
                        //删除这一笔画
                        RollercoasterPlay3Eraser.DeleteAnyTypeOrbital(realOrbitalListGb.GetChild(tempCount - 1).GetChild(i).gameObject);
                    }
                }
                
                // The rebuild waits a frame, because objects removed with Destroy linger until the
                // end of the frame.
                StartCoroutine(ClearEmptyOrbital());
            }
        }

    }

    private IEnumerator ClearEmptyOrbital()
    {
        yield return null;
        ResetAdsorbPoint();
    }

    /// <summary>
    /// 获取可连接的轨道
    /// </summary>
    /// <param name="adsorbPoint"></param>
    /// <returns></returns>
    private OrbitalInfo GetAdsorbOrbital(Vector2 adsorbPoint)
    {
        // Matching uses exact equality against endpoints computed the same way as in
        // ResetAdsorbPoint. The first match in child order wins.
        OrbitalInfo orbitalInfo = new OrbitalInfo(){adsorbPosition = adsorbPoint};


        for (int i = 0; i < realOrbitalListGb.childCount; i++)
        {
            //圆球轨道
            if (realOrbitalListGb.GetChild(i).tag == "Play3_roundOrbital")
            {
                GameObject targetOribital = realOrbitalListGb.GetChild(i).gameObject;
                Vector2 adsorbPointStart = RollercoasterPlay3Prop.GetRoundOrbitalAdsorbPoint(targetOribital, 1);
                Vector2 adsorbPointEnd = RollercoasterPlay3Prop.GetRoundOrbitalAdsorbPoint(targetOribital, 2);

                if (adsorbPoint == adsorbPointStart || adsorbPoint == adsorbPointEnd)
                {
                    orbitalInfo.orbital = targetOribital;
                    return orbitalInfo;
                }
            }//小车
            else if (realOrbitalListGb.GetChild(i).tag == "Play3_prop")
            {
                GameObject targetOribital = realOrbitalListGb.GetChild(i).gameObject;
                Vector2 adsorbPointStart = RollercoasterPlay3Prop.GetPropAdsorbPoint(targetOribital, 1);
                Vector2 adsorbPointEnd = RollercoasterPlay3Prop.GetPropAdsorbPoint(targetOribital, 2);

                if (adsorbPoint == adsorbPointStart || adsorbPoint == adsorbPointEnd)
                {
                    orbitalInfo.orbital = targetOribital;
                    return orbitalInfo;
                }
            }
            else
            {
                //获取当前画的终点吸附点
                //获取当前已经画的轨迹中最后一个轨迹片段的终点
                GameObject targetOribital = realOrbitalListGb.GetChild(i).GetChild(realOrbitalListGb.GetChild(i).childCount - 1).gameObject;
                // For a stroke, the end is checked before the start. The object returned is the
                // matching segment, not its group.
                Vector2 adsorbPointEnd = RollercoasterPlay3Eraser.GetOrbitalEndPoint(targetOribital.transform);
                if (adsorbPoint == adsorbPointEnd)
                {
                    orbitalInfo.orbital = targetOribital;
                    return orbitalInfo;
                }

                //获取起点吸附点
                targetOribital = realOrbitalListGb.GetChild(i).GetChild(0).gameObject;
                adsorbPointEnd = targetOribital.transform.position;
                if (adsorbPoint == adsorbPointEnd)
                {
                    orbitalInfo.orbital = targetOribital;
                    return orbitalInfo;
                }
            }
            
        }

        // Null for points with no track, such as a raw press point from this stroke.
        return null;
    }

    private float GetLegalAngle(float current, float next)
    {
        // The smaller gap between two headings, from 0 to 180 for inputs in 0–360. Example: 350
        // and 10 give 340, returned as 20.
        float angle = Mathf.Abs(current - next);
        angle = angle > 180 ? 360 - angle : angle;
        return angle;
    }

}
