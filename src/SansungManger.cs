/*
 * Runs this player's side of a networked round. Button presses and releases become local state
 * changes and change_state messages over the socket. Server events update the same state, the HP
 * gauge, the apple flag and the score. ChangeState is the state machine both paths go through: it
 * moves the icon through SansungIconControl, sets which buttons can be used and plays character
 * animations. StartSign begins the round. EndSign stops the coroutines, unregisters the socket
 * handlers and loads the next scene after the end popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonClasses;
using socket.io;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SansungManger : MonoBehaviour
{
    public static SansungManger instance;
    SansungAnimControl sansungAnim;
    [SerializeField]
    Socket io;
    public int state;  // 0 대기 1 최초 선택 2 멈춰 기다림 3 되돌리기
    int prevState;  // 0 대기 1 최초 선택 2 멈춰 기다림 3 되돌리기
    public bool gameEnd;

    public Text stateText;

    public string[] stTlist;

    public Button[] buttons;
    public Transform[] firePos;

    /// <summary>
    /// -1 means no button. downBtn is the button driving the icon; btnSave is a press waiting to be
    /// replayed when the state returns to 0.
    /// </summary>
    public int downBtn, btnSave;
    public GameObject readyPnl;
    public float wallHealth;

    public SansungIconControl iconControl;
    public SansungBullet bullet;

    public SansungChrAnimControl stateAnim;
    public IEnumerator corStunDeley;
    public IEnumerator corGaugeUpdate;
    /// <summary>
    /// Stays 0 until the first send_hp arrives, and that value then fixes the gauge maximum.
    /// </summary>
    float wallHp;

    public GameObject hideObj;
    /// <summary>
    /// Names registered with io.On, kept so DeleteSocketEvent can remove them.
    /// </summary>
    public List<string> socketEvent;

    AnimalObjectCtrl animalCtrl;

    GameObject selectedAnimal;

    public Text chrText;
    string[] chrName;

    public Transform vrHps;
    public List<Image> vrHpPoint;
    public Sprite[] hpPointSpr;
    public Text hpMorePointText;

    bool isJump, getApple;
    GameObject iconAnimal;
    public Transform iconTr;

    public Text gameScoreText;

    void Awake()
    {
        // Assigned on every Awake, so the newest manager replaces any earlier one.
        instance = this;
        downBtn = -1;
        btnSave = -1;

        gameEnd = false;
        isJump = false;
        getApple = false;

        readyPnl.SetActive(true);

        socketEvent = new List<string>();
        vrHpPoint = new List<Image>();
        animalCtrl = GetComponent<AnimalObjectCtrl>();

        CommonServerMgr.instance.scrrenDoor.SetActive(false);
        CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.SetActive(false);

        if (NicknameViewer.instance.creditsPnl.activeSelf)
        {
            NicknameViewer.instance.OffCreditsUI();
        }

        if (NicknameViewer.instance.inputBlock.activeSelf)
        {
            NicknameViewer.instance.offAccountUi();
        }
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        NicknameViewer.instance.language.gameObject.GetComponent<Image>().color = Color.gray;
        NicknameViewer.instance.language.enabled = false;

        NicknameViewer.instance.logoutBtn.GetComponent<Button>().transition = Selectable.Transition.ColorTint;
        NicknameViewer.instance.logoutBtn.GetComponent<Button>().interactable = false;

        // The socket comes from CommonServerMgr when it exists, otherwise from any
        // SocketIOComponent in the scene. The io.On calls below need one of them.
        if (CommonServerMgr.instance != null)
        {
            io = CommonServerMgr.instance.io;
        }
        else if (FindObjectOfType<SocketIOComponent>() != null)
        {
            io = FindObjectOfType<SocketIOComponent>().socket;
        }

        // The index equals the state number, 0 through 7, and ChangeStateInfo reads the array by
        // that index.
        stTlist = new string[8]{   Lean.Localization.LeanLocalization.GetTranslationText("Ep3ReadyState")
                                 , Lean.Localization.LeanLocalization.GetTranslationText("Ep3RunState")
                                 , Lean.Localization.LeanLocalization.GetTranslationText("Ep3WaitState")
                                 , Lean.Localization.LeanLocalization.GetTranslationText("Ep3ReturnState")
                                 , Lean.Localization.LeanLocalization.GetTranslationText("Ep3StunState")
                                 , Lean.Localization.LeanLocalization.GetTranslationText("Ep3StunEndState")
                                 , Lean.Localization.LeanLocalization.GetTranslationText("Ep3FlyState")
                                 , Lean.Localization.LeanLocalization.GetTranslationText("Ep3GoalState")
                                 };
        sansungAnim = GetComponent<SansungAnimControl>();

        hideObj = Instantiate(animalCtrl.bush, animalCtrl.bushTr.position, animalCtrl.bushTr.rotation);
        hideObj.transform.SetParent(animalCtrl.bushTr);

        // Bush scale follows the character index. For example, user_char 3 gives 0.54 on every
        // axis, and indices not listed here get 0.6, 0.7, 0.7.
        if (GamePlayer.instance.user.user_char == 2 || GamePlayer.instance.user.user_char == 4 || GamePlayer.instance.user.user_char == 7 || GamePlayer.instance.user.user_char == 8)
        {
            animalCtrl.bushTr.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        }
        else if (GamePlayer.instance.user.user_char == 3 || GamePlayer.instance.user.user_char == 6 || GamePlayer.instance.user.user_char == 9)
        {
            animalCtrl.bushTr.localScale = new Vector3(0.54f, 0.54f, 0.54f);
        }
        else
        {
            animalCtrl.bushTr.localScale = new Vector3(0.6f, 0.7f, 0.7f);
        }

        // A negative user_char spawns no animal, and stateAnim's anim, stunObj and appleObj are
        // not assigned here.
        if (GamePlayer.instance.user.user_char > -1)
        {
            selectedAnimal = Instantiate(animalCtrl.animals[GamePlayer.instance.user.user_char], animalCtrl.viewTr.position, animalCtrl.viewTr.rotation);
            selectedAnimal.transform.SetParent(animalCtrl.viewTr);
            selectedAnimal.transform.localScale = animalCtrl.viewTr.localScale;
            stateAnim.anim = selectedAnimal.GetComponent<Animator>();
            stateAnim.stunObj = selectedAnimal.GetComponent<AnimalChildObj>().stunObj;
            stateAnim.appleObj = selectedAnimal.GetComponent<AnimalChildObj>().apple;

            iconAnimal = Instantiate(animalCtrl.animals[GamePlayer.instance.user.user_char], iconTr);
            iconAnimal.transform.localPosition = Vector3.zero;
            iconAnimal.transform.localEulerAngles = Vector3.zero;
            iconAnimal.transform.localScale = Vector3.one;
        }

        state = 0;
        prevState = 0;
        ChangeStateInfo(0);

        foreach(Image p in vrHps.GetComponentsInChildren<Image>())
        {
            vrHpPoint.Add(p);
        }

        io.On("state_changed", obj =>
        {
            // Events that carry another player's idx are ignored.
            if (Common.JsonToInt(obj, "idx") != GamePlayer.instance.idx)
            {
                return;
            }
            if (Common.JsonToInt(obj, "r") == 0)
            {
                int stat = Common.JsonToInt(obj, "state");
                // States 1 and 3 from the server are dropped; this client enters them through its
                // own button handlers.
                if (stat == 1 || stat == 3)
                {
                    return;
                }
                ChangeState(stat, -1);
            }
        });

        io.On("send_mobile_score", obj =>
        {
        });

        io.On("send_hp", obj =>
        {
            float hp = Common.JsonToInt(obj, "hp");
            // The first value sets the gauge maximum. Copying it into wallHealth makes the
            // SetGauge call below return without changing any point.
            if (wallHp == 0)
            {
                wallHp = hp;
                SetMaxGauge((int)wallHp);
                wallHealth = hp;
            }
            
            if(hp < 0)
            {
                hp = 0;
            }

            SetGauge(hp);
        });

        io.On("is_jump_result", obj =>
        {
            if (Common.JsonToInt(obj, "idx") != GamePlayer.instance.idx)
            {
                return;
            }
            int r = Common.JsonToInt(obj, "is_jump");

            // 1 starts the fly state. Any other value shows the goal text (index 7) without
            // changing state and sends the icon back to originPos at returnSpeed.
            if (r == 1)
            {
                isJump = true;
                ChangeState(6, -1);
            }
            else
            {
                isJump = false;
                ChangeStateInfo(7);
                iconControl.SetIconReturn(iconControl.originPos.localPosition);
                stateAnim.OnMoveAnim();
            }
        });

        io.On("get_apple_result", obj =>
        {
            // The apple stays shown until the state next becomes 0 or 4.
            getApple = true;
            stateAnim.OnAppleObj(true);
        });

        io.On("update_score_result", obj =>
        {
            string s = Common.JsonToString(obj, "score");
            onShowMyScore(s);
        });

        socketEvent.Add("state_changed");
        socketEvent.Add("send_mobile_score");
        socketEvent.Add("send_hp");
        socketEvent.Add("is_jump_result");
        socketEvent.Add("get_apple_result");
        socketEvent.Add("update_score_result");

        // Indexed by user_char, so the order is tied to the character indices; with no animal (-1) the
        // name is left unset.
        chrName = new string[10] { "Bull", "Cow", "Duck", "Goat", "Hen", "Horse", "Pig", "Rabbit", "Rooster", "Sheep" };
        if (GamePlayer.instance.user.user_char > -1)
        {
            chrText.text = Lean.Localization.LeanLocalization.GetTranslationText(chrName[GamePlayer.instance.user.user_char]);
        }
    }

    /// <summary>
    /// Hides readyPnl, starts the gauge loading and starts bullet firing aimed at sansungTarget.
    /// </summary>
    public void StartSign()
    {
        readyPnl.SetActive(false);
        sansungAnim.GaugeLoading();
        bullet.StartFireBullet(iconControl.sansungTarget.localPosition);
    }

    /// <summary>
    /// Setting gameEnd first makes later ChangeState and EmitState calls return at once. instance
    /// is cleared only when the popup's callback loads scene 5.
    /// </summary>
    public void EndSign()
    {
        gameEnd = true;
        StopAllCoroutines();
        iconControl.StopAllCoroutines();
        bullet.StopFireBullet();

        stateAnim.OffMoveAnim();
        sansungAnim.readyPopup.transform.localScale = Vector3.zero;
        readyPnl.SetActive(true);

        DeleteSocketEvent();

        Action action = () => {
            instance = null;
            SceneManager.LoadScene(5);
        };

        sansungAnim.OnEndPopup(action);
    }

    /// <summary>
    /// stat is the requested state and btn the button behind it, or -1 when the server or a timer
    /// makes the request. Transitions from 1 to 0 and from 3 to 2 are ignored. State 5 is never
    /// stored: it only schedules StunEnd after 0.2 s, and StunEnd returns to 0.
    /// </summary>
    public void ChangeState(int stat, int btn)
    {
        if (gameEnd)
        {
            return;
        }

        // Entering 1 from 0 first snaps the icon to that button's origin, before the move begins.
        if (state == 0 && stat == 1)
        {
            iconControl.ArriveIconMove(state, btn);
        }

        if ((state == 1 && stat == 0) || (state == 3 && stat == 2))
        {
            return;
        }

        if(stat != 5)
        {
            // prevState lets the stun and fly branches check whether the icon was returning (3).
            prevState = state;
            state = stat;
            ChangeStateInfo(stat);
        }
        else if (stat == 5)
        {
            Invoke("StunEnd", 0.2f);
            return;
        }

        if (state == 0)
        {
            // If a button was active, the icon snaps to that button's origin, for example when a
            // return ends.
            if (downBtn > -1)
            {
                iconControl.ArriveIconMove(state, downBtn);
            }
            downBtn = -1;
            if(corStunDeley != null)
            {
                StopCoroutine(corStunDeley);
                corStunDeley = null;
            }

            // A press queued during stun or fly is replayed as a fresh press. It becomes downBtn,
            // is sent to the server, moves the icon through the recursive ChangeState(1, ...), and
            // is left as the only interactable button.
            if (btnSave != -1)
            {
                downBtn = btnSave;
                EmitState(btnSave, 1);
                ChangeState(1, btnSave);
                buttons[btnSave].interactable = true;
                AbleButtons(buttons[btnSave], false);
                btnSave = -1;
            }
            else
            {
                AbleButtons(null, true);
                stateAnim.OffMoveAnim();
            }
            if (getApple)
            {
                getApple = false;
                stateAnim.OnAppleObj(false);
            }
        }
        else if (state == 1)
        {
            // The icon heads to the pressed button's fire position and the move animation starts.
            iconControl.SetIconMove(firePos[btn].localPosition);
            stateAnim.OnMoveAnim();
        }
        else if (state == 2)
        {
            // While waiting, the icon snaps to the saved destination if a move was still running,
            // and the character stops.
            iconControl.ArriveIconMove(state, btn);
            stateAnim.OffMoveAnim();
        }
        else if (state == 3)
        {
            // A return walks the icon back to the button's origin at iconSpeed.
            iconControl.SetIconMove(iconControl.origins[btn].localPosition);
            stateAnim.OnMoveAnim();
        }
        else if (state == 4)
        {
            // A new stun restarts the 10 s timer instead of adding a second one. The icon explodes
            // and then resets to origins[0].
            if (corStunDeley != null)
            {
                StopCoroutine(corStunDeley);
                corStunDeley = null;
            }
            corStunDeley = StunDeley();
            StartCoroutine(corStunDeley);
            iconControl.StopIconMove(0);

            if (getApple)
            {
                getApple = false;
                stateAnim.OnAppleObj(false);
            }

            // The active button is kept in btnSave so it can resume after the stun. This is
            // skipped if a press is already queued or the icon was returning (prevState 3).
            if (downBtn != -1)
            {
                if (btnSave == -1 && prevState != 3)
                {
                    btnSave = downBtn;
                }
                downBtn = -1;
            }

            AbleButtons(null, false);
            stateAnim.OnStunObj(true);
            Handheld.Vibrate();
            stateAnim.OffMoveAnim();
        }
        else if (state == 6)
        {
            // Same button bookkeeping as the stun branch, before the icon flies to sansungTarget.
            if (downBtn != -1)
            {
                if (btnSave == -1 && prevState != 3)
                {
                    btnSave = downBtn;
                }
                downBtn = -1;
            }

            AbleButtons(null, false);
            iconControl.SetIconFly();
        }
    }

    /// <summary>
    /// Ends a stun after 10 s, unless returning to state 0 or a new stun stops it first.
    /// </summary>
    public IEnumerator StunDeley()
    {
        yield return new WaitForSeconds(10f);
        StunEnd();
    }

    public void StunEnd()
    {
        stateAnim.OnStunObj(false);
        ChangeState(0, -1);
    }

    /// <summary>
    /// stat must be 0 to 7 to index stTlist. The hiding bush is shown only in state 0.
    /// </summary>
    public void ChangeStateInfo(int stat)
    {
        stateText.text = stTlist[stat];
        if(stat == 0)
        {
            hideObj.SetActive(true);
        }
        else
        {
            if(hideObj.activeSelf)
            {
                hideObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// b is left untouched, so passing null sets every button.
    /// </summary>
    public void AbleButtons(Button b, bool able)
    {
        for(int i = 0; i < buttons.Length; i ++)
        {
            if(buttons[i] != b)
            {
                buttons[i].interactable = able;
            }
        }
    }

    /// <summary>
    /// When not idle, pressing a button other than downBtn only queues it in btnSave. Pressing
    /// downBtn again, for example while waiting or returning, restarts the run toward its fire
    /// position. When idle, a press starts a run at once and locks the other buttons.
    /// </summary>
    public void ClickButtonDown(int b)
    {
        if (state != 0) //뒤로 돌리기 (멈춘상태에서 누름)
        {
            if (downBtn != b)
            {
                btnSave = b;
            }
            else
            {
                EmitState(b, 1);
                ChangeState(1, b);
                AbleButtons(buttons[b], false);
            }
        }
        else
        {
            downBtn = b;
            EmitState(b, 1);
            ChangeState(1, b);
            AbleButtons(buttons[b], false);
        }
    }

    /// <summary>
    /// Releasing the queued button cancels the queue. Releasing the active button while not idle
    /// sends state 3 and returns the icon. A release during a stun does neither, because the stun
    /// cleared downBtn.
    /// </summary>
    public void ClickButtonUp(int b)
    {
        if (btnSave != -1 && btnSave == b)
        {
            btnSave = -1;
        }
        else if (downBtn != -1 && downBtn == b && state != 0) //움직이는 중에 누름 그리고 손땜
        {
            EmitState(b, 3);
            ChangeState(3, b);
        }
    }

    /// <summary>
    /// Points from index maxHp up get hpPointSpr[1], e.g. 10 points and maxHp 6 changes points 6 to
    /// 9; maxHp at or above the count changes nothing.
    /// </summary>
    public void SetMaxGauge(int maxHp)
    {
        if(vrHpPoint.Count <= maxHp)
        {
            return;
        }

        for (int i = maxHp; i < vrHpPoint.Count; i ++)
        {
            vrHpPoint[i].sprite = hpPointSpr[1];
        }
    }

    /// <summary>
    /// Below the point count only the point at index hp changes sprite. At or above it, text shows
    /// the excess over 10, e.g. hp 13 gives "+3"; hp of 10 or less hides it.
    /// </summary>
    public void SetGauge(float hp)
    {
        if(wallHealth == hp)
        {
            return;
        }

        if (vrHpPoint.Count > hp && wallHealth != hp)
        {
            vrHpPoint[(int)hp].sprite = hpPointSpr[0];
        }
        else if(vrHpPoint.Count <= hp && wallHealth != hp)
        {
            if(hp - 10 <= 0)
            {
                hpMorePointText.gameObject.SetActive(false);
            }
            hpMorePointText.text = "+" + ((int)hp - 10);
        }
        wallHealth = hp;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// The state parameter hides the field: it is the requested state, sent with btnPos and this
    /// player's idx, all as strings. Nothing is sent after gameEnd.
    /// </summary>
    public void EmitState(int pos, int state)
    {
        if(gameEnd)
        {
            return;
        }

        Dictionary<string, string> param = new Dictionary<string, string>();
        param["btnPos"] = pos.ToString();
        param["state"] = state.ToString();
        param["idx"] = GamePlayer.instance.idx.ToString();
        io.EmitJson("change_state", new JSONObject(param).ToString());
    }

    /// <summary>
    /// Unregisters every recorded handler and then drops the list.
    /// </summary>
    public void DeleteSocketEvent()
    {
        for (int i = 0; i < socketEvent.Count; i++)
        {
            io.Off(socketEvent[i]);
        }
        socketEvent.Clear();
        socketEvent = null;
    }

    /// <summary>
    /// Scores of 1000 or more get current-culture group separators; with a comma separator, 12345
    /// shows as 12,345. Smaller scores show the received string unchanged.
    /// </summary>
    public void onShowMyScore(string s)
    {
        string formattedString;
        int score = int.Parse(s);
        if (score >= 1000)
        {
            formattedString = string.Format("{0:#,###}", score);
        }
        else
        {
            formattedString = s;
        }

        gameScoreText.text = formattedString;
    }
}
