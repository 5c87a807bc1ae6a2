/*
 * Asks the server for a game's shared data layout and stores it in GamePlayer.gameData. Start
 * subscribes to GetGameData on CommonServerMgr's socket, then a coroutine sends NeedGameData with
 * this object's gameName at the end of the frame. The reply's GameData value is a comma-separated
 * list of keys, and each key is added with an empty value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using socket.io;
using CommonClasses;
using System.Text.RegularExpressions;
public class GameDataFactory : MonoBehaviour
{
    const string EmitSendSignal = "NeedGameData";
    const string EmitGameName = "GameName";
    const string OnGetGameData = "GetGameData";

    const string objFieldName = "GameData";
    const string separator = ",";

    [SerializeField]
    private string gameName;

    private JSONObject gameData;
    private Socket io;

    void Awake()
    {
        gameData = new JSONObject();
    }

    void Start()
    {
        // Requires CommonServerMgr.instance.io to be bound by socketIOInstance before this Start
        // runs.
        this.io = CommonServerMgr.instance.io;
        io.On(OnGetGameData, (string obj) =>
        {
            Debug.Log("[Server -> Client] onGetGameData");
            var _objFieldName = Common.JsonToString(obj, objFieldName);
            // Example: "hp,score" becomes the fields hp and score, both empty strings.
            var _gameDataKeyList = Regex.Split(_objFieldName, separator);

            foreach (var key in _gameDataKeyList)
            {
                gameData.AddField(key, string.Empty);
            }
            GamePlayer.instance.gameData = gameData;
        });
        StartCoroutine(sendSignal());
    }

    IEnumerator sendSignal()
    {
        yield return new WaitForEndOfFrame();
        JSONObject tmp = new JSONObject();
        tmp.AddField(EmitGameName, gameName);
        io.EmitJson(EmitSendSignal, tmp.ToString());
    }
}
