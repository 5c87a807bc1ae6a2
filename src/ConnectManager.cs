/*
 * Runs the phone's lobby flow: it waits for the socket.io connection, lets the player enter a room
 * number, and opens the game panel the server assigns. Awake either shows the start panel with an
 * animated loading label or, when PlayerManager.backMain is set, jumps straight back to the
 * connect panel through ReMain. Start looks up the socket, registers the connect and
 * connect_room_result listeners, and schedules a five-second timeout. RoomConnect emits
 * connect_room; the server's reply either selects and opens a game panel or shows the room error
 * popup. A separate set of coroutines swaps a two-page scrollbar back and forth every few seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using socket.io;
using UnityEngine.UI;
using System.Collections.Generic;

public class ConnectManager : MonoBehaviour
{
    public static ConnectManager instance;
    public ConnectUiAnimControl connectUiAnim;

    [SerializeField]
    private Socket io;
    #region Variable
    public RectTransform canvas;
    public GameObject startPanel;
    public Transform titleImage;
    public GameObject connectPnl;
    public InputField roomNumIn;
    public Button connectBtn;

    public GameObject deokpoPnl;
    public GameObject sansungPnl;
    public Sprite[] exitSpr;
    public Sprite[] selResultSpr;

    public Image exitImage;
    public Image selResultImage;
    public GameObject exitPnl;
    public Button startBtn;
    public GameObject failPnl;
    public Text loadingT;
    public GameObject touch;

    /// <summary>
    /// Page the scrollbar last settled on: 0 for the left end, 1 for the right end. ScrollEnd and
    /// AutoScroll read it to decide which way to move.
    /// </summary>
    private int scrollvalue;
    /// <summary>
    /// 0 opens sansungPnl and 1 opens deokpoPnl in SelectGameLoad, and the value is copied to
    /// PlayerManager.selectGame.
    /// </summary>
    public int selectGame;
    public Scrollbar scrollBar;
    public Toggle[] toggles;
    public Image[] togleNotCheck;

    /// <summary>
    /// Set to true by SuccessNetwork or ReMain. NetworkCheck reads it to decide whether the failure
    /// panel must be shown.
    /// </summary>
    public bool connect;
    #endregion
    #region Unity Methods

    void Awake() 
    {
        // Keeps the socket alive and the screen awake while the phone is used as a controller.
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;

        instance = this;
        selectGame = 0;

        // A returning player skips the start screen and the loading animation.
        if (PlayerManager.instance != null && PlayerManager.instance.backMain)
        {
            ReMain();
        }
        else
        {
            connect = false;
            startPanel.SetActive(true);
            StartCoroutine(LoadingText());
        }
    }

    void Start()
    {
        // Without a SocketIOComponent in the scene, the method returns before any listener or the
        // timeout is registered, so the failure panel is the only result.
        if (FindObjectOfType<SocketIOComponent>())
        {
            io = FindObjectOfType<SocketIOComponent>().socket;
        }
        else
        {
            // SocketIO 오프라인 처리
            failPnl.SetActive(true);
            return;
        }

        // NetworkCheck runs once, five seconds from now, and shows the failure panel unless
        // SuccessNetwork has set connect by then.
        Invoke("NetworkCheck", 5f);
        io.On(SystemEvents.connect, SuccessNetwork);

        // Both game panels start one canvas width off-screen, Deokpo on the right and Sansung on
        // the left. connectUiAnim then moves them in.
        deokpoPnl.transform.localPosition = new Vector3(canvas.sizeDelta.x, 0, 0);
        sansungPnl.transform.localPosition = new Vector3(-canvas.sizeDelta.x, 0, 0);

        io.On("connect_room_result", (obj) =>
        {
            Debug.Log("ConnectRoomResult : " + obj);

            // A result of 0 means the room was joined. Any other value shows the error popup and
            // unlocks the input again.
            int res = CommonClasses.Common.JsonToInt(obj, "result");
            if (res == 0)
            {
                // 방 연결 성공
                PlayerManager.instance.room = CommonClasses.Common.JsonToString(obj, "room_number");
                PlayerManager.instance.idx = CommonClasses.Common.JsonToInt(obj, "idx");
                string game = CommonClasses.Common.JsonToString(obj, "game");
                // A game name other than these two leaves selectGame at its previous value.
                if (game.Equals("MSDefense"))
                {
                    selectGame = 0;
                }
                else if (game.Equals("DPDefense"))
                {
                    selectGame = 1;
                }

                SelectGameLoad(selectGame);
            }
            else
            {
                // 방 연결 실패
                FailRoomConnect();
            }
        });
    }
    #endregion


    #region Network
    public void NetworkCheck()
    {
        if (!connect)
        {
            // SocketIO 오프라인 처리
            failPnl.SetActive(true);

            // 5초 뒤에도 인터넷 연결이 안 된 경우
        }
    }

    // 첫 네트워크 연결
    public void SuccessNetwork()
    {// 연결 성공
        // Stops the repeating LoadingText coroutine. This also stops every other coroutine on this
        // component, including an auto-scroll that is already running.
        StopAllCoroutines();
        connect = true;
        loadingT.gameObject.SetActive(false);
        touch.SetActive(true);

        startBtn.interactable = true;

        // 플레이어 정보 초기화
        if (PlayerManager.instance != null)
        {
            PlayerManager.instance.ResetPlayerInfo();
        }
        else
        {
            // If no PlayerManager exists yet, one is created on a new GameObject so later code can
            // rely on PlayerManager.instance.
            PlayerManager playerManager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
            playerManager.ResetPlayerInfo();
        }
    }
    public void AppQuit()
    {
        // 실패하면 나갑다.
        Application.Quit();
        // Kills the process straight after Application.Quit, so the app ends even on platforms
        // where Quit does not close it.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
    #endregion
    #region Serve UI

    /// <summary>
    /// Cycles the label through zero to three trailing dots every 0.5 s. When a cycle ends it
    /// starts a fresh copy of itself, so it runs until StopAllCoroutines is called.
    /// </summary>
    public IEnumerator LoadingText()
    {
        loadingT.text = "네트워크 연결중";
        yield return new WaitForSeconds(0.5f);
        loadingT.text = "네트워크 연결중.";
        yield return new WaitForSeconds(0.5f);
        loadingT.text = "네트워크 연결중..";
        yield return new WaitForSeconds(0.5f);
        loadingT.text = "네트워크 연결중...";
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(LoadingText());
    }


    /// <summary>
    /// Holds the AutoScroll routine that is running now, or null. StopAutoScroll needs this handle,
    /// and ScrollEnd uses the null check to avoid starting a second loop.
    /// </summary>
    public IEnumerator corAutoScroll;
    public void StartAutoScroll()
    {
        corAutoScroll = AutoScroll();
        StartCoroutine(corAutoScroll);
    }
    public void StopAutoScroll()
    {
        if (corAutoScroll != null)
        {
            StopCoroutine(corAutoScroll);
            corAutoScroll = null;
        }
    }
    /// <summary>
    /// When b is false, it marks the first unchecked toggle with its "not checked" image. When b is
    /// true, it snaps the scrollbar to the checked toggle's end (0 or 1) and records that page in
    /// scrollvalue.
    /// </summary>
    public void ImgScroll(bool b)
    {
        if (!b)
        {
            if (!toggles[0].isOn)
            {
                togleNotCheck[0].enabled = true;
            }
            else if (!toggles[1].isOn)
            {
                togleNotCheck[1].enabled = true;
            }
        }
        else
        {
            if (toggles[0].isOn)
            {
                if (scrollBar.value != 0f)
                    scrollBar.value = 0f;
                scrollvalue = 0;
                togleNotCheck[0].enabled = false;
            }
            else if (toggles[1].isOn)
            {
                if (scrollBar.value != 1f)
                    scrollBar.value = 1f;
                scrollvalue = 1;
                togleNotCheck[1].enabled = false;
            }
        }
    }
    /// <summary>
    /// Snaps a finished drag to a page using a 0.2 threshold from the current end. For example,
    /// starting on page 0, a release at 0.35 turns toggle 1 on, while a release at 0.15 snaps back
    /// to 0. Starting on page 1, a release at 0.6 turns toggle 0 on.
    /// </summary>
    public void ScrollEnd()
    {
        if (scrollvalue == 0 && scrollBar.value > 0.2f)
        {
            toggles[1].isOn = true;
        }
        else if (scrollvalue == 0 && scrollBar.value <= 0.2f)
        {
            scrollBar.value = 0f;
        }
        else if (scrollvalue == 1 && scrollBar.value <= 0.8f)
        {
            toggles[0].isOn = true;
        }
        else if (scrollvalue == 1 && scrollBar.value > 0.8f)
        {
            scrollBar.value = 1f;
        }

        if (corAutoScroll == null)
        {
            StartAutoScroll();
        }
    }
    IEnumerator AutoScroll()
    {
        // Waits three seconds, then slides toward the other end at 5 units per second, so a full
        // 0-to-1 sweep takes about 0.2 s.
        yield return new WaitForSeconds(3f);

        float val = 5f;

        if (scrollvalue == 0)
        {
            do
            {
                yield return null;

                scrollBar.value += val * Time.deltaTime;
            } while (scrollBar.value != 1f);

            scrollvalue = 1;
            toggles[1].isOn = true;
        }
        else if (scrollvalue == 1)
        {
            do
            {
                yield return null;

                scrollBar.value -= val* Time.deltaTime;
            } while (scrollBar.value != 0f);

            scrollvalue = 0;
            toggles[0].isOn = true;
        }
        // Starts the next cycle and stores its handle, so the pages keep alternating until
        // StopAutoScroll or StopAllCoroutines.
        corAutoScroll = AutoScroll();
        StartCoroutine(corAutoScroll);
    }
    #endregion

    #region Network Setting

    public void RoomConnect()
    {
        // Input and button stay locked while the request is pending. Only FailRoomConnect unlocks
        // them again.
        roomNumIn.interactable = false;
        connectBtn.interactable = false;

        if (NickNameControl.instance.nickChangePnl.activeSelf)
        {
            NickNameControl.instance.nickChangePnl.SetActive(false);
        }

        EmitRoomConnect(roomNumIn.text, PlayerManager.instance.nick);
    }

    public void FailRoomConnect()
    {
        // 방 연결에 실패한 경우 에러메세지 팝업 엑티브
        connectUiAnim.OnErrorRoomMsg(string.Empty);

        roomNumIn.interactable = true;
        connectBtn.interactable = true;
    }

    /// <summary>
    /// 방 오류 메시지 창 비활성화
    /// </summary>
    public void CloseRoomError()
    {
        connectUiAnim.OffErrorRoomMsg();
    }

    public void EmitRoomConnect(string room, string nickname)
    {
        Debug.Log("[Client -> Server] connectRoom()");
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["room_number"] = room;
        data["name"] = nickname;

        // The server's answer arrives as connect_room_result, which Start handles.
        io.EmitJson("connect_room", new JSONObject(data).ToString());
    }

    /// <summary>
    /// Enables the connect button only for input of six or more characters. For example, "12345"
    /// keeps it disabled and "123456" enables it.
    /// </summary>
    public void RoomNumCheck(string num)
    {
        if (num.Length < 6)
        {
            // false
            connectBtn.interactable = false;
        }
        else
        {
            // true
            connectBtn.interactable = true;
        }
    }

    public void SelectGameLoad(int sel)
    {
        if (sel == 0)
        {
            sansungPnl.SetActive(true);
        }
        else if (sel == 1)
        {
            deokpoPnl.SetActive(true);
        }

        PlayerManager.instance.selectGame = sel;
        // Both sprite arrays are indexed by the game number, so they need an entry for each game
        // value in use.
        exitImage.sprite = exitSpr[sel];

        selResultImage.sprite = selResultSpr[sel];

        // fade in/out
        connectUiAnim.SelectMoveConnectPnl(sel);
    }
    public void OnRoomExit(bool act)
    {
        exitPnl.SetActive(act);
    }
    public void YesRoomExit()
    {
        exitPnl.SetActive(false);
        // Clears the room and sets idx to -1 in PlayerManager before the server is told that this
        // client is leaving.
        PlayerManager.instance.room = string.Empty;
        PlayerManager.instance.idx = -1;

        ConnectUiAnimControl.instance.RoomExitMoveConnectPnl();

        io.Emit("disconnect");
    }
    #endregion

    /// <summary>
    /// Rebuilds the lobby state for a player returning from a game. It marks the client as
    /// connected and hides the start panel. It puts the connect panel and its animation anchor at
    /// the origin, hides the logo and credits, moves the sun to its final position, and restarts
    /// the page auto-scroll.
    /// </summary>
    public void ReMain()
    {
        connect = true;
        // The title image is moved under startPanel so it is hidden together with that panel.
        titleImage.parent = startPanel.transform;
        startPanel.SetActive(false);
        roomNumIn.gameObject.SetActive(true);
        connectBtn.gameObject.SetActive(true);
        connectPnl.transform.localPosition = Vector3.zero;

        connectUiAnim.connectPnlAnim.backupStartPos = Vector3.zero;
        connectUiAnim.logo.SetActive(false);
        connectUiAnim.creaditsBtn.SetActive(false);
        connectUiAnim.sunAnim.transform.localPosition = connectUiAnim.sunAnim.arrivePos;

        PlayerManager.instance.ResetPlayerInfo();

        StartAutoScroll();
    }

    /// <summary>
    /// Opens the external web page and then quits the app through AppQuit.
    /// </summary>
    public void GoZendavioWeb()
    {
        Application.OpenURL("https://www.game-studio.example/");
        AppQuit();
    }
}
