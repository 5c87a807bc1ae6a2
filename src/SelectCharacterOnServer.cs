/*
 * Keeps the character-selection screen in step with the game server over a socket.io connection.
 * Start first restores picks from CommonServerMgr if a vote has already finished. It then
 * registers one of two handler sets, chosen by GamePlayer.instance.selectGame, and sends a pick of
 * (-1, -1). The handlers pass the player's own results to SelectManager. They track other players'
 * picks in playerChr, marking an icon as taken and disabling its button. sendChr and sendReady are
 * the outgoing side, called by SelectManager, and choose event names and payload fields by the
 * same selectGame test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using socket.io;
using Newtonsoft.Json;
using CommonClasses;
using System.Text.RegularExpressions;

public class SelectCharacterOnServer : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake so SelectManager can reach this component; if several exist, the last one to
    /// wake is kept.
    /// </summary>
    public static SelectCharacterOnServer instance;

    /// <summary>
    /// Taken from CommonServerMgr in Start. Every emit and handler uses it, so sendChr and
    /// sendReady need Start to have run first.
    /// </summary>
    [SerializeField]
    private Socket io;

    public GameObject voteCanvas;

    public Text countdown;
    public GameObject votePnl;
    public GameObject voteResultPnl;
    public GameObject voteCloseBtn;
    public Text resultText;

    private float time;

    /// <summary>
    /// All three lists are indexed by character number. A chr value from the server is used
    /// directly as an index, so it must be below their counts.
    /// </summary>
    public List<GameObject> characterIcon;
    public List<GameObject> characterSelect;
    public List<GameObject> otheruserSelect;

    /// <summary>
    /// Maps another player's key to their current character, with -1 for none. The key is the
    /// nickname in the first protocol and the idx as a string in the second. The stored value lets
    /// a later change release the old icon before marking the new one.
    /// </summary>
    private Dictionary<string, int> playerChr;

    private string chosenFarmerTxt = string.Empty;
    private string chosenAnimalTxt = string.Empty;

    public Image chrNameBar;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Keeps the app running while it is not focused, so socket events keep being handled.
        Application.runInBackground = true;

        playerChr = new Dictionary<string, int>();
        chrNameBar.enabled = false;

        // When the vote is already over, the screen is rebuilt from stored state before any socket
        // handler is set up.
        if (CommonServerMgr.instance.voteComplete)
        {
            // A user_char of -2 takes the farmer branch, which only hides the vote panel. Any
            // other value also shows the close button, and a value of 0 or more is applied as the
            // player's own pick and disabled in the model and name views.
            if ( GamePlayer.instance.user.user_char == -2)
            {            
                resultText.text = chosenFarmerTxt;
                votePnl.SetActive(false);
                FarmSelAnimationCtrl.instance.onVoteResult();
            }
            else
            {
                resultText.text = chosenAnimalTxt;
                votePnl.SetActive(false);
                voteCloseBtn.SetActive(true);
                FarmSelAnimationCtrl.instance.onVoteResult();

                if(GamePlayer.instance.user.user_char > -1)
                {
                    SelectManager.instance.successChangeChr(GamePlayer.instance.user.user_char);
                    SelectManager.instance.chrObj.disableObj(GamePlayer.instance.user.user_char);
                    SelectManager.instance.chrName.disableObj(GamePlayer.instance.user.user_char);
                }
            }

            if (!CommonServerMgr.instance.otherselChr.Equals(string.Empty))
            {
                // otherselChr holds several JSON objects joined by commas. Splitting on "},"
                // strips the closing brace from every piece but the last, so the loop adds it
                // back. Example: {"name":"a","chr":1},{"name":"b","chr":2} splits into
                // {"name":"a","chr":1 and {"name":"b","chr":2}, and the first piece gets its }
                // again.
                string[] jsonstr = Regex.Split(CommonServerMgr.instance.otherselChr, "},");
                for (int i = 0; i < jsonstr.Length; i++)
                {
                    if (i < jsonstr.Length - 1)
                    {
                        jsonstr[i] = jsonstr[i] + "}";
                    }
                    Debug.Log(jsonstr[i]);
                }

                foreach (string json in jsonstr)
                {
                    string name = Common.JsonToString(json, "name");
                    int chr = Common.JsonToInt(json, "chr");

                    // The player's own entry is skipped; only other players are tracked here.
                    if (!name.Equals(GamePlayer.instance.user.user_nickname))
                    {
                        if (!playerChr.ContainsKey(name))
                        {
                            playerChr.Add(name, chr);
                        }

                        else
                        {
                            // Before the new pick is stored, the icon of the player's previous
                            // pick is released so it can be chosen again.
                            if (playerChr[name] > -1)
                            {
                                otheruserSelect[playerChr[name]].SetActive(false);
                                characterIcon[playerChr[name]].GetComponent<Button>().enabled = true;
                            }
                            playerChr[name] = chr;
                        }

                        // A chr of -1 or below only clears. A chr of 0 or more marks that icon as
                        // taken and disables its button.
                        if (chr > -1)
                        {
                            otheruserSelect[playerChr[name]].SetActive(true);
                            characterIcon[playerChr[name]].GetComponent<Button>().enabled = false;
                        }
                    }
                }
            }
        }

        // If CommonServerMgr.instance is null, the error is logged and a new
        // NullReferenceException is thrown. Start then ends before handlers are registered or the
        // first pick is sent.
        try
        {
            io = CommonServerMgr.instance.io;
        }
        catch(System.NullReferenceException e)
        {
            Debug.Log("소켓 io 없어");
            throw new System.NullReferenceException();
        }

        // A selectGame above 0 uses the snake_case event names and idx-keyed players. A value of 0
        // or below uses the PascalCase names and nickname keys.
        if(GamePlayer.instance.selectGame > 0)
        {
            SelectSecondSocketEventOn();
        }

        else
        {
            SelectSocketEventOn();
        }
        // Sent only after the handlers are registered, with -1 for both the current and the new
        // character.
        sendChr(-1, -1);
    }

    public void SelectSocketEventOn()
    {
        //접속 결과 받아오기
        io.On("CharacterSelectResult", (obj) =>
        {
            Debug.Log("[Server -> Client] getChr" + obj);
            // A result of 1 goes to FailChangeChr, which ends the pending wait and shows
            // imgAlReady. Any other result is treated as a successful pick.
            if (Common.JsonToInt(obj, "result") == 1)
            {
                SelectManager.instance.FailChangeChr();
                return;
            }

            //선착순 캐릭터 인덱스
            int getServerChar = Common.JsonToInt(obj, "chr");
            string getName = Common.JsonToString(obj, "name");

            Debug.Log("[Server] 캐릭터 바뀜. oldIndex번 => " + getServerChar + "번");

            //접속 결과, 체인지 캐릭터 매니저: (성공 시) 모델 교체, (실패 시) 돌아가라 명령
            if (getName.Equals(GamePlayer.instance.user.user_nickname))
            {
                // The player's own result goes to SelectManager, which updates currIndex,
                // user_char and the shown model.
                SelectManager.instance.successChangeChr(getServerChar);
            }

            else
            {
                // Same release-then-mark steps as in Start: the old icon is freed before the
                // stored index is replaced.
                if (!playerChr.ContainsKey(getName))
                {
                    playerChr.Add(getName, getServerChar);
                }

                else
                {
                    if (playerChr[getName] > -1)
                    {
                        otheruserSelect[playerChr[getName]].SetActive(false);
                        characterIcon[playerChr[getName]].GetComponent<Button>().enabled = true;
                    }
                    playerChr[getName] = getServerChar;
                }

                // A negative chr leaves that player with no icon marked.
                if (getServerChar < 0) return;
                otheruserSelect[playerChr[getName]].SetActive(true);
                characterIcon[playerChr[getName]].GetComponent<Button>().enabled = false;
            }
        });

        io.On("CharacterSelectConfirmResult", (obj) =>
        {
            Debug.Log("[Server -> Client] getReady");
            // A result of 0 confirms the requested ready state. Any other value makes
            // SelectManager roll back to the last approved state.
            int getReady = Common.JsonToInt(obj, "result");

            Debug.Log("[Server] 준비 상태 바뀜 : " + getReady);
            if (getReady == 0)
            {
                SelectManager.instance.onGetReady(true);
            }
            else
            {
                Debug.Log("실패");
                SelectManager.instance.onGetReady(false);
            }
        });

        // Hides the ready image if it is showing, then passes control to
        // FarmSelAnimationCtrl.offAnimalUi.
        io.On("ClientPlayReady", (obj) =>
        {
            Debug.Log("[Server -> Client] startGame");

            if (SelectManager.instance.imgReady.activeSelf)
                SelectManager.instance.imgReady.SetActive(false);

            Debug.Log("게임씬으로 gogo (" + GamePlayer.instance.user.user_char + ")");

            FarmSelAnimationCtrl.instance.offAnimalUi();
        });
    }

    /// <summary>
    /// Mirror of SelectSocketEventOn for the second protocol. Players are matched by the numeric
    /// idx against GamePlayer.instance.idx instead of by nickname.
    /// </summary>
    public void SelectSecondSocketEventOn()
    {
        //접속 결과 받아오기
        io.On("character_select_result", (obj) =>
        {
            Debug.Log("[Server -> Client] getChr" + obj);
            if (Common.JsonToInt(obj, "result") == 1)
            {
                SelectManager.instance.FailChangeChr();
                return;
            }

            //선착순 캐릭터 인덱스
            int getidx = Common.JsonToInt(obj, "idx");
            int getServerChar = Common.JsonToInt(obj, "chr");

            Debug.Log("[Server] 캐릭터 바뀜. oldIndex번 => " + getServerChar + "번");

            //접속 결과, 체인지 캐릭터 매니저: (성공 시) 모델 교체, (실패 시) 돌아가라 명령
            if (getidx.Equals(GamePlayer.instance.idx))
            {
                SelectManager.instance.successChangeChr(getServerChar);
            }

            else
            {
                // The idx is turned into a string because playerChr is keyed by strings.
                if (!playerChr.ContainsKey(getidx.ToString()))
                {
                    playerChr.Add(getidx.ToString(), getServerChar);
                }

                else
                {
                    if (playerChr[getidx.ToString()] > -1)
                    {
                        otheruserSelect[playerChr[getidx.ToString()]].SetActive(false);
                        characterIcon[playerChr[getidx.ToString()]].GetComponent<Button>().enabled = true;
                    }
                    playerChr[getidx.ToString()] = getServerChar;
                }

                if (getServerChar < 0) return;
                otheruserSelect[playerChr[getidx.ToString()]].SetActive(true);
                characterIcon[playerChr[getidx.ToString()]].GetComponent<Button>().enabled = false;
            }
        });

        io.On("character_select_confirm_result", (obj) =>
        {
            Debug.Log("[Server -> Client] getReady");
            int getReady = Common.JsonToInt(obj, "result");

            Debug.Log("[Server] 준비 상태 바뀜 : " + getReady);
            if (getReady == 0)
            {
                SelectManager.instance.onGetReady(true);
            }
            else
            {
                Debug.Log("실패");
                SelectManager.instance.onGetReady(false);
            }
        });

        io.On("client_play_ready", (obj) =>
        {
            Debug.Log("[Server -> Client] startGame");

            if (SelectManager.instance.imgReady.activeSelf)
                SelectManager.instance.imgReady.SetActive(false);

            Debug.Log("게임씬으로 gogo (" + GamePlayer.instance.user.user_char + ")");

            FarmSelAnimationCtrl.instance.offAnimalUi();
        });
    }


    /// <summary>
    /// currIndex is the character being left and newIndex the one asked for, with -1 meaning none.
    /// Both protocols send these as strings, but the field names, room field and event name differ.
    /// Only the first protocol also sends the nickname.
    /// </summary>
    public void sendChr(int currIndex, int newIndex)
    {
        Debug.Log("[Client -> Server] sendChr");

        Dictionary<string, string> data = new Dictionary<string, string>();

        if(GamePlayer.instance.selectGame > 0)
        {
            data["room_number"] = GamePlayer.instance.roomNo.ToString();
            data["current_index"] = currIndex.ToString();
            data["chr"] = newIndex.ToString();

            io.EmitJson("character_select", new JSONObject(data).ToString());
        }

        else
        {
            data["current_index"] = currIndex.ToString();
            data["chr"] = newIndex.ToString();
            data["roomNum"] = GamePlayer.instance.roomNo.ToString();
            data["name"] = GamePlayer.instance.user.user_nickname;

            io.EmitJson("CharacterSelect", new JSONObject(data).ToString());
        }
    }

    /// <summary>
    /// isReady is 1 to ask to be ready and 0 to cancel, as toggled by SelectManager. The second
    /// protocol sends only that value, with no room or name.
    /// </summary>
    public void sendReady(int isReady)
    {
        Debug.Log("[Client -> Server] sendReady");

        Dictionary<string, string> data = new Dictionary<string, string>();

        if(GamePlayer.instance.selectGame > 0)
        {
            data["ready"] = isReady.ToString();
            io.EmitJson("character_select_confirm", new JSONObject(data).ToString());
        }

        else
        {
            data["roomNum"] = GamePlayer.instance.roomNo.ToString();
            data["name"] = GamePlayer.instance.user.user_nickname;
            data["ready"] = isReady.ToString();

            io.EmitJson("CharacterSelectConfirm", new JSONObject(data).ToString());
        }
    }
}
