/*
 * Holds the local player's session state across scenes: account, room number, id, VR ready flag,
 * shared game data, server type, chosen game and server-assigned index. The instance getter finds
 * the existing component or creates one, and each setter logs the new value. Loading Start or Main
 * sets gameData back to null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GamePlayer : MonoBehaviour
{

    private static GamePlayer _instance;

    private User _user;
    private int _roomNo;
    private bool _vrReady;
    private JSONObject _gameData;
    private int _serverType;
    private string _id = string.Empty;

    /// <summary>
    /// Both start at -1 until the snake_case socket handlers set a game or an index.
    /// </summary>
    private int _selectGame = -1;
    private int _idx = -1;

    /// <summary>
    /// Unlike CommonServerMgr, this never returns null: when no GamePlayer exists, it creates a
    /// GameObject named after the type and makes it persistent.
    /// </summary>
    public static GamePlayer instance {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(GamePlayer)) as GamePlayer;
                if (!_instance) {
                    var _obj = new GameObject();
                    _obj.name = typeof(GamePlayer).ToString();
                    _instance = _obj.AddComponent(typeof(GamePlayer)) as GamePlayer;
                    DontDestroyOnLoadManager.DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// Created and reset on first read, so this is non-null unless null is assigned through the
    /// setter.
    /// </summary>
    public User user {
        get
        {
            if (_user == null)
            {
                _user = new User();
                _user.ResetUser();
            }
            return _user;
        }
        set
        {
            this._user = value;
            Debug.Log("[Now Player] " + this._user.ToString());
        }
    }

    // Room Number
    public int roomNo {
        get
        {
            return _roomNo;
        }
        set
        {
            this._roomNo = value;
            Debug.Log("[Now RoomNo] " + this._roomNo);
        }
    }
    
    // 내 유저 ID
    public string id {
        get {
            return _id;
        }
        set {           
             this._id = value;
             Debug.Log("[Now id] " + this._id);
        }
    }

    // VR 레디 상태
    public bool vrReady {
        get
        {
            return _vrReady;
        }
        set
        {
            this._vrReady = value;
            Debug.Log("[Now vrReady] " + this._vrReady);
        }
    }

    // 게임 공유 데이터
    public JSONObject gameData {
        get
        {
            return _gameData;
        }
        set
        {
            this._gameData = value;
            if (_gameData != null)
            {
                Debug.Log("[Now Game Data] " + _gameData.ToString());
            }
        }
    }

    public int serverType {
        get
        {
            return _serverType;
        }
        set
        {
            this._serverType = value;
            Debug.Log("[Now serverType] " + this._serverType);
        }
    }

    public int selectGame {
        get
        {
            return _selectGame;
        }
        set
        {
            this._selectGame = value;
            Debug.Log("[Now SelectGame] " + this._selectGame);
        }
    }

    //서버에서 받아오는 인덱스 번호 (팜디펜스에서 내 캐릭터를 찾기 위해 )
    public int idx
    {
        get
        {
            return _idx;
        }
        set
        {
            this._idx = value;
            Debug.Log("[Now idx] " + this._idx);
        }
    }
    /// <summary>
    /// Marks the object persistent and starts with an empty gameData.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoadManager.DontDestroyOnLoad(this.gameObject);
        gameData = new JSONObject();
    }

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
        switch (scene.name) {
            case "Start":
            case "Main":
                // Going back to Start or Main discards the previous game's shared data.
                gameData = null;
                break;
            default:
                break;
        }
    }
}
