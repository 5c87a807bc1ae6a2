// The shared managers that live in Main and stay for the later scenes (DontDestroyOnLoad): CommonServerMgr with its
// error popup, return buttons, server error pause panel and story panels; NicknameViewer with the nickname bar,
// account panel, language list and credits; and the inactive "SocketIOComponent" object that Login switches on.
using UnityEngine;
using UnityEngine.UI;
using static Kit;

static partial class Scenes {
	// CommonServerMgr's server error pause panel, input block and error popup with its hidden texts and answer buttons
	// (Main's managers and the Connect scene's).
	static void ErrorPopup(CommonServerMgr csm) {
		var t = csm.transform;
		var pause = Obj("ServerErrorPausePnl", t, false);
		Txt("ServerErrorPauseText", pause.transform, "Reconnecting...");
		csm.serverErrorPausePnl = pause;
		csm.errorinputBlock = Obj("ErrorInputBlock", t, false);
		var pop = Img("ErrorPopup", t, "ErrorPopup");
		csm.errorpopup = Pop(pop.gameObject, "errorpopup");
		pop.transform.localScale = Vector3.zero;
		var pt = pop.transform;
		csm.errorTxt = Txt("ErrorTxt", pt); csm.returnTxt = Txt("ReturnTxt", pt);
		csm.returnRoomBtn = Btn("ReturnRoomBtn", pt, csm.ReturnRoomScene, "Yes").gameObject;
		csm.returnStartBtn = Btn("ReturnStartBtn", pt, csm.LogOut, "Yes").gameObject;
		csm.appQuitBtn = Btn("AppQuitBtn", pt, csm.AppQuitBtn, "Yes").gameObject;
		csm.returnNoBtn = Btn("ReturnNoBtn", pt, csm.closeErrorBtn, "No").gameObject;
		foreach (var g in new[] { csm.errorTxt.gameObject, csm.returnTxt.gameObject, csm.returnRoomBtn, csm.returnStartBtn, csm.appQuitBtn, csm.returnNoBtn }) g.SetActive(false);
	}

	// Builds the three roots (inactive while filled; CommonServerMgr and NicknameViewer are switched on at the end).
	// Returns the socket object, which stays inactive until a login switches it on.
	public static GameObject Managers() {
		// ---- CommonServerMgr ----
		var cm = Obj("CommonServerMgr", null, false);
		var csm = Add<CommonServerMgr>(cm);
		var t = cm.transform;
		csm.scrrenDoor = Img("ScreenDoor", t, "ScreenDoor").gameObject;
		csm.scrrenDoor.SetActive(false);
		ErrorPopup(csm);
		// Story loading panel: board 0 holds the story of each game (by selectGame), board 1 the endings (0 lose, 1 win).
		csm.storyNecxtLoadingPnl = Img("StoryLoadingPnl", t, "LoadingBack0");
		var st = csm.storyNecxtLoadingPnl.transform;
		csm.loadingBackSpr = new[] { Spr("LoadingBack0"), Spr("LoadingBack1"), Spr("LoadingBack2"), Spr("LoadingBack3") };
		csm.storyBoards = new[] { Board("StoryBoard", st), Board("EndingBoard", st) };
		csm.storyImg = new GameObject[3];
		for (int i = 0; i < 3; i++) csm.storyImg[i] = Img("Story" + i, csm.storyBoards[0].content, "Story" + i).gameObject;
		csm.endStoryImg = new GameObject[2];
		for (int i = 0; i < 2; i++) csm.endStoryImg[i] = Img("EndStory" + i, csm.storyBoards[1].content, "EndStory" + i).gameObject;
		// The blur blind lies over the first ending story until the Next button beside it closes the story panels and
		// the blind; nothing shows the blind again, so the button stays outside it for later endings.
		var blind = Add<EndingBlindControl>(Img("BlurBlind", st, "BlurBlind").gameObject);
		blind.StoryPnl = csm.storyNecxtLoadingPnl.gameObject;
		blind.endingStoryPnl = csm.storyBoards[1].gameObject;
		csm.blurBlind = blind.gameObject;
		csm.endingNextBtn = Btn("EndingNextBtn", st, blind.OffStoryPnl, "Next").gameObject;
		csm.endingNextBtn.GetComponent<Button>().onClick.AddListener(blind.OffBlind);
		csm.endingNextBtn.SetActive(false);
		csm.storyNecxtLoadingPnl.gameObject.SetActive(false);
		csm.farmController = Obj("FarmController", t);

		// ---- NicknameViewer ----
		var nv = Obj("NicknameViewer", null, false);
		var v = Add<NicknameViewer>(nv);
		t = nv.transform;
		var bar = Img("NicknameBar", t, "NicknameBar").gameObject;
		bar.transform.localPosition = new Vector3(0, 300, 0);
		Txt("NicknameText", bar.transform);
		v.pnlNicknameBar = bar;
		v.nickArrPos = Obj("NickArrPos", t).transform;
		v.nickArrPos.localPosition = new Vector3(0, 250, 0);
		var nickAnim = Move(nv, v.nickArrPos.localPosition, "nick"); // RoomUiAniCtrl finds it by "nick", also while the bar is hidden
		nickAnim.moveObj = (RectTransform)bar.transform; nickAnim.backupStartPos = bar.transform.localPosition;
		v.setBtn = Btn("SetBtn", bar.transform, v.onAccountUi, "Account").gameObject;
		v.inputBlock = Obj("InputBlock", t, false);
		var acc = Img("AccountPnl", t, "AccountPnl").gameObject;
		v.accountPnl = Pop(acc, "account");
		var at = acc.transform;
		v.accountId = Txt("AccountId", at); v.accountName = Txt("AccountName", at); v.accountTag = Txt("AccountTag", at);
		v.language = Btn("LanguageBtn", at, v.onSelectLangauageBtn);
		v.dropdownLabel = Txt("DropdownLabel", at);
		v.templet = Obj("LanguageList", at, false);
		v.setLanguageList = new[] { "English", "Korean" };
		var labels = new[] { "English", "한국어" };
		v.labelLanguageList = new Text[2]; v.checkMarks = new GameObject[2];
		for (int i = 0; i < 2; i++) {
			int k = i;
			var lb = Btn("Lang" + v.setLanguageList[i] + "Btn", v.templet.transform, () => v.ChangeLangauge2(k), labels[i]);
			v.labelLanguageList[i] = lb.GetComponentInChildren<Text>(true);
			v.checkMarks[i] = Img(v.setLanguageList[i] + "Check", v.templet.transform, "Check").gameObject;
			v.checkMarks[i].SetActive(false);
		}
		Btn("CreditsBtn", at, v.OnCreditsUI, "Credits");
		v.logoutBtn = Btn("LogoutBtn", at, v.LogoutBtn, "Logout").gameObject;
		Btn("AccountCloseBtn", at, v.offAccountUi, "Close");
		v.creditsPnl = Img("CreditsPnl", t, "Credits").gameObject;
		v.creditsUIAnim = Pop(v.creditsPnl, "credits");
		v.creditsScroll = Bar("CreditsScroll", v.creditsPnl.transform);
		Btn("CreditsCloseBtn", v.creditsPnl.transform, v.OffCreditsUI, "Close");
		v.creditsPnl.SetActive(false);

		// ---- the socket (found by name "SocketIOComponent"; DontDestroy keeps it for the later scenes) ----
		var so = Obj("SocketIOComponent", null, false);
		Add<SocketIOComponent>(so);
		Add<DontDestroy>(so);

		cm.SetActive(true);
		nv.SetActive(true);
		return so;
	}

	static ScrollRect Board(string name, Transform parent) {
		var sr = Add<ScrollRect>(Obj(name, parent));
		sr.content = Obj("Content", sr.transform).AddComponent<RectTransform>();
		return sr;
	}
}
