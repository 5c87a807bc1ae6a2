// Issue 3 (socket registration) and issue 6 (jobs 9-15): the CreateRoom lobby and the shared managers, played from Main.
using System;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Flow;

/// <summary>
/// Plays the CreateRoom lobby and the shared managers, starting from a login in Main. The test
/// server is told through h.Send to open, close, kick from or broadcast to rooms, and h.WaitOutput
/// reads its log to confirm what the app sent. Most tests log in locally with Login, pick a server
/// with Choose and enter a room with Join, then read the RoomManager and CommonServerMgr popups.
/// Each stop of the server is paired with a restart in finally, and each test uses its own room
/// codes.
/// </summary>
public class RoomTests : IClassFixture<Harness> {
	readonly Harness h;
	public RoomTests(Harness h) { this.h = h; }

	/// <summary>
	/// Replaces Flow's Until with a 10-second default and returns false on timeout.
	/// </summary>
	static bool Until(Func<bool> c, float s = 10f) => Engine.RunUntil(c, s);
	/// <summary>
	/// Looked up on each use because Login reloads scenes, and a stored reference would point at an
	/// earlier one.
	/// </summary>
	static RoomManager Rm => UnityEngine.Object.FindObjectOfType<RoomManager>();
	/// <summary>
	/// A popup counts as up only when it is shown and scaled fully to one, so a popup that is still
	/// growing or shrinking fails this.
	/// </summary>
	static bool PopupUp(string name) => Shown(name) && Kit.Find(name).transform.localScale == Vector3.one;

	// The local nickname login ("#test#" opens it) with that nickname; ends at CreateRoom's server choice.
	static void Login(string nick, bool boot = true) {
		// Passing false starts Main without Harness.Boot, which the tests use after Engine.Reset
		// to keep the same prefs.
		if (boot) Harness.Boot("Main"); else Engine.Start("Main");
		Kit.Tap("EmailMenuBtn"); Kit.Type("EmailField", "#test#"); Kit.Tap("LoginBtn");
		Assert.True(Until(() => Shown("LocalNickField")));
		Kit.Type("LocalNickField", nick); Kit.Tap("LocalLoginBtn"); Kit.Tap("Server0Btn");
		Assert.True(Until(() => Engine.ActiveSceneName == "CreateRoom" && PopupUp("SelectPopup")));
	}

	static void Choose(int server) {
		Kit.Tap("Server" + server);
		// Waits until the selection panel hides and the room UI reaches the origin.
		Assert.True(Until(() => !Shown("SelectPnl") && Rm.roomUi.localPosition == Vector3.zero));
	}

	static void Join(string code) { Kit.Type("RoomCodeInput", code); Kit.Tap("EnterBtn"); }
	/// <summary>
	/// A joined room shows the back button and the loading animation.
	/// </summary>
	static void Joined() => Assert.True(Until(() => Shown("PrevBtn") && Shown("LoadingAnim")));

	// The lobby's error popup: its text, then closed again.
	static string LobbyError() {
		// The 20 seconds also covers refusals that only arrive after a timeout.
		Assert.True(Until(() => PopupUp("RoomErrorPnl"), 20f));
		string t = Txt("RoomErrorTxt");
		Kit.Tap("RoomErrorCloseBtn");
		// Waits for the code input to be usable again so the next Join can type.
		Assert.True(Until(() => !PopupUp("RoomErrorPnl") && Rm.inCode.interactable));
		return t;
	}

	// The managers' popup (CommonServerMgr): the shown message.
	static string Message() {
		Assert.True(Until(() => PopupUp("ErrorPopup")));
		// Prompts that offer a return show their text in ReturnTxt, the others in ErrorTxt, and
		// whichever is visible is read.
		return Shown("ErrorTxt") ? Txt("ErrorTxt") : Txt("ReturnTxt");
	}

	[Fact] // issue 3
	public void SocketRegistersWithServerNumber() {
		Harness.Boot("Main");
		// AllObjects also finds inactive objects, so the socket object can be found and switched
		// on.
		var so = Engine.AllObjects().First(g => g.name == "SocketIOComponent");
		so.SetActive(true);
		Assert.True(Until(() => so.GetComponent<SocketIOComponent>().connect));
		// With connectServer set to 3, a second socket component registers. The log must show it
		// reported server 3 with result 1, and half a second later it must still not be connected.
		CommonServerMgr.instance.connectServer = 3;
		var bad = new GameObject("Bad").AddComponent<SocketIOComponent>();
		Assert.True(h.WaitOutput(@"-> request_connection_result \{""result"":1,""server"":3\}", 10));
		Engine.Run(0.5f);
		Assert.False(bad.connect);
	}

	[Fact] // job 9
	public void ServerChoice() {
		Login("Sam");
		Kit.Tap("Server3");
		// Server 3 is refused with GateWayServerErr, and the popup must close before another
		// server is chosen.
		Assert.Equal(Tr("GateWayServerErr"), LobbyError());
		Choose(4);
		Assert.True(Shown("TitleEp2") && !Shown("TitleFarmDefense"));
		Assert.Equal("BgEp2", Kit.Find("Background").GetComponent<Image>().sprite.name);
		var nv = NicknameViewer.instance;
		// The nickname bar slides to nickArrPos once server 4's Ep2 art is up.
		Assert.True(Until(() => nv.pnlNicknameBar.transform.localPosition == nv.nickArrPos.localPosition));
	}

	[Fact] // job 10
	public void JoinByCode() {
		h.Send("open FarmDefense 0 310001"); h.Send("open FarmEp3 5 310002");
		Login("Jo"); Choose(0);
		Kit.Type("RoomCodeInput", "31000");
		// A five-digit code leaves the enter button disabled.
		Assert.False(Kit.Find("EnterBtn").GetComponent<Button>().interactable);
		Join("310001");
		Assert.True(h.WaitOutput(@"<- ConnectRoom .*""310001""", 10));
		Joined();
		Assert.Equal(310001, GamePlayer.instance.roomNo);
		Login("Eve"); Choose(5); Join("310002");
		// Server 5 sends connect_room where server 0 sends ConnectRoom, so the log pattern
		// differs.
		Assert.True(h.WaitOutput(@"<- connect_room .*""310002""", 10));
		Joined();
		Assert.Equal((int)GameName.Name.FarmEp3, GamePlayer.instance.selectGame);
	}

	[Fact] // job 10, the refusals; the form works again after each
	public void JoinErrors() {
		h.Send("open FarmDefense 0 320001"); h.Send("open FarmDefense 0 320002");
		Login("Ray"); Choose(0);
		// Kicks this player from 320002 in advance, so joining it later gives KickRoom.
		h.Send("kick 320002 " + GamePlayer.instance.user.user_nickname);
		// Four raw sockets join 320001 as P0 to P3, and each must be accepted, which fills the
		// room so that this player gets FullRoom.
		var others = Enumerable.Range(1, 4).Select(i => socket.io.Socket.Connect("http://127.0.0.1/game")).ToList();
		for (int i = 0; i < 4; i++) others[i].EmitJson("ConnectRoom", "{\"roomNum\":\"320001\",\"name\":\"P" + i + "\"}");
		for (int i = 0; i < 4; i++) Assert.True(h.WaitOutput(@"ConnectRoomResult \{""result"":0,""roomNum"":320001", 10));
		Join("999999"); Assert.Equal(Tr("NoRoom"), LobbyError());
		Join("320001"); Assert.Equal(Tr("FullRoom"), LobbyError());
		Join("320002"); Assert.Equal(Tr("KickRoom"), LobbyError());
		h.Stop();
		// Once the pause panel shows, a join runs 16 s without an answer and ends in FailRoom.
		try { Assert.True(Until(() => Shown("ServerErrorPausePnl"))); Join("320003"); Engine.Run(16f); Assert.Equal(Tr("FailRoom"), LobbyError()); }
		finally { h.Restart(); }
		Assert.Equal(Tr("NoRoom"), LobbyError()); // the answer sent on reconnect comes after the timeout
		// The form still works: a newly opened room is joined normally.
		h.Send("open FarmDefense 0 320004"); Join("320004"); Joined();
	}

	[Fact] // job 11
	public void ReconnectOpensNamedScene() {
		h.Send("open FarmDefense 0 330001");
		Login("Rea"); Choose(0); Join("330001"); Joined();
		// Joining stores "330001/" plus the player id in PlayerPrefs under the nickname, which
		// lets a restarted app send PlayerReconnect.
		Assert.Equal("330001/" + GamePlayer.instance.id, PlayerPrefs.GetString("Rea"));
		h.Send("broadcast 330001 0 SelChar");
		Assert.True(Until(() => Engine.ActiveSceneName == "FarmDefenseCharsel"));
		Engine.Reset();          // the phone starts again, same prefs
		Login("Rea", false);
		Kit.Tap("Server0");
		Assert.True(h.WaitOutput(@"<- PlayerReconnect \{""roomNum"":""330001""", 10));
		Assert.True(Until(() => Engine.ActiveSceneName == "FarmDefenseCharsel"));
	}

	[Fact] // job 12
	public void LeaveRoomAndLogOut() {
		h.Send("open FarmDefense 0 340001");
		Login("Kim"); Choose(0);
		Kit.Tap("GameSelectBtn");
		Assert.True(Until(() => Shown("SelectPnl")));
		// Going back to game selection slides the room UI to x = -1095, resets selectGame to -1
		// and disconnects.
		Assert.Equal(-1095f, Rm.roomUi.localPosition.x);
		Assert.Equal(-1, GamePlayer.instance.selectGame);
		Assert.True(h.WaitOutput("^disconnected ", 10));
		// Runs two seconds with no condition so the socket can reconnect before the panel is
		// checked.
		Until(() => false, 2f);
		Assert.True(Shown("SelectPnl"));   // leaving does not choose the server again when the socket comes back
		Login("Lou"); Choose(0); Join("340001"); Joined();
		Kit.Back();
		Assert.Equal(Tr("WillExit"), Message());
		// ReturnNoBtn keeps the player in the room and clears ErrorState.
		Kit.Tap("ReturnNoBtn");
		Assert.True(Until(() => !PopupUp("ErrorPopup") && !CommonServerMgr.instance.ErrorState));
		Kit.Tap("PrevBtn");
		Assert.Equal(Tr("WillExit"), Message());
		// ReturnRoomBtn leaves: the server logs a disconnect and the code input returns without
		// the selection panel.
		Kit.Tap("ReturnRoomBtn");
		Assert.True(h.WaitOutput("^disconnected ", 10));
		Assert.True(Until(() => Shown("RoomCodeInput") && !Shown("PrevBtn") && !Shown("SelectPnl")));
		// Sets both auto-login keys so the logout can be seen removing them.
		PlayerPrefs.SetString("autoID", "a@b.c"); PlayerPrefs.SetString("autoPW", "pw");
		Kit.Tap("SetBtn"); Kit.Tap("LogoutBtn");
		Assert.Equal(Tr("TryLogOut"), Message());
		Kit.Tap("ReturnStartBtn");
		Assert.True(Until(() => Engine.ActiveSceneName == "Start"));
		Assert.False(PlayerPrefs.HasKey("autoID") || PlayerPrefs.HasKey("autoPW"));
	}

	[Fact] // job 13
	public void AccountLanguageCredits() {
		Login("Max");
		var nv = NicknameViewer.instance;
		Kit.Tap("SetBtn");
		Assert.True(Until(() => PopupUp("AccountPnl") && nv.inputBlock.activeSelf));
		string en = Tr("GateWayServerErr");
		Kit.Tap("LanguageBtn"); Kit.Tap("LangKoreanBtn");
		Assert.Equal("Korean", LeanLocalization.CurrentLanguage);
		// Korean ticks the second check mark, clears the first and hides templet.
		Assert.True(nv.checkMarks[1].activeSelf && !nv.checkMarks[0].activeSelf && !nv.templet.activeSelf);
		Kit.Tap("Server3");
		// Tr follows the current language, so the same key now gives a different text, and that
		// text is what the lobby error shows.
		Assert.NotEqual(en, Tr("GateWayServerErr"));
		Assert.Equal(Tr("GateWayServerErr"), LobbyError());
		Kit.Tap("CreditsBtn");
		Assert.True(Until(() => PopupUp("CreditsPnl")));
		Kit.Tap("CreditsCloseBtn");
		Assert.True(Until(() => !nv.creditsPnl.activeSelf));
		Kit.Tap("AccountCloseBtn");
		Assert.True(Until(() => !nv.inputBlock.activeSelf));
		// Switches back through ChangeLanguage with the first label so that later tests run in
		// English.
		nv.ChangeLanguage(nv.labelLanguageList[0]);
		Assert.Equal("English", LeanLocalization.CurrentLanguage);
	}

	[Fact] // job 14: scene and method broadcasts
	public void BroadcastsMoveScenes() {
		h.Send("open FarmDefense 0 350001");
		Login("Bo"); Choose(0); Join("350001"); Joined();
		h.Send("broadcast 350001 0 SelChar");
		Assert.True(Until(() => Engine.ActiveSceneName == "FarmDefenseCharsel"));
		// The screen door stays hidden on a normal entry to character selection.
		Assert.False(Shown("ScreenDoor"));
		Kit.Wait(0.5f);
		Kit.Tap("3_Goat");
		Assert.True(h.WaitOutput(@"CharacterSelectResult \{""result"":0,""chr"":3", 10));
		h.Send("broadcast 350001 0 Game");   // the headset starts; the phone comes back into the game scene
		Engine.Reset();
		Login("Bo", false); Kit.Tap("Server0");
		// After the reset the phone must land straight in FarmDefenseGame with its phone panel up.
		Assert.True(Until(() => Engine.ActiveSceneName == "FarmDefenseGame" && Shown("PhonePanel")));
		h.Send("broadcast 350001 getStartSign 0");
		Assert.True(Until(() => !Shown("PhonePanel")));
		h.Send("broadcast 350001 0 SelChar");
		Assert.True(Until(() => Engine.ActiveSceneName == "FarmDefenseCharsel"));
		// Coming back to character selection from the game shows the manager's screen door.
		Assert.True(CommonServerMgr.instance.scrrenDoor.activeSelf);
	}

	[Fact] // job 14: room closed, kicked, unknown scene, quit prompt, server error pause
	public void RoomLossAndServerPause() {
		foreach (var r in new[] { "FarmDefense 0 360001", "FarmEp2 4 360002", "FarmEp2 4 360003", "FarmDefense 0 360004", "FarmDefense 0 360005" })
			h.Send("open " + r);
		Login("Ned"); Choose(0);
		string me = GamePlayer.instance.user.user_nickname;
		// Each case joins a different room, has the server end this player's stay by kicking,
		// closing, or broadcasting FarmDefenseSelType, then checks the message and the return to
		// the code input.
		foreach (var (code, line, msg) in new[] {
			("360001", "kick 360001 " + me, "KickRoomMsg"), ("360002", "kick 360002 " + me, "KickRoomMsg"),
			("360003", "close 360003", "DisconectRoomMsg"), ("360004", "close 360004", "DisconectRoomMsg"),
			("360005", "broadcast 360005 0 FarmDefenseSelType", "DisconectRoomMsg") }) {
			Join(code); Joined();
			h.Send(line);
			Assert.Equal(Tr(msg), Message());
			Assert.True(Until(() => !PopupUp("ErrorPopup") && Shown("RoomCodeInput") && !Shown("PrevBtn")));
			// ReturnRoomCheck must be true after each of these returns.
			Assert.True(CommonServerMgr.instance.ReturnRoomCheck);
		}
		h.Stop();
		try { Assert.True(Until(() => Shown("ServerErrorPausePnl"))); }
		finally { h.Restart(); }
		// After the restart, the pause panel must clear within 15 s.
		Assert.True(Until(() => !Shown("ServerErrorPausePnl"), 15f));
		Kit.Back();
		// Back with no room open asks QuitApp, and AppQuitBtn then requests the quit.
		Assert.Equal(Tr("QuitApp"), Message());
		Kit.Tap("AppQuitBtn");
		Assert.True(Engine.QuitRequested);
	}

	[Fact] // job 15
	public void StoryServer() {
		h.Send("open FarmDefense 9 370001");
		Login("Ola"); Choose(9);
		// Server 9 shows the story title and background.
		Assert.True(Shown("StoryTitle"));
		Assert.Equal("BgStory", Kit.Find("Background").GetComponent<Image>().sprite.name);
		Join("370001"); Joined();
		h.Send("emit 370001 switch_game {\"game_index\":7}");
		h.Send("emit 370001 set_user_index {\"idx\":2}");
		// After switch_game 7 and set_user_index 2, idx becomes 2 and the story loading panel
		// shows, with selectGame 1, LoadingBack1 and Story1.
		Assert.True(Until(() => GamePlayer.instance.idx == 2 && Shown("StoryLoadingPnl")));
		Assert.Equal(1, GamePlayer.instance.selectGame);
		Assert.Equal("LoadingBack1", CommonServerMgr.instance.storyNecxtLoadingPnl.sprite.name);
		Assert.True(Shown("Story1"));
	}
}
