using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Mathf;

/// <summary>
/// Drives two Inspector-configured animations on one object: a curve-driven move between two
/// positions and a pop that overshoots a target scale and then settles on it. Each can run a
/// callback once it finishes.
/// </summary>
public class UiAnimationEditor : MonoBehaviour {

	public string AnimName;
	private const string IVK_BlinkTxt = "ivkBlinkTxt";
	private const string IVK_BlinkImg = "ivkBlinkImg";
	private const string IVK_BlurObj = "ivkBlurObj";
	private const string IVK_MoveUi = "ivkMoveUi";
	private const string IVK_PopUpUi = "ivkPopUpUi";
	private const string IVK_PopDownUi = "ivkPopDownUi";

	public AnimationCurve moveFowardCurve;

	public bool blinkTxtOn = false;
	public Text blinkTargetTxt;
	public int blinkTxt_Spd = 0;
	public float blinkTxt_StartDelay = 0;
	public float blinkTxt_RepeatDelay = 0;
	sbyte blinkTxt_turn;

	public bool blinkImgOn = false;
	public Image blinkTargetImg;
	public int blinkImg_Spd = 0;
	public float blinkImg_StartDelay = 0;
	public float blinkImg_RepeatDelay = 0;
	sbyte blinkImg_turn;

	public bool blurObjOn = false;
	public GameObject blurObj;
	public float blurSpd = 0;
	public float blurStartDelay = 0;
	public float blurRepeatDelay = 0;
	GameObject blurEffectObj;

	public bool moveUiOn = false;
	public RectTransform moveObj;
	public Vector3 arrivePos = Vector3.zero;
	public float moveUiSpd = 0;            //0 보다 크다면 한번 실행
	public float moveUiStartDelay = 0;      //ui 이동을 ui클릭후 몇초뒤에 실행할것인지
    bool _isMovingOn = false;

    [HideInInspector]
    public Vector3 backupStartPos;
    Vector3 curStartPos;
    Vector3 curArrivePos;
    IEnumerator COwhenMoveForward = null;
    IEnumerator COwhenMoveReverse = null;
    float startTime;
    float totalDist;
    float uiTimer;

    public bool popUiOn = false;
    public Transform popUiObj;
    public float popSpd = 0;
    public float popAccel = 0;      //spd대입하는 곳에 곱할예정    default 1.050
    public float popHighlightSize = 0;        //Ui팝 애니메이션실행시 popMaxSize 에 도달하면 금방 이전 크기로 돌아오는데 팝할때 어느정도 커질것인지
	public float popUpSize = 0;     //Ui팝 애니메이션실행시 popMaxSize 에 도달하면 커진 크기에서 얼마나 커질것인지
    public float popDownSize = 0;       //Ui팝 애니메이션실행시 popMaxSize 에 도달하면 커진 크기에서 얼마나 작아질것인지
    public float popStartDelay = 0;
    public float popRepeatDelay = 0;
    float popCurSpd = 0;
	float popAfterSize = 1;
	bool _isPoppingOn = false;
	bool _isPopUp = false;
	bool _isPopDown = false;
	float popHighlightMaxSize;
    IEnumerator COwhenPopUp = null;
    IEnumerator COwhenPopDown = null;

    /// <summary>
    /// Records the rest position before anything moves, because reverse play returns here. It is
    /// only recorded when moveUiOn is set; otherwise it stays at zero.
    /// </summary>
    private void Awake() {
		if (moveUiOn)
			backupStartPos = moveObj.localPosition;
    }
    /// <summary>
    /// Deactivation stops the request coroutines before they clear their handles, so the handles
    /// are cleared here; otherwise every later request would be dropped.
    /// </summary>
    void OnDisable() {
        COwhenMoveForward = COwhenMoveReverse = null;
        COwhenPopUp = COwhenPopDown = null;
    }
    void Start() {
        blinkTxt_turn = 1;
        blinkImg_turn = 1;
        // blurImgPlay checks this prefab, so calling it before Start logs the setup error.
        blurEffectObj = Resources.Load<GameObject>("BlurEffect");
    }

    void Update() {
        if (isMovingOn && moveUiOn)
            uiMoveProcess();
    }

    public void blinkTxtPlay() {
        if (!blinkTxtOn || blinkTxt_Spd == 0 || blinkTargetTxt == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 blinkTxt설정이 되어있지 않습니다");
            return;
        }
    }

    private void ivkBlinkTxt() {
    }

    public void blinkImgPlay() {
        if (!blinkImgOn || blinkImg_Spd == 0 || blinkTargetImg == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 blinkImg설정이 되어있지 않습니다");
            return;
        }
    }

    private void ivkBlinkImg() {
    }

    public void blurImgPlay() {
        if (!blurObjOn || blurSpd == 0 || blurEffectObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 blurObj설정이 되어있지 않습니다");
            return;
        }
    }

    private void ivkBlurObj() {
        
    }


    //움직이는 프로세스
    public bool isMovingOn {
        get { return _isMovingOn; }
        private set { _isMovingOn = value; }
    }

    /// <summary>
    /// 조건 forward , reverse 는 bool키워드, isMovingOn=true 일때만 다음 명령 실행후 otherAct.Invoke();
    /// varAct 는 그 후에 실행될 method의 property로 넣어준다
    /// </summary>
    public void executeMethodAfterMove(System.Action afterAct, bool forward = false, bool reverse = false) {
        // If neither forward nor reverse is set, no move is started here, and afterAct waits until
        // some other call starts and finishes a move.
        if (!moveUiOn || moveUiSpd == 0 || moveObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 moveUi설정이 되어있지 않습니다");
            return;
        }
        if (forward) this.moveForwardUiPlay();
        else if (reverse) this.moveUiReversePlay();

        StartCoroutine(whenMoveEnd(afterAct));
    }

    /// <summary>
    /// 조건 forward , reverse 는 bool키워드, isMovingOn=true 일때만 다음 명령 실행후 otherAct.Invoke();
    /// varAct 는 그 후에 실행될 method의 property로 넣어준다
    /// </summary>
    public void executeMethodAfterMove(System.Action afterAct, bool forward = false, bool reverse = false, 
        params UiAnimationEditor[] otherUi) {
        if (!moveUiOn || moveUiSpd == 0 || moveObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 moveUi설정이 되어있지 않습니다");
            return;
        }
        if (forward) {
            this.moveForwardUiPlay();
            if (otherUi != null) foreach (var other in otherUi) {
                    if (!other.isMovingOn)
                        other.moveForwardUiPlay();
                }
        }
        else if (reverse) {
            this.moveUiReversePlay();
            if (otherUi != null) foreach (var other in otherUi) {
                    if (!other.isMovingOn)
                        other.moveUiReversePlay();
                }
        }

        UiAnimationEditor lastOther = null;
        // Only the last entry of otherUi is waited on before afterAct runs.
        if (otherUi.Length == 1) lastOther = otherUi[0]; else if (otherUi.Length > 1) lastOther = otherUi[otherUi.Length - 1];
        StartCoroutine(whenMoveEnd(afterAct, lastOther));
    }

    /// <summary>
    /// Waits first for the move to start and then for it to stop. The start is delayed by
    /// moveUiStartDelay, so waiting only for "not moving" would fire at once. A move already
    /// running is waited out first, as the requested one queues behind it. If no move ever
    /// starts, method is never called.
    /// </summary>
    IEnumerator whenMoveEnd(System.Action method, UiAnimationEditor otherUi = null) {
        //무브가 있으면 끝까지 기다림, 같은컴포넌트일때 방어하려고 InUntil 여러개
        if (isMovingOn) yield return new WaitWhile(() => isMovingOn);
        yield return new WaitUntil(() => isMovingOn);
        yield return new WaitWhile(() => isMovingOn);
        //반대편 컴포넌트에 조건이 있으면 끝까지 기다림, 약간의 시간지연을 두기 위해 While문만 넣음
        if (otherUi != null) yield return new WaitWhile(() => otherUi.isMovingOn);
        //기다렸으니 메서드 호출
        method.Invoke();
    }

    public void moveForwardUiPlay() {
        if (!moveUiOn || moveUiSpd == 0 || moveObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 moveUi설정이 되어있지 않습니다");
            return;
        }
        startWhenMovePlay();
    }
    void startWhenMovePlay() {
        // Only one pending forward request exists at a time; calls made while one is waiting are
        // dropped.
        if (COwhenMoveForward == null) {
            COwhenMoveForward = IEwhenMoveForward();
            StartCoroutine(COwhenMoveForward);
        }
    }
    /// <summary>
    /// Queues behind any scheduled or running move instead of interrupting it, so forward and
    /// reverse requests run one after another.
    /// </summary>
    IEnumerator IEwhenMoveForward() {
        if (IsInvoking(IVK_MoveUi))
            yield return new WaitUntil(() => { return !IsInvoking(IVK_MoveUi); });
        // Also waits out a move that a reverse request released in the same frame has just
        // scheduled, so this request queues behind it instead of being dropped below.
        if (isMovingOn)
            yield return new WaitUntil(() => { return !isMovingOn && !IsInvoking(IVK_MoveUi); });

        if (!IsInvoking(IVK_MoveUi)) {
            // Starts from wherever the object is now, not from backupStartPos.
            curStartPos = moveObj.localPosition;
            curArrivePos = arrivePos;
            Invoke(IVK_MoveUi, moveUiStartDelay);
        }

        COwhenMoveForward = null;
    }

    public void moveUiReversePlay() {
        if (!moveUiOn || moveUiSpd == 0 || moveObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 moveUi설정이 되어있지 않습니다");
            return;
        }
        startWhenMoveReverse();
    }
    void startWhenMoveReverse() {
        // Only one pending reverse request exists at a time; calls made while one is waiting are
        // dropped.
        if (COwhenMoveReverse == null) {
            COwhenMoveReverse = IEwhenMoveReverse();
            StartCoroutine(COwhenMoveReverse);
        }
    }
    /// <summary>
    /// Same queuing as the forward request, but the target is the position recorded in Awake.
    /// </summary>
    IEnumerator IEwhenMoveReverse() {
        if (IsInvoking(IVK_MoveUi))
            yield return new WaitUntil(() => { return !IsInvoking(IVK_MoveUi); });
        if (isMovingOn)
            yield return new WaitUntil(() => { return !isMovingOn && !IsInvoking(IVK_MoveUi); });

        if (!IsInvoking(IVK_MoveUi)) {
            curStartPos = moveObj.localPosition;
            curArrivePos = backupStartPos;
            Invoke(IVK_MoveUi, moveUiStartDelay);
        }

        COwhenMoveReverse = null;
    }

    void ivkMoveUi() {
        // Real time is used, so the move still plays while Time.timeScale is 0.
        startTime = Time.realtimeSinceStartup;
        uiTimer = 0f;
        isMovingOn = true;
    }

    void uiMoveProcess() {
        // Curve time advances by moveUiSpd per real second. For example, with moveUiSpd 2 the
        // curve reaches time 1 after 0.5 s.
        uiTimer += moveUiSpd * (Time.realtimeSinceStartup - startTime);
        startTime = Time.realtimeSinceStartup;
        // The move ends only when the curve value reaches 1, so moveFowardCurve must reach at
        // least 1 or isMovingOn never clears.
        var lerpVar = moveFowardCurve.Evaluate(uiTimer);

        // Vector3.Lerp clamps its factor to 0..1, so curve values above 1 do not overshoot the
        // target.
        moveObj.localPosition = Vector3.Lerp(curStartPos, curArrivePos, lerpVar);

        if (lerpVar >= 1f) {
            isMovingOn = false;
        }
    }

    //팝업프로세스
    public bool isPoppingOn {
        get { return _isPoppingOn; }
        private set { _isPoppingOn = value; }
    }
    /// <summary>
    /// Setting one phase flag to true clears the other, so at most one is true.
    /// </summary>
    bool isPopUp {
        get { return _isPopUp; }
        set {
            if (value) _isPopDown = false;
            _isPopUp = value;
        }
    }
    bool isPopDown {
        get { return _isPopDown; }
        set {
            if (value) _isPopUp = false;
            _isPopDown = value;
        }
    }

    public void btn_setActive_popUp(GameObject setActiveObj) {
        // Scale is set to zero before activating, so the panel never shows a frame at its old
        // size.
        popUiObj.localScale = Vector3.zero;
        setActiveObj.SetActive(true);
        popUpUiPlay();
    }

    public void btn_popDownSetActiveFalse(GameObject setActiveObj) {
        // The object is deactivated only after the pop-down has fully settled.
        System.Action act = delegate () { setActiveObj.SetActive(false); };
        executeMethodAfterPop(act, popDown: true);
    }

    /// <summary>
    /// 조건 popDown=true , popUp=true 는 bool키워드, isPoppingOn=true 일때만 다음 명령 실행후 otherAct.Invoke();
    /// varAct 는 그 후에 실행될 method의 property로 넣어준다
    /// </summary>
    public void executeMethodAfterPop(System.Action afterAct, bool popDown = false, bool popUp = false) {
        if (!popUiOn || popSpd == 0 || popUiObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 popUi설정이 되어있지 않습니다");
            return;
        }
        if (popUp) this.popUpUiPlay();
        else if (popDown) this.popDownUiPlay();

        StartCoroutine(whenPopUpEnd(afterAct));
    }

    /// <summary>
    /// 조건 popDown=true , popUp=true 는 bool키워드, isPoppingOn=true 일때만 다음 명령 실행후 otherAct.Invoke();
    /// varAct 는 그 후에 실행될 method의 property로 넣어준다
    /// </summary>
    public void executeMethodAfterPop(System.Action afterAct, bool popDown = false, bool popUp = false,
        params UiAnimationEditor[] otherUi) {
        if (!popUiOn || popSpd == 0 || popUiObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 popUi설정이 되어있지 않습니다");
            return;
        }
        if (popUp) {
            this.popUpUiPlay();
            if (otherUi != null) foreach (var other in otherUi)
                    if (!other.isPoppingOn) other.popUpUiPlay();
        }
        else if (popDown) {
            this.popDownUiPlay();
            if (otherUi != null) foreach (var other in otherUi)
                    if (!other.isPoppingOn) other.popDownUiPlay();
        }

        // Only the last entry of otherUi is waited on before afterAct runs.
        UiAnimationEditor lastOther = null;
        if (otherUi.Length == 1) lastOther = otherUi[0]; else if (otherUi.Length > 1) lastOther = otherUi[otherUi.Length - 1];
        StartCoroutine(whenPopUpEnd(afterAct, lastOther));
    }

    /// <summary>
    /// Waits for the pop to start, with no request still queued behind an earlier pop, and then
    /// for it to stop; if no pop ever starts, method is never called.
    /// </summary>
    IEnumerator whenPopUpEnd(System.Action method, UiAnimationEditor otherUi = null) {
        //무브가 있으면 끝까지 기다림, 같은컴포넌트일때 방어하려고 InUntil 여러개
        yield return new WaitUntil(() => isPoppingOn && COwhenPopUp == null && COwhenPopDown == null);
        yield return new WaitWhile(() => isPoppingOn);
        //반대편 컴포넌트에 조건이 있으면 끝까지 기다림, 약간의 시간지연을 두기 위해 While문만 넣음
        if (otherUi != null) yield return new WaitWhile(() => otherUi.isPoppingOn);
        //기다렸으니 메서드 호출
        method.Invoke();
    }
    /// <summary>
    /// 조건:  popUp=true , popDown = false
    /// </summary>
    public void popUpUiPlay() {
        if (!popUiOn || popSpd == 0 || popUiObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 popUi설정이 되어있지 않습니다");
            return;
        }
        startWhenPopUp();
    }
    void startWhenPopUp() {
        if (COwhenPopUp == null) {
            COwhenPopUp = IEwhenPopUp();
            StartCoroutine(COwhenPopUp);
        }
    }
    /// <summary>
    /// Queues behind any running pop, so a pop-up never interrupts a pop-down halfway.
    /// </summary>
    IEnumerator IEwhenPopUp() {
        if (IsInvoking(IVK_PopUpUi))
            yield return new WaitUntil(() => { return !IsInvoking(IVK_PopUpUi); });
        if (isPoppingOn)
            yield return new WaitUntil(() => { return !isPoppingOn; });

        // Pop-up grows past popUpSize by popHighlightSize, then shrinks back. For example,
        // popUpSize 1 and popHighlightSize 0.1 peak at 1.1 and settle at 1.
        popCurSpd = popSpd;
        popAfterSize = popUpSize;
        popHighlightMaxSize = popAfterSize + popHighlightSize;
        isPoppingOn = true;
        isPopUp = true;
        InvokeRepeating(IVK_PopUpUi, popStartDelay, popRepeatDelay);

        COwhenPopUp = null;
    }

    /// <summary>
    /// 조건:  popUp=false , popDown = true
    /// </summary>
    public void popDownUiPlay() {
        if (!popUiOn || popSpd == 0 || popUiObj == null) {
            Debug.LogError("[ERROR_UI] " + gameObject.name + ".UiAnimationMgr[" + AnimName + "] 의 popUi설정이 되어있지 않습니다");
            return;
        }
        startWhenPopDown();
    }
    void startWhenPopDown() {
        if (COwhenPopDown == null) {
            COwhenPopDown = IEwhenPopDown();
            StartCoroutine(COwhenPopDown);
        }
    }
    /// <summary>
    /// Waiting on isPoppingOn also covers the shrink phase, which runs under ivkPopDownUi.
    /// </summary>
    IEnumerator IEwhenPopDown() {
        if (IsInvoking(IVK_PopUpUi))
            yield return new WaitUntil(() => { return !IsInvoking(IVK_PopUpUi); });
        if (isPoppingOn)
            yield return new WaitUntil(() => { return !isPoppingOn; });

        popAfterSize = popDownSize;
        // Pop-down first swells from the current scale. For example, scale 1, popHighlightSize 0.1
        // and popDownSize 0 peak at 1.1 and then shrink to 0.
        popHighlightMaxSize = popUiObj.localScale.x + popHighlightSize;
        isPoppingOn = true;
        isPopDown = true;
        // Pop-down starts its swell 0.007 per tick faster than pop-up.
        popCurSpd = popSpd + 0.007f;
        InvokeRepeating(IVK_PopUpUi, popStartDelay, popRepeatDelay);

        COwhenPopDown = null;
    }

    void ivkPopUpUi() {
        Vector3 popCurScale = popUiObj.localScale;

        // Stops within one popSpd step of the peak and snaps to the exact peak, so acceleration
        // cannot leave the scale above it.
        if (popCurScale.x >= (popHighlightMaxSize - popSpd)) {
            popIvkCancle();
            popCurSpd = popSpd;
            // The shrink that follows a pop-up starts 0.007 per tick faster than popSpd.
            if (isPopUp) popCurSpd = popSpd + 0.007f;

            popUiObj.localScale = new Vector3(popHighlightMaxSize, popHighlightMaxSize, popHighlightMaxSize);
            // The shrink phase starts with no delay, reusing popRepeatDelay as its tick interval.
            InvokeRepeating(IVK_PopDownUi, 0, popRepeatDelay);
            return;
        }
        float curSizeVar = popUiObj.localScale.x + popCurSpd;
        popUiObj.localScale = new Vector3(curSizeVar, curSizeVar, curSizeVar);
        // popAccel scales the step every tick. For example, 1.05 grows each step by 5%, 1 keeps
        // steps constant, and 0 stops growth after the first tick.
        popCurSpd *= popAccel;
    }

    void ivkPopDownUi() {
        Vector3 popCurScale = popUiObj.localScale;

        // Ends within one popSpd step of the target, then snaps to it.
        if (popCurScale.x <= (popAfterSize + popSpd)) {//popHighlight에서 커진뒤 원래크기에서 커진 사이즈만큼
            popIvkCancle();
            // Clearing the flags releases whenPopUpEnd and any queued pop request.
            isPoppingOn = false;
            isPopUp = false;
            isPopDown = false;
            popUiObj.localScale = new Vector3(popAfterSize, popAfterSize, popAfterSize);
            return;
        }

        float curSizeVar = popUiObj.localScale.x - popCurSpd;
        popUiObj.localScale = new Vector3(curSizeVar, curSizeVar, curSizeVar);
        popCurSpd *= popAccel;
    }

    /// <summary>
    /// Cancels both phases; it is used when switching from grow to shrink and when finishing.
    /// </summary>
    void popIvkCancle() {
        if (IsInvoking(IVK_PopDownUi))
            CancelInvoke(IVK_PopDownUi);
        if (IsInvoking(IVK_PopUpUi))
            CancelInvoke(IVK_PopUpUi);
    }

}
