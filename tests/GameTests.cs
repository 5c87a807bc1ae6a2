// Issue 8, jobs 20-23: the game scenes reached from a joined room; the headset's part on the server console.
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Flow;

public class GameTests : IClassFixture<Harness> {
	readonly Harness h;
	public GameTests(Harness h) { this.h = h; }
	/// <summary>
	/// Holds the room code of the current test, set by ToGame or by ToCharsel directly; Emit and
	/// Send put it into console lines.
	/// </summary>
	string code;

	static Button Btn(string n) => Kit.Find(n).GetComponent<Button>();
	static Vector3 At(string n) => Kit.Find(n).transform.localPosition;
	static string Spr(string n) => Kit.Find(n).GetComponent<Image>().sprite.name;
	/// <summary>
	/// Compares against the translation of the key, using the same lookup the app uses, so the
	/// check holds in any language.
	/// </summary>
	static bool Says(string key) => Txt("StateText") == Tr(key);
	/// <summary>
	/// Lets JSON be written with single quotes: Q("{'hp':'13'}") gives {"hp":"13"}.
	/// </summary>
	static string Q(string s) => s.Replace('\'', '"');
	/// <summary>
	/// Only '{' is escaped before the text becomes a regex, and the match is not anchored, so an
	/// unclosed JSON works as a prefix: Lane("0", "COME") looks for &lt;- ChangeState
	/// \{"btnPos":"0","state":"COME" in a line that may carry more keys.
	/// </summary>
	void Sent(string ev, string json) => Out(h, "<- " + ev + " " + Q(json).Replace("{", "\\{"));
	/// <summary>
	/// Asks the server console to emit ev with that JSON into the room, from where it reaches the
	/// phone.
	/// </summary>
	void Emit(string ev, string json) => h.Send($"emit {code} {ev} {Q(json)}");
	/// <summary>
	/// "#" stands for the room code, so "score # 0 1234" becomes "score 300418 0 1234".
	/// </summary>
	void Send(string line) => h.Send(line.Replace("#", code));
	/// <summary>
	/// chr 3 is the Goat that ToGame picks through 3_Goat.
	/// </summary>
	void Farm(string st) => Emit("StateChanged", "{'chr':'3','r':'0','state':'" + st + "'}");
	void Lane(string pos, string st) => Sent("ChangeState", "{'btnPos':'" + pos + "','state':'" + st + "'");
	void Ep2(int st) => Emit("state_changed", "{'state':'" + st + "'}");
	void Jump(int j) => Emit("is_jump_result", "{'idx':'0','is_jump':'" + j + "'}");
	void Ep3(int st) => Emit("state_changed", "{'idx':'0','r':'0','state':'" + st + "'}");

	/// <summary>
	/// A server of -1 leaves the choice to ToCharsel's per-game default; Job20_StateRules passes 9
	/// and gets StoryLoadingPnl instead of PhonePanel.
	/// </summary>
	void ToGame(string game, string scene, int server = -1) {
		code = ToCharsel(h, game, server);
		PickAndReady("3_Goat");
		OK(() => Engine.ActiveSceneName == scene);
		Engine.Run(1f);
	}

	// The end: popup/panel, ranking asked for, build index 5.
	void ScoreAndEnd(string method, string scene, string shown) {
		Send("score # 0 1234");
		OK(() => Txt("ScoreText") == "1,234");
		Send($"broadcast # {method} {scene}");
		OK(() => Shown(shown) && Kit.Find(shown).transform.localScale.x > 0);
		// An empty JSON makes the pattern "<- get_ranking ", which matches the ranking request
		// whatever it carries.
		Sent("get_ranking", "");
		OK(() => Engine.ActiveSceneName == "FarmDefenseScore");
	}

	[Fact]
	public void Job20_LaneComeEatReturnScoreEnd() {
		ToGame("FarmDefense", "FarmDefenseGame");
		Assert.True(Shown("PhonePanel"));
		Send("broadcast # getAwakeSign 0");
		Send("broadcast # getStartSign 0");
		OK(() => !Shown("PhonePanel") && Shown("Bush(Clone)"));
		Assert.True(Kit.Find("Goat(Clone)").GetComponentInChildren<SkinnedMeshRenderer>().enabled);
		Kit.Press("0"); Lane("0", "COME");
		// While lane 0 comes, lanes 1 and 2 are locked.
		Assert.True(Says("ComeState") && !Btn("1").interactable && !Btn("2").interactable);
		Assert.Contains("sound GoatCome (Goat(Clone))", Engine.Records);
		Farm("EAT");
		OK(() => Says("EatState"));
		Assert.Equal(Color.yellow, Kit.Find("StateText").GetComponent<Text>().color);
		Assert.Contains("sound EatLoop (SocketButton)", Engine.Records);
		Kit.Release("0"); Lane("0", "RETURN");
		Assert.True(Says("ReturnState"));
		ScoreAndEnd("getEndSign", "FarmDefenseEScore", "EndPanel");
	}

	// Story panel, HIDE, a locked lane's press replayed, STUN with gauge and 7 s self-return.
	[Fact]
	public void Job20_StateRules() {
		ToGame("FarmDefense", "FarmDefenseGame", 9);
		Assert.True(Shown("StoryLoadingPnl"));
		Send("broadcast # getStartSign 0");
		OK(() => !Shown("StoryLoadingPnl") && Shown("Bush(Clone)"));
		Kit.Press("0"); Farm("EAT");
		OK(() => Says("EatState"));
		Farm("HIDE");
		OK(() => Says("HideState") && Btn("2").interactable);
		Kit.Release("0"); Kit.Press("0");
		Kit.Press("1"); // locked: saved
		Kit.Release("0"); // lane 1 comes instead
		Lane("1", "COME");
		Kit.Release("1"); Lane("1", "RETURN");
		Farm("STUN");
		OK(() => Says("StunState"));
		Assert.True(!Btn("0").interactable && !Btn("1").interactable && !Btn("2").interactable);
		Assert.Contains("vibrate", Engine.Records);
		Engine.Run(3f);
		Assert.True(Shown("StunPip6") && Shown("StunText"));
		// Until with a condition that is never true simply runs 0.5 s of frames, and its false
		// result is dropped.
		Farm("STUN"); Until(() => false, 0.5f); // a repeated STUN keeps the 7 s self-return
		h.Clear();
		// Counted from the first STUN, the waits add up to 3 + 0.5 + 4.2 = 7.7 s, past 7 s; had
		// the repeated STUN restarted the count, only 4.7 s would have passed and no RETURN would
		// come, and the Clear above keeps an earlier RETURN line from matching.
		Engine.Run(4.2f);
		Lane("0", "RETURN");
		Assert.True(Says("ReturnState") && Btn("0").interactable && !Shown("StunPip0"));
	}

	[Fact]
	public void Job21_SpeedProgressScoreEnd() {
		ToGame("FarmEp2", "Ep2Game");
		Send("broadcast # get_start_sign 0");
		OK(() => !Shown("ReadyPnl") && Says("Ep2RunState"));
		Kit.Tap("SpeedUpBtn");
		// One tap adds 5 km.
		Assert.Equal("5km", Txt("SpeedText"));
		Sent("change_state", "{'speed':'5','state':'1','idx':'0'}");
		OK(() => Txt("SpeedText") == "0km"); // decay
		Emit("send_mobile_progress", "{'pos':'50'}");
		OK(() => Kit.Find("DistanceGauge").transform.localScale.x > 0.45f);
		var culture = CultureInfo.CurrentCulture;
		// The server sends "62.5", which a parse bound to de-DE would read as 625; a gauge landing
		// in 0.6..0.63, near 0.625, shows the dot is read as a decimal point.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma locale reads the server's dotted value
		Emit("send_mobile_progress", "{'pos':'62.5'}");
		Until(() => Kit.Find("DistanceGauge").transform.localScale.x > 0.55f, 5); Engine.Run(2f);
		CultureInfo.CurrentCulture = culture;
		Assert.InRange(Kit.Find("DistanceGauge").transform.localScale.x, 0.6f, 0.63f);
		ScoreAndEnd("get_end_sign", "0", "EndPopup");
	}

	// Limits, opposite press, stun 5 s, stun end, waypoint, reset.
	[Fact]
	public void Job21_StateRules() {
		ToGame("FarmEp2", "Ep2Game");
		Send("broadcast # get_start_sign 0");
		OK(() => !Shown("ReadyPnl"));
		// Eight taps stop at the 30 km cap, which six taps of 5 each already reach.
		for (int i = 0; i < 8; i++) Kit.Tap("SpeedUpBtn");
		Assert.Equal("30km", Txt("SpeedText"));
		Kit.Tap("SpeedDownBtn");
		// From +30, a single down tap jumps straight to -5 rather than 25: an opposite press
		// starts again from zero.
		Assert.Equal("-5km", Txt("SpeedText"));
		Kit.Tap("SpeedDownBtn"); Kit.Tap("SpeedDownBtn");
		// The cap going backwards is -10: the second tap gives -10 and the third leaves it there.
		Assert.Equal("-10km", Txt("SpeedText"));
		Ep2(2);
		OK(() => Says("Ep2StunState") && !Btn("SpeedUpBtn").interactable && Shown("Stun") && Txt("SpeedText") == "0km");
		Engine.Run(5.1f);
		Assert.True(Btn("SpeedUpBtn").interactable && !Shown("Stun") && Says("Ep2ReadyState"));
		Ep2(2); OK(() => !Btn("SpeedDownBtn").interactable);
		// State 2 again locks the buttons, and state 3 ends that stun without the 5 s wait.
		Ep2(3); OK(() => Btn("SpeedDownBtn").interactable);
		Ep2(4);
		OK(() => Says("Ep2GoalState") && Shown("Apple") && !Btn("SpeedUpBtn").interactable);
		Ep2(0);
		OK(() => Says("Ep2ReadyState") && !Shown("Apple") && Btn("SpeedUpBtn").interactable);
	}

	[Fact]
	public void Job22_PipsLaneDownUpScoreEnd() {
		ToGame("FarmEp3", "Ep3Game");
		Emit("send_hp", "{'hp':'13'}");
		Send("broadcast # get_start_sign 0");
		// 13 hp on ten pips gives all ten full plus an overflow of "+3".
		OK(() => !Shown("ReadyPnl") && Shown("HpMoreText") && Txt("HpMoreText") == "+3");
		for (int i = 0; i < 10; i++) Assert.Equal("HpFull", Spr("HpPip" + i));
		Kit.Press("Lane0");
		Sent("change_state", "{'btnPos':'0','state':'1','idx':'0'}");
		Assert.True(Says("Ep3RunState") && !Btn("Lane1").interactable);
		Engine.Run(1f);
		// Held for 1 s, the icon reaches Fire0; after the release it returns to Origin0.
		Assert.Equal(At("Fire0"), At("PlayerIcon"));
		Kit.Release("Lane0");
		Sent("change_state", "{'btnPos':'0','state':'3'");
		Engine.Run(1f);
		Assert.Equal(At("Origin0"), At("PlayerIcon"));
		var bullet = Kit.Find("Bullet").GetComponent<Image>();   // the bullet loop: up to the gauge, hidden, again
		OK(() => bullet.enabled); OK(() => !bullet.enabled); OK(() => bullet.enabled);
		ScoreAndEnd("get_end_sign", "0", "EndPopup");
	}

	// send_hp, wait/idle replaying a queued press, stun (10 s) and its end, fly, jump results, apple.
	[Fact]
	public void Job22_StateRules() {
		ToGame("FarmEp3", "Ep3Game");
		// 5 hp fills pips 0 to 4 and leaves pip 5 unused; dropping to 3 marks pip 3 as lost.
		Emit("send_hp", "{'hp':'5'}");
		Send("broadcast # get_start_sign 0");
		OK(() => !Shown("ReadyPnl") && Spr("HpPip4") == "HpFull");
		Assert.Equal("HpUnused", Spr("HpPip5"));
		Emit("send_hp", "{'hp':'3'}");
		OK(() => Spr("HpPip3") == "HpLost");
		Kit.Press("Lane0");
		Ep3(2); OK(() => Says("Ep3WaitState"));
		Kit.Press("Lane1"); // queued
		h.Clear();
		// Leaving the wait state replays the queued lane 1 press as state 1; the Clear above keeps
		// older change_state lines from matching.
		Ep3(0);
		Sent("change_state", "{'btnPos':'1','state':'1'");
		Kit.Release("Lane0"); Kit.Release("Lane1");
		Sent("change_state", "{'btnPos':'1','state':'3'");
		Ep3(0);
		OK(() => Says("Ep3ReadyState") && Btn("Lane2").interactable);
		Ep3(4);
		OK(() => Says("Ep3StunState") && Shown("Stun") && !Btn("Lane0").interactable);
		Assert.Contains("vibrate", Engine.Records);
		Engine.Run(10.1f);
		Assert.True(Says("Ep3ReadyState") && Btn("Lane0").interactable && !Shown("Stun"));
		Ep3(4); OK(() => Shown("Stun"));
		// State 5 ends the stun before its 10 s are up.
		Ep3(5); OK(() => !Shown("Stun") && Btn("Lane0").interactable);
		Ep3(6); OK(() => Says("Ep3FlyState"));
		Engine.Run(1.5f);
		// In the fly state the icon reaches WallTarget in 1.5 s; a jump result of 0 turns it into
		// the goal state and brings the icon back to OriginPos, while 1 goes back to flying.
		Assert.Equal(At("WallTarget"), At("PlayerIcon"));
		Jump(0);
		OK(() => Says("Ep3GoalState"));
		Engine.Run(1.5f);
		Assert.Equal(At("OriginPos"), At("PlayerIcon"));
		Jump(1);
		OK(() => Says("Ep3FlyState"));
		Emit("get_apple_result", "{}"); OK(() => Shown("Apple"));
		Ep3(0);
		OK(() => !Shown("Apple") && Says("Ep3ReadyState"));
	}

	// The headset starts the game while this phone has no animal (-1): Start still runs to its end.
	[Fact]
	public void Job21_NoAnimalStart() {
		code = ToCharsel(h, "FarmEp2");
		var log = new System.Collections.Generic.List<string>();
		// Every log line goes into the list, which must hold no "Exception" after a second of the
		// game scene.
		Engine.LogSink = log.Add;
		Emit("client_play_ready", "{}");
		OK(() => Engine.ActiveSceneName == "Ep2Game");
		Engine.Run(1f);
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
	}

	[Fact]
	public void Job23_GameDataKeys() {
		// Sent before the room is made, so the phone's NeedGameData gets back the three keys, each
		// with an empty value.
		h.Send("data FarmDefense seed,carrot,apple");
		ToGame("FarmDefense", "FarmDefenseGame");
		Sent("NeedGameData", "{'GameName':'FarmDefense'}");
		OK(() => GamePlayer.instance.gameData.ToString() == "{\"seed\":\"\",\"carrot\":\"\",\"apple\":\"\"}");
	}
}
