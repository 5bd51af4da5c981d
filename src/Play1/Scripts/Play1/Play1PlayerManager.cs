/*
 * Runs a drag-to-launch shot for the player body. While the player is Ready, pressing and dragging
 * pulls it back from a random start point, fills a power bar and draws a dashed predicted arc.
 * Releasing launches the Rigidbody2D against the drag. Update routes on the game manager's state
 * and then on playerState, while collision and trigger callbacks move the player between Firing,
 * Hit and Ready. A shot scores when it re-enters the rim trigger after jumping off "BasketBottom":
 * that activates a TipBall, and once enough are loaded the rim drives off and back. BeginFire uses
 * the startVelocity that OnRenderObject last computed, so the preview must have run before
 * release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Miroza.UI;
using Miroza.Tutorial;

/// <summary>
/// Awake stores this component in a static field and OnDestroy clears it, so Instance is null
/// before Awake and after destruction.
/// </summary>
public class Play1PlayerManager : MonoBehaviour {

	public enum Gravity
	{
		Placeholder,
		Earth,
		Moon,
		Mars
	}
	public enum PlayerState
	{
		Placeholder,
		NotStart,
		Ready,
		Firing,
		Hit,
		Death
	}

	private static Play1PlayerManager _instance;
	public bool isDebug;
	/// <summary>
	/// Assigned in InitReference and used for every launch, jump and reset.
	/// </summary>
	private Rigidbody2D rb;

	public PlayerState playerState;
	/// <summary>
	/// Rest point picked anew on each entry to Ready; drag offsets, give-up and out-of-screen all
	/// measure from or return to it.
	/// </summary>
	Vector2 playerOrginPosition;
	Vector2 mouseDownPosition;
	Vector2 MouseUpPosition;
	Vector2 MouseDelta;
	/// <summary>
	/// MousePress compares against this so MouseMoving runs only on frames where the pointer moved
	/// in world space.
	/// </summary>
	Vector2 mouseLastPosition = Vector2.zero;

	//是否按下鼠标
	bool isMouseDown;
	//鼠标是否开始拖动
	bool isMouseStartMove;
	//是否绘制预瞄线
	bool DrowGuideLine;

	//篮筐的速度的增减
	float IncreaseOrDecrease = 1;

	//初始化构成完成
	bool initReferenceDone;
	/// <summary>
	/// Parent of the scoring trigger colliders; the trigger callbacks compare a collider's parent
	/// with this object to recognise rim contacts.
	/// </summary>
	GameObject rim;

	Transform platformAxis;
	Transform platform;

	/// <summary>
	/// Cars and TipBalls pair by index: a rim hit on Cars[i] activates TipBalls[i].
	/// </summary>
	public List<Transform> Cars = new List<Transform>();
	public List<Transform> TipBalls = new List<Transform>();
	/// <summary>
	/// Holds the first child of each car hit, with no repeats; its count is checked against
	/// TipBallCount to start the rim-out animation.
	/// </summary>
	List<Transform> loadedTipBalls  = new List<Transform>();
	/// <summary>
	/// Tip balls whose squeeze coroutine is running, so a second hit during the squeeze does not
	/// start another one.
	/// </summary>
	List<Transform> beHitTipBalls = new List<Transform>();
	#region 事件注册
	//踢球操作完成
	public System.Action _fireSucceedEvent;
	//鼠标点击时候运动
	public System.Action _mouseMoveEvent;
	#endregion

	//射击最大弧度偏移
	int guideMaxPart = 80;
	/// <summary>
	/// World height of the triangle sprite at Awake, used to scale the triangle so its length
	/// follows the drag distance.
	/// </summary>
	float playerBgTiangleY;
	/// <summary>
	/// Cached screen size, refreshed in CheckMousePosition when the window size changes.
	/// </summary>
	float screenX;
	float screenY;

	bool isMouseOutOfScreen;
	/// <summary>
	/// Arc samples filled by OnRenderObject and emptied by DrawGuideLine or HideGuideLineObj.
	/// </summary>
	List<Vector3> pointList = new List<Vector3> ();
	/// <summary>
	/// Velocity gained from gravity so far in the preview integration; it is reset before each
	/// pass.
	/// </summary>
	Vector3 gritySpeed = Vector3.zero;

	/// <summary>
	/// Set by PlayerJump; a rim trigger entry scores only after this jump.
	/// </summary>
	bool jumped;
	/// <summary>
	/// Starts true, so no trigger can score until the first ResetPlayState clears it; HitRim sets
	/// it again so one shot scores once.
	/// </summary>
	bool hasHit = true;
	Transform hitTransform;
	/// <summary>
	/// Seconds the body has spent almost still while Firing.
	/// </summary>
	float velocityZeroTimer;
	/// <summary>
	/// Far-off parking spot for the aim sprites, used instead of deactivating them.
	/// </summary>
	Vector3 hideObjectPosition = new Vector3(10000,10000,10000);

	//击中篮筐
	public System.Action _hitCarEvent;

	//篮筐移出动画
	bool isRimOutAnim;
	//篮筐装满
	public System.Action _fullCarEvent;
	//篮筐返回
	public System.Action _carBackEvent;

	public Sprite beHit;
	public Sprite ide;
	public Sprite speak;
	/// <summary>
	/// Rest scale of a tip ball; BeHitAnim restores every squeezed ball to it.
	/// </summary>
	Vector3 tipBallScale;

	public ParticleSystem sprayBlood;
	/// <summary>
	/// Outcome of the previous shot, copied into LastHit on the next ResetPlayState.
	/// </summary>
	bool tempLastHit;

	//篮筐碰撞失败回调
	public System.Action _hitCarFailEvent;

	Animator boomEffect;
	/// <summary>
	/// Written by OnRenderObject from the drag each time the guide line is drawn, then applied by
	/// BeginFire.
	/// </summary>
	Vector3 startVelocity;
	/// <summary>
	/// Slope angle in degrees at the end of the predicted arc, plus 180 when the arc heads left.
	/// </summary>
	float lineEndEuler;
	Transform guideLineCircle;
	Transform playerBgTriangle;
	Transform guideLineParent;
	GameObject lineObj;
	/// <summary>
	/// Height of the predicted arc's apex; MouseButtonUp compares it with the platform to decide
	/// fire or give up.
	/// </summary>
	float partbolicVertexY;
	float guideLineWidth;
	/// <summary>
	/// Number of arc samples grouped into one dash of the guide line.
	/// </summary>
	int guideLineSpaceLength;

	/// <summary>
	/// Unity creates components through reflection, so this private constructor only blocks
	/// ordinary new calls.
	/// </summary>
	private Play1PlayerManager(){}

	public static Play1PlayerManager Instance {
		get {
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Resolves scene references before any Start runs; data setup and the NotStart state follow in
	/// Start.
	/// </summary>
	void Awake ()
	{
		_instance = this;
		InitReference ();
	}

	void Start ()
	{
		InitData ();
		SetPlayerState (PlayerState.NotStart);
	}

	/// <summary>
	/// Finds siblings by "&lt;parent name&gt;/&lt;child&gt;" paths through GameObject.Find, which
	/// sees active objects only; the flag turns repeated calls into no-ops.
	/// </summary>
	void InitReference()
	{
		if (!initReferenceDone) {
			rim = GameObject.Find (transform.parent.name + "/Rim");
			lineObj = GameObject.Find (transform.parent.name + "/LineObj");
			guideLineCircle = GameObject.Find (transform.parent.name + "/GuideLineCircle").transform;
			playerBgTriangle = GameObject.Find (transform.parent.name + "/PlayerBgTriangle").transform;
			playerBgTiangleY = playerBgTriangle.GetComponent<SpriteRenderer>().bounds.size.y;
			guideLineParent = GameObject.Find (transform.parent.name + "/GuideLineParent").transform;
			platform = GameObject.Find (transform.parent.name + "/Ground/Platform").transform;
			platformAxis = platform.FindChild("PlatformAxis").transform;
			boomEffect = GameObject.Find (transform.parent.name + "/BoomEffect").GetComponent<Animator>();
			rb = GetComponent<Rigidbody2D> ();
			initReferenceDone = true;
		}
	}

	void InitData ()
	{
		//初始化状态
		isMouseDown = false;
		//设置弹性
		GetComponent<CircleCollider2D> ().sharedMaterial.bounciness = Play1ConstantData.Instance.TipElastic;
		//隐藏预览瞄准块
		guideLineCircle.position = hideObjectPosition;
		playerBgTriangle.position = hideObjectPosition;

		//记录屏幕宽度
		screenX = Screen.width;
		screenY = Screen.height;

		//预瞄线间隔
		guideLineSpaceLength = Play1ConstantData.Instance.GuideLineSpaceLength;
		//预瞄线宽
		guideLineWidth = Play1ConstantData.Instance.GuideLineWidth;

		//设置预瞄线显示深度
		lineObj.GetComponent<LineRenderer>().sortingOrder = 5;

		//爆炸更新模式为 FixedUpdate
		boomEffect.updateMode = AnimatorUpdateMode.AnimatePhysics;

		// Hides the TipBall paired with each car, so the rim starts empty.
		for (int index = 0; index < Cars.Count; index++) {
			TipBalls[index].gameObject.SetActive(false);
		}

		//记录TipBall初始缩放
		tipBallScale = rim.transform.FindChild("Rim1/TipBall").localScale;
	}

	/// <summary>
	/// Entering Ready runs ResetPlayState only if the player was in another state, because
	/// SetPlayerState ignores same-state calls; the rim then returns to its vertex empty.
	/// </summary>
	public void InitGameState()
	{
		SetPlayerState (PlayerState.Ready);
		ResetRim ();
	}

	void ResetRim()
	{
		rim.transform.position = Play1ConstantData.Instance.RimVertex;
		isRimOutAnim = false;
		IncreaseOrDecrease = 1;
		UnLoadTipBall ();
	}

	/// <summary>
	/// Runs on each entry to Ready and from the inspector context menu: picks a new start point,
	/// freezes the body, loads the arc length limit, re-arms scoring and publishes the last shot's
	/// result.
	/// </summary>
	[ContextMenu("ResetPosition")]
	void ResetPlayState()
	{
		playerOrginPosition = GetPlayerRanPosition ();
		transform.position = playerOrginPosition;
		transform.rotation = Quaternion.identity;
		ResetRigidbody ();
		//初始预瞄最大弧度偏移
		guideMaxPart = Play1DataBase.Instance.GetGuideLinePart ();
		hasHit = false;
		jumped = false;
        // 是否击中
        Play1DataBase.Instance.LastHit = tempLastHit;
		Play1Page.Instance.SetPowerBar (0);
	}

	void ResetRigidbody()
	{
		// With gravity off, the body hangs at its start point until BeginFire turns gravity back
		// on.
		rb.gravityScale = 0;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0;
	}



	/// <summary>
	/// The launch velocity comes from the preview, not from MouseDelta, so a release with no
	/// rendered preview reuses the previous value.
	/// </summary>
	[ContextMenu("BeginFire")]
	void BeginFire()
	{
		rb.velocity = startVelocity; 
		rb.gravityScale = 1;
		rb.angularVelocity = Play1DataBase.Instance.AngularVelocity;
		velocityZeroTimer = 0;
		AudioManager.Instance.PlaySfx("Fly",false,true);
        SetPlayerState(PlayerState.Firing);
	}

	/// <summary>
	/// Called from HitRim while in Hit; with Life below zero and debug off, the player stays in
	/// Hit.
	/// </summary>
	void EndFire()
	{
        if (Play1DataBase.Instance.Life > -1 || isDebug)
        {
            SetPlayerState(PlayerState.Ready);
        }
	}

	/// <summary>
	/// Cancels a drag without launching. In Ready, SetPlayerState returns early, so the current
	/// start point is kept rather than re-randomised.
	/// </summary>
	void GiveUpFire()
	{
		MouseClickUp ();
		HideGuideLine ();
		Play1Page.Instance.GameRunningNode.SetPowerBar (0);
		transform.position = playerOrginPosition;
		SetPlayerState (PlayerState.Ready);
	}

	/// <summary>
	/// Public hook that begins a press as if the mouse button had just gone down.
	/// </summary>
	public void HideGuideClick()
	{
		MouseButtonDown ();
	}

	/// <summary>
	/// Only the Play game state drives the player and spins the platform axis; the other states do
	/// nothing here.
	/// </summary>
	void Update()
	{
		switch (Play1GameManager.Instance.GameState) {
		case Play1GameState.Undefine:
			break;
		case Play1GameState.Select:
			
			break;
		case Play1GameState.Play:
			GameStatePlay ();
			PlatformAxisAnim ();
			break;
		case Play1GameState.Pause:
			
			break;
		case Play1GameState.End:
			break;
		}
	}

    #region GameStatePlay
    /// <summary>
    /// Ready handles input and Firing watches for falling out or stalling; the rim-out animation
    /// advances whatever the player state.
    /// </summary>
    void GameStatePlay ()
	{
		switch (playerState) {
		case PlayerState.NotStart:

			break;
		case PlayerState.Ready:
			ReadyOperation ();
			break;
		case PlayerState.Firing:
			FiringStop();
			break;
		case PlayerState.Hit:
			break;
		case PlayerState.Death:
			
			break;	
		}
		if (isRimOutAnim) 
		{
			RimOutAnim ();
		}
	}
		
	/// <summary>
	/// Only reacts during a shot. Ground ends the shot as a miss with an explosion. A TipBall gets
	/// squashed and may spray blood, but the shot goes on.
	/// </summary>
	void OnCollisionEnter2D(Collision2D other)
	{
		if (IsPlayerState (PlayerState.Firing)) {
			switch (other.collider.name) {
			case "Ground":
				AudioManager.Instance.PlaySfx("Hit",false,true);
                PlayBoomEffect (transform.position);
				FireFail ();
				break;
			case "TipBall" :
				AudioManager.Instance.PlaySfx("Voice_Ouch",false,true);
                StartCoroutine (HitTipBallAnim(other.transform));
				//喷血
				if (Play1ConstantData.Instance.TipBallIsSprayBlood) {
					SprayBlood (other.transform);
				}
				break;
			default:
				AudioManager.Instance.PlaySfx("Hit",false,true);
                break;
			}
		}
	}
		
	/// <summary>
	/// Once in Hit and resting on the basket bottom, CheckJump bounces the player when it has
	/// slowed enough.
	/// </summary>
	void OnCollisionStay2D(Collision2D other)
	{
		if (IsPlayerState (PlayerState.Hit)) {
			switch (other.collider.name) {
			case "BasketBottom":
				CheckJump ();
				break;
			}
		}
	}
		
	/// <summary>
	/// A first rim entry only switches to Hit. After a bounce off BasketBottom, leaving the trigger
	/// returns to Firing, and re-entering with jumped set and hasHit clear scores through HitRim.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.transform.parent.gameObject.Equals (rim)) {
			SetPlayerState (PlayerState.Hit);
			if (!hasHit) {
				hitTransform = other.transform;
				if (jumped) {
					HitRim (hitTransform);
				}
			}
		}
	}

	/// <summary>
	/// Leaving the rim turns the stall and fall checks back on, unless a reset has already made the
	/// player Ready.
	/// </summary>
	void OnTriggerExit2D(Collider2D other)
	{
		bool triggerRim = other.transform.parent.gameObject.Equals (rim);
		if (triggerRim) {
			if (!IsPlayerState (PlayerState.Ready)) {
				SetPlayerState (PlayerState.Firing);
			}
		}
	}
	#endregion

    #region SetPlayerState
    /// <summary>
    /// Calls for the current state are ignored, so entry actions such as ResetPlayState run once
    /// per change; for example, GiveUpFire in Ready keeps the start point.
    /// </summary>
    public void SetPlayerState (PlayerState _state)
	{
		if (IsPlayerState (_state)) {
			return;
		}
		switch (_state) {
		case PlayerState.NotStart:
			ResetRigidbody ();
			break;
		case PlayerState.Ready:
			ResetPlayState ();
			break;
		case PlayerState.Firing:
			break;
		case PlayerState.Hit:
			break;
		case PlayerState.Death:
			break;	
		}
		playerState = _state;
	}

	bool IsPlayerState(PlayerState _state)
	{
		return this.playerState.Equals (_state);
	}
	#endregion
	#region 玩家输入
	/// <summary>
	/// Input is skipped when there is no EventSystem or the pointer is over UI. A release after a
	/// drag fires or gives up; a release without movement only clears the flags.
	/// </summary>
	void ReadyOperation()
	{
		//排除UI上的鼠标操作
		if (EventSystem.current&&!IsPointerOverUIObject(Input.mousePosition)) {
			if (Input.GetMouseButtonDown(0))
			{
				MouseButtonDown ();
			}
			if (Input.GetMouseButtonUp(0))
			{
				if (isMouseStartMove)
				{
					MouseButtonUp ();
				}else
				{
					MouseClickUp ();
				}
			}
			if (isMouseDown)
			{
				MousePress ();
			}
			
			// If a drag is under way while Firing, the player is put back to Ready and the drag
			// flag dropped.
			if (isMouseStartMove && IsPlayerState (PlayerState.Firing)) {
				SetPlayerState (PlayerState.Ready);
				isMouseStartMove = false;
			}
		}
	}
	#endregion
	#region 鼠标事件
	void MouseButtonDown()
	{
		//取得鼠标点击位置
		isMouseDown = true;
		// ScreenToWorldPoint returns a Vector3; storing it in a Vector2 drops z.
		mouseDownPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		mouseLastPosition = mouseDownPosition;
		isMouseOutOfScreen = false;
		if (IsPlayerState (PlayerState.Firing))
			SetPlayerState (PlayerState.Ready);
	}
		
	/// <summary>
	/// Gives up when the predicted apex is less than 0.5 above the platform; e.g. platform y -3 and
	/// apex -2.6 cancels, apex -2 fires.
	/// </summary>
	void MouseButtonUp()
	{
		if (partbolicVertexY < platform.position.y + 0.5f) 
		{
			GiveUpFire ();
		} else 
		{
			MouseUpFire ();
		}
	}

	/// <summary>
	/// Hiding the guide first stops OnRenderObject from overwriting startVelocity before BeginFire
	/// reads it.
	/// </summary>
	void MouseUpFire()
	{
		//取消指示线
		HideGuideLine ();
		//取消点击状态
		MouseClickUp ();
		//取得鼠标释放位置
		MouseUpPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		//取得拖拽位置
		MouseDelta = MouseUpPosition - mouseDownPosition;
		//Play_1  射击
		BeginFire ();
		// One-shot callback: it is cleared after invoking, so listeners must register again for
		// the next shot.
		if (_fireSucceedEvent != null) {
			_fireSucceedEvent ();
			_fireSucceedEvent = null;
		}
	}
		
	//if Button up & no mouse move
	void MouseClickUp()
	{
		isMouseDown = false;
		isMouseStartMove = false;
	}

	/// <summary>
	/// MouseDelta is refreshed every held frame, even when the pointer has not moved.
	/// </summary>
	void MousePress()
	{
		Vector2 ontouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		MouseDelta = ontouchPosition - mouseDownPosition;
		if (mouseLastPosition != ontouchPosition) {
			mouseLastPosition = ontouchPosition;
			MouseMoving ();
		}
	}
	#endregion
	#region MouseMoving
	/// <summary>
	/// Power is drag length times FireFroceCoefficient; e.g. a 2-unit drag with coefficient 3 shows
	/// 6. The player moves by MouseDelta/5 times offsetRange, so delta (-2,-1) with offsetRange 1
	/// offsets it by (-0.4,-0.2).
	/// </summary>
	void MouseMoving()
	{
		if (!isMouseStartMove) {
			isMouseStartMove = true;
		}
		Play1Page.Instance.SetPowerBar (MouseDelta.magnitude * Play1ConstantData.Instance.FireFroceCoefficient);
		CheckMousePosition ();
		if (_mouseMoveEvent != null) {
			_mouseMoveEvent ();
			_mouseMoveEvent = null;
		}
		if (!isMouseOutOfScreen) 
		{
			ShowGuideLine ();
			transform.position = playerOrginPosition + MouseDelta / 5 * Play1ConstantData.Instance.offsetRange;
			SetPlayerBgTriangle ();
		}
	}

	/// <summary>
	/// Places the triangle halfway between start point and player, points it along the drag, and
	/// stretches it; e.g. distance 1 with sprite height 0.5 gives Y scale 0.8.
	/// </summary>
	void SetPlayerBgTriangle()
	{
		Vector3 dir = transform.position - (Vector3)playerOrginPosition;
		playerBgTriangle.rotation = Quaternion.Euler (0, 0, GetAngle (Vector3.right, dir) + 90);
		playerBgTriangle.position = dir * 0.5f + (Vector3)playerOrginPosition;
		float Yscale = dir.magnitude / playerBgTiangleY * 0.4f;
		playerBgTriangle.localScale = new Vector3 (0.085f, Yscale, 1);
	}

	/// <summary>
	/// Returns the counter-clockwise angle from 'from' to 'to' in degrees; e.g. right to (0,-1) has
	/// negative cross z, giving 360-90 = 270. Parallel vectors give 360, opposite ones 180.
	/// </summary>
	float GetAngle(Vector3 from,Vector3 to)
	{
		if (Vector3.Cross (from, to).z > 0) {
			return Vector3.Angle (from, to);
		} else {
			return 360 - Vector3.Angle (from, to);
		}
	}

	/// <summary>
	/// A one-pixel margin at each screen edge counts as outside.
	/// </summary>
	void CheckMousePosition()
	{
		if (!screenX.Equals (Screen.width) || !screenY.Equals (Screen.height)) 
		{
			screenX = Screen.width;
			screenY = Screen.height;
		}
		float xPos = Input.mousePosition.x;
		float yPos = Input.mousePosition.y;
		//设置可移动边界
		if (xPos < 1 || xPos > (screenX - 1) || yPos < 1 || yPos > (screenY - 1)) {
			MouseOutOfScreen ();
		}
	}

	/// <summary>
	/// The flag stops MouseMoving from moving the player again until the next MouseButtonDown
	/// clears it.
	/// </summary>
	void MouseOutOfScreen()
	{
		transform.position = playerOrginPosition;
		isMouseOutOfScreen = true;
		GiveUpFire ();
	}
	#endregion
	#region 推力检测
	/// <summary>
	/// Sets a fixed jump velocity with rotation and spin cleared; jumped lets the next rim entry
	/// score.
	/// </summary>
	void PlayerJump()
	{
		AudioManager.Instance.PlaySfx("Jump",false,true);
        jumped = true;
		transform.rotation = Quaternion.identity;
		rb.velocity = Play1ConstantData.Instance.PlayerJumpVelocity;
		rb.angularVelocity = 0;
	}

	/// <summary>
	/// Compares squared lengths, so the jump fires once speed falls below the length of
	/// PlayerJumpVelocityCondition.
	/// </summary>
	void CheckJump()
	{
		if (rb.velocity.sqrMagnitude < Play1ConstantData.Instance.PlayerJumpVelocityCondition.sqrMagnitude) {
			PlayerJump ();
		}
	}
	#endregion
	#region 射击检测
	/// <summary>
	/// A shot fails when the player drops below minus the camera's orthographic size, or after more
	/// than one second in total at squared speed under 0.001, about 0.03 units per second.
	/// </summary>
	void FiringStop()
	{
		if (transform.position.y < -Play1DataBase.Instance.CameraOrthographicSize) {
			FireFail ();
		} else {
			if(rb.velocity.sqrMagnitude<0.001f){
				velocityZeroTimer+=Time.deltaTime;
				if (velocityZeroTimer > 1) {
					PlayBoomEffect (transform.position);
					FireFail ();
					velocityZeroTimer = 0;
				}
			}
		}
	}

	/// <summary>
	/// Records a miss and returns to Ready, unless the player is in Death.
	/// </summary>
	void FireFail()
	{
		hasHit = false;
		NotHitRim ();
		if (!IsPlayerState (PlayerState.Death)) {
			SetPlayerState (PlayerState.Ready);
		}
	}
	#endregion

	/// <summary>
	/// Order matters: scoring is locked first, then the ball is loaded and the score shown, then
	/// EndFire resets to Ready with a new start point, and finally the one-shot event fires.
	/// </summary>
	void HitRim(Transform tran)
	{
		hasHit = true;
		AddTipBall (tran);
		HitRimEvent (tran);
		EndFire ();
		if (_hitCarEvent != null) {
			_hitCarEvent ();
			_hitCarEvent = null;
		}
	}

	/// <summary>
	/// Activates the ball paired with the car that was hit. Repeat hits on the same car do not
	/// raise the count, so only distinct cars can fill the rim.
	/// </summary>
	void AddTipBall(Transform parent)
	{
		for (int index = 0; index < Cars.Count; index++) {
			if (Cars [index].Equals (parent)) {
				TipBalls [index].gameObject.SetActive (true);
			}
		}
		if (!loadedTipBalls.Contains (parent.GetChild(0))) {
			loadedTipBalls.Add (parent.GetChild(0));
		}
		TipBallSpeak ();
		if (loadedTipBalls.Count.Equals (Play1ConstantData.Instance.TipBallCount)) {
			AudioManager.Instance.PlaySfx("Voice_SetOff",false,true);
			isRimOutAnim = true;
			if (_fullCarEvent != null) {
				_fullCarEvent ();
				_fullCarEvent = null;
			}
		}
	}
	//loadedTipBalls 满 两个
	void RimOutAnim()
	{
		rim.transform.position += new Vector3 (Play1ConstantData.Instance.RimSpeed * IncreaseOrDecrease * Time.deltaTime, 0, 0);

		if(rim.transform.position.x > Play1ConstantData.Instance.RimOutDistance&&IncreaseOrDecrease>0)
		{
			IncreaseOrDecrease = -1;
			Play1DataBase.Instance.LevelUp ();
			Play1DataBase.Instance.TaskProgressUp ();
			UnLoadTipBall ();
		}
		if(rim.transform.position.x < Play1ConstantData.Instance.RimVertex.x &&IncreaseOrDecrease<0)
		{
			rim.transform.position = Play1ConstantData.Instance.RimVertex;
			IncreaseOrDecrease = 1;
			if (_carBackEvent != null) {
				
				_carBackEvent ();
				_carBackEvent = null;
			}
			isRimOutAnim = false;
		}
	}

	/// <summary>
	/// Skipped while a tutorial script runs, and only with one or two loaded balls. With
	/// TipBallSpeakRate percent chance, it starts a dialog keyed by variant and active-ball mask;
	/// e.g. variant 2 with only the first of three balls active gives "Play1/Dialog_2_100".
	/// </summary>
	void TipBallSpeak()
	{
		if (TutorialManager.Instance.GetCurrentScript () != null) {
			return;
		}
		int randomRange = 0;
		switch (loadedTipBalls.Count) {
		case 1:
			randomRange = Random.Range (0, Play1ConstantData.Instance.OneTipBallSpeakRange);
			break;
		case 2:
			randomRange = Random.Range (0, Play1ConstantData.Instance.TwoTipBallSpeakRange);
			break;
		default :
			return;
		}
		// Random.Range with ints excludes the upper bound, so after +1 the variant runs from 1 to
		// the range.
		randomRange = randomRange + 1;
		float randomRate = Random.Range (0f, 100f);
		if (randomRate <= Play1ConstantData.Instance.TipBallSpeakRate) {
			string speakString = string.Empty;
			for (int i = 0; i < TipBalls.Count; i++) {
				if (TipBalls [i].gameObject.activeSelf) {
					speakString += "1";
					TipBalls [i].GetComponent<SpriteRenderer> ().sprite = speak;
				} else {
					speakString += "0";
				}
			}
			TutorialManager.Instance.StartTutorial ("Play1/Dialog_" + randomRange + "_" + speakString, TipBallSpeakEnd);
		}
	}

	/// <summary>
	/// TipBall 语音对话结束
	/// </summary>
	void TipBallSpeakEnd()
	{
		for (int index = 0; index < TipBalls.Count; index++) {

			TipBalls [index].GetComponent<SpriteRenderer> ().sprite = ide;
		}
	}

	/// <summary>
	/// Empties the loaded list and hides every tip ball.
	/// </summary>
	void UnLoadTipBall()
	{
		loadedTipBalls.Clear ();
		for (int index = 0; index < TipBalls.Count; index++) {
			TipBalls[index].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Shows the hit sprite for 0.4 seconds, then the idle sprite.
	/// </summary>
	IEnumerator HitTipBallAnim(Transform tran)
	{		
		HitTipBall (tran);
		yield return new WaitForSeconds (0.4f);
        LeaveTipBall (tran);
	}

	void HitTipBall(Transform tran)
	{
		if (!beHitTipBalls.Contains (tran)) {
			beHitTipBalls.Add (tran);
			StartCoroutine (BeHitAnim (tran));
		}

		tran.GetComponent<SpriteRenderer> ().sprite = beHit;
	}

	void LeaveTipBall(Transform tran)
	{
		tran.GetComponent<SpriteRenderer> ().sprite = ide;
	}

	/// <summary>
	/// 瓶盖 受击效果
	/// </summary>
	/// <param name="tran">Tran.</param>
	IEnumerator BeHitAnim(Transform tran)
	{
		// Every 0.03 s, shrinks Y scale and lowers the ball by squeezeSpeed until the scale
		// reaches squeezeRange, then grows it back; e.g. rest 1, range 0.7, speed 0.1 takes three
		// steps each way. The final assignments remove any overshoot.
		while (tran.localScale.y > Play1ConstantData.Instance.squeezeRange) {
			tran.localPosition -= new Vector3 (0, Play1ConstantData.Instance.squeezeSpeed, 0);
			tran.localScale -= new Vector3 (0, Play1ConstantData.Instance.squeezeSpeed, 0);
			yield return new WaitForSeconds (0.03f);
		}

		while (tran.localScale.y < tipBallScale.y) {
			tran.localPosition += new Vector3 (0, Play1ConstantData.Instance.squeezeSpeed, 0);
			tran.localScale += new Vector3 (0, Play1ConstantData.Instance.squeezeSpeed, 0);
			yield return new WaitForSeconds (0.03f);
		}
		beHitTipBalls.Remove (tran);
		tran.localScale = tipBallScale;
		tran.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Aims the particle system from the ball's position, with the rotation chosen by which side of
	/// the ball the player is on.
	/// </summary>
	void SprayBlood(Transform t)
	{
		sprayBlood.transform.position = t.position;
		sprayBlood.transform.rotation = Quaternion.Euler (new Vector3(270,0,0));
		Vector3 tdir = transform.position - t.position;
		if (tdir.x < 0) {
			sprayBlood.transform.rotation = Quaternion.Euler (new Vector3(Vector3.Angle(Vector3.left,tdir)-90,270,90));
		} else {
			sprayBlood.transform.rotation = Quaternion.Euler (new Vector3(Vector3.Angle(Vector3.left,tdir)-270,270,90));
		}
		sprayBlood.Play ();
	}

	#region 回调
	/// <summary>
	/// Adds the hit to the database, shows the score at the car, and marks the shot for LastHit.
	/// </summary>
	void HitRimEvent(Transform trans)
	{
		//记录本次游戏获得的分数
		Play1DataBase.Instance.HitRim();
        Play1Page.Instance.HitRim (trans.position, Play1DataBase.Instance.HitScore.ToString ());
        tempLastHit = true;
    }

	/// <summary>
	/// Fires the one-shot failure callback, then records and shows the miss.
	/// </summary>
	void NotHitRim()
	{
		if (_hitCarFailEvent != null) {
			_hitCarFailEvent ();
			_hitCarFailEvent = null;
		}
		Play1DataBase.Instance.NotHitRim();
		Play1Page.Instance.NotHitRim ();
		tempLastHit = false;
	}
	#endregion

	void PlayBoomEffect(Vector3 pos)
	{
		boomEffect.transform.position = pos;
		boomEffect.Play ("BoomAnimation");
	}

	/// <summary>
	/// Picks a uniform point in the rectangle from PlayerVertex to PlayerVertex+PlayerRange; e.g.
	/// vertex (-5,-2), range (2,1) and randoms 0.5 and 0.25 give (-4,-1.75). The rectangle is drawn
	/// in the scene view for 3 seconds.
	/// </summary>
	Vector2 GetPlayerRanPosition ()
	{
		//获取随机范围坐标值
		float randomXRange = Random.value * Play1DataBase.Instance.PlayerRange.x;
		float randomYRange = Random.value * Play1DataBase.Instance.PlayerRange.y;
		Vector2 dir = new Vector2 (randomXRange, randomYRange);

		Vector3 a = Play1DataBase.Instance.PlayerVertex;
		Vector3 b = new Vector3 (a.x + Play1DataBase.Instance.PlayerRange.x, a.y, 0);
		Vector3 c = new Vector3 (b.x, b.y + Play1DataBase.Instance.PlayerRange.y, 0);
		Vector3 d = new Vector3 (a.x, a.y + Play1DataBase.Instance.PlayerRange.y, 0);
		Debug.DrawLine (a, b, Color.red, 3);
		Debug.DrawLine (b, c, Color.red, 3);
		Debug.DrawLine (c, d, Color.red, 3);
		Debug.DrawLine (a, d, Color.red, 3);
		return dir + Play1DataBase.Instance.PlayerVertex;
	}

	#region Edit 2016/8/16 bg
	/// <summary>
	/// Acts only on the first move of a drag, placing both aim sprites at the player.
	/// </summary>
	void ShowGuideLine()
	{
		if (!DrowGuideLine) {
			DrowGuideLine = true;
			guideLineParent.gameObject.SetActive (true);
			//Play_1  代显示预瞄贴图
			guideLineCircle.position = transform.position;
			playerBgTriangle.position = transform.position;
		}
	}

	/// <summary>
	/// Acts only while the line is showing; it clears the dashes and parks the aim sprites.
	/// </summary>
	void HideGuideLine()
	{
		if (DrowGuideLine) {
			DrowGuideLine = false;
			HideGuideLineObj ();
			guideLineParent.gameObject.SetActive (false);

			//Play_1  影藏预瞄贴图
							guideLineCircle.position = hideObjectPosition;
							playerBgTriangle.position = hideObjectPosition;
		}
	}

	/// <summary>
	/// Unity calls this after rendering. The first pass steps the launch with fixedDeltaTime until
	/// y starts to fall, taking the apex. Distance to the apex over half of GuideLineTotlePart
	/// scales guideMaxPart; e.g. apex 3 away, total 12 and 80 give a 40-unit limit. A launch that
	/// starts downward gives an apex at the player, a zero limit and no points.
	/// </summary>
	public void OnRenderObject(){
		if (DrowGuideLine) {
			lineEndEuler = 0;
			startVelocity = -MouseDelta * Play1ConstantData.Instance.FireFroceCoefficient;
			gritySpeed = Vector3.zero;
			//起始位置和命名方向坐标
			Vector3 nextPoint;
			//定义当前坐标
			Vector3 currentPoint;
			//计算重力
			nextPoint = transform.position;
			currentPoint = nextPoint;
			float tempTimer = 0;
			float zeroX = 0;
			// 最大长度
			float maxLength = 10f;
			float fraction = 0;
			bool inited = false;
			while (!inited) {
				gritySpeed.y = Physics2D.gravity.y * (tempTimer += Time.fixedDeltaTime);
				nextPoint = currentPoint + (startVelocity + gritySpeed) * Time.fixedDeltaTime;
				if (nextPoint.y < currentPoint.y) {
					inited = true;
					zeroX = currentPoint.x;
					partbolicVertexY = currentPoint.y;
					fraction = Mathf.Abs (zeroX - transform.position.x) / (Play1DataBase.Instance.GuideLineTotlePart * 0.5f);
					maxLength = guideMaxPart * fraction;
				}
				currentPoint = nextPoint;
			}
			gritySpeed = Vector3.zero;
			//起始位置和命名方向坐标
			//计算重力
			nextPoint = transform.position;
			currentPoint = nextPoint;
			tempTimer = 0;
			//真正绘制线条
			while (Mathf.Abs(nextPoint.x-transform.position.x)<Mathf.Abs(maxLength)) {
				gritySpeed.y = Physics2D.gravity.y * (tempTimer += Time.fixedDeltaTime);
				nextPoint = currentPoint + (startVelocity + gritySpeed) * Time.fixedDeltaTime;
				lineEndEuler = Mathf.Atan ((startVelocity.y + gritySpeed.y) / (startVelocity.x)) * Mathf.Rad2Deg;
				nextPoint.z = -1;
				pointList.Add (nextPoint);
				currentPoint = nextPoint;
			}
			DrawGuideLine ();
		}
	}

	/// <summary>
	/// Hides all dashes, then makes one dash for each group of guideLineSpaceLength samples. E.g.
	/// 25 points with spacing 5 give dashes at 0, 5, 10 and 15, and the first dash starts at sample
	/// 1.
	/// </summary>
	void DrawGuideLine()
	{
		int i=0;
		int _pointListCount = pointList.Count;
		int j=0;
		for (int index = 0; index < guideLineParent.childCount; index++) {
			guideLineParent.GetChild (index).gameObject.SetActive (false);
		}
	
		if (_pointListCount > 0) {
			for (; i <_pointListCount - guideLineSpaceLength; i++) {
				if (i % guideLineSpaceLength == 0) {
					if (j == 0) {
						InitLineObj (j,pointList [i + 1],pointList [i + guideLineSpaceLength - 1]);
					} else {
						InitLineObj (j,pointList [i],pointList [i + guideLineSpaceLength - 1]);
					}
					j++;
				}
			}
			if (startVelocity.x < 0) {
				lineEndEuler += 180;
			}
			pointList.Clear ();
		}
	}

	void HideGuideLineObj()
	{
		DrowGuideLine = false;
		//清除guideLineCircle的坐标和贴图
		guideLineCircle.position = hideObjectPosition;
		playerBgTriangle.position = hideObjectPosition;
		pointList.Clear ();
		for (int index = 0; index < guideLineParent.childCount; index++) {
			guideLineParent.GetChild (index).gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Spins the platform axis at PlatformAxisSpeed degrees per second.
	/// </summary>
	void PlatformAxisAnim()
	{
		platformAxis.Rotate (0, 0, Play1ConstantData.Instance.PlatformAxisSpeed * Time.deltaTime);
	}
	#endregion

	/// <summary>
	/// Reuses the child at this index or clones lineObj into the parent; dashes are filled in
	/// order, so a clone is only made when the index equals the child count.
	/// </summary>
	void InitLineObj(int index,Vector3 start,Vector3 end)
	{
		Transform e;
		if (guideLineParent.childCount <= index) {
			e = Instantiate (lineObj).transform;
		} else {
			e = guideLineParent.GetChild (index);
		}
		e.gameObject.SetActive (true);
		e.SetParent (guideLineParent);
		LineRenderer _line = e.GetComponent<LineRenderer> ();
		_line.SetPosition(0,start);
		_line.SetPosition(1,end);
		_line.startWidth = guideLineWidth;
		_line.endWidth = guideLineWidth;
	}
	//判断点击是否UI
	bool IsPointerOverUIObject(Vector2 screenPosition) {
		// Any open prompt blocks input; otherwise the pointer is raycast against the page canvas
		// and the tutorial canvas.
		if (PromptManager.Instance.transform.childCount > 0) {
			return true;
		}
		if (EventSystem.current == null) return false;
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = screenPosition;

		GraphicRaycaster gr = PageManager.Instance.GetComponent<Canvas>().gameObject.GetComponent<GraphicRaycaster>();
		List<RaycastResult> results = new List<RaycastResult>();
		gr.Raycast(eventDataCurrentPosition, results);

		GraphicRaycaster gr1 = TutorialUIManager.Instance.transform.parent.GetComponent<Canvas>().gameObject.GetComponent<GraphicRaycaster>();
		List<RaycastResult> results1 = new List<RaycastResult>();
		gr1.Raycast(eventDataCurrentPosition, results1);

		return results.Count + results1.Count > 0;
	}

}
