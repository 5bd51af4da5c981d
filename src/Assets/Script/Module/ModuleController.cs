/*
 * Builds and runs a board of configured step points and a tip ball that hops across them. Start
 * loads the configs, binds each step id to a scene transform, restores each step's saved state and
 * art, and places the ball on the saved step facing the next visible one. TipBallMove reads the
 * targetPoints that GetMoveNumber fills, so GetMoveNumber must run first; the move ends in
 * TipBallMoveDone, which goes through StartTutorial to ExecuteStep. ExecuteStep dispatches on the
 * step type to pages, scenes, video or prompts, and FinishStep and ReadyStep write step state into
 * ModuleLocalData. Static actions let other code hook module start, ball moves and step art.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Miroza.Config;
using Miroza.Tutorial;
using Miroza.UI;
using Config = Miroza.Config.ConfigUtils;

public class ModuleController : MonoBehaviour {
    /// <summary>
    /// Scene singleton: Awake publishes this component and OnDestroy clears it, so Instance is null
    /// before Awake and after destruction.
    /// </summary>
    static ModuleController _instance;
    /// <summary>
    /// Invoked once, at the very end of Start, after the module page has been opened.
    /// </summary>
    public static Action StartModuleCallback;
    /// <summary>
    /// Keyed by step config id. Start steps map to their "body" child, Explore steps to their
    /// "TipballPosition" child, and every other type to the grid child itself. Several methods
    /// reach entries by id arithmetic (Step + 1, ids from 2 upward), so a missing id throws
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<int, Transform> stepTransforms = new Dictionary<int, Transform>();
    Dictionary<int, GameObject> starGameObjects = new Dictionary<int, GameObject>();

    Transform gridParent;

    /// <summary>
    /// Scale units per second for the TransformEffect grow and shrink; at 30, growing from 0 to 6
    /// takes about 0.2 seconds.
    /// </summary>
    float TransformEffectSpeed = 30;

    GameObject Mark;
    Transform boxTransform;

    /// <summary>
    /// World positions rolled by GetSteps. The ball lands on the second-to-last entry and only
    /// faces the last one, so n entries make n - 1 hops.
    /// </summary>
    List<Vector3> targetPoints = new List<Vector3>();

    public static ModuleController Instance {
        get {
            return _instance;
        }
    }

    void Awake() {
        _instance = this;
    }

    void OnDestroy() {
        _instance = null;
    }

    void Start() {
        // Configs load first because every later step reads StepPointConfig, PlayConfig and the
        // others.
        InitConfig();
        ModuleGetReadyNode.OnGoClickCallback = EnterPlay;
        ModuleGetReadyNode.ExecutePlayCallback = ShowPlayRecord;
        ModuleLocalData.Instance.CalcScoreAction = CalcPlaynovateScore;
        // Scene objects are found before InitGameObject hides the box and before the step lookup
        // uses gridParent.
        InitPrefabs();
        InitGameObject();
        LoadModuleStepPointDataByConfig();
        // Needs the filled stepTransforms, the spawned tipBall and terminalTrans, so it must
        // follow the three calls above.
        InitTipBallData();
        RefreshMark();
        if(ModuleInfo.isOpenedApplication) {
            InitFinishModuleTipBall();
        }
        PageManager.Instance.OpenPage<ModulePage>(false);
        if(StartModuleCallback != null) {
            StartModuleCallback();
        }
    }

    void InitConfig() {
        Config.LoadConfig(typeof(LocalizationConfig));
        Config.LoadConfig(typeof(StepPointConfig));
        Config.LoadConfig(typeof(PlayConfig));
        Config.LoadConfig(typeof(BaiKeEntryConfig));
        Config.LoadConfig(typeof(ExaminationConfig));
    }

    void InitPrefabs() {
        Mark = GameObject.Find("App_GanTanHao");
        gridParent = GameObject.Find("Grid").transform;
        boxTransform = GameObject.Find("App_Box").transform;
        terminalTrans = GameObject.Find("Terminal").transform;
    }

    /// <summary>
    /// The ball spawns at (1,1,1); SetParent keeps its world position by default, and
    /// InitTipBallData keeps that y when it moves the ball over a step.
    /// </summary>
    void InitGameObject() {
        tipBall = Instantiate(ModuleDataBase.Instance.TipBall, Vector3.one, Quaternion.identity);
        tipBall.transform.SetParent(transform.parent);
        boxTransform.gameObject.SetActive(false);
    }

    public Dictionary<int, Transform> GetStepTrans {
        get {
            return stepTransforms;
        }
    }

    public Dictionary<int, GameObject> GetStarGameObjects {
        get {
            return starGameObjects;
        }
    }

    /// <summary>
    /// Each config item is bound to the grid child named by its id. The transform is added before
    /// InitStepStatusData because FinishStep and SetStars look it up immediately.
    /// </summary>
    void LoadModuleStepPointDataByConfig() {
        foreach(StepPointConfigItem item in Config.GetConfig<StepPointConfig>()._items.Values) {
            GameObject go = gridParent.FindChild(item.id.ToString()).gameObject;

            // The rename happens after the lookup by id, so later name searches for this object
            // must use "Box".
            if(item.stepPointType.Equals(StepPointType.Box)) {
                go.name = "Box";
            }

            switch(item.stepPointType) {
            case StepPointType.Start:
                stepTransforms.Add(item.id, go.transform.FindChild("body"));
                break;
            case StepPointType.Explore:
                stepTransforms.Add(item.id, go.transform.FindChild("TipballPosition"));
                break;
            default:
                stepTransforms.Add(item.id, go.transform);
                break;
            }

            InitStepStatusData(item);
            RefreshStepPointArtPresent(item);
        }

        // An id of 0 means no step was remembered by a Click; otherwise that step's current-step
        // effect is lit again.
        StepPointConfigItem onceItem = ModuleInfo.GetOnceItem();
        if(!onceItem.id.Equals(0)) {
            RefreshFinishStepEffect(stepTransforms[ModuleInfo.GetOnceItem().id]);
        }
    }

    /// <summary>
    /// Restores whether a step counts as finished from its own data source. Play steps use saved
    /// play data, Wiki steps check whether their entries are active, and Test steps check whether
    /// their questions are complete. Empty and Class steps keep whatever state was saved.
    /// </summary>
    void InitStepStatusData(StepPointConfigItem item) {
        switch(item.stepPointType) {
        case StepPointType.Play:
            if(ModuleLocalData.Instance.IsItemFinish(item)) {
                if(Config.GetConfig<PlayConfig>().Get(item.belong).showStar) {
                    SetStars(item);
                }
                FinishStep(item);
            }
            break;
        case StepPointType.Empty:
        case StepPointType.Class:
            break;
        case StepPointType.Wiki:
            if(Config.GetConfig<BaiKeEntryConfig>().IsEntriesActive(item.param)) {
                FinishStep(item);
            }
            break;
        case StepPointType.Test:
            if(Config.GetConfig<ExaminationConfig>().IsQuestionsComplete(item.param)) {
                FinishStep(item);
            }
            break;
        }
        // Dictionary.Add throws on a duplicate key, so the Unpass default is only added when no
        // state, including one written by FinishStep above, exists yet.
        if(!ModuleLocalData.Instance.StepPointStates.ContainsKey(item.id)) {
            ModuleLocalData.Instance.StepPointStates.Add(item.id, StepPointState.Unpass);
        }
    }

    /// <summary>
    /// All three black stars are shown, and yellow stars light for indices below the saved rank:
    /// rank 2 lights stars 0 and 1 but not 2. With no record for item.param, no yellow star shows.
    /// </summary>
    void SetStars(StepPointConfigItem item) {
        Transform stepTrans = stepTransforms[item.id];
        Transform[] stars = new Transform[] { stepTrans.FindChild("BlackStar0"), stepTrans.FindChild("BlackStar1"), stepTrans.FindChild("BlackStar2") };
        for(int i = 0;i < stars.Length;i++) {
            stars[i].gameObject.SetActive(true);
        }

        if(ModuleLocalData.Instance.GetPlayData[item.belong].ContainsKey(item.param)) {
            int rank = ModuleLocalData.Instance.GetPlayData[item.belong][item.param].Rank;
            for(int i = 0;i < stars.Length;i++) {
                stars[i].FindChild("YellowStar").gameObject.SetActive(i < rank);
            }
        }
        else {
            for(int i = 0;i < stars.Length;i++) {
                stars[i].FindChild("YellowStar").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unpass works as "no override": it is replaced by the saved state, so only Pass, Ready or
    /// Finish can force the art. Nothing is drawn here; the art change happens only through
    /// SetExtraArtCallback, and nothing changes if it is unset.
    /// </summary>
    void RefreshStepPointArtPresent(StepPointConfigItem item, StepPointState status = StepPointState.Unpass) {
        StepPointState stepStatus = status;
        if(stepStatus.Equals(StepPointState.Unpass)) {
            stepStatus = ModuleLocalData.Instance.GetStepPointState(item.id);
        }
        if(SetExtraArtCallback != null) {
            SetExtraArtCallback(item, stepStatus, stepTransforms[item.id]);
        }
    }

    /// <summary>
    /// A terminal step puts the ball on the terminal marker without a facing target. Otherwise the
    /// ball moves horizontally over the current step and looks toward the next step whose transform
    /// is not scaled below 1.
    /// </summary>
    void InitTipBallData() {
        Transform currentTrans = stepTransforms[ModuleLocalData.Instance.Step];
        Vector3 nextPosition;

        if(ModuleLocalData.Instance.GetCurrentItem().isTerminal) {
            tipBall.transform.position = terminalTrans.position;
            tipBall.transform.rotation = terminalTrans.rotation;
            nextPosition = Vector3.zero;
        }
        else {
            tipBall.transform.position = new Vector3(currentTrans.position.x, tipBall.transform.position.y, currentTrans.position.z);

            int index = 1;
            Transform trans = stepTransforms[ModuleLocalData.Instance.Step + index];
            // Steps with localScale.x below 1 are skipped. The terminal check comes after
            // reassigning trans, so a terminal step is accepted even when it is scaled down.
            while(trans.localScale.x < 1f) {
                index++;
                trans = stepTransforms[ModuleLocalData.Instance.Step + index];
                if(Config.GetConfig<StepPointConfig>().Get(ModuleLocalData.Instance.Step + index).isTerminal) {
                    break;
                }
            }

            nextPosition = trans.position;
            nextPosition.y = tipBall.transform.position.y;
        }


        FocusTipBallCameraPoint = tipBall.transform.FindChild("CameraPoint");

        // The laugh loop starts only once, since tipballIsLol stays true, and only when the module
        // is finished and the module page is the current page.
        if(ModuleLocalData.Instance.IsFinish && !tipballIsLol && PageManager.Instance.CurrentPage == ModulePage.Instance) {
            StartCoroutine(TipballLol());
        }

        // Vector3.zero marks the terminal case, where the rotation already came from
        // terminalTrans.
        if(!nextPosition.Equals(Vector3.zero)) {
            tipBall.transform.LookAt(nextPosition);
        }
    }

    public void InitFinishModuleTipBall() {
        if(ModuleLocalData.Instance.IsFinish && tipBall != null) {
            tipBall.transform.position = terminalTrans.position;
            tipBall.transform.rotation = terminalTrans.rotation;
        }
    }

    /// <summary>
    /// Loops for the life of the component: it fires the "lol" trigger, then waits the current
    /// state's length plus 2 seconds.
    /// </summary>
    IEnumerator TipballLol() {
        while(true) {
            tipballIsLol = true;
            tipBall.transform.FindChild("TipBall").GetComponent<Animator>().SetTrigger("lol");
            yield return new WaitForSeconds(tipBall.transform.FindChild("TipBall").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length + 2F);
        }
    }

    void RefreshMark() {
        // With no delegate registered, the mark stays hidden.
        if(ExploreDataUtils._canGetTodayProp != null) {
            Mark.SetActive(ExploreDataUtils._canGetTodayProp());
        }
        else {
            Mark.SetActive(false);
        }
    }

    public void CameraAnimatorEnd() {
        if(!ModuleLocalData.Instance.IsFinishTutorial) {
            // If the tutorial cannot start, the module tutorial is marked finished at once, so
            // this branch is not taken again.
            if(!TutorialManager.Instance.StartTutorial("App/APP", null)) {
                ModuleLocalData.Instance.FinishModuleTutorial();
            }
        }
        InitFinishModuleTipBall();
    }

    public static Action BeginTipBallMoveCallback;
    public static Action TipBallMoveDoneCallback;
    /// <summary>
    /// GetMoveNumber must have filled targetPoints before this call.
    /// </summary>
    public void BeginTipBallMove() {
        if(BeginTipBallMoveCallback != null) {
            BeginTipBallMoveCallback();
        }
        ModuleCameraAnimation.Instance.PlayExtraAnimation();
        StartCoroutine(TipBallMove());
    }

    /// <summary>
    /// Only ClickStepShock checks this flag, but StepShock clears it when it finishes, including
    /// shocks started by TipBallMove.
    /// </summary>
    private bool isStepShock;

    /// <summary>
    /// First each step from currentStep + 1 to currentStep + Count - 1 plays its TransformEffect
    /// pulse and is drawn as Pass. An Explore step stops the pulses and Empty steps are skipped.
    /// Then the saved step advances and the ball hops to targetPoints[Count - 2] along a
    /// tent-shaped arc. It lands, shakes that step, turns toward the last point, and hands off to
    /// the camera or TipBallMoveDone.
    /// </summary>
    IEnumerator TipBallMove() {
        Transform effectTrans = null;
        int currentStep = ModuleLocalData.Instance.Step;
        for(int i = 0;i < targetPoints.Count - 1;i++) {
            StepPointConfigItem item = Config.GetConfig<StepPointConfig>().Get(currentStep + i + 1);
            if(item.stepPointType.Equals(StepPointType.Explore)) {
                break;
            }
            else if(item.stepPointType.Equals(StepPointType.Empty)) {
                continue;
            }

            effectTrans = stepTransforms[currentStep + i + 1].FindChild("TransformEffect");
            // Grows the effect to at least 6 on both axes before the art swap, so the swap happens
            // while the step is covered.
            while(effectTrans.localScale.x < 6f || effectTrans.localScale.y < 6f) {
                effectTrans.localScale += new Vector3(TransformEffectSpeed, TransformEffectSpeed, 0) * Time.deltaTime;
                yield return null;
            }

            RefreshStepPointArtPresent(item, StepPointState.Pass);

            while(effectTrans.localScale.x > 0f || effectTrans.localScale.y > 0f) {
                effectTrans.localScale -= new Vector3(TransformEffectSpeed, TransformEffectSpeed, 0) * Time.deltaTime;
                yield return null;
            }

            // Snaps to zero because the last frame's subtraction can go below zero.
            effectTrans.localScale = Vector3.zero;
        }

        // If fewer than two points were rolled, this default item is what the code after the if
        // block reads.
        StepPointConfigItem lastStepPointItem = new StepPointConfigItem();

        int targetPointIndex = targetPoints.Count - 2;
        if(targetPointIndex >= 0) {
            // The hop count goes to MoveStep, so GetCurrentItem below returns the landing step.
            ModuleLocalData.Instance.MoveStep(targetPointIndex + 1);
            lastStepPointItem = ModuleLocalData.Instance.GetCurrentItem();

            tipBallTarget = targetPoints[targetPointIndex];
            tipBallTarget.y = tipBall.transform.position.y;
            if(lastStepPointItem.isTerminal) {
                tipBallTarget = ModuleConstantData.Instance.TipballPositionInExplore;
            }

            Vector3 nextPoint = targetPoints[targetPointIndex + 1];
            nextPoint.y = tipBallTarget.y;

            // Despite the name, this is the facing direction after landing: toward the look-ahead
            // point, or toward the explore look-at target on a terminal step.
            Vector3 middlePoint = nextPoint - tipBallTarget;

            if(lastStepPointItem.isTerminal) {
                middlePoint = new Vector3(ModuleConstantData.Instance.TipballInExploreLookAtTarget.x - tipBallTarget.x, 0f, ModuleConstantData.Instance.TipballInExploreLookAtTarget.z - tipBallTarget.z);
            }

            Vector3 moveDirection = tipBallTarget - tipBall.transform.position;
            Vector3 middlePointPosition = moveDirection * 0.5f + tipBall.transform.position;
            // Half the trip length, used to normalise the arc. Example: start (0,0.5,0), target
            // (4,0.5,0): maxDistance is 2. At x = 1, the distance to the midpoint is 1, so y = 0.5
            // + 0.5 × TipBallJumpHeight; the peak is at x = 2 and the height returns to 0.5 at x =
            // 4.
            float maxDistance = moveDirection.magnitude * 0.5f;

            // The hop ends once the ball is within about 0.32 units horizontally (squared distance
            // 0.1) and its height is at or below 0.9.
            while((new Vector2(tipBall.transform.position.x, tipBall.transform.position.z) - new Vector2(tipBallTarget.x, tipBallTarget.z)).sqrMagnitude >
                   0.1f || tipBall.transform.position.y > 0.9f) {
                tipBall.transform.position += moveDirection.normalized * Time.deltaTime * ModuleConstantData.Instance.TipBallMoveSpeed;
                float currentDistance = Vector2.Distance(new Vector2(tipBall.transform.position.x, tipBall.transform.position.z), new Vector2(middlePointPosition.x, middlePointPosition.z));
                float currentY = (1f - currentDistance / maxDistance) * ModuleConstantData.Instance.TipBallJumpHeight + tipBallTarget.y;
                tipBall.transform.position = new Vector3(tipBall.transform.position.x, currentY, tipBall.transform.position.z);
                yield return null;
            }

            AudioManager.Instance.PlaySfx("Jump");
            // Snaps to the exact target to remove the overshoot of the last frame step.
            tipBall.transform.position = tipBallTarget;
            StartCoroutine(StepShock(stepTransforms[ModuleLocalData.Instance.Step]));

            int rotateDirection = GetRotateDirection(tipBall.transform.forward, middlePoint);
            if(!rotateDirection.Equals(0) && ModuleConstantData.Instance.IsTipBallRotate) {
                // Turns at TipBallRotateSpeed degrees per second until within 5 degrees; the
                // LookAt below then sets the exact facing.
                while(Vector3.Angle(tipBall.transform.forward, middlePoint) > 5f) {
                    tipBall.transform.Rotate(0f, ModuleConstantData.Instance.TipBallRotateSpeed * Time.deltaTime * rotateDirection, 0f);
                    yield return null;
                }
            }

            if(lastStepPointItem.isTerminal) {
                tipBall.transform.LookAt(ModuleConstantData.Instance.TipballInExploreLookAtTarget);
            }
            else {
                tipBall.transform.LookAt(nextPoint);
            }
        }

        if(!lastStepPointItem.stepPointType.Equals(StepPointType.Empty)) {
            ReadyStep(lastStepPointItem);
        }

        RefreshStepPointArtPresent(lastStepPointItem);

        if(lastStepPointItem.stepPointType.Equals(StepPointType.Empty)) {
            TipBallMoveDone();
        }
        else {
            // Non-Empty landings focus the camera on the ball first, and TipBallSmile later
            // reaches TipBallMoveDone after 1.5 seconds.
            ModuleCameraAnimation.Instance.FocusTipBall(TipBallSmile);
        }
    }

    void TipBallSmile() {
        StartCoroutine(DelayTipBallSmile());
    }

    IEnumerator DelayTipBallSmile() {
        tipBall.transform.GetChild(0).GetComponent<Animator>().SetTrigger("smile");
        yield return new WaitForSeconds(1.5F);
        TipBallMoveDone();
    }

    public void TipBallLol() {
        StartCoroutine(DelayTipBallLol());
    }

    IEnumerator DelayTipBallLol() {
        yield return null;
        tipBall.transform.GetChild(0).GetComponent<Animator>().SetTrigger("lol");
        yield return new WaitForSeconds(1.5F);
        ModuleCameraAnimation.Instance.UnFocusTipBall();
    }

    void CameraRecovery() {
        ModuleCameraAnimation.Instance.UnFocusTipBall();
    }

    /// <summary>
    /// Finished steps run straight away with the enter animation ended, while other steps go
    /// through their dialog tutorial. Clearing tipBallMove at the end lets GetMoveNumber roll a new
    /// path.
    /// </summary>
    void TipBallMoveDone() {
        if(TipBallMoveDoneCallback != null) {
            TipBallMoveDoneCallback();
        }
        StepPointConfigItem item = ModuleLocalData.Instance.GetCurrentItem();
        ModuleInfo.InitItemData(item);
        if(ModuleLocalData.Instance.GetStepPointState(item.id).Equals(StepPointState.Finish)) {
            ModuleCameraAnimation.Instance.EndEnterAnimation();
            ExecuteStep(item, ModuleExecuteType.MoveDone);
        }
        else {
            StartTutorial(item, ModuleExecuteType.MoveDone);
        }

        tipBallMove = false;
    }

    /// <summary>
    /// A step with no dialog runs immediately, and this path does not call EndEnterAnimation. With
    /// a dialog, the step runs when the tutorial completes, or right away if StartTutorial returns
    /// false, so the step is never skipped.
    /// </summary>
    void StartTutorial(StepPointConfigItem item, ModuleExecuteType executeType) {
        if(string.IsNullOrEmpty(item.dialog)) {
            ExecuteStep(item, executeType);
            CameraRecovery();
        }
        else {
            Action onComplete = delegate () {
                ExecuteStep(item, executeType);
                CameraRecovery();
                ModuleCameraAnimation.Instance.EndEnterAnimation();
            };
            if(!TutorialManager.Instance.StartTutorial(item.dialog, onComplete)) {
                onComplete();
            }
        }
    }

    /// <summary>
    /// The first switch depends on how the step was triggered. A Click on a step that is neither
    /// Empty nor Explore lights that step's effect and remembers it as the once item that Start
    /// restores. MoveDone clears every effect and the once item, and EnterButton does neither. The
    /// second switch runs the step's own action.
    /// </summary>
    void ExecuteStep(StepPointConfigItem item, ModuleExecuteType executeType) {
        switch(executeType) {
        case ModuleExecuteType.Click:
            if(!item.stepPointType.Equals(StepPointType.Empty) && !item.stepPointType.Equals(StepPointType.Explore)) {
                RefreshFinishStepEffect(stepTransforms[item.id]);
                ModuleInfo.InitOnceItem(item);
            }
            break;
        case ModuleExecuteType.MoveDone:
            DisableCurrentStepEffect();
            ModuleInfo.ResetOnceItem();
            break;
        }
        switch(item.stepPointType) {
        case StepPointType.Empty:
            break;
        case StepPointType.Play:
            switch(executeType) {
            case ModuleExecuteType.MoveDone:
                // Both MoveDone and EnterButton reset the camera's clicked item, while a Click
                // leaves it set; in every case the get-ready node then receives the item.
                ModuleCameraAnimation.Instance.CurrentClickItem = new StepPointConfigItem();
                ReadyStep(item);
                break;
            case ModuleExecuteType.EnterButton:
                ModuleCameraAnimation.Instance.CurrentClickItem = new StepPointConfigItem();
                break;
            }
            ModulePage.Instance.ModuleGetReadyNode.Execute(item);
            break;
        case StepPointType.Explore:
            FinishStep(item);
            LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage", false);
            break;
        case StepPointType.Class:
            // Offline, the step is not finished here; PlayVideoNotReachable finishes it only if
            // the user confirms.
            if(MiscUtils.IsOnline()) {
                FinishStep(item);
                AudioManager.Instance.PauseSound();
                // Touch stays off for the whole video, and the completion callback restores both
                // audio and touch.
                DisableTouch();
                VideoPlayManager.Instance.PlayVideo(item.param, delegate {
                    AudioManager.Instance.ResumeSound();
                    EnableTouch();
                });
            }
            else {
                PlayVideoNotReachable(item);
            }
            break;
        case StepPointType.Wiki:
            FinishStep(item);
            OpenWikiTestPage(BaiKeExaminationHomePage.BaiKeTestShowUI.Active, item);
            break;
        case StepPointType.Test:
            // A Test step is only set to Ready here; it is not finished in this method.
            if(executeType == ModuleExecuteType.MoveDone) { ReadyStep(item); }
            OpenWikiTestPage(BaiKeExaminationHomePage.BaiKeTestShowUI.CustomQueue, item);
            break;
        case StepPointType.Box:
            FinishStep(item);
            PageManager.Instance.OpenPage<BoxHomePage>(true);
            break;
        }
    }

    /// <summary>
    /// 进入Play关卡: 载入关卡的场景(PlayConfig res)和页面(PlayConfig name)
    /// </summary>
    void EnterPlay(StepPointConfigItem item) {
        ModuleInfo.InitItemData(item);
        PlayConfigItem play = Config.GetConfig<PlayConfig>().Get(item.belong);
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage(play.res, play.name, false);
    }

    /// <summary>
    /// With no saved record for item.param, the UI is left as it was. A record that is empty or "0"
    /// hides nothing and shows nothing; otherwise the segment before the first "||" is formatted
    /// through localization string 2002.
    /// </summary>
    void ShowPlayRecord(UnityEngine.UI.Text record, UnityEngine.UI.Text beyond, GameObject[] stars, StepPointConfigItem item) {
        PlayLevelData data;
        if(!ModuleLocalData.Instance.GetPlayData[item.belong].TryGetValue(item.param, out data)) {
            return;
        }
        if(!string.IsNullOrEmpty(data.RecordData) && data.RecordData != "0") {
            record.text = LocalizationConfig.Instance.GetStringById(2002, data.RecordData.Split(new string[] { "||" }, StringSplitOptions.None)[0]);
            record.gameObject.SetActive(true);
        }
        if(Config.GetConfig<PlayConfig>().Get(item.belong).showStar) {
            for(int i = 0;i < stars.Length;i++) {
                stars[i].SetActive(i < data.Rank);
            }
        }
    }

    /// <summary>
    /// Playnovate分数: 已完成步骤的能量, 加上Play记录和Explore成绩按ModuleConstantData的系数折算
    /// </summary>
    Int CalcPlaynovateScore() {
        // Starts from StepPointConfig's score over the steps whose saved state is Finish, then
        // adds play and explore bonuses.
        ModuleConstantData constant = ModuleConstantData.Instance;
        int score = Config.GetConfig<StepPointConfig>().GetScore(item => ModuleLocalData.Instance.GetStepPointState(item.id) == StepPointState.Finish);
        float[] play2StandardTimes = { constant.Play2StandardTime_1, constant.Play2StandardTime_2, constant.Play2StandardTime_3, constant.Play2StandardTime_4 };
        foreach(KeyValuePair<int, Dictionary<string, PlayLevelData>> play in ModuleLocalData.Instance.GetPlayData) {
            foreach(PlayLevelData data in play.Value.Values) {
                int id;
                // Records that are unfinished, or whose Id is not an integer, add nothing.
                if(!data.IsFinish || !int.TryParse(data.Id, out id)) {
                    continue;
                }
                switch(play.Key) {
                case 1:
                    int record;
                    // A play-1 record that does not parse as an integer adds nothing.
                    if(int.TryParse(data.RecordData, out record)) {
                        score += record * constant.Play1RecordCoefficient;
                    }
                    break;
                case 2:
                    float time = ModuleUtils.TimeToFloat(data.RecordData.Split(new string[] { "||" }, StringSplitOptions.None)[0]);
                    // Play level ids 1 to 4 pick their own standard time, and ids outside that
                    // range are clamped: id 7 uses the fourth standard and id 0 the first.
                    float standard = play2StandardTimes[Mathf.Clamp(id - 1, 0, play2StandardTimes.Length - 1)];
                    // Only times under twice the standard score. With standard 60: a time of 45
                    // gives 75 × coefficient, and a time of 130 gives 0. The cast truncates the
                    // product.
                    score += (int)(Mathf.Max(0f, 2f * standard - time) * constant.Play2RecordCoefficient);
                    break;
                case 3:
                    score += data.Rank * constant.Play3StarScore;
                    break;
                }
            }
        }
        if(ExploreDataUtils._getScore != null) {
            score += ExploreDataUtils._getScore() * constant.ExploreFreeRecordCoefficient;
        }
        if(ExploreDataUtils._getChallengeScore != null) {
            score += ExploreDataUtils._getChallengeScore() * constant.ExploreChallengeStarScore;
        }
        // The total is stored as well as returned.
        ModuleLocalData.Instance.PlaynovateScore = score;
        return score;
    }

    /// <summary>
    /// Confirming with OK counts the class step as finished even though the video was not played;
    /// Cancel leaves its state unchanged.
    /// </summary>
    void PlayVideoNotReachable(StepPointConfigItem item) {
        PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(3073), delegate (PromptManager.Result result) {
            switch(result) {
            case PromptManager.Result.OK:
                FinishStep(item);
                break;
            case PromptManager.Result.Cancel:
                break;
            }
        });
    }

    /// <summary>
    /// Plays the click sound and starts the shock only while no clicked shock is running; extra
    /// clicks during one are ignored.
    /// </summary>
    public void ClickStepShock(Transform tran, Action callback = null) {
        if(!isStepShock) {
            isStepShock = true;
            AudioManager.Instance.PlaySfx("BtnClick");
            StartCoroutine(StepShock(tran, callback));
        }
    }

    /// <summary>
    /// Sinks the step by StepShockDis at StepShockSpeed units per second, then raises it back. Each
    /// tick waits one fixed timestep. The final line resets the exact original height to remove
    /// overshoot before the callback runs once.
    /// </summary>
    IEnumerator StepShock(Transform tran, Action callback = null) {
        float speed = ModuleConstantData.Instance.StepShockSpeed;
        float orgin = tran.position.y;
        float target = tran.position.y - ModuleConstantData.Instance.StepShockDis;
        while(tran.position.y > target) {
            tran.position -= Vector3.up * Time.fixedDeltaTime * speed;
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
        while(tran.position.y < orgin) {
            tran.position += Vector3.up * Time.fixedDeltaTime * speed;
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
        tran.position = new Vector3(tran.position.x, orgin, tran.position.z);
        if(callback != null) {
            callback();
            callback = null;
        }
        isStepShock = false;
    }

    /// <summary>
    /// Only one current-step effect is lit at a time: all are cleared first. Steps without a
    /// "CurrentEffect" child stay dark.
    /// </summary>
    void RefreshFinishStepEffect(Transform tran) {
        DisableCurrentStepEffect();
        if(tran.Find("CurrentEffect") != null) {
            ModuleCurrentStepEffect currentEffect = tran.Find("CurrentEffect").GetComponent<ModuleCurrentStepEffect>();
            currentEffect.SetActivate(true);
            currentEffect.ActivateEffect(true);
        }
    }

    void DisableCurrentStepEffect() {
        // Covers ids 2 through Count - 2: with 10 steps that is ids 2 to 8. Each of these must
        // exist and have a "CurrentEffect" child with this component, or the lookup throws.
        for(int i = 2;i < stepTransforms.Count - 1;i++) {
            ModuleCurrentStepEffect effect = stepTransforms[i].Find("CurrentEffect").GetComponent<ModuleCurrentStepEffect>();
            effect.SetActivate(false);
            effect.ActivateEffect(false);
        }
    }

    public void FinishStepByOtherPage(StepPointConfigItem item) {
        FinishStep(item);
    }

    /// <summary>
    /// A step that is already Finish is left alone, so calling this again causes no refresh or
    /// state change.
    /// </summary>
    public void FinishStep(StepPointConfigItem item) {
        if(!ModuleLocalData.Instance.GetStepPointState(item.id).Equals(StepPointState.Finish)) {
            ModuleLocalData.Instance.ChangeStep(item, StepPointState.Finish);
            ModulePage.Instance.ModuleOtherNode.RefreshState(ModuleLocalData.Instance.GetStepPointState());
            RefreshStepPointArtPresent(item);
        }
    }

    public static Action<StepPointConfigItem, StepPointState, Transform> SetExtraArtCallback;

    /// <summary>
    /// Only runs in debug mode, and not while the camera is focusing on the ball. It forces Finish,
    /// and Finish art, on every item whose nextId is neither -1 nor 0.
    /// </summary>
    public void FinishAllStep() {
        if(DebugConfigController.Instance._Debug) {
            if(ModuleCameraAnimation.cameraState == ModuleCameraAnimation.CameraState.FocusingTipBall) {
                return;
            }
            Dictionary<int, StepPointConfigItem> items = Config.GetConfig<StepPointConfig>()._items;
            foreach(StepPointConfigItem item in items.Values) {
                if(item.nextId.Equals(-1) || item.nextId.Equals(0)) {
                    continue;
                }
                ModuleLocalData.Instance.ChangeStep(item, StepPointState.Finish);
                RefreshStepPointArtPresent(item, StepPointState.Finish);
            }
            ModulePage.Instance.ModuleOtherNode.RefreshState(StepPointState.Finish);
            ModulePage.Instance.ModuleTitleNode.Refresh();
        }
    }

    void ReadyStep(StepPointConfigItem item) {
        ModuleLocalData.Instance.ChangeStep(item, StepPointState.Ready);
        ModulePage.Instance.ModuleOtherNode.RefreshState(StepPointState.Ready);
    }

    public Material tipballBody;
    [HideInInspector]
    public GameObject tipBall;
    [HideInInspector]
    public Transform FocusTipBallCameraPoint;
    bool tipballIsLol;
    bool tipBallMove;
    Vector3 tipBallTarget;

    /// <summary>
    /// Found in InitPrefabs; it supplies the ball's position and rotation on terminal steps.
    /// </summary>
    Transform terminalTrans;

    /// <summary>
    /// Runs the saved current step as if entered by its button: no click effect and no once item.
    /// </summary>
    public void ClickEnterStep() {
        StepPointConfigItem item = ModuleLocalData.Instance.GetCurrentItem();
        ModuleInfo.InitItemData(item);
        ExecuteStep(item, ModuleExecuteType.EnterButton);
    }

    public void OpenWikiTestPage(BaiKeExaminationHomePage.BaiKeTestShowUI type, StepPointConfigItem item) {
        PageManager.Instance.OpenPage<BaiKeExaminationHomePage>(true);
        BaiKeExaminationHomePage.Instance.ShowBaiKeTestUI(type, item);
    }

    /// <summary>
    /// Blocks input on three layers at once: camera touch, the page raycaster and the general UI
    /// manager. EnableTouch reverses all three.
    /// </summary>
    public void DisableTouch() {
        ModuleCameraAnimation.Instance.isEnableTouch = false;
        PageManager.Instance.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
        GeneralUIManager.DisableTouch();
    }

    public void EnableTouch() {
        ModuleCameraAnimation.Instance.isEnableTouch = true;
        PageManager.Instance.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
        GeneralUIManager.EnableTouch();
        ModulePage.Instance.ModuleTitleNode.Refresh();
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing, unlike the direct dictionary lookups
    /// elsewhere.
    /// </summary>
    public Transform GetStepTransform(int id) {
        if(stepTransforms.ContainsKey(id)) {
            return stepTransforms[id];
        }
        return null;
    }

    /// <summary>
    /// Uses the sign of the cross product's y component. For forward (0,0,1) and target (1,0,0),
    /// the cross product is (0,1,0), so the result is 1, a positive turn about y. Parallel or
    /// opposite vectors give 0, so TipBallMove skips the animated turn and relies on the final
    /// LookAt.
    /// </summary>
    int GetRotateDirection(Vector3 orgin, Vector3 target) {
        Vector3 cross = Vector3.Cross(orgin, target);
        if(cross.y == 0f) {
            return 0;
        }
        else if(cross.y > 0f) {
            return 1;
        }
        else {
            return -1;
        }
    }

    /// <summary>
    /// Returns 0 while a move is pending, leaving targetPoints untouched. When the module is
    /// finished, GetSteps leaves the list empty, so the result is -1.
    /// </summary>
    public int GetMoveNumber() {
        if(!tipBallMove) {
            tipBallMove = true;
            GetSteps(ModuleLocalData.Instance.Step);
            return targetPoints.Count - 1;
        }
        return 0;
    }

    /// <summary>
    /// Walks forward from currentStep, adding each step GetNext returns, until a step wins its roll
    /// or the terminal is reached. A roll of 1 to 100 wins when it is at most the step's rate, so
    /// rate 100 always stops there and rate 0 never does. After a win, one more look-ahead point is
    /// added: the next step with a positive rate, or the point offset by (-1,0,-1) from the
    /// terminal.
    /// </summary>
    void GetSteps(int currentStep) {
        targetPoints.Clear();
        if(ModuleLocalData.Instance.IsFinish) {
            return;
        }

        while(true) {
            StepPointConfigItem item = Config.GetConfig<StepPointConfig>().GetNext(currentStep);
            targetPoints.Add(stepTransforms[item.id].position);
            if(item.isTerminal) {
                targetPoints.Add(stepTransforms[item.id].position + new Vector3(-1F, 0, -1F));
                break;
            }
            int randomNumber = UnityEngine.Random.Range(1, 101);
            if(item.rate >= randomNumber) {
                int targetId = item.id;
                while(true) {
                    StepPointConfigItem goItem = Config.GetConfig<StepPointConfig>().GetNext(targetId);
                    if(goItem.isTerminal) {
                        targetPoints.Add(stepTransforms[goItem.id].position + new Vector3(-1F, 0, -1F));
                        break;
                    }
                    if(goItem.rate > 0) {
                        targetPoints.Add(stepTransforms[goItem.id].position);
                        break;
                    }
                    else {
                        targetId++;
                    }
                }
                break;
            }
            currentStep++;
        }
    }

    public void ClickFinishStep(StepPointConfigItem item) {
        ExecuteStep(item, ModuleExecuteType.Click);
    }

    /// <summary>
    /// Only Play, Class, Wiki and Test steps react. The dialog tutorial runs first, and the step
    /// runs directly if the tutorial does not start.
    /// </summary>
    public void ClickPassStep(StepPointConfigItem item) {
        switch(item.stepPointType) {
        case StepPointType.Play:
        case StepPointType.Class:
        case StepPointType.Wiki:
        case StepPointType.Test:
            if(!TutorialManager.Instance.StartTutorial(item.dialog, delegate {
                    ExecuteStep(item, ModuleExecuteType.Click);
                    CameraRecovery();
                })) {
                ExecuteStep(item, ModuleExecuteType.Click);
                CameraRecovery();
            }
            break;
        }
    }
}

/// <summary>
/// While isCurrent is true, spins its object at FinishEffectRotateSpeed degrees per second around
/// Y, or around Z if only isZAxisRotate is set. SetActivate toggles visibility and ActivateEffect
/// toggles the spin.
/// </summary>
public class ModuleCurrentStepEffect : MonoBehaviour {
    public bool isCurrent;
    public bool isYAxisRotate;
    public bool isZAxisRotate;

    public void ActivateEffect(bool b) {
        isCurrent = b;
    }

    public void SetActivate(bool b) {
        gameObject.SetActive(b);
    }

    void Update() {
        if(isCurrent) {
            if(isYAxisRotate) {
                transform.Rotate(0, ModuleConstantData.Instance.FinishEffectRotateSpeed * Time.deltaTime, 0);
            }
            else if(isZAxisRotate) {
                transform.Rotate(0, 0, ModuleConstantData.Instance.FinishEffectRotateSpeed * Time.deltaTime);
            }
        }
    }
}
