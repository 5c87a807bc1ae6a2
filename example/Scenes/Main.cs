// Main scene: the login screen (e-mail login, login choice, nickname, server choice, local/guest login), sign-up,
// password reset, the error and quit panels, Google sign-in, and the shared managers (Scenes.Managers).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

static partial class Scenes {
	public static void Main() {
		Localization();   // the LeanLocalization object (sprite phrases), kept like the managers
		var socket = Managers();
		var mgr = Obj("MainManagers", null, false);
		var bm = Add<MainButtonManager>(mgr);
		var login = Add<Login>(mgr);
		var anim = Add<MainAnimationCtrl>(mgr);
		var err = Add<MainErrorManager>(mgr);
		var sign = Add<SignUp>(mgr);
		var google = Add<GoogleManager>(mgr);
		bm.loginMgr = login; anim.loginMgr = login; anim.buttonManager = bm; err.btnManager = bm; err.signManager = sign;
		login.buttonManager = bm; login.errorMassege = err; login.SocketIO = socket;
		sign.erroMsg = err; sign.loginMgr = login;

		var canvas = Obj("MainCanvas", null, false);
		var c = canvas.transform;
		anim.shadowbackground = Img("Background", c, "Background");

		// ---- online login panel (AnimName "login"): e-mail form, the login choice over it, the nickname panel ----
		var online = Img("OnlineLoginPnl", c, "LoginPnl").gameObject;
		Pop(online, "login");
		var o = online.transform;
		login.onlineLoginPnl = online;
		login.loginTitle = new[] { Img("LoginTitle", o, "LoginTitle") };
		login.inEmail = Field("EmailField", o);
		login.inPW = Field("PasswordField", o);
		bm.tglAutoLogin = Tgl("AutoLoginTgl", o);
		Txt("Label", bm.tglAutoLogin.transform, "Auto login");
		bm.btnLogin = Btn("LoginBtn", o, null, "Login");               // MainButtonManager.Start wires these three
		bm.btnSignUpWindow = Btn("SignUpBtn", o, null, "Sign up");
		bm.btnPWResetWindow = Btn("PWResetBtn", o, null, "Forgot password");
		login.loading = Hidden(Img("Loading", o, "Loading").gameObject);
		login.complete = Hidden(Img("Complete", o, "Complete").gameObject);

		GameObject select = null;
		Btn("LoginMenuBtn", o, () => select.SetActive(true), "Other logins");   // back to the login choice
		select = Img("SelectLoginPnl", o, "SelectLoginPnl").gameObject;
		login.selectLogin = select;
		var s = select.transform;
		Btn("EmailMenuBtn", s, () => select.SetActive(false), "E-mail login");
		var nick = Img("NickPnl", o, "NickPnl").gameObject;   // drawn over the login choice
		Btn("NickMenuBtn", s, () => nick.SetActive(true), "Nickname login");
		Btn("GuestMenuBtn", s, login.GuestLogin, "Guest login");
		var social = Obj("SocialPnl", s);
		Btn("GoogleLoginBtn", social.transform, google.GoogleLogin, "Google");
		Btn("GoogleLogoutBtn", social.transform, google.GoogleLogOut, "Google sign-out");
		google.socialpnl = social;

		var nickField = Field("NickField", nick.transform);
		bm.inputNickButton = Btn("NickOkBtn", nick.transform, () => bm.OnClickOfflineLoginButton(nickField.gameObject), "OK");
		Btn("NickCloseBtn", nick.transform, () => nick.SetActive(false), "Close");
		login.inputnickPnl = google.nickpnl = Hidden(nick);
		google.loading = login.loading; google.complete = login.complete;

		// ---- local login panel (serverType 1): nickname login on the local server, back to the online login ----
		var local = Img("LocalLoginPnl", c, "LocalLoginPnl").gameObject;
		anim.localloginPnlAni = Pop(local, "locallogin");
		var l = local.transform;
		login.localLoginPnl = local;
		login.localLoginTitle = new[] { Img("LocalTitle", l, "LocalTitle") };
		var localNick = Field("LocalNickField", l);
		bm.btnOfflineLogin = Btn("LocalLoginBtn", l, () => bm.OnClickOfflineLoginButton(localNick.gameObject), "Login");
		login.inIp = Field("IpField", l);
		Btn("OnlineModeBtn", l, login.offLocalLogin, "Online login");
		login.localloading = Hidden(Img("LocalLoading", l, "Loading").gameObject);
		login.localcomplete = Hidden(Img("LocalComplete", l, "Complete").gameObject);
		local.SetActive(false);

		// ---- server choice of the nickname login (server numbers as the game servers: 0 FarmDefense, 4 Ep2, 5 Ep3, 9 story) ----
		var servers = Img("ServerSelectPnl", c, "ServerSelectPnl").gameObject;
		foreach (var (n, label) in new[] { (0, "FarmDefense"), (4, "Ep2"), (5, "Ep3"), (9, "Story") })
			Btn("Server" + n + "Btn", servers.transform, () => login.SelectServer(n), label);
		login.selectServerPnl = Hidden(servers);

		// ---- sign-up (canvases[1]; SignUp.Awake hides it) ----
		var sc = Img("SignUpCanvas", c, "SignUpPnl").gameObject;
		anim.signupPnlAni = Pop(sc, "signup");
		var st = sc.transform;
		sign.signUpCanvas = sc;
		sign.signTitle = new[] { Img("SignTitle", st, "SignTitle") };
		sign.inEmail = Field("SignEmailField", st);
		sign.inPw = Field("SignPwField", st);
		sign.inPwCheck = Field("SignPwCheckField", st);
		sign.inNickname = Field("SignNickField", st);
		sign.outlines = new Outline[4];
		var fields = new[] { sign.inEmail, sign.inPw, sign.inPwCheck, sign.inNickname };
		for (int i = 0; i < 4; i++) { sign.outlines[i] = Add<Outline>(fields[i].gameObject); sign.outlines[i].enabled = false; }
		sign.btnSignUP = Btn("SignUpOkBtn", st, null, "Sign up");     // SignUp.Start wires both
		sign.btnCancel = Btn("SignCancelBtn", st, null, "Cancel");
		sign.loading = Hidden(Img("SignLoading", st, "Loading").gameObject);
		sign.complete = Hidden(Img("SignComplete", st, "Complete").gameObject);
		typeof(SignUp).GetField("allDone", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sign, new bool[4]);

		// ---- password reset (canvases[2]; PWReset.Start closes it) ----
		var pc = Img("PWResetCanvas", c, "PWResetPnl").gameObject;
		anim.pwresetPnlAni = Pop(pc, "pwreset");
		anim.pwresetPnlAni.popSpd = 0.05f; // its first pop-down (PWReset.Start) starts at scale 0: a smaller step keeps it several ticks long
		pc.transform.localScale = Vector3.zero;
		var pw = Add<PWReset>(pc);
		var p = pc.transform;
		pw.pwresetCanvas = pc;
		pw.errorM = err;
		pw.pwTitle = new[] { Img("PwTitle", p, "PwTitle") };
		string[] steps = { "Email", "Code", "New" }, labels = { "Send code", "Check code", "Change password" };
		pw.turns = new GameObject[3]; pw.inputs = new InputField[3]; pw.btns = new Button[3];
		for (int i = 0; i < 3; i++) {
			pw.turns[i] = Obj("Pw" + steps[i] + "Turn", p);
			pw.inputs[i] = Field("Pw" + steps[i] + "Field", pw.turns[i].transform);
			pw.btns[i] = Btn("Pw" + steps[i] + "Btn", pw.turns[i].transform, null, labels[i]); // PWReset.Start wires them
		}
		pw.btnCancel = Btn("PwCancelBtn", p, null, "Cancel");
		pw.loading = Hidden(Img("PwLoading", p, "Loading").gameObject);
		pw.complete = Hidden(Img("PwComplete", p, "Complete").gameObject);
		bm.canvases = new[] { canvas, sc, pc };

		// ---- error and quit panels (ErrorCanvas' first Text is the message) ----
		var ec = Obj("ErrorCanvas", c);
		err.ErrorCanvas = ec;
		var ep = Img("ErrorPnl", ec.transform, "ErrorPnl").gameObject;
		anim.mainerrorAni = Pop(ep, "mainerror");
		err.errorImage = ep;
		Txt("ErrorText", ep.transform);
		Btn("ErrorCloseBtn", ep.transform, err.offErrorMessage, "OK");
		var qp = Img("QuitPnl", ec.transform, "QuitPnl").gameObject;
		anim.quitPnlAni = Pop(qp, "quit");
		err.quitImage = qp;
		Add<Lean.Localization.LeanLocalizedText>(Txt("QuitText", qp.transform).gameObject).PhraseName = "QuitApp";
		Btn("QuitOkBtn", qp.transform, err.QuiteApp, "Quit");
		Btn("QuitCloseBtn", qp.transform, err.OffQuiteMessege, "Cancel");
		qp.SetActive(false);
		ec.SetActive(false);

		canvas.SetActive(true);
		mgr.SetActive(true);
	}

	static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
}
