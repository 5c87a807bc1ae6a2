/*
 * Runs the room-entry screen. The player first picks a game server, which is requested over the
 * shared socket with "request_connection", and then types a room code of six or more characters to
 * join a room. The join replies "ConnectRoomResult" (story) and "connect_room_result" (other
 * games) both store their result in firstResult and firstJson and start a single ConnectRoomCheck.
 * That coroutine applies a success or shows a localized error, then resets the shared fields.
 * corDelayCheck waits 0.6 seconds before joining and fails the attempt if no room number is set 15
 * seconds later. EmitRequestConnection gives the server request 10 seconds. Player and server
 * state live in GamePlayer.instance and CommonServerMgr.instance, and ReturnRoomCheck decides
 * whether the scene starts at game selection or goes straight to room entry.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using socket.io;
using CommonClasses;
using Lean.Localization;

public class RoomManager : MonoBehaviour
{
    public InputField inCode;
    public Button btnEnter;
    public GameObject example;
    public GameObject loadingAnim;
    public Image imgLoading;

    public Text roomCheck;

    /// <summary>
    /// Room code parsed from the input field on Enter. notExistRoom resets it to -1 after a
    /// rejection, and onConnectRoom sends it as a string.
    /// </summary>
    [SerializeField]
    int roomNo = -1;
    
    bool clickCheck = false;

    [SerializeField]
    Socket io;

    /// <summary>
    /// Set when the Android keyboard is opened, so that Update submits a finished keyboard only
    /// once.
    /// </summary>
    bool keyboardOn = false;

    const string RoomConnect = "ConnectRoom"; // 상수로 바꿔줌
    const string RoomConnectResult = "ConnectRoomResult";
    const string RoomDestroyed = "RoomDestroyed";

    public RectTransform roomUi;

    private TouchScreenKeyboard roomkeyboard;

    public GameObject prevBtn;

    /// <summary>
    /// Join reply handed from the socket handlers to ConnectRoomCheck. firstConnect is the flag
    /// that coroutine waits on. All three are reset to false, -1 and empty after each attempt.
    /// </summary>
    bool firstConnect;
    int firstResult;
    string firstJson;

    public GameObject clickBlock;
    //프롭 변경용
    public Image backgroundImg;
    public GameObject[] backTitleImg;
    //코드팁
    public Image codeTipImg;

    public Sprite[] backImgSpr;

    //팝업
    public GameObject selectPnl;

    public UiAnimationEditor selectPnlAnim;

    /// <summary>
    /// A non-null handle means that step is in progress. The handles guard against starting it
    /// twice and tell the request_connection_result handler which path sent the request.
    /// </summary>
    IEnumerator corRequestConnect;
    IEnumerator corConnectDeley;
    IEnumerator corConnectCheck;

    public GameObject storyTitle;
    /// <summary>
    /// Hides a door screen or story loading panel left over from the previous scene; if the story
    /// panel was showing, selectGame is reset to 0. It then shows background art for the current
    /// server. Enter stays disabled until six characters are typed.
    /// </summary>
    void Awake()
    {
        if(CommonServerMgr.instance.scrrenDoor.activeSelf)
            CommonServerMgr.instance.scrrenDoor.SetActive(false);
        if(CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.activeSelf)
        {
            GamePlayer.instance.selectGame = 0;
            CommonServerMgr.instance.storyNecxtLoadingPnl.gameObject.SetActive(false);
        }
        int selui = GameName.GetGameNumber(CommonServerMgr.instance.connectServer);
        SetSelectGameUIImg(selui);
        
        onLoading(false);

        // 테스트
        btnEnter.interactable = false;
        btnEnter.transition = Selectable.Transition.ColorTint;

        if(!CommonServerMgr.instance.ReturnRoomCheck)
        {
           // When not returning from a game, the room panel is placed off-screen at x = -1095 and
           // the server selection panel opens in Start. OnRequestConnection later runs its
           // follow-up through roomUiAni's move.
           roomUi.localPosition = new Vector3(-1095,0,0);
        }
    }

    void Start()
    {
        if(!CommonServerMgr.instance.ReturnRoomCheck)
        {
            OnSelectPnlPopup(true);
        }
        Application.runInBackground = true;
        keyboardOn = false;
        clickCheck = false;
        
        corConnectDeley = null;
        corConnectCheck = null;
        
        firstConnect = false;
        firstResult = -1;
        firstJson = string.Empty;

        NicknameViewer.instance.language.gameObject.GetComponent<Image>().color = Color.white;
        NicknameViewer.instance.language.enabled = true;

        NicknameViewer.instance.setBtn.SetActive(true);
        NicknameViewer.instance.logoutBtn.GetComponent<Button>().interactable = true;
        NicknameViewer.instance.logoutBtn.GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;

        io = CommonServerMgr.instance.io; // Socket Connect

        // roomNo 0 means no room joined yet. The 15 second timeout in corDelayCheck tests for
        // exactly this value.
        GamePlayer.instance.roomNo = 0; // 게임에서 사용하는 방 번호
        GamePlayer.instance.vrReady = false;
        GamePlayer.instance.user.user_char = -1;
        // On return, selectGame is kept so the previous game's server is requested again.
        if(!CommonServerMgr.instance.ReturnRoomCheck)
            GamePlayer.instance.selectGame = -1;
        GamePlayer.instance.idx = -1;
        CommonServerMgr.instance.voteComplete = false;
        CommonServerMgr.instance.otherselChr = string.Empty;

        ConnectSocketEventOn();
        ConnectSecondSocketEventOn(); // second socket
        
        // Reply to "request_connection": result 0 is success and carries "server", 2 means the
        // account is already logged in, and any other value is a failure. A non-null
        // corConnectDeley means the request came from corDelayCheck on the return path, so success
        // goes straight to joining the room. Otherwise it came from SelectGame, and success opens
        // room entry.
        io.On("request_connection_result", (string data) =>
        {
            Debug.Log("request_connection_result : " + data);

            int result = Common.JsonToInt(data , "result");
            
            // Stops the 10 second gateway timeout so it cannot report an error after a reply has
            // arrived.
            if(corRequestConnect != null)
            {
                StopCoroutine(corRequestConnect);
                corRequestConnect = null;
            }
            if(corConnectDeley != null) //판이 종료돼서 팅긴경우
            {
                if (result == 0) // 성공
                {
                    CommonServerMgr.instance.connectServer = Common.JsonToInt(data, "server");

                    GamePlayer.instance.selectGame = GameName.GetGameNumber(CommonServerMgr.instance.connectServer);
                    
                    // GetGameNumber returns -1 for a server it does not know, and that is handled
                    // as a failure.
                    if (GamePlayer.instance.selectGame != -1)
                    {
                        onConnectRoom();
                    }
                    else // select_game_error (2)
                    {
                        Debug.Log("Failed to connect to gateway server");
                        
                        // On failure the delay coroutine is stopped so its 15 second timeout does
                        // not raise a second error, and input is unlocked again.
                        StopCoroutine(corConnectDeley);
                        corConnectDeley = null;
                        
                        roomCheck.text = LeanLocalization.GetTranslationText("FailRoom");
                        RoomUiAniCtrl.instance.onErrorUiAni();
                        onWaitingResult(false);
                    }
                }
                else if (result == 2) //이 계정으로 로그인 되어있음
                {
                    Debug.Log("중복 로그인");
                    StopCoroutine(corConnectDeley);
                    corConnectDeley = null;

                    roomCheck.text = LeanLocalization.GetTranslationText("OverlapNick");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                    
                    onWaitingResult(false);
                }
                else
                {
                    Debug.Log("Failed to connect to gateway server");
                    
                    StopCoroutine(corConnectDeley);
                    corConnectDeley = null;
                    
                    roomCheck.text = LeanLocalization.GetTranslationText("FailRoom");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                    onWaitingResult(false);
                }
            }
            else // 방번호가 들어가서 접속을 시도하는 경우
            {
                if (result == 0) // 성공
                {
                    CommonServerMgr.instance.connectServer = Common.JsonToInt(data, "server");

                    GamePlayer.instance.selectGame = GameName.GetGameNumber(CommonServerMgr.instance.connectServer);
                    
                    if (GamePlayer.instance.selectGame != -1)
                    {
                        OnRequestConnection();
                    }
                    else
                    {
                        Debug.Log("Failed to connect to gateway server");
                        
                        roomCheck.text = LeanLocalization.GetTranslationText("GateWayServerErr");
                        RoomUiAniCtrl.instance.onErrorUiAni();
                    }
                }
                else if (result == 2) //이 계정으로 로그인 되어있음
                {
                    Debug.Log("중복 로그인");

                    roomCheck.text = LeanLocalization.GetTranslationText("OverlapNick");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                }
                else
                {
                    Debug.Log("Failed to connect to gateway server");
                    
                    roomCheck.text = LeanLocalization.GetTranslationText("GateWayServerErr");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                }
            }
        });

        btnEnter.onClick.AddListener(() => onEnterButtonClicked());
        inCode.onValueChanged.AddListener((string a) => onInCodeValueChanged());
    }

    void ConnectSocketEventOn()
    {
        // Story-mode join reply. If a check is already waiting, the newer reply simply replaces
        // the stored result and JSON.
        io.On(RoomConnectResult, (string obj) =>
        {
            Debug.Log("ConnectRoomResult : " + obj);

            int getRoomResult = Common.JsonToInt(obj, "result");
           
            firstResult = getRoomResult;
            firstJson = obj;
            if(corConnectCheck == null)
            {
                corConnectCheck = ConnectRoomCheck();
                StartCoroutine(corConnectCheck);
            }
            firstConnect = true;
        });

        io.On("OtherSelectedChr", (string obj) => {

            // Strips the brackets from the JSON array text, so "[1,3]" becomes "1,3".
            CommonServerMgr.instance.otherselChr = obj.Replace("[", string.Empty);
            CommonServerMgr.instance.otherselChr = CommonServerMgr.instance.otherselChr.Replace("]", string.Empty);
            Debug.Log(CommonServerMgr.instance.otherselChr);
        });

        // Restores the player's name, id, character, room and VR readiness, then loads the scene
        // the server reports. Init keeps this screen for manual entry, and an unknown scene value
        // does nothing.
        io.On("PlayerReconnected", (string obj) =>
        {
            Debug.Log(obj);

            GamePlayer.instance.user.user_nickname = Common.JsonToString(obj, "name");
            GamePlayer.instance.id = Common.JsonToString(obj, "id");
            GamePlayer.instance.user.user_char = Common.JsonToInt(obj, "chr");
            GamePlayer.instance.roomNo = Common.JsonToInt(obj, "roomNum");
            GamePlayer.instance.vrReady = Common.JsonToBoolean(obj, "vrReady");

            int scene = Common.JsonToInt(obj, "scene");
            switch (scene)
            {
                case (int)ClientScene.Init:
                    Debug.Log("직접 입력해서 방입장해주세요.");
                    break;
                case (int)ClientScene.CharSelect:
                    CommonServerMgr.instance.voteComplete = true;
                    SceneManager.LoadScene("FarmDefenseCharsel");
                    break;
                case (int)ClientScene.Playing:
                    SceneManager.LoadScene("FarmDefenseGame");
                    break;
                case (int)ClientScene.Score:
                    SceneManager.LoadScene("FarmDefenseScore");
                    break;
            }
        });
    }

    void ConnectSecondSocketEventOn()
    {
        // Join reply for non-story games. It feeds the same shared fields and ConnectRoomCheck as
        // the story reply.
        io.On("connect_room_result", (string obj) =>
        {
            Debug.Log("connect_room_result : " + obj);

            int getRoomResult = Common.JsonToInt(obj, "result");
           
            firstResult = getRoomResult;
            firstJson = obj;
            if(corConnectCheck == null)
            {
                corConnectCheck = ConnectRoomCheck();
                StartCoroutine(corConnectCheck);
            }
            firstConnect = true;
        });
    }

    void onInCodeValueChanged() // 6자 이상 입력되면 접속 버튼이 활성화 된다.
    {
        if(inCode.text.Length < 6)
        {
            btnEnter.interactable = false;
            btnEnter.transition = Selectable.Transition.ColorTint;
        }
        else
        {
            btnEnter.interactable = true; // 버튼의 상호작용이 가능해진다.
            // SpriteSwap gives the enabled look, and ColorTint is used whenever the button is
            // disabled.
            btnEnter.transition = Selectable.Transition.SpriteSwap;
        }
    }

    /// <summary>
    /// Input is locked at once. If an attempt is already waiting, the click only re-parses roomNo.
    /// onConnectRoom reads roomNo when it sends, so the pending attempt uses the latest code.
    /// </summary>
    void onEnterButtonClicked()
    {
       onWaitingResult(true);
        btnEnter.transition = Selectable.Transition.ColorTint;
        // TryParse sets roomNo to 0 on non-numeric text, so "12AB34" gives 0.
        int.TryParse(inCode.text, out roomNo);
        if(corConnectDeley != null)
            return;
        corConnectDeley = corDelayCheck(0.6f);
        StartCoroutine(corConnectDeley);
    }

    /// <summary>
    /// After the short delay this either joins directly or, on the return path, first asks for the
    /// server again and lets the reply handler join. If ConnectRoomCheck stops this coroutine
    /// first, the timeout below never runs.
    /// </summary>
    IEnumerator corDelayCheck(float s)
    {
        Debug.Log("방 번호 " + roomNo + " 으로 되어있는 방을 찾습니다.");
        yield return new WaitForSeconds(s);
        //이미 연결되어있는 서버로 접속하면 바로 방바뀜 // retrun으로 돌아왔을때 방찾는것엔 변화 없음
        if(!CommonServerMgr.instance.ReturnRoomCheck)
        {
            onConnectRoom();
        }
        else
        {
            JSONObject json = new JSONObject();
            json.AddField("server", CommonServerMgr.instance.connectServer);
            io.EmitJson("request_connection", json.ToString());
        }
        yield return new WaitForSeconds(15f);
        // GamePlayer.roomNo stays 0 until a successful join reply sets it, so 0 after 15 seconds
        // means no answer. Input is then unlocked and the shared fields are reset.
        if(GamePlayer.instance.roomNo == 0)
        {
            roomCheck.text = LeanLocalization.GetTranslationText("FailRoom");
            RoomUiAniCtrl.instance.onErrorUiAni();
            corConnectDeley = null;
            corConnectCheck = null;
            
            firstJson = string.Empty;
            firstResult = -1;
            firstConnect = false;
            onWaitingResult(false);
        }
    }
    /// <summary>
    /// Story mode sends "ConnectRoom" with roomNum, current_index -1, chr -1 and name. Other games
    /// send "connect_room" with room_number and name. All values go as strings, so roomNo 123456 is
    /// sent as "123456".
    /// </summary>
    void onConnectRoom() 
    {
        Debug.Log("[Client -> Server] connectRoom()");

        string strRoom = roomNo.ToString();
        string strNick = GamePlayer.instance.user.user_nickname;

        System.Collections.Generic.Dictionary<string, string> jsConnGame = new System.Collections.Generic.Dictionary<string, string>();
        if (GamePlayer.instance.selectGame == (int)GameName.Name.Story)
        {
            jsConnGame["roomNum"] = strRoom;
            jsConnGame["current_index"] = "-1";
            jsConnGame["chr"] = "-1";
            jsConnGame["name"] = strNick;

            io.EmitJson(RoomConnect, new JSONObject(jsConnGame).ToString());
        }
        else
        {
            jsConnGame["room_number"] = strRoom;
            jsConnGame["name"] = strNick;

            io.EmitJson("connect_room", new JSONObject(jsConnGame).ToString());
        }
    }

    void notExistRoom() //방에 실패했을때 인풋필드에 위치한 roomNo를 리셋해준다.
    {
        roomNo = -1;
        if(inCode.text.Length < 6)
        {
            btnEnter.interactable = false;
            btnEnter.transition = Selectable.Transition.ColorTint;
        }
    }

    /// <summary>
    /// Waits until a join reply has been stored, then interprets it. 0 is success, 1 means no such
    /// room, 2 means the room is full, 3 means kicked, and -1 is a general failure. Other codes
    /// show no message. The shared fields and coroutine handles are cleared afterwards, whatever
    /// the outcome, and input is unlocked.
    /// </summary>
    IEnumerator ConnectRoomCheck()
    {
        yield return new WaitUntil(() => firstConnect == true);

        // A reply after the 15 second timeout finds the delay routine already cleared.
        if(corConnectDeley != null)
            StopCoroutine(corConnectDeley);
        
        if(GamePlayer.instance.selectGame != (int)GameName.Name.Story)
        {
            if (firstResult == 0)
            {
                GamePlayer.instance.roomNo = Common.JsonToInt(firstJson, "room_number");
                GamePlayer.instance.idx = Common.JsonToInt(firstJson, "idx");
                GamePlayer.instance.id = Common.JsonToString(firstJson, "id");
                // The server's "game" string is parsed as a GameName.Name. Enum.Parse throws if
                // the name is not a member.
                GamePlayer.instance.selectGame = (int)(GameName.Name)System.Enum.Parse(typeof(GameName.Name), Common.JsonToString(firstJson, "game"));
                
                // On success the entry controls are swapped for the loading animation, and the
                // back button is shown.
                onLoading(true);
                prevBtn.SetActive(true);
                Debug.Log("성공");
            }
            else
            {
                switch (firstResult)
                {
                    case 1:
                        roomCheck.text = LeanLocalization.GetTranslationText("NoRoom");
                        RoomUiAniCtrl.instance.onErrorUiAni();
                        notExistRoom();
                        break;

                    case 2:
                        roomCheck.text = LeanLocalization.GetTranslationText("FullRoom");
                        RoomUiAniCtrl.instance.onErrorUiAni();
                        notExistRoom();
                        break;

                    case 3:
                        roomCheck.text = LeanLocalization.GetTranslationText("KickRoom");
                        RoomUiAniCtrl.instance.onErrorUiAni();
                        notExistRoom();
                        break;

                    case -1:
                        roomCheck.text = LeanLocalization.GetTranslationText("FailRoom");
                        RoomUiAniCtrl.instance.onErrorUiAni();
                        break;
                }
            }
        }
        else if (GamePlayer.instance.selectGame == (int)GameName.Name.Story) // game select number * story
        {
            switch (firstResult)
            {
                case 0: // 성공
                    Debug.Log("정상");
                    Debug.Log("[Server -> Client] successConnectingRoom()");

                    GamePlayer.instance.roomNo = Common.JsonToInt(firstJson, "roomNum");
                    GamePlayer.instance.id = Common.JsonToString(firstJson, "id");
                    GamePlayer.instance.idx = Common.JsonToInt(firstJson, "idx");

                    //nicknameID셋
                    PlayerPrefs.SetString(GamePlayer.instance.user.user_nickname, GamePlayer.instance.roomNo + "/" + GamePlayer.instance.id);
                    onLoading(true);
                    prevBtn.SetActive(true);
                    break;

                case 1:
                    roomCheck.text = LeanLocalization.GetTranslationText("NoRoom");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                    notExistRoom();
                    break;

                case 2:
                    roomCheck.text = LeanLocalization.GetTranslationText("FullRoom");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                    notExistRoom();
                    break;

                case 3:
                    roomCheck.text = LeanLocalization.GetTranslationText("KickRoom");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                    notExistRoom();
                    break;

                case -1:
                    roomCheck.text = LeanLocalization.GetTranslationText("FailRoom");
                    RoomUiAniCtrl.instance.onErrorUiAni();
                    break;
            }
        }
        
        firstJson = string.Empty;
        firstResult = -1;
        firstConnect = false;
        corConnectDeley = null;
        corConnectCheck = null;
        onWaitingResult(false);
    }

    /// <summary>
    /// Toggles between the code entry controls and the loading animation. imgLoading.enabled also
    /// serves Update and RoomLogoutBtn as the "joined, waiting" flag.
    /// </summary>
    void onLoading(bool isLoading)
    {
        loadingAnim.SetActive(isLoading);
        imgLoading.enabled = isLoading;
        example.SetActive(!isLoading);

        inCode.gameObject.SetActive(!isLoading);
        btnEnter.gameObject.SetActive(!isLoading);
    }
    /// <summary>
    /// Locks or unlocks the code field and the Enter button together while a join is pending.
    /// </summary>
    void onWaitingResult(bool isWaiting)
    {
        inCode.interactable = !isWaiting;
        btnEnter.interactable = !isWaiting;
    }

    public void onClickInputField() // Online Mobile에서 인풋필드가 보이지 않아서 애초에 실행할 수 없고, Test해야할 때만 들어오게 될 것 같아서 그대로 냅둸게요 제한없이 키패드 띄우고 싶을 때 사용
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            roomkeyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);

            keyboardOn = true;
        }
    }

    void Update()
    {
        // Escape offers the exit prompt only while the loading image is shown and CommonServerMgr
        // is not in an error state.
        if(Input.GetKey(KeyCode.Escape))
        {
            if(!CommonServerMgr.instance.ErrorState && imgLoading.enabled)
            {
                CommonServerMgr.instance.onReturnMessge(LeanLocalization.GetTranslationText("WillExit"), 1);
            }
        }
        // keyboardOn is cleared before submitting, so a keyboard that stays done does not submit
        // again on later frames.
        if (roomkeyboard != null && keyboardOn == true && roomkeyboard.done == true && inCode.text.Length >= 6)
        {
            keyboardOn = false;
            onEnterButtonClicked();
        }
    }

    public void RoomLogoutBtn()
    {
        if (!CommonServerMgr.instance.ErrorState && imgLoading.enabled)
        {
            CommonServerMgr.instance.onReturnMessge(LeanLocalization.GetTranslationText("WillExit"), 1);
        }
    }
    
    //배경이미지
    public void SetSelectGameUIImg(int selui)
    {
        // selui indexes both backTitleImg and backImgSpr, and -1 changes nothing. For selui 1,
        // backTitleImg[1] is turned on and every other title is turned off. When GetMode is true,
        // backImgSpr[3] and the story title are used instead of backImgSpr[selui].
        if(selui != -1)
        {
            for (int i = 0; i < backTitleImg.Length; i++)
            {
                if (i != selui)
                {
                    if (backTitleImg[i].activeSelf)
                    {
                        backTitleImg[i].SetActive(false);
                    }
                }
            }
            backTitleImg[selui].SetActive(true);

            if(GameName.GetMode(CommonServerMgr.instance.connectServer)) // game select number
            {
                storyTitle.SetActive(true);
                backgroundImg.sprite = backImgSpr[3];
            }
            else
            {
                storyTitle.SetActive(false);
                backgroundImg.sprite = backImgSpr[selui];
            }
        }
        else
            return;
    }
    //게임서버선택
    public void SelectGame(int selgame)
    {
        // Clicks are ignored while the selection panel's scale is not exactly one, that is, while
        // it is still animating, and while a server request is pending.
        if(selectPnlAnim.transform.localScale != Vector3.one)
        {
            return;
        }
        if(corRequestConnect != null)
        {
            return;
        }

        CommonServerMgr.instance.connectServer = selgame;

        corRequestConnect = EmitRequestConnection();
        StartCoroutine(corRequestConnect);
    }

    /// <summary>
    /// Sends the chosen server, adding "ID" only when the user has an email, then waits 10 seconds.
    /// If selectGame is still -1, no server was accepted and a gateway error is shown. The reply
    /// handler stops this coroutine when an answer arrives in time.
    /// </summary>
    IEnumerator EmitRequestConnection()
    {
        JSONObject jsonobj = new JSONObject();
        jsonobj.AddField("server", CommonServerMgr.instance.connectServer);
        //게스트 상관없이, field는 ID
        if(!GamePlayer.instance.user.user_email.Equals(string.Empty))
        {
            jsonobj.AddField("ID", GamePlayer.instance.user.user_email);
        }
        io.EmitJson("request_connection", jsonobj.ToString());

        yield return new WaitForSeconds(10f);
        
        if(GamePlayer.instance.selectGame == -1)
        {
            roomCheck.text = LeanLocalization.GetTranslationText("GateWayServerErr");
            RoomUiAniCtrl.instance.onErrorUiAni();
            // The handle is cleared on both paths so another game can be selected.
            corRequestConnect = null;
        }
        else
        {
            corRequestConnect = null;
            yield break;
        }
    }

    /// <summary>
    /// Shows the chosen game's art and closes the selection panel. After the room panel's move, a
    /// nickname with saved "room/id" prefs sends PlayerReconnect to resume that room. Clicks are
    /// then unblocked and the nickname bar is moved.
    /// </summary>
    void OnRequestConnection()
    {
        SetSelectGameUIImg(GamePlayer.instance.selectGame);

        OnSelectPnlPopup(false);

        Action execAct = () => {

            if (PlayerPrefs.HasKey(GamePlayer.instance.user.user_nickname))
            {
                string[] pref = System.Text.RegularExpressions.Regex.Split(PlayerPrefs.GetString(GamePlayer.instance.user.user_nickname), "/");
                Debug.Log("[Client -> Server] PlayerReconnect");

                io.EmitJson("PlayerReconnect", new JSONObject( new System.Collections.Generic.Dictionary<string, string> { { "roomNum", pref[0] }, { "id", pref[1] } }).ToString());
            }
            clickBlock.SetActive(false);
            RoomUiAniCtrl.instance.MoveNickNameBar();
        };
        RoomUiAniCtrl.instance.roomUiAni.executeMethodAfterMove(execAct, true);

    }

    /// <summary>
    /// Opening activates the panel before its pop-up plays. Closing deactivates it only after the
    /// pop animation has finished.
    /// </summary>
    public void OnSelectPnlPopup(bool pop)
    {
        if(pop)
        {
            selectPnl.SetActive(true);
            selectPnlAnim.popUpUiPlay();
        }
        else
        {
            Action execAct = () => {
                selectPnl.SetActive(false);
            };
            selectPnlAnim.executeMethodAfterPop(execAct, true);
        }
    }

    /// <summary>
    /// Clears the game choice and the return flag, sends "disconnect" on the socket, and reloads
    /// the CreateRoom scene so selection starts over.
    /// </summary>
    public void ReturnGameSelect()
    {
        GamePlayer.instance.selectGame = -1;
        CommonServerMgr.instance.ReturnRoomCheck = false;
        io.Emit("disconnect");
        SceneManager.LoadScene("CreateRoom");
    }
}
