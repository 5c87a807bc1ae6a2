/*
 * Keeps one persistent manager that binds Socket.IO event handlers when the CreateRoom scene
 * loads. It turns server broadcasts into scene changes or into method calls on the scene's
 * SocketButton object, and it drives one shared popup for errors, kicks, lost rooms and the quit
 * prompt. Handlers and UI methods share the ErrorState, ReturnRoomCheck and rankingResult fields.
 * There are two sets of events: the CamelCase ones, and a snake_case set that also carries
 * start/end signals, game switching, ranking results and the player index. Logout and quit emit
 * disconnect, clear persistent objects through DontDestroyOnLoadManager, then load Start or exit.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using socket.io;


using CommonClasses;
using Lean.Localization;


/// <summary>
/// Methods use the inspector-assigned texts, buttons, popup and panels directly, so these must be
/// set on the scene object.
/// </summary>
public class CommonServerMgr : MonoBehaviour {

    public bool isOn;
    public Text errorTxt;
    public Text returnTxt;

    public GameObject returnRoomBtn;
    public GameObject returnNoBtn;
    public GameObject returnStartBtn;
    public GameObject appQuitBtn;
    public GameObject socketBtn;

    public UiAnimationEditor errorpopup;

    /// <summary>
    /// True while an error or return prompt is shown; Update checks it so that holding Escape opens
    /// the quit prompt only once.
    /// </summary>
    public bool ErrorState;
    /// <summary>
    /// Set to true just before going back to CreateRoom, from ErrorReturnResult or ReturnRoomScene;
    /// Awake resets it to false.
    /// </summary>
    public bool ReturnRoomCheck;
    public int serverType;

    /// <summary>
    /// Follows OnApplicationPause: true while the app is paused, false again after it resumes.
    /// </summary>
    public bool bPaused;

    public GameObject errorinputBlock;		// 에러시에 입력 막기

    public GameObject scrrenDoor;

    public GameObject serverErrorPausePnl; //서버 에러시에 노출되는 판넬
    // Javascript로 구현되어 있는 Socket.io를 C#에서도 쓸 수 있도록 한 플러그인으로,
    // 이에 대한 인스턴스. 
    // io 인스텅스를 이용해서 서버에 연결된 Socket.IO, 네임스페이스에 접근할 수 있고,
    // 서버에서 전송하는 이벤트에 대한 처리나 서버에 메시지를 전송하는 등의 메소드를 주로 사용하게 된다
    public Socket io;
    /// <summary>
    /// Copied from the SocketIOComponent's connectServerNumber when handlers are bound, then passed
    /// to GameName.GetMode in the room-destroyed handlers.
    /// </summary>
    public int connectServer = 0;

    //에러로 인해서 접속을 중단할지 안 할지에 대한 판단 객체
    Dictionary<string, bool> serverReconnectCheck;
    private static CommonServerMgr _instance;

    /// <summary>
    /// On first access, finds the scene's CommonServerMgr and hands its GameObject to
    /// DontDestroyOnLoadManager. Unity's bool check also treats a destroyed object as missing. If
    /// no manager exists, the property returns null and searches again on the next access.
    /// </summary>
    public static CommonServerMgr instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(CommonServerMgr)) as CommonServerMgr;
                if (_instance) DontDestroyOnLoadManager.DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    // Socket.IO Javascript 버전에서도 리슨하는 이벤트 명칭.
    //[Client->Server]
    public const string EmRequestBroadcast = "RequestBroadcast";
    //[Server->Client]
    public const string OnReceiveBroadcast = "ReceiveBroadcast";

    public bool voteComplete = false;

    public GameObject farmController;

    //stroy Loading 창 배경
    public Image storyNecxtLoadingPnl;

    //스토리 로딩 창 배경 이미지 리소스
    public Sprite[] loadingBackSpr;

    public ScrollRect[] storyBoards;

    public GameObject[] storyImg;

    public GameObject[] endStoryImg;

    public GameObject endingNextBtn;

    //서버에서 내려오는 시나리오 값
    public string otherselChr = string.Empty; //캐릭터 선택
    public int type = -1;                     //모드 value
    /// <summary>
    /// Holds the raw JSON of the last successful get_ranking_result reply. EmitGetRanking empties
    /// it first, so an empty string means the reply has not arrived or reported failure.
    /// </summary>
    public string rankingResult = string.Empty; //랭킹
    /// <summary>
    /// Filled from the StoryNextText translation each time rankings are requested.
    /// </summary>
    public string nextloadingText = string.Empty; //다음 로딩텍스트

    public GameObject blurBlind;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops the sceneLoaded callback from reaching
    /// a disabled or destroyed manager.
    /// </summary>
    void OnEnable()
    {
        // 레벨(Scene)이 로드되었을 때 호출
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    // 레벨이 로드되었을 때 호출되는 메서드
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("현재 씬 이름 : " + scene.name);
        // Only a CreateRoom load binds the socket. socketIOInstance does nothing while io is
        // already set, so later returns to CreateRoom do not register a second set of handlers.
        switch (scene.name)
        {
            case "Start":
            case "Main":
                break;
            case "CreateRoom":
                socketIOInstance();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Resets the shared state and creates the reconnect map before any scene-load callback can
    /// call socketIOInstance, which writes into that map.
    /// </summary>
    void Awake()
    {
        ErrorState = false;
        ReturnRoomCheck = false;
        otherselChr = string.Empty;
        serverType = 0;
        type = -1;
        connectServer = 0;
        serverReconnectCheck = new Dictionary<string, bool>();
    }
    /// <summary>
    /// Drops the socket reference and destroys the SocketIOComponent object, so the next
    /// socketIOInstance call has to find a new one.
    /// </summary>
    void socketIODestroy()
    {
        Debug.Log("socketIODestroy()");
        if (io != null)
        {
            io = null;
            Destroy(GameObject.Find("SocketIOComponent"));
        }
    }

    /// <summary>
    /// Binds handlers once per io reference. It finds the GameObject named SocketIOComponent, takes
    /// its socket and server number, records the server authority as reachable, and subscribes
    /// every server event below.
    /// </summary>
    void socketIOInstance()
    {
        Debug.Log("socketIOInstance()");
        if (io == null)
        {
            // If no SocketIOComponent object exists, GameObject.Find yields null and GetComponent
            // throws NullReferenceException. That exception is caught below and io stays null, so
            // a later CreateRoom load can try again.
            try
            {
                // Socket.IO, Initialize.
                var socketManager = GameObject.Find("SocketIOComponent").GetComponent<SocketIOComponent>();
                io = socketManager.socket;
                connectServer = socketManager.connectServerNumber;

                // The key is the host and port of the socket URL. It starts as true so that
                // OffServerErrorPause can close the pause panel once every known server is back to
                // true; an existing entry is left unchanged.
                if (!serverReconnectCheck.ContainsKey(io.Url.Authority))
                {
                    serverReconnectCheck.Add(io.Url.Authority, true);
                }

                // method : 이벤트 전달 key  scene : 씬 전달 key
                io.On(OnReceiveBroadcast, (string obj) =>
                {
                    Debug.Log("[Server -> Client] receiveBroadcast()" + obj);

                    // A value of "0" in method or scene means that part is absent; the first
                    // matching case runs and returns. Example: method Foo with scene Bar calls
                    // Foo("Bar"); method Foo with scene "0" calls Foo(); method "0" with scene Bar
                    // changes scene.
                    string method = Common.JsonToString(obj, "method");
                    string scene = Common.JsonToString(obj, "scene");

                    if (!method.Equals("0") && !scene.Equals("0")) //method, scene 둘다
                    {
                        // The SocketButton GameObject is cached on first use; if the current scene
                        // has none, the broadcast is dropped.
                        if (socketBtn == null)
                        {
                            if (FindObjectOfType<SocketButton>())
                            {
                                socketBtn = FindObjectOfType<SocketButton>().gameObject;
                            }
                            else
                            {
                                return;
                            }
                        }

                        // SendMessage calls the method named by the server on every MonoBehaviour
                        // of that GameObject, passing the scene string as the argument.
                        socketBtn.SendMessage(method, scene);
                        return;
                    }

                    if (!method.Equals("0")) //method
                    {
                        if (socketBtn == null)
                        {
                            if (FindObjectOfType<SocketButton>())
                            {
                                socketBtn = FindObjectOfType<SocketButton>().gameObject;
                            }
                            else
                            {
                                return;
                            }
                        }

                        socketBtn.SendMessage(method);

                        return;
                    }

                    if (!scene.Equals("0")) //scene
                    {
                        // Order matters. The exact name FarmDefenseSelType is checked first, then
                        // SelChar before Game, so a name containing both SelChar and Game goes to
                        // character select. FarmDefenseSelType is handled like a lost room and
                        // returns the player to CreateRoom.
                        if (scene.Equals("FarmDefenseSelType"))
                        {
                            StartCoroutine(ErrorReturnResult(LeanLocalization.GetTranslationText("DisconectRoomMsg")));
                        }
                        else if (scene.Contains("SelChar"))
                        {
                            // When leaving the FarmDefenseScore or FarmDefenseGame scene, the
                            // screen door object is shown before moving to character select.
                            var farmScene = SceneManager.GetActiveScene();
                            if (farmScene.name.Equals("FarmDefenseScore") || SceneManager.GetActiveScene().name.Equals("FarmDefenseGame"))
                            {
                                scrrenDoor.SetActive(true);
                            }
                            SceneController.instance.setNextScene("FarmDefenseCharsel");
                        }
                        else if (scene.Contains("Game"))
                        {
                        }
                        else
                        {
                            // Any other scene name goes straight to SceneController as the next
                            // scene.
                            SceneController.instance.setNextScene(scene);
                        }

                        return;
                    }
                });
                // Sends a notice of disconnection when the room is destroyed
                io.On("RoomDestroyed", (string zero) =>
                {
                    Debug.Log("[Server -> Client] RoomDestroyed");


                    // The lost room is ignored on Score or Ending screens when GetMode is true for
                    // this server and selectGame is 2 or more, so those screens stay up; otherwise
                    // the error popup returns the player to CreateRoom.
                    var scenename = SceneManager.GetActiveScene().name;
                    if (GameName.GetMode(connectServer) && GamePlayer.instance.selectGame >= 2 &&
                        (scenename.Contains("Score") || scenename.Contains("Ending")))
                    {
                        return;
                    }


                    StartCoroutine(ErrorReturnResult(LeanLocalization.GetTranslationText("DisconectRoomMsg")));
                });
                // 대기실에서 강퇴.
                io.On("PlayerKicked", (string zero) =>
                {
                    Debug.Log("[Server -> Client] PlayerKicked");

                    // A kick uses the same popup and return path as a destroyed room, with a
                    // different message.
                    StartCoroutine(ErrorReturnResult(LeanLocalization.GetTranslationText("KickRoomMsg")));
                });

                #region 스트림 파크 전용

                // 스트림 파크 전용 method : 이벤트 중복을 고려하여 추가 구축 / 기존 서버 설계를 호환 할 수 없음 / 유저가 동일하게 사용하면 사용자 경험이 파괴 됨 
                io.On("receive_broadcast", (string obj) =>   //(string obj) 
                {
                    Debug.Log("[Server -> Client] receive_broadcast()" + obj);

                    string method = Common.JsonToString(obj, "method");
                    string scene = Common.JsonToString(obj, "scene");

                    // When both keys are set, only get_start_sign is acted on; get_end_sign is
                    // handled only when scene is "0", further below.
                    if (!method.Equals("0") && !scene.Equals("0")) //method, scene 둘다
                    {
                        // The signal goes to the manager of the game picked by selectGame (2 for
                        // SansungManger, 1 for DeokpoManager), and only if that manager instance
                        // exists.
                        if (method.Equals("get_start_sign"))
                        {
                            if (GamePlayer.instance.selectGame == 2)
                            {
                                if (SansungManger.instance != null)
                                {
                                    SansungManger.instance.StartSign();
                                }
                            }
                            else if (GamePlayer.instance.selectGame == 1)
                            {
                                if (DeokpoManager.instance != null)
                                {
                                    DeokpoManager.instance.StartSign();
                                }
                            }
                        }

                        return;
                    }

                    if (!method.Equals("0")) //method
                    {
                        if (method.Equals("get_start_sign"))
                        {
                            if (GamePlayer.instance.selectGame == 2)
                            {
                                if (SansungManger.instance != null)
                                {
                                    SansungManger.instance.StartSign();
                                }
                            }
                            else if (GamePlayer.instance.selectGame == 1)
                            {
                                if (DeokpoManager.instance != null)
                                {
                                    DeokpoManager.instance.StartSign();
                                }
                            }
                        }
                        if (method.Equals("get_end_sign"))
                        {
                            if (GamePlayer.instance.selectGame == 2)
                            {
                                if (SansungManger.instance != null)
                                {
                                    SansungManger.instance.EndSign();
                                }
                            }
                            else if (GamePlayer.instance.selectGame == 1)
                            {
                                if (DeokpoManager.instance != null)
                                {
                                    DeokpoManager.instance.EndSign();
                                }
                            }
                        }

                        return;
                    }

                    if (!scene.Equals("0")) //scene
                    {
                        // Names containing Game are left alone. SelChar names show the screen door
                        // when leaving a Score, Sansung or Deokpo scene, then move to
                        // FarmDefenseCharsel; other names do nothing here.
                        if (scene.Contains("Game"))
                        {//Game은 밑에서 씀으로 패스
                        }
                        else if (scene.Contains("SelChar"))
                        {

                            var farmScene = SceneManager.GetActiveScene();
                            if (farmScene.name.Contains("Score") || farmScene.name.Equals("Sansung") || farmScene.name.Equals("Deokpo"))
                            {
                                scrrenDoor.SetActive(true);
                            }
                            SceneController.instance.setNextScene("FarmDefenseCharsel");
                        }
                        return;
                    }
                });

                // Sends a notice of disconnection when the room is destroyed
                io.On("room_destroyed", (string zero) =>
                {
                    Debug.Log("[Server -> Client] room_destroyed");

                    var scenename = SceneManager.GetActiveScene().name;
                    if (GameName.GetMode(connectServer) && GamePlayer.instance.selectGame >= 2 &&
                        (scenename.Contains("Score") || scenename.Contains("Ending")))
                    {
                        return;
                    }

                    StartCoroutine(ErrorReturnResult(LeanLocalization.GetTranslationText("DisconectRoomMsg")));
                });
                // 대기실에서 강퇴.
                io.On("player_kicked", (string zero) =>
                {
                    Debug.Log("[Server -> Client] PlayerKicked");
                    StartCoroutine(ErrorReturnResult(LeanLocalization.GetTranslationText("KickRoomMsg")));
                });
                io.On("get_ranking_result", (string obj) =>
                {
                    Debug.Log(obj);
                    // A result of 0 marks success and stores the whole reply JSON; any other value
                    // leaves rankingResult empty.
                    int result = Common.JsonToInt(obj, "result");
                    if (result == 0)
                        rankingResult = obj;
                    else
                        Debug.Log("랭킹 실패");
                });
                io.On("switch_game", (string obj) =>
                {
                    Debug.Log(obj);
                    // game_index is mapped through GameName.GetGameNumber, and the result indexes
                    // loadingBackSpr, so it must be a valid index there. Example: a mapped value
                    // of 1 shows loadingBackSpr[1] and storyImg[1].
                    int game_index = Common.JsonToInt(obj, "game_index");
                    GamePlayer.instance.selectGame = GameName.GetGameNumber(game_index);

                    storyNecxtLoadingPnl.sprite = loadingBackSpr[GamePlayer.instance.selectGame];
                    OnStoryViewPanel(false, GamePlayer.instance.selectGame);


                });
                //idx 받기
                io.On("set_user_index", (string obj) =>
                {
                    Debug.Log(obj);
                    // Stores the index the server assigns to this player in GamePlayer.idx.
                    var idx = Common.JsonToInt(obj, "idx");
                    GamePlayer.instance.idx = idx;
                });
                #endregion
            }
            catch (System.NullReferenceException)
            {
                Debug.Log("No Exist SocketIO GameObject");
            }
        }
    }

    /// <summary>
    /// Sends method and scene as JSON on RequestBroadcast, the same two keys the ReceiveBroadcast
    /// handler reads; nothing is sent while io is null.
    /// </summary>
    void emitBroadcast(string methodName, string sceneName)
    {
        Debug.Log("[Client -> Server] requestBroadcast()");

        if (io != null)
        {
            var _param = new Dictionary<string, string>();
            _param["method"] = methodName;
            _param["scene"] = sceneName;

            io.EmitJson(EmRequestBroadcast, new JSONObject(_param).ToString());
        }
    }

    /// <summary>
    /// Lost-room path. It deletes the PlayerPrefs entry keyed by the current nickname, then shows
    /// the message for 3 seconds with every return button hidden and input blocked. Afterwards it
    /// closes the popup and asks SceneController for CreateRoom.
    /// </summary>
    IEnumerator ErrorReturnResult(string error)
    {
        PlayerPrefs.DeleteKey(GamePlayer.instance.user.user_nickname);

        returnTxt.gameObject.SetActive(false);
        errorTxt.gameObject.SetActive(true);

        errorTxt.text = error;
        ErrorState = true;

        returnRoomBtn.SetActive(false);
        returnNoBtn.SetActive(false);
        returnStartBtn.SetActive(false);
        appQuitBtn.SetActive(false);

        errorinputBlock.SetActive(true);
        errorpopup.popUpUiPlay();

        yield return new WaitForSeconds(3.0F);

        errorpopup.popDownUiPlay();
        errorinputBlock.SetActive(false);

        ErrorState = false;
        ReturnRoomCheck = true;

        SceneController.instance.setNextScene("CreateRoom");
    }

    /// <summary>
    /// Server-failure path. It shows the same popup for 2 seconds, then calls DestroyAll and loads
    /// Start directly. ErrorReturnResult, by contrast, keeps the persistent objects and goes to
    /// CreateRoom.
    /// </summary>
    IEnumerator ServerErrorReturnResult(string err)
    {
        returnTxt.gameObject.SetActive(false);
        errorTxt.gameObject.SetActive(true);

        errorTxt.text = err;
        ErrorState = true;

        returnRoomBtn.SetActive(false);
        returnNoBtn.SetActive(false);
        returnStartBtn.SetActive(false);
        appQuitBtn.SetActive(false);

        errorinputBlock.SetActive(true);
        errorpopup.popUpUiPlay();

        yield return new WaitForSeconds(2.0F);

        errorpopup.popDownUiPlay();
        errorinputBlock.SetActive(false);

        ErrorState = false;

        DontDestroyOnLoadManager.DestroyAll();
        SceneManager.LoadScene("Start");
    }

    /// <summary>
    /// Public entry point that starts the server-failure coroutine with the ServerErr translation.
    /// </summary>
    public void ServerErrorReturn()
    {
        StartCoroutine(ServerErrorReturnResult(LeanLocalization.GetTranslationText("ServerErr")));
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            bPaused = true;
        }
        else
        {
            if (bPaused)
            {
                bPaused = false;
            }
        }
    }

    /// <summary>
    /// Emits disconnect when the app quits and drops the reference.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (io != null)
        {
            io.Emit("disconnect");
            io = null;
        }
    }

    /// <summary>
    /// Shows a No button plus one action button chosen by scene: 0 return-to-start, 1
    /// return-to-room, 2 quit; any other value shows only No. The prompt stays open until a handler
    /// such as closeErrorBtn or ReturnRoomScene closes it.
    /// </summary>
    public void onReturnMessge(string messge, int scene)
    {
        errorTxt.gameObject.SetActive(false);
        returnTxt.gameObject.SetActive(true);

        returnTxt.text = messge;
        ErrorState = true;
        errorinputBlock.SetActive(true);

        returnNoBtn.SetActive(true);
        if (scene == 0)
        {
            returnStartBtn.SetActive(true);
        }
        else if (scene == 1)
        {
            returnRoomBtn.SetActive(true);
        }
        else if (scene == 2)
        {
            appQuitBtn.SetActive(true);
        }
        errorpopup.popUpUiPlay();
    }


    /// <summary>
    /// Emits disconnect but keeps io set, so the next CreateRoom load does not rebind handlers.
    /// Resetting the buttons and loading the scene are handed to errorpopup.executeMethodAfterPop.
    /// </summary>
    public void ReturnRoomScene()
    {
        if (io != null)
        {
            io.Emit("disconnect");
        }

        System.Action func = () =>
        {
            returnRoomBtn.SetActive(false);
            returnNoBtn.SetActive(false);
            returnStartBtn.SetActive(false);
            appQuitBtn.SetActive(false);

            errorinputBlock.SetActive(false);
            ErrorState = false;
            ReturnRoomCheck = true;

            // Loads CreateRoom directly through SceneManager, not through SceneController.
            SceneManager.LoadScene("CreateRoom");
        };
        errorpopup.executeMethodAfterPop(func, true);
    }


    /// <summary>
    /// Logout: disconnect, clear persistent objects, delete the saved auto-login keys, then load
    /// Start.
    /// </summary>
    public void LogOut()
    {
        if (io != null)
        {
            io.Emit("disconnect");
        }
        DontDestroyOnLoadManager.DestroyAll();
        if (PlayerPrefs.HasKey("autoID")) // 자동로그인 () : 이메일( "email" )
        {
            PlayerPrefs.DeleteKey("autoID");
        }
        if (PlayerPrefs.HasKey("autoPW")) // 자동로그인 () : 비밀번호
        {
            PlayerPrefs.DeleteKey("autoPW");
        }
        SceneManager.LoadScene("Start");
    }

    public void AppQuitBtn()
    {
        // The popup is closed first, then the app disconnects, calls DestroyAll and quits.
        closeErrorBtn();

        if (io != null)
        {
            io.Emit("disconnect");
        }
        DontDestroyOnLoadManager.DestroyAll();
        Application.Quit();
    }

    /// <summary>
    /// Hides every button and both texts and clears ErrorState through executeMethodAfterPop, which
    /// lets Update open the quit prompt again.
    /// </summary>
    public void closeErrorBtn()
    {
        System.Action func = () =>
        {
            returnRoomBtn.SetActive(false);
            returnNoBtn.SetActive(false);
            returnStartBtn.SetActive(false);
            appQuitBtn.SetActive(false);

            errorinputBlock.SetActive(false);
            errorTxt.gameObject.SetActive(false);
            returnTxt.gameObject.SetActive(false);
            ErrorState = false;
        };
        errorpopup.executeMethodAfterPop(func, true);
    }

    void Update()
    {
        // GetKey stays true every frame the key is held; the ErrorState check stops the prompt
        // from being rebuilt each frame. Escape does nothing in FarmDefenseGame and Main.
        if (Input.GetKey(KeyCode.Escape))
        {
            var _scene = SceneManager.GetActiveScene();
            if (_scene.name.Equals("FarmDefenseGame"))
            {

            }
            else if (SceneManager.GetActiveScene().name.Equals("Main"))
            {
            }
            else
            {
                if (!instance.ErrorState)
                {
                    onReturnMessge(LeanLocalization.GetTranslationText("QuitApp"), 2);
                }
            }
        }
    }


    /// <summary>
    /// Records a server URL's reachability and shows the pause panel; the indexer adds the URL if
    /// it is new.
    /// </summary>
    public void OnServerErrorPause(string url, bool con)
    {
        serverErrorPausePnl.SetActive(true);
        serverReconnectCheck[url] = con;
    }

    /// <summary>
    /// Hides the panel only when no recorded server is false. Example: with a and b both false,
    /// Off(a, true) keeps the panel shown; a later Off(b, true) hides it.
    /// </summary>
    public void OffServerErrorPause(string url, bool con)
    {
        serverReconnectCheck[url] = con;

        if (!serverReconnectCheck.ContainsValue(false))
        {
            serverErrorPausePnl.SetActive(false);
        }
    }

    //랭킹 요청
    public void EmitGetRanking()
    {
        // Requires io to be bound by socketIOInstance. rankingResult is cleared before get_ranking
        // is sent with this room number, so a non-empty value later marks the handler's reply.
        Debug.Log("랭킹요청");
        rankingResult = string.Empty;

        var _param = new Dictionary<string, string>();
        _param["room_number"] = GamePlayer.instance.roomNo.ToString();
        io.EmitJson("get_ranking", new JSONObject(_param).ToString());

        nextloadingText = LeanLocalization.GetTranslationText("StoryNextText");
    }

    //재밋는 스토리 보여줘
    public void OnStoryViewPanel(bool isEnding , int story)
    {
        // Scrolls both boards back to the top, since 1 is the top for verticalNormalizedPosition.
        storyBoards[0].verticalNormalizedPosition = 1;
        storyBoards[1].verticalNormalizedPosition = 1;

        // Ending mode uses board 1, background sprite 3 and endStoryImg; otherwise it uses board 0
        // and storyImg and keeps the background the caller set. Only the image at index story is
        // shown, and an out-of-range story hides them all.
        if (isEnding)
        {
            endingNextBtn.SetActive(true);

            storyNecxtLoadingPnl.sprite = loadingBackSpr[3];

            storyBoards[0].gameObject.SetActive(false);
            storyBoards[1].gameObject.SetActive(true);

            for(int i= 0; i< endStoryImg.Length; i++)
            {
                if (i == story)
                {
                    endStoryImg[i].SetActive(true);
                }
                else
                {
                    endStoryImg[i].SetActive(false);
                }
            }
        }
        else
        {
            storyBoards[1].gameObject.SetActive(false);
            storyBoards[0].gameObject.SetActive(true);

            for (int i = 0; i < storyImg.Length; i++)
            {
                if (i == story)
                {
                    storyImg[i].SetActive(true);
                }
                else
                {
                    storyImg[i].SetActive(false);
                }
            }
        }
        storyNecxtLoadingPnl.gameObject.SetActive(true);
    }
}
