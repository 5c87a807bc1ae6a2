// Issue 7, jobs 16-19: FarmDefenseCharsel from a joined room (SelChar broadcast), both protocols.
using System;
using System.Linq;
using System.Threading;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Flow;

// The way in, shared with GameTests.
public static class Flow {
	/// <summary>
	/// The starting room number is random in 300000..389999, and ToCharsel increments it before
	/// each use, so every call in a run gets a new six-digit code, such as 300417 and then 300418.
	/// </summary>
	static int room = 300000 + new System.Random().Next(90000);
	public static bool Until(Func<bool> c, float s = 20) => Engine.RunUntil(c, s);
	/// <summary>
	/// OK turns a timed-out Until into a failed assertion; callers that only want to wait call
	/// Until and drop its result.
	/// </summary>
	public static void OK(Func<bool> c, float s = 20) => Assert.True(Until(c, s));
	/// <summary>
	/// Harness.WaitOutput takes each matching server line only once, so two Out calls with one
	/// pattern need two lines; the pattern doubles as the failure message.
	/// </summary>
	public static void Out(Harness h, string re, float s = 10) => Assert.True(h.WaitOutput(re, s), re);
	public static bool Shown(string n) => Kit.Find(n) != null;
	/// <summary>
	/// Unlike Shown, Txt expects the object to exist: for a missing one Kit.Find gives null and the
	/// GetComponent call throws.
	/// </summary>
	public static string Txt(string n) => Kit.Find(n).GetComponent<Text>().text;
	public static string Tr(string key) => LeanLocalization.GetTranslationText(key);
	/// <summary>
	/// Chooses the event naming: FarmDefense uses PascalCase names such as ConnectRoom, and the
	/// other games here, FarmEp2 and FarmEp3, use snake_case ones such as connect_room.
	/// </summary>
	public static bool Snake(string game) => game != "FarmDefense";

	// Local login as Farmer: CreateRoom, server choice up.
	public static void LogIn(int server, bool boot) {
		// Without boot, the engine starts with neither the reset nor the fresh PlayerPrefs file of
		// Harness.Boot, so a caller that reset the engine itself keeps the earlier prefs.
		if (boot) Harness.Boot("Main"); else Engine.Start("Main");
		Kit.Tap("EmailMenuBtn"); Kit.Type("EmailField", "#test#"); Kit.Tap("LoginBtn");
		OK(() => Shown("LocalNickField"));
		Kit.Type("LocalNickField", "Farmer"); Kit.Tap("LocalLoginBtn"); Kit.Tap("Server" + server + "Btn");
		OK(() => Engine.ActiveSceneName == "CreateRoom" && Shown("SelectPopup") && Kit.Find("SelectPopup").transform.localScale == Vector3.one);
	}

	// A room opened on the console, joined from Main; the headset opens the character select.
	public static string ToCharsel(Harness h, string game, int server = -1) {
		// Each game has a default server: FarmEp2 gets 4, FarmEp3 gets 5 and anything else gets 0;
		// ToCharsel(h, "FarmEp3") therefore taps Server5Btn in LogIn and Server5 below.
		if (server < 0) server = game == "FarmEp2" ? 4 : game == "FarmEp3" ? 5 : 0;
		string code = (++room).ToString();
		// The console opens the room first, so the code typed below already exists on the server,
		// as in "open FarmDefense 0 300418".
		h.Send($"open {game} {server} {code}");
		LogIn(server, true);
		Kit.Tap("Server" + server);
		Engine.Run(1f);
		Kit.Type("RoomCodeInput", code); Kit.Tap("EnterBtn");
		Out(h, "(ConnectRoomResult|connect_room_result) \\{\"result\":0");
		OK(() => GamePlayer.instance.roomNo.ToString() == code);
		// The console broadcasts SelChar into the room, and all three games then land in the
		// FarmDefenseCharsel scene.
		h.Send($"broadcast {code} 0 SelChar");
		OK(() => Engine.ActiveSceneName == "FarmDefenseCharsel");
		Engine.Run(1f);
		return code;
	}

	public static void PickAndReady(string icon) {
		Kit.Tap(icon);
		OK(() => Shown(icon + "_Mine"));
		Engine.Run(1f);
		Kit.Tap("ReadyBtn");
	}
}

public class CharselTests : IClassFixture<Harness> {
	readonly Harness h;
	public CharselTests(Harness h) { this.h = h; }

	// A second phone
	socket.io.Socket Other(string game, string code) {
		var s = socket.io.Socket.Connect("http://phone2/game");
		// Both key spellings go into one JSON so that either protocol finds its room key; code
		// 300418 gives {"room_number":300418,"roomNum":300418,"name":"Other"}, with the code as a
		// number.
		s.EmitJson(Snake(game) ? "connect_room" : "ConnectRoom", $"{{\"room_number\":{code},\"roomNum\":{code},\"name\":\"Other\"}}");
		Out(h, "(ConnectRoomResult|connect_room_result) \\{\"result\":0");
		return s;
	}

	/// <summary>
	/// The index goes as a string: chr 4 sends "chr":"4", which is the Hen behind the 4_Hen icon.
	/// </summary>
	static void Pick(socket.io.Socket s, string game, int chr) =>
		s.EmitJson(Snake(game) ? "character_select" : "CharacterSelect", $"{{\"current_index\":\"-1\",\"chr\":\"{chr}\"}}");

	/// <summary>
	/// Taken(4, "Hen") needs 4_Hen_Taken to be shown and the 4_Hen button to be disabled.
	/// </summary>
	static bool Taken(int i, string n) => Shown(i + "_" + n + "_Taken") && !Kit.Find(i + "_" + n).GetComponent<Button>().enabled;
	static bool Zero(string n) => Kit.Find(n).transform.localScale.x == 0;

	[Fact]
	public void Job16_PickShowsTheAnimalThenTheHighlightMoves() {
		ToCharsel(h, "FarmDefense");
		Kit.Tap("3_Goat");
		Out(h, "<- CharacterSelect .*\"chr\":\"3\"");
		OK(() => Shown("3_Goat_Mine") && Engine.Records.Contains("trigger Run (Goat)"));
		Assert.True(Shown("Goat") && Kit.Find("NameGoat").GetComponent<Image>().enabled && !Shown("LoadingImg"));
		Engine.Run(0.5f);
		Kit.Tap("5_Horse");
		OK(() => Shown("5_Horse_Mine"));
		// Picking Horse moves the highlight: Goat's marker, model and name image all go.
		Assert.True(Shown("Horse") && !Shown("3_Goat_Mine") && !Shown("Goat") && !Kit.Find("NameGoat").GetComponent<Image>().enabled);
	}

	// Both protocols: another phone's pick and switch, a refused pick, no answer in 4 s.
	[Theory]
	[InlineData("FarmDefense")]
	[InlineData("FarmEp2")]
	[InlineData("FarmEp3")]
	public void Job16_17_OtherPicksAndRefusedPick(string game) {
		string code = ToCharsel(h, game);
		var other = Other(game, code);
		Pick(other, game, 4);
		OK(() => Taken(4, "Hen"));
		Pick(other, game, 6);
		OK(() => Taken(6, "Pig") && !Taken(4, "Hen"));

		// taken by the other phone before this one hears of it: result 1
		int n = h.Output.Count;
		Pick(other, game, 4);
		// SpinUntil waits up to 5000 ms without running engine frames, so the socket handlers
		// queued with Engine.Post have not run yet: the server has given Hen to the other phone,
		// but this phone still shows it free.
		Assert.True(SpinWait.SpinUntil(() => h.Output.Skip(n).Any(l => l.Contains("\"chr\":4,") && l.Contains("-> " + code)), 5000));
		Kit.Tap("4_Hen");
		OK(() => Shown("AlreadyImg"));
		Assert.True(!Shown("LoadingImg") && !Shown("4_Hen_Mine") && Taken(4, "Hen"));
		Kit.Tap("AlreadyImg");
		if (game != "FarmDefense") return;
		h.Stop(); // no answer at all
		Engine.Run(0.5f);
		Kit.Tap("2_Duck");
		// At 3.5 s after the tap LoadingImg is still up; after 0.6 s more, 4.1 s in all, it has
		// given way to AlreadyImg, which puts the 4 s limit between the two checks.
		Engine.Run(3.5f);
		Assert.True(Shown("LoadingImg"));
		Engine.Run(0.6f);
		Assert.True(!Shown("LoadingImg") && Shown("AlreadyImg") && !Shown("2_Duck_Mine"));
		// Brings the shared server back for the remaining tests in this class.
		h.Restart();
	}

	[Fact]
	public void Job17_LateArrivalSeesVoteAndTakenIcons() {
		string code = ToCharsel(h, "FarmDefense");
		// Engine.Reset, unlike Harness.Boot, sets no new PLAYER_PREFS file, which is why LogIn(0,
		// false) comes next.
		Engine.Reset(); // the phone starts again (same prefs), another phone picks meanwhile
		LogIn(0, false);
		// The other phone takes Cow (1) while this phone is away; Taken(1, "Cow") below shows that
		// the phone learned of it on its return.
		Pick(Other("FarmDefense", code), "FarmDefense", 1);
		Kit.Tap("Server0"); // PlayerReconnect: scene CharSelect, OtherSelectedChr
		OK(() => Shown("VoteCloseBtn") && CommonServerMgr.instance.voteComplete);
		OK(() => Taken(1, "Cow"));
		Kit.Tap("VoteCloseBtn");
		OK(() => Zero("VoteResultPnl"), 5);
	}

	[Fact]
	public void Job18_ReadyNeedsAnAnimalAndTheServer() {
		string code = ToCharsel(h, "FarmDefense");
		Other("FarmDefense", code); // keeps the room from starting
		var ready = Kit.Find("ReadyBtn").GetComponent<Button>();
		Kit.Tap("ReadyBtn");
		// A tap without an animal disables the button, and 0.8 s of frames bring it back.
		Assert.True(Shown("NotSelectedImg") && !ready.interactable); // the 0.8 s cool-down
		Engine.Run(0.8f);
		Assert.True(ready.interactable);
		PickAndReady("3_Goat");
		Assert.True(Shown("ReadyImg")); // cancel shown at once, ready once the server approves
		OK(() => SelectManager.instance.isReady == 1);
		Kit.Tap("5_Horse"); // ignored while ready
		Assert.False(Shown("LoadingImg"));
		Engine.Run(1f);
		Kit.Tap("ReadyBtn");
		OK(() => SelectManager.instance.isReady == 0 && !Shown("ReadyImg"));
		Assert.Equal("FarmDefenseCharsel", Engine.ActiveSceneName);
		// The new server process has none of the old rooms; Clear marks all earlier output as
		// matched, so the next Out waits for a new connected line.
		h.Restart(); h.Clear(); // the room is gone: the ready is refused, the button shows ready again
		Out(h, "^connected / ");
		Engine.Run(1f);
		Kit.Tap("ReadyBtn");
		Out(h, "CharacterSelectConfirmResult \\{\"result\":1");
		OK(() => !Shown("ReadyImg"));
		Engine.Run(1f);
		Kit.Tap("ReadyBtn");
		Out(h, "<- CharacterSelectConfirm .*\"ready\":\"1\"");
	}

	[Theory]
	[InlineData("FarmDefense", "FarmDefenseGame")]
	[InlineData("FarmEp2", "Ep2Game")]
	[InlineData("FarmEp3", "Ep3Game")]
	public void Job19_AllReadyOpensTheGame(string game, string scene) {
		ToCharsel(h, game);
		PickAndReady("3_Goat");
		// With only this phone in the room, its own ready is enough for the play-ready line.
		Out(h, Snake(game) ? "client_play_ready" : "ClientPlayReady");
		OK(() => !Shown("ReadyBtn") || Kit.Find("ReadyBtn").transform.localScale.x < 1f, 5);
		OK(() => Engine.ActiveSceneName == scene);
	}

	[Fact]
	public void Job19_HeadsetUserGoesThroughTheVote() {
		string code = ToCharsel(h, "FarmDefense");
		// The vote result is called by hand after user_char is set to -2, with no pick made; the
		// console then emits ClientPlayReady into the room.
		GamePlayer.instance.user.user_char = -2;
		FarmSelAnimationCtrl.instance.onVoteResult();
		Engine.Run(1f);
		h.Send($"emit {code} ClientPlayReady {{}}");
		// Either the vote panel closes first or the scene has already changed; both pass before
		// the game scene is checked.
		OK(() => Engine.ActiveSceneName != "FarmDefenseCharsel" || Zero("VoteResultPnl"));
		OK(() => Engine.ActiveSceneName == "FarmDefenseGame");
	}
}
