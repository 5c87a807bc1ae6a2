using UnityEngine;

/// <summary>
/// Player info of the Connect screen (room, seat index, nickname, chosen game), made by
/// ConnectManager.SuccessNetwork on its own GameObject and kept across scenes.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public static PlayerManager instance;

    // Set when coming back from a finished game, so the Connect screen reopens the room-code panel.
    public bool backMain;
    public string room;
    public int idx;
    public string nick = "Player";
    public int selectGame;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoadManager.DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Leaves the room state ("not in a room": empty room, idx -1); the nickname is kept.
    /// </summary>
    public void ResetPlayerInfo()
    {
        backMain = false;
        room = string.Empty;
        idx = -1;
        selectGame = -1;
    }
}
