// Scene Connect (build index 9): the no-login start screen. The "SocketIOComponent" object (kept across scenes),
// CommonServerMgr and GamePlayer (read by the socket's handlers), ConnectManager with ConnectUiAnimControl, the start
// panel, the room code panel with the two-page carousel, the MSDefense (sansung) and DPDefense (deokpo) panels, the room
// exit, room error and failure panels, credits and the nickname parts.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Kit;

static partial class Scenes {
	public static void Connect() {
		// ---- the socket first, so ConnectManager's Start registers its connect handler after the socket's own ----
		var so = Obj("SocketIOComponent");
		Add<DontDestroy>(so);        // a socket kept from an earlier visit stays; this copy then removes itself
		Add<SocketIOComponent>(so);
		Add<GamePlayer>(Obj("GamePlayer"));

		// ---- CommonServerMgr: server error pause, and the quit question that Back opens ----
		var cm = Obj("CommonServerMgr");
		var csm = Add<CommonServerMgr>(cm);
		ErrorPopup(csm);

		// ---- the screen ----
		var canvas = Obj("ConnectCanvas");
		var crt = Add<RectTransform>(canvas);
		crt.sizeDelta = new Vector2(1080, 1920);
		var c = canvas.transform;
		var mo = Obj("ConnectManager");
		var m = Add<ConnectManager>(mo);
		var u = Add<ConnectUiAnimControl>(mo);
		var nc = Add<NickNameControl>(mo);
		m.connectUiAnim = u; m.canvas = crt;
		Img("Background", c, "ConnectBackground");
		var sun = Img("Sun", c, "Sun").gameObject;
		sun.transform.localPosition = new Vector3(0, -300, 0);
		u.sunAnim = Move(sun, new Vector3(0, 500, 0), "sun");
		m.titleImage = Img("TitleImage", c, "ConnectTitle").transform;   // moved into the start panel on Start
		u.logo = Img("Logo", c, "StudioLogo").gameObject;

		// start panel (ConnectManager.Awake shows it)
		m.startPanel = Obj("StartPnl", c, false);
		var s = m.startPanel.transform;
		m.loadingT = Txt("LoadingText", s);
		m.touch = Img("TouchMsg", s, "TouchToStart").gameObject;
		m.touch.SetActive(false);
		m.startBtn = Btn("StartBtn", s, null, "Start");
		m.startBtn.interactable = false;

		// room code panel: slides up on Start; slides one canvas width aside to show a game panel (one editor does
		// all three moves, so the connect, sansung and deokpo anims are the same)
		var cp = Obj("ConnectPnl", c);
		cp.transform.localPosition = new Vector3(0, -1920, 0);
		m.connectPnl = cp;
		u.connectPnlAnim = u.sansungAnim = u.deokpoAnim = Move(cp, Vector3.zero, "connect");
		var p = cp.transform;
		m.roomNumIn = Field("RoomNumField", p);
		m.roomNumIn.characterLimit = 6;
		m.roomNumIn.onValueChanged.AddListener(m.RoomNumCheck);
		m.roomNumIn.gameObject.SetActive(false);
		m.connectBtn = Btn("ConnectBtn", p, m.RoomConnect, "Connect");
		m.connectBtn.interactable = false;
		m.connectBtn.gameObject.SetActive(false);
		// Start: the slide of the panels (StartMoveConnectPnl), the connect panel's own move and the carousel
		m.startBtn.onClick.AddListener(u.StartMoveConnectPnl);
		m.startBtn.onClick.AddListener(u.connectPnlAnim.moveForwardUiPlay);
		m.startBtn.onClick.AddListener(m.StartAutoScroll);

		// the two-page carousel: scrollbar, a toggle a page (grouped), drag
		var car = Obj("Carousel", p);
		var sr = Add<ScrollRect>(car);
		sr.content = Add<RectTransform>(Obj("Content", car.transform));
		var pages = new[] { Img("MSDefensePage", sr.content, "MSDefenseInfo"), Img("DPDefensePage", sr.content, "DPDefenseInfo") };
		var dyn = Add<DynamicScrollRect>(car);
		dyn.content = sr.content; dyn.widthX = 2;
		dyn.contentValues = new[] { Add<RectTransform>(pages[0].gameObject), Add<RectTransform>(pages[1].gameObject) };
		m.scrollBar = Bar("CarouselBar", car.transform);
		sr.horizontalScrollbar = m.scrollBar;
		var grp = Add<ToggleGroup>(car);
		m.toggles = new Toggle[2]; m.togleNotCheck = new Image[2];
		for (int i = 0; i < 2; i++) {
			m.toggles[i] = Tgl("Page" + (i + 1) + "Tgl", car.transform, i == 0, m.ImgScroll);
			m.toggles[i].group = grp;
			m.togleNotCheck[i] = Img("Page" + (i + 1) + "Off", m.toggles[i].transform, "NotCheck");
			m.togleNotCheck[i].enabled = i == 1;
		}
		Add<CarouselDrag>(car).m = m;

		// game panels inside the connect panel (ConnectManager.Start puts them one canvas width left and right)
		u.title = new GameObject[2];
		m.sansungPnl = GamePanel(m, u, 0, "Sansung", p);
		m.deokpoPnl = GamePanel(m, u, 1, "Deokpo", p);
		m.exitSpr = new[] { Spr("SansungExit"), Spr("DeokpoExit") };
		m.selResultSpr = new[] { Spr("SansungResult"), Spr("DeokpoResult") };
		m.selResultImage = Img("SelResultImage", c);

		// room exit question, room error message, failure panel
		m.exitPnl = Img("ExitPnl", c, "ExitPnl").gameObject;
		m.exitImage = Img("ExitImage", m.exitPnl.transform);
		Txt("ExitText", m.exitPnl.transform, "Leave the room?");
		Btn("ExitYesBtn", m.exitPnl.transform, m.YesRoomExit, "Yes");
		Btn("ExitNoBtn", m.exitPnl.transform, () => m.OnRoomExit(false), "No");
		m.exitPnl.SetActive(false);
		u.errorPnl = Img("RoomErrorPnl", c, "RoomErrorPnl").gameObject;
		u.errorPnl.transform.localScale = Vector3.zero;
		u.roomErrorAnim = Pop(u.errorPnl, "roomerror");
		u.errorText = Txt("RoomErrorText", u.errorPnl.transform, "There is no room with this code.");
		Btn("RoomErrorCloseBtn", u.errorPnl.transform, m.CloseRoomError, "OK");
		u.errorPnl.SetActive(false);
		m.failPnl = Img("FailPnl", c, "FailPnl").gameObject;
		Txt("FailText", m.failPnl.transform, "No network connection.");
		Btn("FailQuitBtn", m.failPnl.transform, m.AppQuit, "Quit");
		m.failPnl.SetActive(false);

		// credits (with the studio's web page) and the nickname parts
		var credits = Img("CreditsPnl", c, "Credits").gameObject;
		var ca = Pop(credits, "credits");
		u.creaditsBtn = Btn("CreditsBtn", c, () => ca.btn_setActive_popUp(credits), "Credits").gameObject;
		Btn("StudioWebBtn", credits.transform, m.GoZendavioWeb, "Studio web page");
		Btn("CreditsCloseBtn", credits.transform, () => ca.btn_popDownSetActiveFalse(credits), "Close");
		credits.SetActive(false);
		nc.nickChangePnl = Img("NickChangePnl", c, "NickChangePnl").gameObject;
		u.nicknameAnim = Pop(nc.nickChangePnl, "nickname");
		Txt("NickChangeText", nc.nickChangePnl.transform, "Nickname");
		Btn("NickCloseBtn", nc.nickChangePnl.transform, () => u.nicknameAnim.btn_popDownSetActiveFalse(nc.nickChangePnl), "Close");
		nc.nickChangePnl.SetActive(false);
		nc.nickNameClick = Btn("NickNameBtn", c, () => u.nicknameAnim.btn_setActive_popUp(nc.nickChangePnl), "Nickname");

		u.clickblock = Img("ClickBlock", c, "ClickBlock").gameObject;   // see-through: catches taps during the slides
		u.clickblock.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		u.clickblock.SetActive(false);
	}

	// One game's panel: its title (shown when the slide ends) and the room exit button.
	static GameObject GamePanel(ConnectManager m, ConnectUiAnimControl u, int sel, string name, Transform parent) {
		var pnl = Img(name + "Pnl", parent, name + "Background").gameObject;
		u.title[sel] = Img(name + "Title", pnl.transform, name + "Title").gameObject;
		u.title[sel].SetActive(false);
		Btn(name + "ExitBtn", pnl.transform, () => m.OnRoomExit(true), "Exit room");
		pnl.SetActive(false);
		return pnl;
	}
}

// Stands in for the carousel's drag (Unity's ScrollRect drag, and the scene's end-drag event calling
// ConnectManager.ScrollEnd): while held, the finger pulls toward the other page at half a page a second.
public class CarouselDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public ConnectManager m;
	float dir;

	public void OnPointerDown(PointerEventData e) { dir = m.scrollBar.value < 0.5f ? 1f : -1f; }

	void Update() { if (dir != 0) m.scrollBar.value += dir * 0.5f * Time.deltaTime; }

	public void OnPointerUp(PointerEventData e) { dir = 0; m.ScrollEnd(); }
}
