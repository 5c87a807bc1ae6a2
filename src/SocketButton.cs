/*
 * Runs one player's phone controls during the farm game. Start builds the bush and, for a chosen
 * character, the animal model, then registers socket.io handlers whose names go into socketEvent.
 * StateChanged messages for this player's chr drive a state machine over HIDE, COME, EAT, STUN and
 * RETURN held in newState and currentState; each state updates button locks, status text, sound
 * and animation. Requests go out through changeState. A stun arms a seven-second realtime timer
 * that sends RETURN unless another state arrives first. getEndSign removes the handlers and sets
 * gameEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocketButton : MonoBehaviour
{
    /// <summary>
    /// Taken in Start from the object named SocketIOComponent; every handler registration, emit and
    /// Off call goes through it.
    /// </summary>
    [HideInInspector]
    public global::socket.io.Socket io;
    public GameObject[] objs;
    public UnityEngine.UI.Text stateTxt;
    /// <summary>
    /// Set in Awake to whichever instance woke last.
    /// </summary>
    public static SocketButton socket;
    /// <summary>
    /// Compared with the GameObject names of objs in offLockButton; an empty string means no saved
    /// button, and returnButton only shows the return state while it is empty.
    /// </summary>
    public string btnSave;
    public string chr = string.Empty;
    public string btnPos = string.Empty;
    public string newState = "HIDE";
    public string currentState = "HIDE";
    public StunGauge stunCnt;
    public Color32 upColor32;
    public Color32 downColor32;

    private string roomNo;

    private string hideTxt;
    private string comeTxt;
    private string eatTxt;
    private string stunTxt;
    private string returnTxt;

    private AnimalObjectCtrl animalCtrl;
    private EnemyAnim animalAnim;
    private AnimalSound soundMng;
    private GameObject selectedAnimal;

    private GameObject bush;
    public GameObject pnlPhone;
    public GameObject pnlHMD;
    public GameObject pnlEnd;

    private AudioSource eatSoundPlay;

    public IEnumerator CoStunIng;

    public UnityEngine.UI.Text scoreText;
    /// <summary>
    /// Index into objs of the button kept active and tinted while eating. Start sets it to -1,
    /// which also makes StateChanged answer an unexpected state with RETURN.
    /// </summary>
    public int currentBtn;
    public UnityEngine.UI.Text chrText;
    public string[] chrName;

    public bool gameEnd;

    private void Awake()
    {
        socket = this;

        //현재 씬비추기(캘리브레이션 안하는 경우)
        socketEvent = new List<string>();
        CommonServerMgr.instance.scrrenDoor.SetActive(false);
        CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.SetActive(false);
        animalCtrl = GetComponent<AnimalObjectCtrl>();
        animalAnim = GetComponent<EnemyAnim>();
        pnlPhone.SetActive(true);
        pnlHMD.SetActive(false);
        pnlEnd.SetActive(false);

        if (NicknameViewer.instance.creditsPnl.activeSelf)
        {
            NicknameViewer.instance.OffCreditsUI();
        }
        if (NicknameViewer.instance.inputBlock.activeSelf)
        {
            NicknameViewer.instance.offAccountUi();
        }
    }

    // Use this for initialization
    void Start()
    {
        //백그라운드에서도 소켓 연결
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        NicknameViewer.instance.language.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
        NicknameViewer.instance.language.enabled = false;
        NicknameViewer.instance.logoutBtn.GetComponent<UnityEngine.UI.Button>().transition = UnityEngine.UI.Selectable.Transition.ColorTint;
        NicknameViewer.instance.logoutBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;

        gameEnd = false;
        // Requires an object with exactly this name holding a SocketIOComponent to be present when
        // Start runs.
        io = GameObject.Find("SocketIOComponent").gameObject.GetComponent<SocketIOComponent>().socket;

        roomNo = GamePlayer.instance.roomNo.ToString();
        // Stored as text so it can be compared with the chr field of incoming JSON and sent back
        // unchanged in changeState.
        chr = GamePlayer.instance.user.user_char.ToString();
        eatSoundPlay = GetComponent<AudioSource>();

        currentBtn = -1;

        // Positions match user_char, and the entries are used as localization keys for chrText.
        chrName = new string[]{"Bull", "Cow", "Duck", "Goat", "Hen", "Horse", "Pig", "Rabbit", "Rooster", "Sheep"};

        setStateText();

        bush = Instantiate(animalCtrl.bush, animalCtrl.bushTr.position, animalCtrl.bushTr.rotation);
        bush.transform.SetParent(animalCtrl.bushTr);
        bush.SetActive(false);

        // Bush scale depends on the character index: 2, 4, 7 and 8 give 0.4, and 3, 6 and 9 give
        // 0.54. Any other index, including negatives, gives 0.6, 0.7, 0.7. The bush is already
        // parented to bushTr, so it follows this scale.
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

        // Only a chosen character gets a model. For user_char -2, selectedAnimal and soundMng stay
        // null, and getStartSign returns before touching them.
        if (GamePlayer.instance.user.user_char > -1)
        {
            selectedAnimal = Instantiate(animalCtrl.animals[int.Parse(chr)], animalCtrl.viewTr.position, animalCtrl.viewTr.rotation);
            selectedAnimal.transform.SetParent(animalCtrl.viewTr);
            selectedAnimal.transform.localScale = animalCtrl.viewTr.localScale;

            animalAnim.myAni = selectedAnimal.GetComponent<Animator>();
            soundMng = selectedAnimal.GetComponent<AnimalSound>();

            stateTxt.text = hideTxt;
            hideState();
            btnSave = string.Empty;

            chrText.text = Lean.Localization.LeanLocalization.GetTranslationText(chrName[GamePlayer.instance.user.user_char]);
        }
        // When VR is already ready, a -2 player sees the HMD panel, while others skip the phone
        // panel and see the bush; otherwise getAwakeSign sets up the waiting panels.
        if (GamePlayer.instance.vrReady)
        {
            if (GamePlayer.instance.user.user_char == -2)
            {
                pnlHMD.SetActive(true);
            }
            else
            {
                pnlPhone.SetActive(false);
                bush.SetActive(true);
            }
        }
        else
        {
            getAwakeSign();
        }

        if (GameName.GetMode(CommonServerMgr.instance.connectServer))
        {
            CommonServerMgr.instance.OnStoryViewPanel(false, GamePlayer.instance.selectGame);
        }

        io.On("StateChanged", (string obj) =>
        {
            // Messages about any other character are ignored.
            if (!chr.Equals(CommonClasses.Common.JsonToString(obj, "chr")))
                return;
            // r of -1 or -2 drops the message; 0 and any other value continue.
            int result = CommonClasses.Common.JsonToInt(obj, "r");
            switch (result)
            {
                case 0:
                    break;

                case -1:
                    return;

                case -2:
                    return;
            }

            // The raw text is searched, so any payload containing roomNum is dropped, whichever
            // field holds it.
            if (obj.Contains("roomNum"))
                return;

            // While idle in RETURN or HIDE with no current button, an incoming state other than
            // HIDE, RETURN or STUN, such as EAT, is not applied. The phone instead shows the
            // return state and sends RETURN with btnPos "0".
            if(currentState.Equals("RETURN") || currentState.Equals("HIDE"))
            {
                if(currentBtn < 0 &&
                    (!CommonClasses.Common.JsonToString(obj, "state").Equals("HIDE") && 
                    !CommonClasses.Common.JsonToString(obj, "state").Equals("RETURN") && 
                    !CommonClasses.Common.JsonToString(obj, "state").Equals("STUN")))
                {
                    returnButton();
                    changeState("0", "RETURN");
                    return;
                }
            }

            newState = CommonClasses.Common.JsonToString(obj, "state");

            // Any accepted state but STUN cancels a pending stun timeout before it is applied.
            if (COstunDelay != null && !newState.Equals("STUN"))
            {
                StopCoroutine(COstunDelay);
                COstunDelay = null;
            }
            switch (newState)
            {
                // HIDE during COME is swallowed: newState goes back to COME, and the early return
                // leaves currentState as COME.
                case "HIDE":
                    if (stunCnt != null && stunCnt.enabled) {
                        stunCnt.enabled = false;
                       
                    }
                    if (currentState.Equals("COME"))
                    {
                        newState = "COME";
                        return;
                    }
                    else {
                        hideButton();
                    }

                    break;

                case "EAT":
                    eatStart();
                    break;

                // A repeated STUN is ignored. Otherwise the timer is replaced so the seven seconds
                // count from this message, then all buttons lock, the phone vibrates and the gauge
                // starts.
                case "STUN":
                    if (currentState.Equals("STUN"))
                        return;
                    if (COstunDelay == null)
                    {
                        COstunDelay = stunDeley();
                        StartCoroutine(COstunDelay);
                    }
                    else
                    {
                        StopCoroutine(COstunDelay);
                        COstunDelay = null;
                        COstunDelay = stunDeley();
                        StartCoroutine(COstunDelay);
                    }
                    allLockButton();
                    Handheld.Vibrate();
                    stunCnt.enabled = true;
                    break;

                // RETURN is ignored when already returning, or while the status text shows the
                // come text set by onLockButton.
                case "RETURN":
                    if (currentState.Equals("RETURN"))
                        return;

                    if (stateTxt.text == comeTxt)
                    {
                        return;
                    }

                    if (stunCnt != null)
                    {
                        stunCnt.enabled = false;
                    }
                    returnButton();
                    break;
            }

            // COME has no case of its own, so receiving it only records it here; early returns
            // above skip this update.
            currentState = newState;
        });

        io.On("GetScore", (string obj) => {
            string score = CommonClasses.Common.JsonToString(obj, "score");
            onShowMyScore(score);
        });

        io.On("update_score_result", (string obj) => {
            string score = CommonClasses.Common.JsonToString(obj, "score");
            onShowMyScore(score);
        });

        // Recorded so DeleteSocketEvent can call Off for each name registered above.
        socketEvent.Add("StateChanged");
        socketEvent.Add("GetScore");
        socketEvent.Add("update_score_result");
    }

    //버튼 컨트롤
    public void setStateText()
    {
        hideTxt = Lean.Localization.LeanLocalization.GetTranslationText("HideState");
        comeTxt = Lean.Localization.LeanLocalization.GetTranslationText("ComeState");
        eatTxt = Lean.Localization.LeanLocalization.GetTranslationText("EatState");
        stunTxt = Lean.Localization.LeanLocalization.GetTranslationText("StunState");
        returnTxt = Lean.Localization.LeanLocalization.GetTranslationText("ReturnState");
    }

    // 게임준비완료상태
    public void getAwakeSign()
    {
        if (CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.activeSelf)
        {
            CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.SetActive(false);
        }
        if (GamePlayer.instance.user.user_char == -2)
        {
            pnlHMD.SetActive(true);
            bush.SetActive(false);
        }
        else
        {
            pnlPhone.SetActive(true);
        }
        pnlEnd.SetActive(false);
    }

    // 게임시작
    public void getStartSign()
    {
        if (CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.activeSelf)
        {
            CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.SetActive(false);
        }
        // 게임 시작됨!!! ㅎㅎ
        if (GamePlayer.instance.user.user_char == -2)
        {
            return;

        }
        else {
            pnlPhone.SetActive(false);
        }
        
        bush.SetActive(true);
        selectedAnimal.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;

    }

    //게임끝
    public void getEndSign(string scene)
    {
        // From here on changeState sends nothing, the event handlers are removed, and
        // CommonServerMgr no longer references this object.
        gameEnd = true;
        eatSoundPlay.Stop();

        pnlHMD.SetActive(false);
        pnlEnd.SetActive(true);
        bush.SetActive(false);
        if (selectedAnimal) {
            selectedAnimal.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        }

        DeleteSocketEvent();
        CommonServerMgr.instance.socketBtn = null;

        StartCoroutine(endVR(scene));
    }

    //Send change state
    public void changeState(string btnPos, string state)
    {
        if (gameEnd)
        {
            return;
        }

        Dictionary<string, string> cs = new Dictionary<string, string>();
        cs["btnPos"] = btnPos;
        cs["state"] = state;
        cs["chr"] = chr;
        cs["roomNum"] = roomNo.ToString();

        io.EmitJson("ChangeState", new JSONObject(cs).ToString());
    }

    //실제로 먹기 시작
    void eatStart()
    {
        stateTxt.color = Color.yellow;
        stateTxt.text = eatTxt;
        eatState();
        for (int i = 0; i < objs.Length; i++)
        {
            if (i != currentBtn)
                objs[i].GetComponent<UnityEngine.UI.Button>().interactable = false;
            else
            {
                objs[i].GetComponent<UnityEngine.UI.Button>().interactable = true;
                objs[i].GetComponent<UnityEngine.UI.Image>().color = downColor32;
            }
        }
    }

    /// <summary>
    /// Unlocks every button whose name differs from btnSave and resets all colors to upColor32. It
    /// then replays the saved button's click through its ButtonC. The saved button keeps its
    /// interactable state, and if several share the name, the last one is replayed.
    /// </summary>
    public void offLockButton()
    {
        int save = -1;
        for (int i = 0; i < objs.Length; i++)
        {
            if (!btnSave.Equals(objs[i].gameObject.name))
            {
                objs[i].GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            else if (btnSave.Equals(objs[i].gameObject.name))
            {
                save = i;
            }
            objs[i].GetComponent<UnityEngine.UI.Image>().color = upColor32;
        }
        if (save > -1)
        {
            objs[save].GetComponent<ButtonC>().onClickProcess(btnSave);
        }
    }

    //액션 중에는 버튼을 없앰
    public void onLockButton()
    {
        stateTxt.color = Color.white;
        stateTxt.text = comeTxt;
        comeState();
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].GetComponent<UnityEngine.UI.Button>().interactable = false;
        }
    }

    /// <summary>
    /// The reference is kept in CoStunIng until the coroutine finishes one frame later.
    /// </summary>
    public void allLockButton() {
        CoStunIng = ieStunIng();
        StartCoroutine(CoStunIng);
        
    }

    /// <summary>
    /// The part before the yield runs at once inside StartCoroutine, so the buttons lock and the
    /// stun text and animation appear in the same frame as the STUN message.
    /// </summary>
    IEnumerator ieStunIng() {
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].GetComponent<UnityEngine.UI.Button>().interactable = false;
            objs[i].GetComponent<UnityEngine.UI.Image>().color = downColor32;
        }

        stateTxt.color = Color.red;
        stateTxt.text = stunTxt;
        stunState();
        yield return new WaitForEndOfFrame();
        CoStunIng = null;

    }

    //숨기
    public void hideButton()
    {
        offLockButton();
        stateTxt.color = Color.white;
        stateTxt.text = hideTxt;
        hideState();
    }

    //돌아오기
    public void returnButton()
    {
        offLockButton();
        if (btnSave.Equals(string.Empty))
        {
            stateTxt.color = Color.green;
            stateTxt.text = returnTxt;
            returnState();
        }
    }

    //사운드컨트롤

    void hideState()
    {
        eatSoundPlay.Stop();
        animalAnim.changeHide();
        if (!pnlHMD.activeSelf && !pnlEnd.activeSelf)
        {
            bush.SetActive(true);
        }
    }

    /// <summary>
    /// Uses soundMng, which exists only when a character model was created in Start.
    /// </summary>
    void comeState()
    {
        eatSoundPlay.Stop();
        soundMng.onComeSound();
        bush.SetActive(false);
        animalAnim.changeCome();
    }

    void stunState()
    {
        eatSoundPlay.Stop();
        soundMng.onStunSound();
        animalAnim.changeStun();
    }

    void returnState()
    {
        eatSoundPlay.Stop();
        soundMng.onReturnSound();
        animalAnim.changeReturn();
    }

    void eatState()
    {
        eatSoundPlay.Play();
        if (bush.activeSelf)
        {
            bush.SetActive(false);
        }
        animalAnim.changeEat();
    }

    /// <summary>
    /// The text must parse as an int. Values of 1000 or more get group separators from the current
    /// culture, for example "12345" becomes "12,345"; smaller values keep the received text.
    /// </summary>
    public void onShowMyScore(string s)
    {
        string val;
        int number = int.Parse(s);
        if (number >= 1000)
        {
            val = string.Format("{0:#,###}", number);
        }
        else
        {
            val = s;
        }
        scoreText.text = val;
    }

    /// <summary>
    /// Pending stun timeout; the StateChanged handler cancels it when a state other than STUN is
    /// accepted, and stunDeley clears it when it ends.
    /// </summary>
    private IEnumerator COstunDelay;

    /// <summary>
    /// Waits seven seconds of real time, unaffected by timeScale. If the state is still STUN, it
    /// hides the gauge, restores the buttons and sends RETURN with btnPos "0".
    /// </summary>
    IEnumerator stunDeley() {
        yield return new WaitForSecondsRealtime(7f);

        if (currentState.Equals("STUN") && !currentState.Equals("RETURN")) {
            stunCnt.enabled = false;
            returnButton();
            changeState("0", "RETURN");
        }

        COstunDelay = null;
    }

    /// <summary>
    /// Requests rankings after one second and waits three more; the score scene loads only when the
    /// given scene name is FarmDefenseEScore.
    /// </summary>
    IEnumerator endVR(string sceneName) {
        yield return new WaitForSeconds(1f);
        CommonServerMgr.instance.EmitGetRanking();
        yield return new WaitForSeconds(3f);

        if (sceneName.Equals("FarmDefenseEScore")) {
            UnityEngine.SceneManagement.SceneManager.LoadScene("FarmDefenseScore");
        }
    }

    public List<string> socketEvent;
    /// <summary>
    /// Unregisters each recorded handler from the socket, then empties the list and sets it to
    /// null.
    /// </summary>
    public void DeleteSocketEvent() {
        for (int i = 0; i < socketEvent.Count; i++) {
            io.Off(socketEvent[i]);
        }
        socketEvent.Clear();
        socketEvent = null;
    }
}
