// Issue 8, jobs 20-23: the game scenes reached from a joined room (pick, ready, the server's play-ready); the headset's
// signs, states and scores typed on the server console.
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Flow;

public class GameTests : IClassFixture<Harness> {
	readonly Harness h;
	public GameTests(Harness h) { this.h = h; }

	static Button Btn(string n) => Kit.Find(n).GetComponent<Button>();
	static Vector3 At(string n) => Kit.Find(n).transform.localPosition;

	// A phone alone in a new room of that game picks the Goat and readies; the game scene opens.
	string ToGame(string game, string scene, int server = -1) {
		string code = ToCharsel(h, game, server);
		PickAndReady("3_Goat");
		Assert.True(Until(() => Engine.ActiveSceneName == scene, 15));
		Engine.Run(1f);
		return code;
	}

	void Emit(string code, string ev, string json) { h.Send($"emit {code} {ev} {json}"); }

	// The end sign: end popup or panel, the ranking asked for, then the score scene (build index 5).
	void Ends(string code, string method, string scene, string shown) {
		h.Send($"broadcast {code} {method} {scene}");
		Assert.True(Until(() => Shown(shown) && Kit.Find(shown).transform.localScale.x > 0, 5));
		Assert.True(h.WaitOutput("<- get_ranking ", 5));
		Assert.True(Until(() => Engine.ActiveSceneName == "FarmDefenseScore", 10));
	}

	[Fact]
	public void Job20_FarmDefenseLaneComeEatReturnScoreAndEnd() {
		string code = ToGame("FarmDefense", "FarmDefenseGame");
		Assert.True(Shown("PhonePanel"));
		h.Send($"broadcast {code} getAwakeSign 0");
		h.Send($"broadcast {code} getStartSign 0");
		Assert.True(Until(() => !Shown("PhonePanel") && Shown("Bush(Clone)")));
		Assert.True(Kit.Find("Goat(Clone)").GetComponentInChildren<SkinnedMeshRenderer>().enabled);
		Engine.Records.Clear();
		Kit.Press("0");
		Assert.True(h.WaitOutput("<- ChangeState \\{\"btnPos\":\"0\",\"state\":\"COME\",\"chr\":\"3\"", 10));
		Assert.Equal(Tr("ComeState"), Txt("StateText"));
		Assert.False(Btn("1").interactable || Btn("2").interactable);
		Assert.Contains("sound GoatCome (Goat(Clone))", Engine.Records);
		Emit(code, "StateChanged", "{\"chr\":\"3\",\"r\":\"0\",\"state\":\"EAT\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("EatState")));
		Assert.Equal(Color.yellow, Kit.Find("StateText").GetComponent<Text>().color);
		Assert.Contains("sound EatLoop (SocketButton)", Engine.Records);
		Kit.Release("0");
		Assert.True(h.WaitOutput("<- ChangeState \\{\"btnPos\":\"0\",\"state\":\"RETURN\"", 10));
		Assert.Equal(Tr("ReturnState"), Txt("StateText"));
		h.Send($"score {code} 0 1234");
		Assert.True(Until(() => Txt("ScoreText") == "1,234"));
		Ends(code, "getEndSign", "FarmDefenseEScore", "EndPanel");
	}

	// HIDE, the replayed press on a locked lane, STUN with its gauge and 7 s self-return, the story panel.
	[Fact]
	public void Job20_StateRules() {
		string code = ToGame("FarmDefense", "FarmDefenseGame", 9);
		Assert.True(Shown("StoryLoadingPnl"));                 // story room
		h.Send($"broadcast {code} getStartSign 0");
		Assert.True(Until(() => !Shown("StoryLoadingPnl") && Shown("Bush(Clone)")));
		Kit.Press("0");
		Emit(code, "StateChanged", "{\"chr\":\"3\",\"r\":\"0\",\"state\":\"EAT\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("EatState")));
		Emit(code, "StateChanged", "{\"chr\":\"3\",\"r\":\"0\",\"state\":\"HIDE\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("HideState") && Btn("2").interactable));
		Kit.Release("0");
		Kit.Press("0");
		Kit.Press("1");                                        // locked: saved
		h.Clear();
		Kit.Release("0");                                      // lanes open: lane 1 comes instead of a return
		Assert.True(h.WaitOutput("<- ChangeState \\{\"btnPos\":\"1\",\"state\":\"COME\"", 10));
		Kit.Release("1");
		Assert.True(h.WaitOutput("<- ChangeState \\{\"btnPos\":\"1\",\"state\":\"RETURN\"", 10));

		Engine.Records.Clear();
		Emit(code, "StateChanged", "{\"chr\":\"3\",\"r\":\"0\",\"state\":\"STUN\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("StunState")));
		Assert.False(Btn("0").interactable || Btn("1").interactable || Btn("2").interactable);
		Assert.Contains("vibrate", Engine.Records);
		Engine.Run(3f);
		Assert.True(Shown("StunPip6") && Shown("StunText"));
		h.Clear();
		Engine.Run(4.2f);
		Assert.True(h.WaitOutput("<- ChangeState \\{\"btnPos\":\"0\",\"state\":\"RETURN\"", 5));
		Assert.Equal(Tr("ReturnState"), Txt("StateText"));
		Assert.True(Btn("0").interactable && !Shown("StunPip0"));
	}

	[Fact]
	public void Job21_Ep2SpeedProgressScoreAndEnd() {
		string code = ToGame("FarmEp2", "Ep2Game");
		h.Send($"broadcast {code} get_start_sign 0");
		Assert.True(Until(() => !Shown("ReadyPnl") && Txt("StateText") == Tr("Ep2RunState")));
		Kit.Tap("SpeedUpBtn");
		Assert.Equal("5km", Txt("SpeedText"));
		Assert.True(h.WaitOutput("<- change_state \\{\"speed\":\"5\",\"state\":\"1\",\"idx\":\"0\"\\}", 5));
		Assert.True(Until(() => Txt("SpeedText") == "0km", 3));   // decays after the press
		Assert.True(h.WaitOutput("<- change_state \\{\"speed\":\"0\"", 5));
		Emit(code, "send_mobile_progress", "{\"pos\":\"50\"}");
		Assert.True(Until(() => Kit.Find("DistanceGauge").transform.localScale.x > 0.45f, 10));
		h.Send($"score {code} 0 1234");
		Assert.True(Until(() => Txt("ScoreText") == "1,234"));
		Ends(code, "get_end_sign", "0", "EndPopup");
	}

	// Speed limits and the opposite press, stun (5 s), stun end, waypoint and reset.
	[Fact]
	public void Job21_Ep2StateRules() {
		string code = ToGame("FarmEp2", "Ep2Game");
		h.Send($"broadcast {code} get_start_sign 0");
		Assert.True(Until(() => !Shown("ReadyPnl")));
		for (int i = 0; i < 8; i++) Kit.Tap("SpeedUpBtn");
		Assert.Equal("30km", Txt("SpeedText"));
		Kit.Tap("SpeedDownBtn");
		Assert.Equal("-5km", Txt("SpeedText"));
		Kit.Tap("SpeedDownBtn"); Kit.Tap("SpeedDownBtn");
		Assert.Equal("-10km", Txt("SpeedText"));
		Emit(code, "state_changed", "{\"state\":\"2\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("Ep2StunState") && !Btn("SpeedUpBtn").interactable && Shown("Stun")));
		Assert.Equal("0km", Txt("SpeedText"));
		Engine.Run(5.1f);
		Assert.True(Btn("SpeedUpBtn").interactable && !Shown("Stun") && Txt("StateText") == Tr("Ep2ReadyState"));
		Emit(code, "state_changed", "{\"state\":\"2\"}");
		Assert.True(Until(() => !Btn("SpeedDownBtn").interactable));
		Emit(code, "state_changed", "{\"state\":\"3\"}");
		Assert.True(Until(() => Btn("SpeedDownBtn").interactable, 3));
		Emit(code, "state_changed", "{\"state\":\"4\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("Ep2GoalState") && Shown("Apple") && !Btn("SpeedUpBtn").interactable));
		Emit(code, "state_changed", "{\"state\":\"0\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("Ep2ReadyState") && !Shown("Apple") && Btn("SpeedUpBtn").interactable));
	}

	[Fact]
	public void Job22_Ep3HpPipsLaneDownUpScoreAndEnd() {
		string code = ToGame("FarmEp3", "Ep3Game");
		Emit(code, "send_hp", "{\"hp\":\"13\"}");
		h.Send($"broadcast {code} get_start_sign 0");
		Assert.True(Until(() => !Shown("ReadyPnl") && Shown("HpMoreText") && Txt("HpMoreText") == "+3"));
		for (int i = 0; i < 10; i++) Assert.Equal("HpFull", Kit.Find("HpPip" + i).GetComponent<Image>().sprite.name);
		Kit.Press("Lane0");
		Assert.True(h.WaitOutput("<- change_state \\{\"btnPos\":\"0\",\"state\":\"1\",\"idx\":\"0\"\\}", 5));
		Assert.Equal(Tr("Ep3RunState"), Txt("StateText"));
		Assert.False(Btn("Lane1").interactable);
		Engine.Run(1f);
		Assert.Equal(At("Fire0"), At("PlayerIcon"));
		Kit.Release("Lane0");
		Assert.True(h.WaitOutput("<- change_state \\{\"btnPos\":\"0\",\"state\":\"3\"", 5));
		Engine.Run(1f);
		Assert.Equal(At("Origin0"), At("PlayerIcon"));
		h.Send($"score {code} 0 1234");
		Assert.True(Until(() => Txt("ScoreText") == "1,234"));
		Ends(code, "get_end_sign", "0", "EndPopup");
	}

	// Wait and idle with the queued press replayed, stun (10 s fallback) and its end, flying, jump results,
	// the apple, and the pips lowered by send_hp.
	[Fact]
	public void Job22_Ep3StateRules() {
		string code = ToGame("FarmEp3", "Ep3Game");
		void State(int s) => Emit(code, "state_changed", $"{{\"idx\":\"0\",\"r\":\"0\",\"state\":\"{s}\"}}");
		Emit(code, "send_hp", "{\"hp\":\"5\"}");
		h.Send($"broadcast {code} get_start_sign 0");
		Assert.True(Until(() => !Shown("ReadyPnl") && Kit.Find("HpPip4").GetComponent<Image>().sprite.name == "HpFull"));
		Assert.Equal("HpUnused", Kit.Find("HpPip5").GetComponent<Image>().sprite.name);
		Emit(code, "send_hp", "{\"hp\":\"3\"}");
		Assert.True(Until(() => Kit.Find("HpPip3").GetComponent<Image>().sprite.name == "HpLost"));

		Kit.Press("Lane0");
		State(2);
		Assert.True(Until(() => Txt("StateText") == Tr("Ep3WaitState")));
		Kit.Press("Lane1");                                    // queued
		h.Clear();
		State(0);
		Assert.True(h.WaitOutput("<- change_state \\{\"btnPos\":\"1\",\"state\":\"1\"", 5));
		Kit.Release("Lane0"); Kit.Release("Lane1");
		Assert.True(h.WaitOutput("<- change_state \\{\"btnPos\":\"1\",\"state\":\"3\"", 5));
		State(0);
		Assert.True(Until(() => Txt("StateText") == Tr("Ep3ReadyState") && Btn("Lane2").interactable));

		Engine.Records.Clear();
		State(4);
		Assert.True(Until(() => Txt("StateText") == Tr("Ep3StunState") && Shown("Stun")));
		Assert.Contains("vibrate", Engine.Records);
		Assert.False(Btn("Lane0").interactable || Btn("Lane2").interactable);
		Engine.Run(10.1f);
		Assert.True(Txt("StateText") == Tr("Ep3ReadyState") && Btn("Lane0").interactable && !Shown("Stun"));
		State(4);
		Assert.True(Until(() => Shown("Stun")));
		State(5);
		Assert.True(Until(() => !Shown("Stun") && Btn("Lane0").interactable, 3));

		State(6);
		Assert.True(Until(() => Txt("StateText") == Tr("Ep3FlyState")));
		Engine.Run(1.5f);
		Assert.Equal(At("WallTarget"), At("PlayerIcon"));
		Emit(code, "is_jump_result", "{\"idx\":\"0\",\"is_jump\":\"0\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("Ep3GoalState")));
		Engine.Run(1.5f);
		Assert.Equal(At("OriginPos"), At("PlayerIcon"));
		Emit(code, "is_jump_result", "{\"idx\":\"0\",\"is_jump\":\"1\"}");
		Assert.True(Until(() => Txt("StateText") == Tr("Ep3FlyState")));
		Emit(code, "get_apple_result", "{}");
		Assert.True(Until(() => Shown("Apple")));
		State(0);
		Assert.True(Until(() => !Shown("Apple") && Txt("StateText") == Tr("Ep3ReadyState")));
	}

	[Fact]
	public void Job23_GameDataKeysFromTheServer() {
		h.Send("data FarmDefense seed,carrot,apple");
		ToGame("FarmDefense", "FarmDefenseGame");
		Assert.True(h.WaitOutput("<- NeedGameData \\{\"\":\"FarmDefense\"\\}", 5));
		Assert.True(Until(() => GamePlayer.instance.gameData != null && GamePlayer.instance.gameData.ToString() == "{\"seed\":\"\",\"carrot\":\"\",\"apple\":\"\"}", 5));
	}
}
