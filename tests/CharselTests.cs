// Issue 7, jobs 16-19: FarmDefenseCharsel reached from a joined room by the headset's SelChar broadcast, for a
// FarmDefense room (CamelCase, keyed by name) and Ep2/Ep3 rooms (snake_case, keyed by idx).
using System;
using System.Linq;
using System.Threading;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

// The way in shared by the charsel and game tests: nickname login, server choice, room code, SelChar broadcast.
public static class Flow {
	static int room = 300000 + new System.Random().Next(90000);
	public static bool Until(Func<bool> c, float s = 20) => Engine.RunUntil(c, s);
	public static bool Shown(string n) => Kit.Find(n) != null;
	public static string Txt(string n) => Kit.Find(n).GetComponent<Text>().text;
	public static string Tr(string key) => LeanLocalization.GetTranslationText(key);
	public static bool Snake(string game) => game != "FarmDefense";
	public static int Server(string game) => game == "FarmEp2" ? 4 : game == "FarmEp3" ? 5 : 0;

	// Opens a room of that game on the console, joins it from Main and lets the headset open the character select.
	public static string ToCharsel(Harness h, string game, int server = -1) {
		if (server < 0) server = Server(game);
		string code = (++room).ToString();
		h.Send($"open {game} {server} {code}");
		Assert.True(h.WaitOutput($"room {code} opened", 5));
		Harness.Boot("Main");
		Engine.Run(2f);
		Kit.Tap("NickMenuBtn"); Kit.Type("NickField", "Farmer"); Kit.Tap("NickOkBtn"); Kit.Tap("Server" + server + "Btn");
		Assert.True(Until(() => Engine.ActiveSceneName == "CreateRoom"));
		Assert.True(Until(() => Shown("SelectPopup") && Kit.Find("SelectPopup").transform.localScale == Vector3.one, 5));
		Kit.Tap("Server" + server);
		Engine.Run(1f);
		Kit.Type("RoomCodeInput", code); Kit.Tap("EnterBtn");
		Assert.True(h.WaitOutput("(ConnectRoomResult|connect_room_result) \\{\"result\":0", 10));
		Assert.True(Until(() => GamePlayer.instance.roomNo.ToString() == code, 5));
		h.Send($"broadcast {code} 0 SelChar");
		Assert.True(Until(() => Engine.ActiveSceneName == "FarmDefenseCharsel"));
		Engine.Run(1f);
		return code;
	}

	// A second phone in the room: a plain socket of the same stand-in, named Other.
	public static socket.io.Socket Other(string game, string code) {
		var s = socket.io.Socket.Connect("http://phone2/game");
		if (Snake(game)) s.EmitJson("connect_room", $"{{\"room_number\":\"{code}\",\"name\":\"Other\"}}");
		else s.EmitJson("ConnectRoom", $"{{\"roomNum\":\"{code}\",\"name\":\"Other\"}}");
		return s;
	}

	public static void Pick(socket.io.Socket s, string game, string code, int chr) {
		if (Snake(game)) s.EmitJson("character_select", $"{{\"room_number\":\"{code}\",\"current_index\":\"-1\",\"chr\":\"{chr}\"}}");
		else s.EmitJson("CharacterSelect", $"{{\"roomNum\":\"{code}\",\"current_index\":\"-1\",\"chr\":\"{chr}\",\"name\":\"Other\"}}");
	}

	// Picks an animal and taps ready (a phone alone in its room starts the game).
	public static void PickAndReady(string icon) {
		Kit.Tap(icon);
		Assert.True(Until(() => Shown(icon + "_Mine"), 10));
		Engine.Run(1f);
		Kit.Tap("ReadyBtn");
	}
}

public class CharselTests : IClassFixture<Harness> {
	readonly Harness h;
	public CharselTests(Harness h) { this.h = h; }

	static bool Shown(string n) => Flow.Shown(n);
	static bool Taken(int i, string n) => Shown(i + "_" + n + "_Taken") && !Kit.Find(i + "_" + n).GetComponent<Button>().enabled;

	[Fact]
	public void Job16_PickShowsModelNameAndRunThenTheHighlightMoves() {
		Flow.ToCharsel(h, "FarmDefense");
		Engine.Records.Clear();
		Kit.Tap("3_Goat");
		Assert.True(h.WaitOutput("<- CharacterSelect .*\"chr\":\"3\"", 10));
		Assert.True(Flow.Until(() => Shown("3_Goat_Mine"), 10));
		Assert.True(Shown("Goat") && Kit.Find("NameGoat").GetComponent<Image>().enabled);
		Assert.False(Shown("LoadingImg"));
		Flow.Until(() => Engine.Records.Contains("trigger Run (Goat)"), 2);
		Assert.Contains("trigger Run (Goat)", Engine.Records);
		Engine.Run(0.5f);
		Kit.Tap("5_Horse");
		Assert.True(Flow.Until(() => Shown("5_Horse_Mine"), 10));
		Assert.False(Shown("3_Goat_Mine") || Shown("Goat") || Kit.Find("NameGoat") != null && Kit.Find("NameGoat").GetComponent<Image>().enabled);
		Assert.True(Shown("Horse"));
	}

	// Both protocols: another phone's pick marks the icon, its switch frees it, a pick it holds is refused
	// ("already"), and a pick the server never answers fails after 4 s the same way.
	[Theory]
	[InlineData("FarmDefense")]
	[InlineData("FarmEp2")]
	[InlineData("FarmEp3")]
	public void Job16_Job17_OtherPhonesPicksAndTheRefusedPick(string game) {
		string code = Flow.ToCharsel(h, game);
		var other = Flow.Other(game, code);
		Assert.True(h.WaitOutput("(ConnectRoomResult|connect_room_result) \\{\"result\":0", 10));
		Flow.Pick(other, game, code, 4);
		Assert.True(Flow.Until(() => Taken(4, "Hen"), 10));
		Kit.Tap("4_Hen");                                      // untappable: nothing sent
		Flow.Pick(other, game, code, 6);
		Assert.True(Flow.Until(() => Taken(6, "Pig") && !Taken(4, "Hen"), 10));
		Assert.True(Kit.Find("4_Hen").GetComponent<Button>().enabled);

		// the other phone takes the Hen while this phone has not heard of it yet: result 1
		int n = h.Output.Count;
		Flow.Pick(other, game, code, 4);
		Assert.True(SpinWait.SpinUntil(() => h.Output.Skip(n).Any(l => l.Contains("\"chr\":4,") && l.Contains("-> " + code)), 5000));
		Kit.Tap("4_Hen");
		Assert.True(Flow.Until(() => Shown("AlreadyImg"), 10));
		Assert.False(Shown("LoadingImg") || Shown("4_Hen_Mine"));
		Assert.True(Taken(4, "Hen"));
		Kit.Tap("AlreadyImg");

		if (game != "FarmDefense") return;
		h.Stop();                                              // no answer at all
		Engine.Run(0.5f);
		Kit.Tap("2_Duck");
		Assert.True(Shown("LoadingImg"));
		Engine.Run(3.5f);
		Assert.True(Shown("LoadingImg"));
		Engine.Run(0.6f);
		Assert.False(Shown("LoadingImg"));
		Assert.True(Shown("AlreadyImg") && !Shown("2_Duck_Mine"));
		h.Restart();
	}

	[Fact]
	public void Job17_ALateArrivalSeesTheVoteResultAndTheTakenIcons() {
		string code = Flow.ToCharsel(h, "FarmDefense");
		// as PlayerReconnected (scene CharSelect) and OtherSelectedChr leave them for the next character select
		CommonServerMgr.instance.voteComplete = true;
		CommonServerMgr.instance.otherselChr = "{\"name\":\"Other\",\"chr\":\"1\"},{\"name\":\"Third\",\"chr\":\"7\"}";
		GamePlayer.instance.user.user_char = 2;
		SceneManager.LoadScene("FarmDefenseCharsel");
		Assert.True(Flow.Until(() => Shown("VoteCloseBtn"), 10));
		Assert.True(Taken(1, "Cow") && Taken(7, "Rabbit"));
		Kit.Tap("VoteCloseBtn");
		Assert.True(Flow.Until(() => Kit.Find("VoteResultPnl").transform.localScale.x == 0, 5));
	}

	[Fact]
	public void Job18_ReadyNeedsAnAnimalThenShowsCancelAndWaitsForTheServer() {
		string code = Flow.ToCharsel(h, "FarmDefense");
		var other = Flow.Other("FarmDefense", code);             // keeps the room from starting
		Assert.True(h.WaitOutput("ConnectRoomResult \\{\"result\":0", 10));
		var ready = Kit.Find("ReadyBtn").GetComponent<Button>();
		Kit.Tap("ReadyBtn");
		Assert.True(Shown("NotSelectedImg"));
		Assert.False(ready.interactable);                      // the 0.8 s cool-down
		Engine.Run(0.8f);
		Assert.True(ready.interactable);
		Flow.PickAndReady("3_Goat");
		Assert.True(Shown("ReadyImg"));                        // cancel shown at once
		Assert.Equal(0, SelectManager.instance.isReady);
		Assert.True(Flow.Until(() => SelectManager.instance.isReady == 1, 10));
		Kit.Tap("5_Horse");                                    // ignored while ready
		Assert.False(Shown("LoadingImg"));
		Engine.Run(1f);
		Kit.Tap("ReadyBtn");
		Assert.True(Flow.Until(() => SelectManager.instance.isReady == 0 && !Shown("ReadyImg"), 10));
		Assert.Equal("FarmDefenseCharsel", Engine.ActiveSceneName);
	}

	[Theory]
	[InlineData("FarmDefense", "FarmDefenseGame")]
	[InlineData("FarmEp2", "Ep2Game")]
	[InlineData("FarmEp3", "Ep3Game")]
	public void Job19_AllReadyPopsTheUiOutAndOpensTheGame(string game, string scene) {
		Flow.ToCharsel(h, game);
		Flow.PickAndReady("3_Goat");
		Assert.True(h.WaitOutput(Flow.Snake(game) ? "client_play_ready" : "ClientPlayReady", 10));
		Assert.True(Flow.Until(() => Kit.Find("ReadyBtn") == null || Kit.Find("ReadyBtn").transform.localScale.x < 1f, 5));
		Assert.True(Flow.Until(() => Engine.ActiveSceneName == scene, 10));
	}

	[Fact]
	public void Job19_TheHeadsetUserGoesThroughTheVoteResult() {
		string code = Flow.ToCharsel(h, "FarmDefense");
		GamePlayer.instance.user.user_char = -2;
		FarmSelAnimationCtrl.instance.onVoteResult();
		Engine.Run(1f);
		h.Send($"emit {code} ClientPlayReady {{}}");
		Assert.True(Flow.Until(() => Engine.ActiveSceneName != "FarmDefenseCharsel" || Kit.Find("VoteResultPnl").transform.localScale.x == 0, 10));
		Assert.True(Flow.Until(() => Engine.ActiveSceneName == "FarmDefenseGame", 10));
	}
}
