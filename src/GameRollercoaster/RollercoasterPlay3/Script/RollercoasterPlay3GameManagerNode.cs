/*
 * Runs one level of a rollercoaster drawing game. Init wires the toolbar buttons; one frame later
 * InitCheckpointData loads the level config and places the start and end points, the car, the
 * stars, the prop bar, the preset track and the obstacles. The integer playingStatu is state
 * shared by the buttons, the coroutines, Update and FixedUpdate. While it holds the gaming value,
 * FixedUpdate checks the car against the bounds and the end point and samples its speed. GameOver
 * stops the run, opens a success or failure node and saves the best star count. ResetGameData
 * returns the car and UI to edit mode for another try, while Reset reopens the whole level;
 * currentCheckpointId must already hold the level id when Init runs.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Miroza.Config;
using Miroza.UI;
using Miroza.Tutorial;
public class RollercoasterPlay3GameManagerNode : Node
{
    /// <summary>
    /// Static handle assigned in Init; the button lambdas, result callbacks and coroutines reach
    /// the node through it, so a second node would replace it.
    /// </summary>
    public static RollercoasterPlay3GameManagerNode instance;
    /// <summary>
    /// Page canvas x scale, read once in Init; it converts canvas-local widths to world offsets
    /// (end adsorb point) and back (preview orbital scale and size).
    /// </summary>
    public static float pageCanvasScale;
    /// <summary>
    /// Level id that keys the config lookup, the tutorial path choice and the saved record.
    /// </summary>
    public static int currentCheckpointId;
    public bool enableTutorial;
    public GameObject gameStartPoint;
    public GameObject gameEndPoint;
    public GameObject starPrefab;
    public Transform starList;
    /// <summary>
    /// Stars collected in the current run; GameOver compares it with minPassStarNum and the grading
    /// thresholds, and ResetGameData sets it back to 0.
    /// </summary>
    public int starNum;
    /// <summary>
    /// Latest speed sample in world units per second, written by ControlGameByCarSpeed.
    /// </summary>
    public float carCurrentSpeed;
    /// <summary>
    /// A moved car whose sampled speed stays below this value keeps adding to lowSpeedTime.
    /// </summary>
    public float carMinSpeed = 50f;
    /// <summary>
    /// Seconds of continuous low speed that end the run with GameOver(2); with a fixedDeltaTime of
    /// 0.02 that takes about 50 slow samples in a row.
    /// </summary>
    public float maxLowSpeedTime = 1f;
    public Transform starProgress;
    public Transform propBar;
    public Transform operationMenu;
    public GameObject operationUI;
    public GameObject testRunUI;
    public GameObject gameUI;
    public GameObject rollercoasterCar;
    public GameObject carImage;
    public GameObject btnGo;
    public GameObject btnPause;
    public GameObject btnPaintBrush;
    public GameObject btnEraser;
    public GameObject btnHidePropBar;
    public GameObject btnDisplayPreset;
    public GameObject btnBackspace;
    public Transform orbitalPrefabList;
    public Transform obstaclPrefabeList;
    public Transform presetOrbitalList;
    public Transform presetObstacleList;
    /// <summary>
    /// Force applied once along +x when Go starts a run; copied from the level config.
    /// </summary>
    public float startForce;
    /// <summary>
    /// Failures since the last success; at 2 the preset button appears, and showing the preset sets
    /// it to 1, so the next single failure shows the button again.
    /// </summary>
    private int continuousFailureNum;
    /// <summary>
    /// Rolling window of at most 10 speed samples filled by PushCarSpeed and cleared by
    /// ResetGameData.
    /// </summary>
    public List<float> carSpeedHistory=new List<float>();
    /// <summary>
    /// Anchored x of the prop bar in its shown position, captured after the bar is resized; the
    /// target when sliding the bar back in.
    /// </summary>
    private float propBarX;
    public float propBarMoveSpeed = 0.1f;
    [Range(0f,10f)]
    public float eraserRange = 5f;
    /// <summary>
    /// Seconds the car has spent in a row below carMinSpeed; reset on any fast sample or by
    /// ResetGameData.
    /// </summary>
    private float lowSpeedTime;
    /// <summary>
    /// Car world position at the previous speed sample; the distance from it gives the speed.
    /// </summary>
    public Vector2 lastFrameCarPosition;
    /// <summary>
    /// Car world position after level setup; the reset target, and the low-speed check ignores a
    /// car still sitting exactly here.
    /// </summary>
    private Vector2 carStartPosition;
    /// <summary>
    /// When true the preset track list is fully visible and no preset props or tracks are built.
    /// </summary>
    public bool isEditor;
    /// <summary>
    /// Current mode: GameState.edit, GameState.erase, the gaming value, or the raw values 4 (after
    /// GameOver), 5 (preset fade), 6 (tutorial opened) and 7 (backspace held). Update acts only on
    /// erase, FixedUpdate only on gaming.
    /// </summary>
    public int playingStatu;
    /// <summary>
    /// playingStatu saved when backspace is pressed and restored when it is released.
    /// </summary>
    public int backStatu;
    /// <summary>
    /// Alpha removed per frame by PresetOrbitalAnimation; 0.05 takes about 20 frames to fade from 1
    /// to 0.
    /// </summary>
    public float presetOrbitalAnimationSpeed = 0.05f;
    /// <summary>
    /// Static gate checked by OpenTutorial; set false after the level-1 failure tutorial and set
    /// true again by Back and the reset paths.
    /// </summary>
    public static bool isOpenTutorial=true;
    /// <summary>
    /// First grading value, the least stars needed for a success.
    /// </summary>
    public int minPassStarNum;

    /// <summary>
    /// Index of this game's entry in ModuleLocalData play data.
    /// </summary>
    private const int Play3Index = 3;
    public override void Init(params object[] args)
    {
        // instance is set before any coroutine starts, and both coroutines wait at least a frame,
        // so every button handler below is registered before level data or a tutorial appears.
        base.Init(args);
        if (isEditor)
        {
            presetOrbitalList.GetComponent<CanvasGroup>().alpha = 1;
        }
        instance = this;
        pageCanvasScale = PageManager.Instance.transform.localScale.x;
        StartCoroutine(InitCheckpointData());
        InitLanguage();

        if (enableTutorial)
        {
            StartCoroutine(StartTutorial());
        }
        #region 开始按钮
        // Go works as a toggle: when not in a run it starts one, otherwise it stops the run and
        // restores edit mode through ResetGameData.
        UGUIEventListener.Get(btnGo).onClick = (a) =>
        {
            if (playingStatu != (int)RollercoasterPlay3GameStatuType.gaming)//开始
            {
                AudioManager.Instance.PlaySfx("Voice_Forward", false);
                Rigidbody2D rb = rollercoasterCar.GetComponent<Rigidbody2D>();
                // The body must be non-kinematic for the start force and gravity to move it.
                rb.isKinematic = false;
                rb.AddForce(Vector2.right * startForce);
                playingStatu = (int)RollercoasterPlay3GameStatuType.gaming;
                operationUI.SetActive(false);
                testRunUI.SetActive(true);
                // Collision handling runs only during a run; GameOver and ResetGameData turn it
                // off again.
                rollercoasterCar.GetComponent<RollercoasterPlay3CollisionHandle>().enabled = true;
                btnGo.transform.Find("Stop/Stop").gameObject.SetActive(true);
                btnDisplayPreset.SetActive(false);
            }
            else//停止
            {
                ResetGameData();
            }
        };
        #endregion
        #region 暂停按钮
        UGUIEventListener.Get(btnPause).onClick = (a) =>
        {
            // The pause node gets three callbacks in order: go back a page, restart the level,
            // resume. The tutorial UI is hidden while the pause node shows and each callback shows
            // it again.
            PageManager.Instance.CurrentPage.AddNode<GamePauseNode>(true,
                (UnityAction)(() =>
                {
                   if(RollercoasterPlay3GameManagerNode.instance.enableTutorial)
                   {
                       TutorialUIManager.Instance.Show();
                   }
                    Back();
                }),
                (UnityAction)(() =>
                {
                   if(RollercoasterPlay3GameManagerNode.instance.enableTutorial)
                   {
                       TutorialUIManager.Instance.Show();
                       TutorialManager.Instance.StopTutorial();
                   }
                    // Reset closes this node and reopens the level, so the tutorial gate is
                    // re-armed for the fresh level.
                    Reset();
                    RollercoasterPlay3GameManagerNode.isOpenTutorial = true;
                }),
                (UnityAction)(() =>
                {
                    GamePauseNode gpn = PageManager.Instance.CurrentPage.GetNode<GamePauseNode>();
                    gpn.Close(true);
                    if(RollercoasterPlay3GameManagerNode.instance.enableTutorial)
                    {
                        TutorialUIManager.Instance.Show();
                    }
                })
                );

            if(RollercoasterPlay3GameManagerNode.instance.enableTutorial)
            {
                TutorialUIManager.Instance.Hide();
            }
        };
        #endregion
        #region 画笔按钮
        UGUIEventListener.Get(btnPaintBrush).onClick = (a) =>
        {
            // Brush and eraser only switch the mode; the erasing itself happens in Update.
            playingStatu = GameState.edit;
        };
        #endregion
        #region 橡皮擦按钮
        UGUIEventListener.Get(btnEraser).onClick = (a) =>
        {
            playingStatu = GameState.erase;
        };
        #endregion
        #region 隐藏道具栏按钮
        UGUIEventListener.Get(btnHidePropBar).onClick = (a) =>
        {
            // Rotates the arrow 180 degrees on each click so it points the way the bar will move
            // next.
            btnHidePropBar.transform.localEulerAngles += Vector3.forward * 180;
            RectTransform rtf = propBar.GetComponent<RectTransform>();
            // An x of at least 0 means the bar is in view, so it slides left by its own width
            // (width 680 gives target x -680); otherwise it slides back to propBarX.
            if (rtf.anchoredPosition.x >= 0)
            {
                StartCoroutine(MovePropBar(rtf, rtf.anchoredPosition3D, new Vector3(-rtf.rect.width, rtf.anchoredPosition.y, 0)));
            }
            else
            {
                StartCoroutine(MovePropBar(rtf, rtf.anchoredPosition3D,new Vector3(propBarX, rtf.anchoredPosition.y, 0)));
            }
        };
        #endregion
        #region 显示预设按钮
        UGUIEventListener.Get(btnDisplayPreset).onClick = (a) =>
        {
            btnGo.SetActive(false);
            // Mode 5 is neither edit, erase nor gaming, so input and simulation stay idle while
            // the preset fades; Go stays hidden until the fade ends.
            playingStatu = 5;
            // Restarting the counter at 1 lets one more failure bring the button back.
            continuousFailureNum = 1;

            btnDisplayPreset.SetActive(false);
            // The player's track and brackets are hidden so only the preset shows while it fades
            // from alpha 1.
            RollercoasterPlay3Orbital.instance.bracketListGb.gameObject.SetActive(false);
            RollercoasterPlay3Orbital.instance.realOrbitalListGb.gameObject.SetActive(false);
            presetOrbitalList.GetComponent<CanvasGroup>().alpha = 1;
            StartCoroutine(PresetOrbitalAnimation(presetOrbitalAnimationSpeed));
        };
        #endregion
        #region 删除按钮
        // While the button is down, mode 7 keeps the eraser in Update inactive; onUp restores the
        // saved mode.
        UGUIEventListener.Get(btnBackspace).onDown = (a) =>
        {
            backStatu = playingStatu;
            playingStatu = 7;
        };
        UGUIEventListener.Get(btnBackspace).onClick = (a) =>
        {
            // Each click removes track through OrbitalBackspace.
            RollercoasterPlay3Orbital.instance.OrbitalBackspace();
        };
        UGUIEventListener.Get(btnBackspace).onUp = (a) =>
        {
            playingStatu = backStatu;
        };
        #endregion
    }
    private IEnumerator StartTutorial()
    {
        // Waits one frame, then opens the tutorial for this level; only levels 1, 2 and 3 have
        // one.
        yield return null;

        if(currentCheckpointId==1)
        {
            StartCoroutine(OpenTutorial("APP/Game_P3_101"));
        }
        else if(currentCheckpointId==2)
        {
            StartCoroutine(OpenTutorial("APP/Game_P3_201"));
        }
        else if(currentCheckpointId==3)
        {
            StartCoroutine(OpenTutorial("APP/Game_P3_301"));
        }
    }
    public IEnumerator OpenTutorial(string tutorialPath, System.Action callback = null)
    {
        // Waits to the end of the frame, then does nothing if isOpenTutorial is false.
        yield return new WaitForEndOfFrame();

        if (isOpenTutorial)
        {
            // Mode 6 keeps Update and FixedUpdate idle while the tutorial runs; on level 1 Go is
            // also hidden.
            playingStatu = 6;
            if (currentCheckpointId == 1)
            {
                btnGo.SetActive(false);
            }
            TutorialManager.Instance.StartTutorial(tutorialPath);
            if (callback != null)
            {
                // The callback runs only when the tutorial actually starts.
                callback();
            }
        }
    }
    /// <summary>
    /// 返回
    /// </summary>
    void Back()
    {
        // The tutorial is stopped and the gate re-armed before the previous page opens, so the
        // next visit starts its tutorial again.
        if (enableTutorial)
        {
            TutorialManager.Instance.StopTutorial();
        }
        RollercoasterPlay3GameManagerNode.isOpenTutorial = true;
        PageManager.Instance.OpenLastPage();
    }
    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        // Closes this node first, then opens a fresh level with the same id, then closes any
        // pause, success or failure node on the current page.
        DestroyCurrent();
        RollercoasterPlay3Page.OpenCheckpoint(currentCheckpointId);
        CloseStatementsNode();
    }
    private void DestroyCurrent()
    {
        this.Close(true);
    }
    private void CloseStatementsNode()
    {
        GamePauseNode gamePauseNode = PageManager.Instance.CurrentPage.GetNode<GamePauseNode>();
        // Each node is closed only if it is present, so calling this with none open is harmless.
        if (gamePauseNode)
        {
            gamePauseNode.Close(true);
        }
        GameSuccessNode gameSuccessNode = PageManager.Instance.CurrentPage.GetNode<GameSuccessNode>();
        if (gameSuccessNode)
        {
            gameSuccessNode.Close(true);
        }
        GameFailureNode gameFailureNode = PageManager.Instance.CurrentPage.GetNode<GameFailureNode>();
        if (gameFailureNode)
        {
            gameFailureNode.Close(true);
        }
    }
    /// <summary>
    /// 游戏结束后重置数据
    /// </summary>
    public void ResetGameData()
    {
        // Prepares another run without rebuilding the level: the player's track and props stay,
        // and the car goes back to carStartPosition with no motion.
        starNum = 0;
        //------------------
        playingStatu = GameState.edit;
        operationUI.SetActive(true);
        testRunUI.SetActive(false);
        // The toggles are reset so the buttons match edit mode with the brush selected.
        btnGo.GetComponent<Toggle>().isOn = false;
        rollercoasterCar.transform.position = carStartPosition;
        carImage.transform.position = carStartPosition;
        carImage.transform.localEulerAngles = Vector3.zero;
        // Resetting the previous sample stops the first new sample from counting the jump back to
        // the start as speed.
        lastFrameCarPosition = carStartPosition;
        lowSpeedTime = 0;
        Rigidbody2D rb = rollercoasterCar.GetComponent<Rigidbody2D>();
        rb.isKinematic = false;
        // Restores the body's drag and gravity scale and clears all motion.
        rb.drag = 0;
        rb.gravityScale = 100;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
        rollercoasterCar.GetComponent<RollercoasterPlay3CollisionHandle>().enabled = false;
        btnGo.transform.Find("Stop/Stop").gameObject.SetActive(false);
        btnPaintBrush.GetComponent<Toggle>().isOn = true;
        btnEraser.GetComponent<Toggle>().isOn = false;
        //------------------
        foreach (Transform item in starList)
        {
            // Each star is re-initialized so it can be collected again.
            item.GetComponent<RollercoasterPlay3Star>().Init();
        }
        // Sets the progress fill width to 0 and keeps its height: Vector2.up times height gives
        // (0, height).
        starProgress.GetChild(0).GetComponent<RectTransform>().sizeDelta = Vector2.up * starProgress.GetChild(0).GetComponent<RectTransform>().rect.height;
        //------------------
        foreach (Transform item in RollercoasterPlay3Orbital.instance.realOrbitalListGb)
        {
            // For every round orbital in the real and preset lists, child 1 is hidden and child 2
            // shown again.
            if (item.tag == "Play3_roundOrbital")
            {
                item.GetChild(1).gameObject.SetActive(false);
                item.GetChild(2).gameObject.SetActive(true);
            }
        }
        foreach (Transform item in RollercoasterPlay3Orbital.instance.presetOrbitalListGb)
        {
            if (item.tag == "Play3_roundOrbital")
            {
                item.GetChild(1).gameObject.SetActive(false);
                item.GetChild(2).gameObject.SetActive(true);
            }
        }
        // Clears the speed window so averages for the next run ignore the last one.
        carSpeedHistory.Clear();
    }
    /// <summary>
    /// 显示预设动画(淡入淡出)
    /// </summary>
    /// <param name="speed"></param>
    /// <returns></returns>
    private IEnumerator PresetOrbitalAnimation(float speed)
    {
        // Each call lowers the alpha once, copies it to the preset bracket group, waits to the end
        // of the frame and starts itself again until alpha reaches 0.
        presetOrbitalList.GetComponent<CanvasGroup>().alpha -= speed;
        float alpha = presetOrbitalList.GetComponent<CanvasGroup>().alpha;
        RollercoasterPlay3Orbital.instance.presetBracketListGb.GetComponent<CanvasGroup>().alpha = alpha;

        yield return new WaitForEndOfFrame();
        if (alpha > 0)
        {
            StartCoroutine(PresetOrbitalAnimation(speed));
        }
        else
        {
            // When the fade ends the mode returns to whichever tool toggle is on, the alpha is
            // forced to exactly 0, and the player's track, brackets and Go come back.
            playingStatu = btnPaintBrush.GetComponent<Toggle>().isOn ? GameState.edit : GameState.erase;
            presetOrbitalList.GetComponent<CanvasGroup>().alpha = 0;
            RollercoasterPlay3Orbital.instance.bracketListGb.gameObject.SetActive(true);
            RollercoasterPlay3Orbital.instance.realOrbitalListGb.gameObject.SetActive(true);

            btnGo.SetActive(true);
        }
    }
    /// <summary>
    /// 初始化关卡数据
    /// </summary>
    /// <returns></returns>
    private IEnumerator InitCheckpointData()
    {
        //等待配置数据创建
        yield return new WaitForEndOfFrame();

        // Every level starts in edit mode.
        playingStatu = GameState.edit;//初始状态设为![1.编辑]
        //读取关卡配置
        RollerCoasterPlay3CheckpointItem checkpoint = ConfigUtils.GetConfig<RollerCoasterPlay3CheckpointConfig>().GetById(currentCheckpointId);
        //起点终点的位置/添加吸附点
        gameStartPoint.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, checkpoint.startHeight);
        // Start and end points move only on y, to the heights from the config.
        gameEndPoint.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, checkpoint.endHeight);
        // The start point's first child gives the adsorb point where the track starts.
        RollercoasterPlay3Orbital.instance.allOrbitalAdsorbPoint.Add(gameStartPoint.transform.GetChild(0).position);
        // The end adsorb point is the end child's position moved left by its width converted to
        // world units; width 100 at scale 0.5 moves it 50 units.
        RollercoasterPlay3Orbital.instance.allOrbitalAdsorbPoint.Add(gameEndPoint.transform.GetChild(0).position-Vector3.right* gameEndPoint.transform.GetChild(0).GetComponent<RectTransform>().rect.width*pageCanvasScale);
        //小车
        int rollercoasterCarRelativeHeight = 108;//小车图片大小140，碰撞器Y轴偏移为32
        // Only y is set; x keeps its value from the scene.
        rollercoasterCar.GetComponent<RectTransform>().anchoredPosition = new Vector2(rollercoasterCar.GetComponent<RectTransform>().anchoredPosition.x, checkpoint.startHeight - rollercoasterCarRelativeHeight);
        lastFrameCarPosition = rollercoasterCar.transform.position;
        // Start position is read in world space after placement, matching the position checks in
        // FixedUpdate.
        carStartPosition = rollercoasterCar.transform.position;
        carImage.transform.position = carStartPosition;
        //起点的力
        startForce = checkpoint.startForce;

        //星
        SetStarProgressBar(checkpoint.grading);
        // One star is created per starInfo entry, each entry a local position under starList.
        foreach (Vector2 item in checkpoint.starInfo)
        {
            GameObject star = Instantiate(starPrefab);
            star.transform.SetParent(starList);
            star.transform.localPosition = item;
            star.transform.localScale = Vector3.one;
        }

        //道具栏
        GridLayoutGroup propGlg = propBar.GetComponent<GridLayoutGroup>();
        // Width is count times (cell + spacing) plus one spacing; 3 props with cell 200 and
        // spacing 20 give 3 × 220 + 20 = 680. Height is fixed at 350.
        propBar.GetComponent<RectTransform>().sizeDelta = new Vector2(checkpoint.props.Count * (propGlg.cellSize.x + propGlg.spacing.x) + propGlg.spacing.x, 350);//调整道具栏宽度

        // Captured after resizing so sliding the bar back restores this exact x.
        propBarX = propBar.GetComponent<RectTransform>().anchoredPosition.x;
        // Placed after the bar is resized, since the menu position depends on the bar's width.
        SetOperationMenuPosition();
        if(checkpoint.props.Count==0)
        {
            btnHidePropBar.SetActive(false);
        }
        // Each prop row: [0] name of the child in propBar and orbitalPrefabList, [1] count text,
        // [2] segment count, [3] angle in degrees.
        foreach (string[] item in checkpoint.props)
        {
            Transform propItem = propBar.Find(item[0]);
            propItem.gameObject.SetActive(true);//打开对应道具
            propItem.GetComponent<RollercoasterPlay3Prop>().number.text=item[1];
            propItem.localScale = Vector3.one;
            propItem.GetChild(0).localEulerAngles = Vector3.forward * float.Parse(item[3]);

            //创建道具轨道数量
            Transform firstSegment = orbitalPrefabList.Find(propItem.name).GetChild(0);
            // Copies are made from a separate clone of the first segment, which is destroyed after
            // the loop.
            GameObject segmentCopy = Instantiate(firstSegment.gameObject);
            // A count of 1 or less adds nothing; 3 adds two copies, giving three segments under
            // the parent.
            int segmentCount = int.Parse(item[2]);
            if (segmentCount > 1)
            {
                for (int j = 1; j < segmentCount; j++)
                {
                    GameObject orbitalObj = Instantiate(segmentCopy);
                    orbitalObj.transform.name = firstSegment.name;
                    orbitalObj.transform.SetParent(firstSegment.parent);
                    orbitalObj.transform.localScale = Vector3.one;
                    orbitalObj.GetComponent<RectTransform>().sizeDelta = firstSegment.GetComponent<RectTransform>().rect.size;
                }
            }
            Destroy(segmentCopy);//删除原数据

            //根据道具角度调整创建的轨道
            firstSegment.parent.localEulerAngles = Vector3.forward * float.Parse(item[3]);
            firstSegment.parent.localScale = Vector3.one;

            //计算轨道的父物体碰撞器
            if (firstSegment.parent.GetComponent<BoxCollider2D>())
            {
                float offset = 0;
                if (firstSegment.name == RollercoasterPlay3Tool.orbitalNo_uniform)//1引力场造成的补偿，原尺寸中心是左下角，并有中心偏移量）
                {
                    // Offset is 0.6 of the segment height, and the collider centre moves right by
                    // half of it.
                    offset = firstSegment.GetComponent<RectTransform>().rect.height * 0.6f;
                    firstSegment.parent.GetComponent<BoxCollider2D>().offset = new Vector2(offset * 0.5f, 0);
                }
                // Collider width is the parent's child count times segment width plus the offset;
                // 4 children of width 50 with no offset give 200.
                float width = firstSegment.parent.childCount * firstSegment.GetComponent<RectTransform>().rect.width + offset;
                float height = firstSegment.GetComponent<RectTransform>().rect.height;
                firstSegment.parent.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
            }
        }
        //预制道具和轨道（编辑状态不创建预制）
        if (!isEditor)
        {
            //创建预制道具和轨道
            foreach (string[] item in checkpoint.presetProps)
            {
                GameObject orbitalObj = Instantiate(orbitalPrefabList.Find(item[0]).gameObject);
                // Props and round orbitals go straight into the preset list at scale 1; other
                // pieces go to the preview list, scaled by 1/pageCanvasScale, with width length ×
                // scale and the shared orbital height.
                if (orbitalObj.tag == "Play3_prop" || orbitalObj.tag == "Play3_roundOrbital")
                {
                    orbitalObj.transform.SetParent(RollercoasterPlay3Orbital.instance.presetOrbitalListGb);
                    orbitalObj.transform.localScale = Vector3.one;
                }
                else
                {
                    orbitalObj.transform.SetParent(RollercoasterPlay3Orbital.instance.previewOrbitalListGb);
                    orbitalObj.transform.localScale = Vector3.one / pageCanvasScale;
                    orbitalObj.GetComponent<RectTransform>().sizeDelta = new Vector2(float.Parse(item[3]) * pageCanvasScale, RollercoasterPlay3Orbital.instance.orbitalHeight);
                }
                orbitalObj.transform.localPosition = new Vector2(float.Parse(item[1]), float.Parse(item[2]));
                orbitalObj.transform.localEulerAngles = Vector3.forward * float.Parse(item[4]);
            }
            //生成预制支架
            List<GameObject> tempList = new List<GameObject>();
            foreach (Transform item in RollercoasterPlay3Orbital.instance.previewOrbitalListGb)
            {
                tempList.Add(item.gameObject);
            }
            foreach (Transform item in RollercoasterPlay3Orbital.instance.presetOrbitalListGb)
            {
                if (item.tag == "Play3_prop")
                {
                    RollercoasterPlay3Prop.CreatePropBracket(item.gameObject, RollercoasterPlay3Orbital.instance.presetBracketListGb);
                }
                else
                {
                    // Preset pieces that are not props have their child 3 shown.
                    item.GetChild(3).gameObject.SetActive(true);
                }
            }
            RollercoasterPlay3Orbital.instance.CreateRealOrbital(new List<GameObject>(), tempList, presetOrbitalList, true);
            RollercoasterPlay3Orbital.instance.CreateBracket(true);
            foreach (Collider2D item in presetOrbitalList.GetComponentsInChildren<Collider2D>(true))
            {
                // Every preset collider, inactive ones included, becomes a trigger, so it reports
                // overlaps but does not physically block the car.
                item.isTrigger = true;
            }
            // Unity destroys objects at the end of the frame, so destroying while iterating the
            // children here does not change the loop.
            foreach (Transform item in RollercoasterPlay3Orbital.instance.previewOrbitalListGb)//销毁临时物体
            {
                Destroy(item.gameObject);
            }
        }
        //预制障碍物
        foreach (string[] item in checkpoint.presetObstacles)
        {
            // Each obstacle row: [0] prefab name, [1] and [2] local position, [3] uniform scale
            // for x and y, [4] angle.
            GameObject obstacle = Instantiate(obstaclPrefabeList.Find(item[0]).gameObject);
            obstacle.transform.SetParent(presetObstacleList);
            obstacle.transform.localPosition = new Vector2(float.Parse(item[1]), float.Parse(item[2]));
            obstacle.transform.localScale = new Vector3(float.Parse(item[3]), float.Parse(item[3]), 1);
            obstacle.transform.localEulerAngles = Vector3.forward * float.Parse(item[4]);
        }
    }
    private void InitLanguage()
    {
        //能量条文字
        Text tempText= testRunUI.transform.Find("EnergyConversion/PotentialEnergy/Text").GetComponent<Text>();
        // These labels hold numeric localization ids in the scene; each is replaced by the text
        // for that id.
        tempText.text = LocalizationConfig.Instance.GetStringById(int.Parse(tempText.text));
        tempText = testRunUI.transform.Find("EnergyConversion/KineticEnergy/Text").GetComponent<Text>();
        tempText.text = LocalizationConfig.Instance.GetStringById(int.Parse(tempText.text));
        //道具名字
        foreach (Transform item in propBar)
        {
            // Only prop-bar children tagged as props or round orbitals have a name label to
            // localize.
            if (item.tag == "Play3_roundOrbital"||item.tag=="Play3_prop")
            {
                tempText = item.GetComponent<RollercoasterPlay3Prop>().propName;
                tempText.text = LocalizationConfig.Instance.GetStringById(int.Parse(tempText.text));
            }
        }
    }
    private void SetStarProgressBar(string[] gradings)
    {
        // gradings[0] to [2] are the star thresholds for 1, 2 and 3 stars, written into the
        // progress bar; GameOver reads them back from those texts.
        minPassStarNum = int.Parse(gradings[0]);
        starProgress.Find("1").FindChild("Num").GetComponent<Text>().text = gradings[0];
        starProgress.Find("2").FindChild("Num").GetComponent<Text>().text = gradings[1];
        starProgress.Find("3").FindChild("Num").GetComponent<Text>().text = gradings[2];
    }
    public void GameOver(int type)
    {
        // Mode 4 stops FixedUpdate from checking again, so a run ends only once; type 0 is
        // success, 2 low speed, 3 end reached with too few stars, 4 out of bounds or missed end,
        // plus the crush value.
        rollercoasterCar.GetComponent<RollercoasterPlay3CollisionHandle>().enabled = false;
        playingStatu = 4;
        switch (type)
        {
            case 0://success
                AudioManager.Instance.PlaySfx("Voice_Yeah",false);
                continuousFailureNum = 0;
                //成功节点
                GameSuccessNode sn = PageManager.Instance.CurrentPage.AddNode<GameSuccessNode>(true) as GameSuccessNode;
                // Starts at 1 and rises by threshold; with thresholds 2/4/6 and starNum 5 the
                // result is 2 stars.
                int curStar = 1;
                int threeStarNum = int.Parse(starProgress.Find("3/Num").GetComponent<Text>().text);
                if (starNum >= int.Parse(starProgress.Find("2/Num").GetComponent<Text>().text))
                {
                    curStar = 2;
                }
                if (starNum >= int.Parse(starProgress.Find("3/Num").GetComponent<Text>().text))
                {
                    curStar = 3;
                }
                // starNum * 100 / threeStarNum is integer division: 5 stars of 6 gives 83. The
                // clamp caps the shown value at 99.
                float efficiency = starNum * 100 / threeStarNum;
                efficiency = Mathf.Clamp(efficiency, 0, 99);
                sn.SetAttribute(LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" +ModuleInfo.GetLevelItem().param, true, curStar, LocalizationConfig.Instance.GetStringById(30012), LocalizationConfig.Instance.GetStringById(2003, efficiency.ToString("F0")));
                if(curStar.Equals(3))
                {
                    sn.SetShareData(ShareType.Play3, "");
                }
                sn.SetAction("BtnGroup/BtnReset", () =>
                {
                    Reset();
                    RollercoasterPlay3GameManagerNode.isOpenTutorial = true;
                });
                sn.SetAction("BtnGroup/BtnContinue", Back);
                //保存数据
                int record = Mathf.Max(starNum, int.Parse(ModuleLocalData.Instance.GetPlayData[Play3Index][currentCheckpointId.ToString()].RecordData));//记录只在被打破时更新
                // Level 1 passes 1 as the last argument, every other level passes 0.
                if(currentCheckpointId==1)
                {
                    ModuleLocalData.Instance.UpdatePlayData(Play3Index, currentCheckpointId.ToString(), curStar, record.ToString(),true,1);
                }
                else
                {
                    ModuleLocalData.Instance.UpdatePlayData(Play3Index, currentCheckpointId.ToString(), curStar, record.ToString(),true,0);
                }

                if(enableTutorial)
                {
                    TutorialManager.Instance.StopTutorial();
                }
                break;
            default:
                // On level 1 with tutorials, any failure starts the follow-up tutorial instead of
                // a failure node, and the closed gate stops OpenTutorial from starting another.
                if (currentCheckpointId==1&&enableTutorial)
                {
                    TutorialManager.Instance.StopTutorial();
                    TutorialManager.Instance.StartTutorial("APP/Game_P3_102");
                    RollercoasterPlay3GameManagerNode.isOpenTutorial = false;
                    break;
                }
                else
                {
                    if (enableTutorial)
                    {
                        TutorialUIManager.Instance.Hide();
                    }

                    // A second failure in a row reveals the preset button.
                    continuousFailureNum++;
                    if (continuousFailureNum >= 2)
                    {
                        btnDisplayPreset.SetActive(true);
                    }

                    GameFailureNode gfn = PageManager.Instance.CurrentPage.AddNode<GameFailureNode>(true) as GameFailureNode;
                    // The type picks the failure message; type 3 also plays the success voice even
                    // though the level fails.
                    switch (type)
                    {
                        case (int)RollercoasterPlay3GameOverResultType.crush:
                            gfn.SetAttribute(LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" +ModuleInfo.GetLevelItem().param, LocalizationConfig.Instance.GetStringById(30008));
                            break;
                        case 2:
                            gfn.SetAttribute(LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" +ModuleInfo.GetLevelItem().param, LocalizationConfig.Instance.GetStringById(30010));
                            break;
                        case 3:
                            gfn.SetAttribute(LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" +ModuleInfo.GetLevelItem().param, LocalizationConfig.Instance.GetStringById(30009));
                            AudioManager.Instance.PlaySfx("Voice_Yeah",false);
                            break;
                        case 4:
                            gfn.SetAttribute(LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" +ModuleInfo.GetLevelItem().param, LocalizationConfig.Instance.GetStringById(30011));
                            break;
                    }
                    gfn.SetAction("BtnBack", () =>
                    {
                        if (enableTutorial)
                        {
                            TutorialUIManager.Instance.Show();
                        }

                        Back();
                    });
                    gfn.SetAction("BtnReset", () =>
                    {
                        if (enableTutorial)
                        {
                            TutorialUIManager.Instance.Show();
                        }

                        // Closes the failure node and resets the run; the level is not rebuilt.
                        gfn.Close(false);
                        instance.ResetGameData();
                    });
                }
                break;
        }
    }
    private void Update()
    {
        //橡皮擦擦除轨道
        if (Time.timeScale == 1)
        {
            if (playingStatu == GameState.erase)
            {
                if (InputUtils.OnPressed(0))
                {
                    // Layer 5 is Unity's UI layer, so a press that starts on a selected UI element
                    // keeps the game UI visible.
                    if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null || ((UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.layer) != 5))//防止UI层
                        instance.DisableOrDisplayUI(false);
                }
                else if (InputUtils.OnHeld(0))
                {
                    // While held, every real orbital within the eraser radius of the touch is
                    // deleted, and the adsorb points are rebuilt afterwards.
                    List<GameObject> orbitalList = RollercoasterPlay3Orbital.instance.allRealOrbitalList;

                    for (int i = 0; i < orbitalList.Count; i++)
                    {
                        if (((Vector2)orbitalList[i].transform.position - InputUtils.GetTouchPosition(0)).sqrMagnitude < GetEraserRangeSqr())
                        {
                            RollercoasterPlay3Eraser.DeleteOrdinaryOrbital(orbitalList[i]);
                        }
                    }
                    RollercoasterPlay3Orbital.instance.ResetAdsorbPoint();
                }
                else if (InputUtils.OnReleased(0))
                {
                    // Releasing the touch shows the game UI again.
                    instance.DisableOrDisplayUI(true);
                }
            }
        }
    }
    private float GetEraserRangeSqr()
    {
        // Radius is screen width × eraserRange / 100; 1080 px at 5 gives 54, squared 2916,
        // compared with squared distances so no square root is needed.
        float range = Screen.width * eraserRange * 0.01f;
        return range * range;
    }
    private void FixedUpdate()
    {
        //游戏结束
        if (Time.timeScale == 1)
        {
            if (playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
            {
                // Dropping to y 0 or below or moving left of x 0 fails the run.
                if (rollercoasterCar.transform.position.y <= 0 || rollercoasterCar.transform.position.x < 0)//失败
                {
                    GameOver(4);
                }
                else if (rollercoasterCar.transform.position.x > gameEndPoint.transform.position.x)
                {
                    // Past the end x, the car must be below the end point and above its first
                    // child; that band is the finish, any other height fails.
                    if (rollercoasterCar.transform.position.y < gameEndPoint.transform.position.y)
                    {
                        if (rollercoasterCar.transform.position.y > gameEndPoint.transform.GetChild(0).position.y)//成功
                        {
                            // Reaching the finish with fewer than minPassStarNum stars ends with
                            // type 3 instead of success.
                            if (starNum >= minPassStarNum)
                            {
                                GameOver(0);
                            }
                            else
                            {
                                GameOver(3);
                            }
                        }
                        else
                        {
                            GameOver(4);//失败
                        }
                    }
                    else
                    {
                        GameOver(4);//失败
                    }
                }
                // Sampled every fixed step during a run, including the step that ended it;
                // ControlGameByCarSpeed checks playingStatu again before ending a run for low
                // speed.
                StartCoroutine(ControlGameByCarSpeed());
            }
        }
    }
    private void PushCarSpeed(float speed)
    {
        // Keeps the last 10 samples; an 11th drops the oldest.
        carSpeedHistory.Add(speed);
        if(carSpeedHistory.Count>10)
        {
            carSpeedHistory.RemoveAt(0);
        }
    }
    public float GetCurrentAverageSpeed()
    {
        // When there are at least two samples, a zero first sample and a zero last sample are left
        // out: [0, 10, 20, 0] gives (10 + 20) / 2 = 15. One sample is averaged as is, and an empty
        // list gives 0.
        float sum = 0;

        int count = 0;
        if(carSpeedHistory.Count>1)
        {
            if(carSpeedHistory[0]==0)
            {
                count = 1;
            }
        }

        int loopBoundary = carSpeedHistory.Count;
        if(carSpeedHistory.Count>1)
        {
            if(carSpeedHistory[carSpeedHistory.Count-1]==0)
            {
                loopBoundary = carSpeedHistory.Count - 1;
            }
        }

        for (int i = count; i < loopBoundary; i++)
        {
            sum += carSpeedHistory[i];
        }

        int totalCount = loopBoundary - count;
        
        if(totalCount<=0)
        {
            return 0;
        }
        else
        {
            return sum / totalCount; 
        }
    }
    private IEnumerator ControlGameByCarSpeed()
    {
        // Waits to the end of the frame, then measures how far the car moved since the last
        // sample.
        yield return new WaitForEndOfFrame();
        Vector2 tempPos = rollercoasterCar.transform.position;
        //速度
        float dist = Vector2.Distance(tempPos, lastFrameCarPosition);
        // Distance over fixedDeltaTime: 2 units with 0.02 gives 100.
        instance.carCurrentSpeed = dist / Time.fixedDeltaTime;


        instance.PushCarSpeed(instance.carCurrentSpeed);

        //低速判定
        if (tempPos != carStartPosition && instance.carCurrentSpeed < carMinSpeed)
        {
            lowSpeedTime += Time.fixedDeltaTime;
        }
        else
        {
            lowSpeedTime = 0;
        }
        // The mode check keeps a run already ended this step from ending again with type 2.
        if (lowSpeedTime >= maxLowSpeedTime && playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
        {
            GameOver(2);
        }
        else
        {
            // The previous position advances only when the run goes on.
            lastFrameCarPosition = tempPos;
        }
    }
    private void SetOperationMenuPosition()
    {
        int distance = 15;
        // The menu sits 15 units right of the bar's right edge, computed from the bar's local x
        // plus its width.
        operationMenu.localPosition = new Vector3(propBar.localPosition.x + propBar.GetComponent<RectTransform>().rect.width + distance, operationMenu.localPosition.y, 0);
    }
    private IEnumerator MovePropBar(RectTransform rtf, Vector3 startPosition, Vector3 targetPosition, float progress = 0)
    {
        // Each fixed update places the bar at the Lerp fraction progress and moves the menu with
        // it, then starts again with progress raised by propBarMoveSpeed until progress reaches 1;
        // Lerp clamps, so any overshoot lands on the target.
        yield return new WaitForFixedUpdate();
        rtf.anchoredPosition3D = Vector3.Lerp(startPosition, targetPosition, progress);
        SetOperationMenuPosition();
        if (progress < 1)
        {
            progress += propBarMoveSpeed;
            StartCoroutine(MovePropBar(rtf,startPosition,targetPosition, progress));
        }
    }

    /// <summary>
    /// 显示或隐藏UI
    /// </summary>
    public void DisableOrDisplayUI(bool isDisplay)
    {
        // Only the alpha changes; the game UI objects stay active.
        instance.gameUI.GetComponent<CanvasGroup>().alpha = isDisplay? 1 : 0;
    }
}
