/*
 * Connects a socket.io client in Awake and registers its handlers in Start. On connect it sends
 * "request_connection" with the server number from CommonServerMgr, plus the user email when it is
 * non-empty. A result code of 0 removes that result handler and sets connect. Reconnect and
 * disconnect events report to CommonServerMgr's error-pause methods.
 */
using System;
using UnityEngine;
using CommonClasses;

using socket.io;

public class SocketIOComponent : MonoBehaviour
{
	public string URL= "http://203.0.113.47:8080/game";
	public string nickname = "Player ";
	[HideInInspector]
	public Socket socket;
	public int connectServerNumber;
	public bool connect;

	void Awake()
    {      
		connect = false;
		Debug.Log("Connecting to " + URL);
	
		// The connection starts here, before the handlers exist; they are only added in Start.
		this.socket = Socket.Connect(URL);
	}

    void Start()
    {
		this.socket.On("request_connection_result", (string data) =>
		{
			Debug.Log(data);
			int code = Common.JsonToInt(data, "result");

			if(code == 0)
			{
				// Removing the handler means later results are ignored. Code 2 is logged as a
				// duplicate login, and connect stays false.
				this.socket.Off("request_connection_result");
				connect = true;
				
            }
            else if(code == 2)
			{
				Debug.Log("중복 로그인 처리");
            }
			else
			{
				Debug.Log("Failed to connect to gateway server");
			}
		});


		this.socket.On(SystemEvents.connect, () =>
		{
			Debug.Log("Server connected.");

			JSONObject jsonObject = new JSONObject();
			jsonObject.AddField("server", CommonServerMgr.instance.connectServer);

			if (!GamePlayer.instance.user.user_email.Equals(string.Empty))
			{
				jsonObject.AddField("ID", GamePlayer.instance.user.user_email);
			}

			this.socket.EmitJson("request_connection", jsonObject.ToString());
		});

		
		this.socket.On(SystemEvents.reconnect, (int reconnectAttempt) => {

			Debug.Log("리커넥트1"+reconnectAttempt);

			CommonServerMgr.instance.OffServerErrorPause(this.socket.Url.Authority, true);
		});

		this.socket.On(SystemEvents.disconnect, () =>
		{
			Debug.Log("서버 연결 해제");
			CommonServerMgr.instance.OnServerErrorPause(this.socket.Url.Authority, false);
		});
	}

	void OnApplicationQuit()
	{
		this.socket.Emit("disconnect");
		this.socket = null;
	}
}
