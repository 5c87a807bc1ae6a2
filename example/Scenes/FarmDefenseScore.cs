// Scene FarmDefenseScore (build index 5): the ranking board (EndGameCtrl): game titles, my-rank panel (rank picture,
// animal, rank/nick/score texts, win/lose pictures), three top slots with their blanks, the total ranking panel and its
// button, Main / Enter-room / Exit / Retry with their messages, the story next-game text; AfterRound's VR/phone view.
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

static partial class Scenes {
	public static void FarmDefenseScore() {
		var root = Obj("ScoreCanvas", null, false); // woken once filled, as a loaded scene
		var r = root.transform;
		var ec = Add<EndGameCtrl>(Obj("EndGameCtrl", r));
		string[] games = { "FarmDefense", "Ep2", "Ep3" };
		ec.backGroundSpr = new Sprite[3]; ec.rankBackSpr = new Sprite[3]; ec.titleImg = new GameObject[3];
		for (int g = 0; g < 3; g++) {
			ec.backGroundSpr[g] = Spr("ScoreBg" + games[g]);
			ec.rankBackSpr[g] = Spr("RankBack" + games[g]);
			ec.titleImg[g] = Img("Title" + games[g], r, "Title" + games[g]).gameObject;
			ec.titleImg[g].SetActive(false);
		}
		ec.chrSpr = new Sprite[10]; ec.smallchrSpr = new Sprite[10];
		for (int i = 0; i < 10; i++) { ec.chrSpr[i] = Spr("Chr" + AnimalNames[i]); ec.smallchrSpr[i] = Spr("Small" + AnimalNames[i]); }
		ec.rankSpr = new[] { Spr("RankOther"), Spr("Rank1st"), Spr("Rank2nd"), Spr("Rank3rd") };
		ec.rankColor = new Color32[] { new Color32(255, 255, 255, 255), new Color32(255, 200, 0, 255), new Color32(190, 190, 200, 255), new Color32(205, 127, 50, 255) };
		ec.animalResultSpr = new[] { Spr("AnimalLose"), Spr("AnimalWin") };

		// this game's ranking: slot 0 is mine, slots 1..3 the top list
		ec.rankingPnl = Obj("RankingPnl", r);
		ec.rankBackImg = Img("RankBack", ec.rankingPnl.transform, "RankBackFarmDefense");
		Board(ec.rankingPnl.transform, "", out ec.myRankImg, out ec.animalResult, out ec.resultImg, out ec.topRankImg, out ec.blankImg,
			out ec.chrImg, out ec.rankText, out ec.nickText, out ec.scoreText);

		// total ranking (story rooms): its button replaces the exit button; tapping it opens the panel and gives the exit back
		ec.totalRankingPnl = Obj("TotalRankingPnl", r);
		Img("TotalRankBack", ec.totalRankingPnl.transform, "TotalRankBack");
		Board(ec.totalRankingPnl.transform, "Total", out ec.totalMyRankImg, out ec.totalAnimalResult, out ec.totalResultImg, out ec.totalTopRankImg,
			out ec.totalblankImg, out ec.totalChrImg, out ec.totalRankText, out ec.totalNickText, out ec.totalScoreText);
		Btn("TotalCloseBtn", ec.totalRankingPnl.transform, () => ec.totalRankingPnl.SetActive(false), "Close");
		ec.totalRankingPnl.SetActive(false);

		// buttons and messages (EndGameCtrl.Awake wires the buttons)
		var bt = Obj("Buttons", r).transform;
		ec.Msg = Txt("Msg", bt, "Play again in this room?");
		ec.retryMsg = Txt("RetryMsg", bt); ec.retryMsg.gameObject.SetActive(false);
		ec.btnGoMain = Btn("MainBtn", bt, null, "Main");
		ec.btnGoEnterRoom = Btn("EnterRoomBtn", bt, null, "Enter room");
		ec.rankingExitBtn = Btn("ExitBtn", bt, null, "Exit");
		ec.totalRankBtn = Btn("TotalRankBtn", bt, () => { ec.totalRankingPnl.SetActive(true); ec.rankingExitBtn.gameObject.SetActive(true); }, "Total ranking");
		ec.totalRankBtn.gameObject.SetActive(false);
		ec.Retry = Btn("RetryBtn", bt, null, "Retry");
		ec.nextGameLoadText = Txt("NextGameText", bt);
		Add<LeanLocalizedText>(ec.nextGameLoadText.gameObject).PhraseName = "StoryNextText";
		ec.nextGameLoadText.gameObject.SetActive(false);

		// after-round view: the phone's board or the headset's view
		var ar = Add<AfterRound>(Obj("AfterRound", r));
		ar.phone = Img("AfterRoundPhone", ar.transform, "PhoneView").gameObject;
		ar.vr = Img("AfterRoundVR", ar.transform, "VRView").gameObject;
		ar.vr.SetActive(false);
		Tgl("VRViewTgl", ar.transform, false, ar.IsVR);

		root.SetActive(true);
	}

	// One ranking board (p = "" or "Total"): my-rank panel and three top slots, each top slot with its blank.
	static void Board(Transform parent, string p, out Image myRank, out Image animal, out GameObject[] result, out GameObject[] top,
		out GameObject[] blank, out Image[] chr, out Text[] rank, out Text[] nick, out Text[] score) {
		chr = new Image[4]; rank = new Text[4]; nick = new Text[4]; score = new Text[4];
		top = new GameObject[3]; blank = new GameObject[3];
		var my = Obj(p + "MyRankPnl", parent).transform;
		myRank = Img(p + "MyRankImg", my, "RankOther");
		animal = Img(p + "AnimalResult", my, "AnimalResult");
		result = new[] { Img(p + "LoseImg", my, "Lose").gameObject, Img(p + "WinImg", my, "Win").gameObject };
		foreach (var g in result) g.SetActive(false);
		for (int i = 0; i < 4; i++) {
			var s = i == 0 ? my : (top[i - 1] = Obj(p + "Top" + i, parent)).transform;
			string n = p + (i == 0 ? "My" : "Top" + i);
			chr[i] = Img(n + "ChrImg", s);
			rank[i] = Txt(n + "RankText", s); nick[i] = Txt(n + "NickText", s); score[i] = Txt(n + "ScoreText", s);
			if (i > 0) { blank[i - 1] = Img(p + "Blank" + i, parent, "BlankSlot").gameObject; blank[i - 1].SetActive(false); }
		}
	}
}
