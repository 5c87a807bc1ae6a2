// Scene CreateRoom (build index 2): the lobby. Server choice popup (a button per server number, RoomManager.SelectGame),
// the room panel that slides in (six-digit code, Enter, back to the server choice), the waiting view (running animals,
// previous button), background and titles per game, the story title, and the lobby's error popup (RoomUiAniCtrl).
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes {
	public static void CreateRoom() {
		var root = Kit.Obj("RoomCanvas", null, false); // woken once filled, as a loaded scene
		var r = root.transform;
		var rm = Kit.Add<RoomManager>(Kit.Obj("RoomManager", r));
		var ra = Kit.Add<RoomUiAniCtrl>(Kit.Obj("RoomUiAniCtrl", r));

		rm.backgroundImg = Kit.Img("Background", r);
		rm.backImgSpr = new[] { Kit.Spr("BgFarmDefense"), Kit.Spr("BgEp2"), Kit.Spr("BgEp3"), Kit.Spr("BgStory") };
		string[] games = { "FarmDefense", "Ep2", "Ep3" };
		rm.backTitleImg = new GameObject[3];
		for (int g = 0; g < 3; g++) rm.backTitleImg[g] = Kit.Img("Title" + games[g], r, "Title" + games[g]).gameObject;
		foreach (var t in rm.backTitleImg) t.SetActive(false);
		rm.storyTitle = Kit.Img("StoryTitle", r, "TitleStory").gameObject;
		rm.storyTitle.SetActive(false);

		// room panel: placed on screen; RoomManager.Awake puts it off screen unless returning to the room
		var pnl = Kit.Obj("RoomPnl", r);
		ra.roomUiAni = Kit.Move(pnl, Vector3.zero, "room");
		rm.roomUi = ra.roomUiAni.moveObj;
		var p = pnl.transform;
		rm.codeTipImg = Kit.Img("CodeTip", p, "CodeTip");
		rm.example = Kit.Txt("CodeExample", p, "Enter the six-digit room code shown in the headset").gameObject;
		rm.inCode = Kit.Field("RoomCodeInput", p);
		rm.inCode.characterLimit = 6;
		rm.btnEnter = Kit.Btn("EnterBtn", p, null, "Enter"); // RoomManager.Start wires it
		Kit.Btn("GameSelectBtn", p, rm.ReturnGameSelect, "Server choice");
		rm.imgLoading = Kit.Img("LoadingImg", p, "WaitingPlayers");
		rm.loadingAnim = Kit.Obj("LoadingAnim", p, false);
		var run = Kit.Add<LoadingAnimCtrl>(rm.loadingAnim);
		for (int i = 0; i < run.animals.Length; i++) {
			run.animals[i] = Kit.Obj("Loading" + AnimalNames[i], rm.loadingAnim.transform);
			Kit.Add<Animator>(run.animals[i]);
		}
		rm.prevBtn = Kit.Btn("PrevBtn", p, rm.RoomLogoutBtn, "Previous").gameObject;
		rm.prevBtn.SetActive(false);
		rm.clickBlock = Kit.Obj("ClickBlock", p, false);

		// server choice popup
		rm.selectPnl = Kit.Obj("SelectPnl", r, false);
		var pop = Kit.Obj("SelectPopup", rm.selectPnl.transform);
		pop.transform.localScale = Vector3.zero;
		rm.selectPnlAnim = Kit.Pop(pop, "select");
		Kit.Txt("SelectTitle", pop.transform, "Choose the game server");
		for (int s = 0; s <= 9; s++) {
			int n = s;
			Kit.Btn("Server" + n, pop.transform, () => rm.SelectGame(n), "Server " + n);
		}

		// the lobby's error popup
		var err = Kit.Img("RoomErrorPnl", r, "ErrorPopup").gameObject;
		err.transform.localScale = Vector3.zero;
		ra.roomError = Kit.Pop(err, "roomError");
		rm.roomCheck = Kit.Txt("RoomErrorTxt", err.transform);
		Kit.Btn("RoomErrorCloseBtn", err.transform, ra.offErrorUiAni, "OK");
		ra.inputBlock = Kit.Obj("RoomInputBlock", r, false);

		root.SetActive(true);
	}
}
