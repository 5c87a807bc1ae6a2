// Issue 9, jobs 24-25: the ranking board after a game (FarmDefenseScore) and the story ending (Ending), through the
// example's scenes and the stand-in server.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Flow;

public class ScoreTests : IClassFixture<Harness> {
	readonly Harness h;
	public ScoreTests(Harness h) { this.h = h; }

	static string Pic(string n) => Kit.Find(n).GetComponent<Image>().sprite.name;
	static bool In(string scene) => Until(() => Engine.ActiveSceneName == scene);

	// Logs in by e-mail as "Bob#<code>", chooses the server and joins a fresh room <code> there.
	string Join(int server) {
		string code = new System.Random().Next(100000, 999999).ToString(), mail = "s" + code + "@farm.com";
		using (var c = new HttpClient())
			c.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER") + "/register", new FormUrlEncodedContent(
				new Dictionary<string, string> { { "id", mail }, { "pw", "pass1" }, { "nick", "Bob#" + code } })).Wait();
		h.Send("open FarmDefense " + server + " " + code);
		Harness.Boot("Main");
		Engine.Run(2f);
		Kit.Tap("EmailMenuBtn"); Kit.Type("EmailField", mail); Kit.Type("PasswordField", "pass1"); Kit.Tap("LoginBtn");
		Assert.True(In("CreateRoom"));
		Assert.True(Until(() => Shown("SelectPopup") && Kit.Find("SelectPopup").transform.localScale == Vector3.one));
		Kit.Tap("Server" + server);
		Assert.True(Until(() => GamePlayer.instance.selectGame == 0));
		Kit.Type("RoomCodeInput", code); Kit.Tap("EnterBtn");
		Assert.True(Until(() => GamePlayer.instance.roomNo.ToString() == code));
		return code;
	}

	// The ranking as a game scene leaves it (CommonServerMgr's rankingResult and loading text, the game index, the
	// server number), then the score scene.
	static EndGameCtrl Show(int server, int game, string json) {
		CommonServerMgr.instance.connectServer = server;
		GamePlayer.instance.selectGame = game;
		CommonServerMgr.instance.rankingResult = json;
		CommonServerMgr.instance.nextloadingText = "Next";
		SceneManager.LoadScene("FarmDefenseScore");
		Engine.Step(); Engine.Step();
		return UnityEngine.Object.FindObjectOfType<EndGameCtrl>();
	}

	// Taps a button that leaves the room for the lobby; waits till the socket is connected again.
	void Leave(string btn) {
		h.Clear();
		Kit.Tap(btn);
		Assert.True(In("CreateRoom"));
		Assert.True(h.WaitOutput("^connected /game", 10));
	}

	const string Two = "{\"chr\":1,\"name\":\"Ann#77\",\"score\":9,\"rank\":1},{\"chr\":\"2\",\"name\":\"Cy\",\"score\":7,\"rank\":2}";
	static string Ranking(string top, string extra) => "{\"result\":0,\"my\":{\"rank\":5,\"score\":3},\"top\":[" + top + "]" + extra + "}";
	static string Total(int win) => ",\"total\":{\"my\":{\"rank\":2,\"score\":40},\"top\":[" + Two + "],\"win\":" + win + "}";

	[Fact]
	public void Job24_PlayedGameShowsMyRankingAndTheButtonsLeave() {
		string code = Join(0);
		h.Send("broadcast " + code + " 0 FarmDefenseSelChar");
		Assert.True(In("FarmDefenseCharsel"));
		Kit.Wait(1f);
		Kit.Tap("3_Goat");
		Assert.True(Until(() => GamePlayer.instance.user.user_char == 3, 10));
		Kit.Tap("ReadyBtn");
		Assert.True(In("FarmDefenseGame"));
		foreach (var l in new[] { "broadcast {0} getAwakeSign 0", "broadcast {0} getStartSign 0", "score {0} 0 120", "broadcast {0} getEndSign FarmDefenseEScore" }) {
			h.Send(string.Format(l, code));
			Kit.Wait(0.5f);
		}
		Assert.True(In("FarmDefenseScore"));
		var ec = UnityEngine.Object.FindObjectOfType<EndGameCtrl>();
		Assert.Equal(new[] { "1", "Bob", "120", "ChrGoat", "Rank1st" }, new[] { Txt("MyRankText"), Txt("MyNickText"), Txt("MyScoreText"), Pic("MyChrImg"), Pic("MyRankImg") });
		Assert.Equal((Color)ec.rankColor[1], Kit.Find("MyRankText").GetComponent<Text>().color);
		Assert.Equal(new[] { "Bob", "120", "SmallGoat" }, new[] { Txt("Top1NickText"), Txt("Top1ScoreText"), Pic("Top1ChrImg") });
		Assert.True(Shown("Blank2") && Shown("Blank3") && !Shown("Top2") && !Shown("Top3") && !Shown("Blank1"));   // one entry
		Assert.False(Shown("WinImg") || Shown("LoseImg") || Shown("NextGameText") || Shown("TotalRankBtn"));
		Assert.True(Shown("ExitBtn"));
		Kit.Tap("RetryBtn");
		Assert.Equal("Please wait...", Txt("RetryMsg"));
		Assert.False(Shown("Msg") || Shown("RetryBtn") || Shown("EnterRoomBtn"));
		Kit.Tap("MainBtn");
		Assert.True(h.WaitOutput("left room " + code, 10));
		Assert.True(In("Start"));
		Assert.Null(Kit.Find("CommonServerMgr"));
	}

	[Fact]
	public void Job24_RankingShapesAndWhereTheButtonsLead() {
		Join(0);
		// two entries, a win, my rank past 3 (rank picture and colour 0), names cut at '#', the game's title and board
		var ec = Show(0, 1, Ranking(Two, ",\"win\":1"));
		Assert.Equal(new[] { "5", "RankOther", "Ann", "Cy", "SmallDuck" }, new[] { Txt("MyRankText"), Pic("MyRankImg"), Txt("Top1NickText"), Txt("Top2NickText"), Pic("Top2ChrImg") });
		Assert.Equal((Color)ec.rankColor[0], Kit.Find("MyRankText").GetComponent<Text>().color);
		Assert.True(Shown("Top2") && !Shown("Top3") && Shown("Blank3") && !Shown("Blank2"));
		Assert.True(Shown("WinImg") && !Shown("LoseImg"));
		Assert.Equal("AnimalWin", Pic("AnimalResult"));
		Assert.True(Shown("TitleEp2") && !Shown("TitleFarmDefense"));
		Assert.Equal("RankBackEp2", Pic("RankBack"));
		Leave("ExitBtn");                                            // not a story room: back to the lobby

		// three entries and a loss; a story room's first two games hide the exit and animate the dots
		Show(9, 1, Ranking(Two + ",{\"chr\":0,\"name\":\"Dee\",\"score\":1,\"rank\":3}", ",\"win\":0"));
		Assert.True(Shown("Top3") && !Shown("Blank3") && Shown("LoseImg") && !Shown("WinImg"));
		Assert.Equal("AnimalLose", Pic("AnimalResult"));
		Assert.False(Shown("ExitBtn"));
		Assert.True(Until(() => Txt("NextGameText") == "Next..", 3));
		Assert.True(Until(() => Txt("NextGameText") == "Next", 3));   // starts over
		LeanLocalization.CurrentLanguage = "Chinese";
		try {
			Show(9, 0, Ranking(Two, ""));
			Assert.True(Until(() => Txt("NextGameText") == "Next。。", 3));
		} finally { LeanLocalization.CurrentLanguage = "English"; }
		Leave("EnterRoomBtn");

		// no ranking: the board stays hidden
		Show(0, 0, "");
		Assert.False(Shown("RankingPnl"));

		// a name holding "win" and "total" while those fields are missing: the boards show, with no result picture
		const string Ed = "{\"chr\":1,\"name\":\"Edwin total\",\"score\":9,\"rank\":1}";
		Show(0, 0, Ranking(Ed, ""));
		Assert.True(Shown("RankingPnl") && !Shown("WinImg") && !Shown("LoseImg"));
		Show(9, 2, Ranking(Ed, ",\"total\":{\"my\":{\"rank\":1,\"score\":9},\"top\":[" + Ed + "]}"));
		Kit.Tap("TotalRankBtn");
		Assert.True(Shown("TotalRankingPnl") && !Shown("TotalWinImg") && !Shown("TotalLoseImg"));

		// the story's third game with a total loss: its button replaces the exit, then the exit opens the losing ending
		Show(9, 2, Ranking(Two, ",\"win\":0" + Total(-1)));
		Assert.False(Shown("ExitBtn") || Shown("TotalRankingPnl"));
		Kit.Tap("TotalRankBtn");
		Assert.Equal(new[] { "2", "40", "Ann" }, new[] { Txt("TotalMyRankText"), Txt("TotalMyScoreText"), Txt("TotalTop1NickText") });
		Assert.True(Shown("TotalLoseImg") && !Shown("TotalWinImg") && Shown("TotalBlank3"));
		Kit.Tap("ExitBtn");
		Assert.True(In("Ending"));
		Assert.True(Shown("EndStory0") && !Shown("EndStory1") && !Shown("StoryBoard"));
	}

	[Fact]
	public void Job25_EndingTouchButtonWaitsForTheStoryPanelsAndOpensCreateRoom() {
		Join(9);
		Show(9, 2, Ranking(Two, ",\"win\":1" + Total(1)));
		Kit.Tap("TotalRankBtn");
		Kit.Tap("ExitBtn");
		Assert.True(In("Ending"));
		Assert.True(Shown("EndStory1") && !Shown("EndStory0"));   // a total win
		Engine.Run(3f);
		Assert.False(Shown("TouchBtn"));
		Assert.True(CommonServerMgr.instance.blurBlind.activeSelf);
		Kit.Tap("EndingNextBtn");
		Assert.False(Shown("StoryLoadingPnl") || Shown("EndingBoard") || CommonServerMgr.instance.blurBlind.activeSelf);
		Engine.Run(0.8f);
		Assert.False(Shown("TouchBtn"));
		Engine.Run(0.4f);
		Assert.True(Shown("TouchBtn"));
		Kit.Tap("TouchBtn");
		Assert.True(In("CreateRoom"));

		// without the server manager the touch button waits a fixed 2 s
		Harness.Boot("Ending");
		Engine.Run(1.8f, 0.1f);
		Assert.False(Shown("TouchBtn"));
		Engine.Run(0.4f, 0.1f);
		Assert.True(Shown("TouchBtn"));
	}
}
