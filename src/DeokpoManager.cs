/*
 * Drives the phone controller of the Deokpo race. Taps on the speed buttons are sent to the server
 * as change_state messages, and the server sends back the racer state, the distance progress and
 * the score. ChangeSpeed adds a burst of speed and then decays it back to zero step by step,
 * reporting every step. Server state messages switch the controller between ready, stun and
 * waypoint modes; each stops running coroutines and zeroes speed, while the stun and waypoint
 * modes also lock the buttons. The distance gauge eases toward the last reported progress in
 * Update. EndSign removes every listener recorded in socketEvent and loads scene 5 after the end
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using socket.io;
using System;

public class DeokpoManager : MonoBehaviour
{
    public static DeokpoManager instance;
    private DeokpoAnimControl deokpoAnim;

    [SerializeField]
    private Socket io;
    /// <summary>
    /// While true, speed input and progress updates are ignored and the gauge is not advanced.
    /// </summary>
    public bool stun;
    /// <summary>
    /// Speed step added or removed per tap in ChangeSpeed.
    /// </summary>
    public int setSpeed;
    public int maxSpeed;
    public int speed;
    public int limitMaxSpeed;
    public int limitMinSpeed;
    
    public float curDistance;
    public Text curSpdT;
    public Button spdUpBtn;
    public Button spdDownBtn;
    public GameObject readyPnl;
    public RectTransform gauge;
    public Transform iconPos;
    public Transform icon;

    public Text stateText;
    /// <summary>
    /// Labels indexed by ChangeStateInfo: 0 ready, 1 run, 2 stun, 3 goal.
    /// </summary>
    public string[] stTlist;

    public IEnumerator corStunDeley;
    private IEnumerator corChangeSpeed;
    
    public bool hitButtonVersion;

    private Vector3 curGauge;
    public float curInvasion;       /// 현재 진입값 (충돌 데미지 계산을 위해 사용)
    public float maxInvasion;       /// 최대 진입값
    public float gaugeSpeed;        /// 게이지 속도
    
    public Animator ep2AnimalAnim;
    public MeshRenderer bodyMesh;
    public Color32 stunColor;


    /// <summary>
    /// data 리스너를 등록한 경우 저장하며, 게임 종료 시 Off 시켜주기 위한 리스트
    /// </summary>
    public List<string> socketEvent;

    public Text chrText;
    private string[] chrName;

    private AnimalObjectCtrl animalCtrl;
    private GameObject selectedAnimal;
    private GameObject iconAnimal;

    public Transform iconTr;

    public GameObject stunObject;

    public GameObject appleObject;

    public Text gameScoreText;

    void Awake()
    {
        instance = this;

        readyPnl.SetActive(true);
        socketEvent = new List<string>();

        animalCtrl = GetComponent<AnimalObjectCtrl>();

        CommonServerMgr.instance.scrrenDoor.SetActive(false);

        CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.SetActive(false);
        if (NicknameViewer.instance.creditsPnl.activeSelf)
            NicknameViewer.instance.OffCreditsUI();
        if (NicknameViewer.instance.inputBlock.activeSelf)
            NicknameViewer.instance.offAccountUi();
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        NicknameViewer.instance.language.gameObject.GetComponent<Image>().color = Color.gray;
        NicknameViewer.instance.language.enabled = false;
        NicknameViewer.instance.logoutBtn.GetComponent<Button>().transition = Selectable.Transition.ColorTint;
        NicknameViewer.instance.logoutBtn.GetComponent<Button>().interactable = false;

        stun = false;
        hitButtonVersion = true;
        maxSpeed = 0;
        curInvasion = 0f;
        speed = 0;
        curDistance = 0f;

        // The order of these translation keys fixes the indices that ChangeStateInfo receives.
        stTlist = new string[] { Lean.Localization.LeanLocalization.GetTranslationText("Ep2ReadyState"), Lean.Localization.LeanLocalization.GetTranslationText("Ep2RunState"), Lean.Localization.LeanLocalization.GetTranslationText("Ep2StunState"), Lean.Localization.LeanLocalization.GetTranslationText("Ep2GoalState") };

        if (CommonServerMgr.instance != null)
        {
            // CommonServerMgr's socket is used first; the scene's SocketIOComponent is the
            // fallback.
            io = CommonServerMgr.instance.io;
        }
        else if(FindObjectOfType<SocketIOComponent>() != null)
        {
            io = FindObjectOfType<SocketIOComponent>().socket;
        }

        if(GamePlayer.instance.user.user_char > -1)
        {
            // The chosen animal is spawned twice: a model under viewTr whose animator, stun and
            // apple objects this class drives, and an icon copy under iconTr. With user_char -1
            // neither is spawned, and the serialized fields keep their inspector values.
            selectedAnimal = Instantiate(animalCtrl.animals[GamePlayer.instance.user.user_char], animalCtrl.viewTr.position, animalCtrl.viewTr.rotation);
            selectedAnimal.transform.SetParent(animalCtrl.viewTr);
            selectedAnimal.transform.localScale = animalCtrl.viewTr.localScale;

            ep2AnimalAnim = selectedAnimal.GetComponent<Animator>();
            stunObject = selectedAnimal.GetComponent<AnimalChildObj>().stunObj;
            appleObject = selectedAnimal.GetComponent<AnimalChildObj>().apple;

            iconAnimal = Instantiate(animalCtrl.animals[GamePlayer.instance.user.user_char], iconTr);
            iconAnimal.transform.localPosition = Vector3.zero;
            iconAnimal.transform.localEulerAngles = Vector3.zero;
            iconAnimal.transform.localScale = Vector3.one;
        }

        deokpoAnim = GetComponent<DeokpoAnimControl>();
        ChangeStateInfo(0);

        // 레이서 상태
        io.On("state_changed", (obj) =>
        {
            int stat = CommonClasses.Common.JsonToInt(obj, "state");

            // State 1 has no branch here; running is driven locally by ChangeSpeed.
            if (stat == 0)
            {
                // 준비
                HideState();
            }
            else if (stat == 2)
            {
                // 스턴
                OnStunState();
            }
            else if (stat == 3)
            {
                // 정상 이동 서버로 위치 보냄 (서버는 서버에서 계산해서 train 게임 서버로 정보 보냄)
                OffStunState();
            }
            else if (stat == 4)
            {
                WayPointState();
            }
        });

        // 내 진행값
        // 전신(위치로)
        io.On("send_mobile_progress", (obj) =>
        {
            if (stun)
            {
                return;
            }

            // Parsed with the invariant culture so a decimal point is read the same on every
            // device locale. The value is treated as a percentage; for example, "45.5" becomes
            // 0.455, which is the gauge's target width.
            float gPos = float.Parse(CommonClasses.Common.JsonToString(obj, "pos"), System.Globalization.CultureInfo.InvariantCulture);
            curDistance = gPos / 100f;

            curGauge = new Vector3(curDistance, 1, 1);
        });
        // 충돌 진입값(HP)
        io.On("send_hp", (obj) =>
        {
        });

        io.On("update_score_result", (obj) =>{
            string gameScore = CommonClasses.Common.JsonToString(obj, "score");

            onShowMyScore(gameScore);
        });

        // These names match the listeners registered above, so that DeokpoManager's
        // DeleteSocketEvent can remove all of them at the end.
        socketEvent.Add("state_changed");
        socketEvent.Add("send_mobile_progress");
        socketEvent.Add("send_hp");
        socketEvent.Add("update_score_result");

        // Indexed by user_char, so the order must match animalCtrl.animals; with no animal (-1) the
        // name is left unset.
        chrName = new string[] { "Bull", "Cow", "Duck", "Goat", "Hen", "Horse", "Pig", "Rabbit", "Rooster", "Sheep" };
        if (GamePlayer.instance.user.user_char > -1)
            chrText.text = Lean.Localization.LeanLocalization.GetTranslationText(chrName[GamePlayer.instance.user.user_char]);
    }

    public void StartSign()
    {
        readyPnl.SetActive(false);
        icon.gameObject.SetActive(true);
        
        iconAnimal.GetComponent<Animator>().SetTrigger("Run");
        ChangeStateInfo(1);
        UpdateSpeedText();
    }

    public void EndSign()
    {
        // Shrinking the ready animation and showing readyPnl stops Update from moving the gauge
        // any further.
        deokpoAnim.readyAnim.transform.localScale = Vector3.zero;
        readyPnl.SetActive(true);

        // Listeners are removed before the end popup, so no server event can reach this object
        // during the popup or the scene change.
        DeleteSocketEvent();

        Action end = () => {
            instance = null;
            SceneManager.LoadScene(5);
        };
        deokpoAnim.OnEndPopup( end );
    }

    public void SpeedUp()
    {
        // speed Up
        if (!spdUpBtn.interactable)
        {
            return;
        }

        if (stun)
        {
            return;
        }

        // 코루틴 변경
        if (corChangeSpeed != null)
        {
            StopCoroutine(corChangeSpeed);
            corChangeSpeed = null;
        }

        // Replacing the running ChangeSpeed keeps only one speed burst active at a time.
        corChangeSpeed = ChangeSpeed(setSpeed);
        StartCoroutine(corChangeSpeed);
    }
    public void SpeedDown()
    {
        // speed Down
        if (!spdDownBtn.interactable)
        {
            return;
        }

        if (stun)
        {
            return;
        }

        // 코루틴 변경
        if (corChangeSpeed != null)
        {
            StopCoroutine(corChangeSpeed);
            corChangeSpeed = null;
        }

        corChangeSpeed = ChangeSpeed(-setSpeed);
        StartCoroutine(corChangeSpeed);
    }

    public void UpdateSpeedText()
    {
        curSpdT.text = speed + "km";
    }

    public IEnumerator ChangeSpeed(int spd)
    {
        // A tap in the opposite direction first resets speed to 0, so the new burst starts from
        // standstill rather than cancelling the old one.
        if (speed > 0 && spd < 0 || speed < 0 && spd > 0)
        {
            speed = 0;
            UpdateSpeedText();
        }

        if (speed == 0)
        {
            ChangeStateInfo(1);

            ep2AnimalAnim.SetTrigger("Run");
        }


        // The step is applied inside the limits, or at a limit when it points back into range, and
        // the result is clamped. For example, with limitMaxSpeed 10 and setSpeed 3, a speed of 9
        // becomes 12 and is clamped to 10.
        if (speed < limitMaxSpeed && speed > limitMinSpeed || speed >= limitMaxSpeed && spd < 0 || speed <= limitMinSpeed && spd >= 0)
        {
            speed += spd;
            speed = Mathf.Clamp(speed, limitMinSpeed, limitMaxSpeed);

            EmitChangeSpeed(speed);

            UpdateSpeedText();
        }

        int minusSp = 1;
        if (speed >= 0)
        {
            minusSp = -1;
        }
        else
        {
            minusSp = 1;
        }
        // After a 0.3 s hold, speed moves one unit toward zero every 0.05 s, and each step is sent
        // to the server. A speed of 10 therefore returns to 0 in about 0.5 s.
        yield return new WaitForSeconds(0.3f);

        while (speed != 0)
        {
            // in - out
            speed += minusSp;

            EmitChangeSpeed(speed);

            UpdateSpeedText();
            yield return new WaitForSeconds(0.05f);
        }

        ChangeStateInfo(0);

        ep2AnimalAnim.SetTrigger("Idle");
    }

    public void AbleBtn(bool up, bool down)
    {
        spdUpBtn.interactable = up;
        spdDownBtn.interactable = down;
    }

    #region Network

    /// <summary>
    /// Every speed change, including a stop at 0, is reported with state "1" together with this
    /// player's idx.
    /// </summary>
    public void EmitChangeSpeed(int spd)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["speed"] = spd.ToString();
        data["state"] = "1";
        data["idx"] = GamePlayer.instance.idx.ToString();
        io.EmitJson("change_state", new JSONObject(data).ToString());
    }
    #endregion

    /// <summary>
    /// 게이지 전후 인식 부분
    /// </summary>
    public void ProgressDistanceGauge()
    {
        Vector3 gaugeScale = gauge.localScale;
        // The gauge only grows while its width is below 1, a positive distance is known and the
        // racer is not stunned. Once it snaps to full width it is no longer updated.
        if (gaugeScale.x < 1f && curDistance > 0f && !stun)
        {
            if (gaugeScale.x != curDistance)
            {
                // 거리 게이지 = 현재 거리 위치
                gauge.localScale = Vector3.Lerp(gauge.localScale, curGauge, Time.deltaTime * gaugeSpeed);
                if (gauge.localScale.x > 0.999f)
                {
                    gauge.localScale = Vector3.one;
                }
            }
        }
    }

    void Update()
    {
        // 게이지 지속
        if (!readyPnl.activeSelf)
        {
            ProgressDistanceGauge();
        }

        // The icon copies the anchor's position every frame, including while the ready panel is
        // shown.
        icon.position = iconPos.position;
    }

    #region State
    // 게임 상태
    /// <summary>
    /// 스턴 상태
    /// </summary>
    public void OnStunState()
    {// 스턴 상태
        stun = true;
        AbleBtn(false, false);

        // Stopping every coroutine also cancels an earlier stun timer and any ChangeSpeed burst,
        // so the speed reset below is not undone by a decay loop.
        StopAllCoroutines();
        corChangeSpeed = null;

        speed = 0;
        maxSpeed = 0;
        curDistance = 0;
        curGauge = new Vector3(0, 1, 1);

        UpdateSpeedText();

        EmitChangeSpeed(0);

        // 스턴 상태로 넘어가면
        ChangeStateInfo(2);
        gauge.localScale = new Vector3(0f, 1f, 1f);

        ep2AnimalAnim.SetTrigger("Idle");
        
        // 스턴 상태 끝날 때 함수
        corStunDeley = StunDeley(5f);
        StartCoroutine(corStunDeley);

        // 스턴 오브젝트 활성화
        stunObject.SetActive(true);

        // 사과 오브젝트 비활성화
        ActiveAppleObj(false);
    }

    public void OffStunState()
    {// 스턴 상태 종료
        if (corStunDeley != null)
        {
            StopCoroutine(corStunDeley);
            corStunDeley = null;
        }

        stun = false;

        AbleBtn(true, true);

        // 정상 상태로 돌아오면
        // == 평범 ==
        ChangeStateInfo(0);

        // 스턴 오브젝트 비활성화
        stunObject.SetActive(false);
    }

    /// <summary>
    /// Handles server state 0. It zeroes speed and progress, reports speed 0 and empties the gauge
    /// like a stun, but keeps both buttons enabled.
    /// </summary>
    public void HideState()
    {// 중도 급정지 (준비상태로 돌아가기 전 버튼 숨기기)
        StopAllCoroutines();
        corChangeSpeed = null;

        speed = 0;
        maxSpeed = 0;
        curDistance = 0;
        curGauge = new Vector3(0, 1, 1);

        UpdateSpeedText();

        EmitChangeSpeed(0);

        ChangeStateInfo(0);
        gauge.localScale = new Vector3(0f, 1f, 1f);

        AbleBtn(true, true);

        ep2AnimalAnim.SetTrigger("Idle");

        // 사과 오브젝트 비활성화
        ActiveAppleObj(false);
    }

    /// <summary>
    /// 경유구간 해제시
    /// </summary>
    public void WayPointState()
    {
        // Handles server state 4. Buttons are locked and speed is zeroed locally without being
        // sent; the distance and gauge keep their values.
        AbleBtn(false, false);

        StopAllCoroutines();
        corChangeSpeed = null;

        speed = 0;
        maxSpeed = 0;
        
        ChangeStateInfo(3);

        ActiveAppleObj(true);
    }

    public void ChangeStateInfo(int stat)
    {
        stateText.text = stTlist[stat];
    }
    private IEnumerator StunDeley(float time)
    {
        yield return new WaitForSeconds(time);

        OffStunState();
    }
    #endregion

    #region End
    /// <summary>
    /// Network On-Off 을 이용하여 실제 메모리 상의 클래스를 Clear 하는 것은 버그 (메모리 누수 주의)
    /// </summary>
    public void DeleteSocketEvent()
    {
        // Unregisters each recorded event by name, then leaves socketEvent null.
        for(int i = 0; i < socketEvent.Count; ++i)
        {
            io.Off(socketEvent[i]);
        }
        socketEvent.Clear();
        socketEvent = null;
    }

    /// <summary>
    /// 사과 오브젝트 활성화 여부
    /// </summary>
    /// <param name="of">true 항목 비활성화, active 항목 활성화</param>
    public void ActiveAppleObj(bool of)
    {
        if (appleObject.activeSelf != of)
            appleObject.SetActive(of);
    }

    public void onShowMyScore(string s)
    {
        string gameScore;

        // Values of 1000 and above get group separators in the current culture; for example,
        // "12345" becomes "12,345". Smaller values are shown as received. int.Parse throws if s is
        // not an integer.
        if (int.Parse(s) >= 1000)
            gameScore = string.Format("{0:#,###}", int.Parse(s));
        else
            gameScore = s;

        gameScoreText.text = gameScore;
    }

    #endregion
}
