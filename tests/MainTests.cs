// Issue 5, jobs 1-8: the Start and Main scenes (splash, logins, sign-up, password reset, quit, Google) through the
// example's scenes and the stand-in server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Flow;

/// <summary>
/// Drives the Start and Main scenes through simulated taps and typing, checking what the UI shows
/// and which scene comes next. Accounts are created straight on the game server over HTTP. Each
/// test boots a scene through Harness, acts through Kit and waits on UI conditions with Until, so
/// each check depends on the frames run before it. xUnit shares one Harness among all tests in the
/// class, so tests that stop the server restart it in a finally block and later tests find it
/// running. Random e-mail addresses keep accounts from clashing between tests and runs.
/// </summary>
public class MainTests : IClassFixture<Harness> {
	readonly Harness h;
	public MainTests(Harness h) { this.h = h; }

	/// <summary>
	/// Reads what an InputField holds now, to check whether an action kept or cleared it.
	/// </summary>
	static string Fld(string n) => Kit.Find(n).GetComponent<InputField>().text;
	/// <summary>
	/// The sign-up form flags a rejected field by enabling its Outline component, and this reads
	/// that flag.
	/// </summary>
	static bool Outlined(string n) => Kit.Find(n).GetComponent<Outline>().enabled;
	/// <summary>
	/// Returns false on timeout instead of failing, so callers wrap it in Assert.True.
	/// </summary>
	static bool InRoom() => Until(() => Engine.ActiveSceneName == "CreateRoom");
	static string NewMail() => "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@farm.com";

	// Waits for the error panel with that phrase, then closes it.
	static void Error(string key) {
		// Compares with the key's translation in the current language, so the check holds whatever
		// language is active. The assert message names the key that never appeared.
		Assert.True(Until(() => Shown("ErrorText") && Txt("ErrorText") == LeanLocalization.GetTranslationText(key)), "no error " + key);
		Kit.Tap("ErrorCloseBtn");
		// The whole error canvas, not just its text, must be gone within 5 seconds before the
		// caller goes on.
		Assert.True(Until(() => !Shown("ErrorCanvas"), 5));
	}

	/// <summary>
	/// Gives Main two seconds of engine time before the first tap.
	/// </summary>
	static void BootMain() { Harness.Boot("Main"); Engine.Run(2f); }

	/// <summary>
	/// Submits without waiting for an answer, so callers check the outcome with InRoom, Error or
	/// Shown.
	/// </summary>
	static void Login(string mail, string pw) {
		Kit.Tap("EmailMenuBtn");
		Kit.Type("EmailField", mail);
		Kit.Type("PasswordField", pw);
		Kit.Tap("LoginBtn");
	}

	/// <summary>
	/// Creates an account through the server's /register endpoint, whose base URL comes from the
	/// GAME_SERVER environment variable, instead of through the app's sign-up form. It blocks on
	/// Result and fails the test unless the JSON reply carries code 0.
	/// </summary>
	static void Register(string id, string pw, string nick) {
		using var c = new HttpClient();
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "id", id }, { "pw", pw }, { "nick", nick } });
		var r = c.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER") + "/register", form).Result;
		Assert.Contains("\"code\":0", r.Content.ReadAsStringAsync().Result);
	}

	[Fact]
	public void Job1_SplashLocksTheTouchButtonThenItOpensMain() {
		Harness.Boot("Start");
		// One frame after boot the splash is still showing, so the touch button must not accept
		// taps yet.
		Engine.Step();
		Assert.False(Kit.Find("TouchMsg").GetComponent<Button>().interactable);
		Assert.True(Kit.Find("Splash1").GetComponent<Image>().enabled);
		// Twelve seconds lets the splash finish, after which its BlinkSplashImage component is
		// gone and the button becomes usable.
		Engine.Run(12f);
		Assert.Null(Kit.Find("Splash").GetComponent<BlinkSplashImage>());
		Assert.True(Kit.Find("TouchMsg").GetComponent<Button>().interactable);
		// Samples the alpha so it can be compared 0.3 s later.
		float a = Kit.Find("TouchMsg").GetComponent<Image>().color.a;
		Engine.Run(0.3f);
		Assert.NotEqual(a, Kit.Find("TouchMsg").GetComponent<Image>().color.a);   // blinking
		Kit.Tap("TouchMsg");
		Assert.Equal("Main", Engine.ActiveSceneName);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Start");     // a second load skips the splash
		// Two steps let the reloaded scene start before its state is read.
		Engine.Step(); Engine.Step();
		Assert.True(Kit.Find("TouchMsg").GetComponent<Button>().interactable);
		Assert.False(Kit.Find("Splash1").GetComponent<Image>().enabled);
	}

	[Fact]
	public void Job2_EmailLoginOpensCreateRoomOrTheNicknamePanel() {
		string mail = NewMail(), fresh = NewMail();
		// The lobby splits a tagged nickname at '#', so "Bob#1234" shows as "Bob" plus the tag
		// "#1234". The second account has an empty nickname, so its login stops at the nickname
		// panel.
		Register(mail, "pass1", "Bob#1234");
		Register(fresh, "pass2", "");
		BootMain();
		Login(mail, "pass1");
		Assert.True(InRoom());
		Assert.Equal("Bob", Txt("NicknameText"));
		Assert.Equal(mail, Kit.Find("AccountId").GetComponent<Text>().text);
		Assert.Equal("#1234", Kit.Find("AccountTag").GetComponent<Text>().text);
		Assert.True(GameObject.Find("SocketIOComponent").GetComponent<SocketIOComponent>().connect);

		BootMain();
		Login(fresh, "pass2");
		Assert.True(Until(() => Shown("NickPnl")));
		Assert.Equal(fresh.Split('@')[0], Fld("NickField"));    // the name the service sent for an account with no nickname
		// The nickname panel keeps the player in Main.
		Assert.Equal("Main", Engine.ActiveSceneName);
	}

	[Fact]
	public void Job2_LoginMistakes() {
		string mail = NewMail();
		Register(mail, "pass1", "Kim#1");
		BootMain();
		// A malformed address is refused with AgainEmail, and both fields are emptied.
		Login("not-an-email", "pass1");
		Error("AgainEmail");
		Assert.Equal("", Fld("EmailField"));
		Assert.Equal("", Fld("PasswordField"));
		// The login button must be usable again after a refusal so that the next attempt can be
		// made.
		Assert.True(Kit.Find("LoginBtn").GetComponent<Button>().interactable);
		Login(mail, "wrong");
		Error("IdpwdErr");
		Assert.True(Kit.Find("LoginBtn").GetComponent<Button>().interactable);
	}

	[Fact]
	public void Job2_Job5_ServerDownShowsServerErr() {
		// Stops the fixture's server so that every request fails. The finally block restarts it
		// for the tests that follow.
		h.Stop();
		try {
			BootMain();
			Login(NewMail(), "pass1");
			Error("ServerErr");
			BootMain();
			Kit.Tap("GuestMenuBtn");
			// This error is left open so the panels beneath it can be checked: the online choice
			// remains and the local panel stays hidden.
			Assert.True(Until(() => Shown("ErrorText") && Txt("ErrorText") == LeanLocalization.GetTranslationText("ServerErr")));
			Assert.True(Shown("OnlineLoginPnl") && Shown("SelectLoginPnl") && !Shown("LocalLoginPnl"));
		}
		finally { h.Restart(); }
	}

	[Fact]
	public void Job3_AutoLoginOnTheNextStart() {
		string mail = NewMail();
		Register(mail, "pass3", "Ann#7");
		BootMain();
		Kit.Tap("EmailMenuBtn");
		// With the toggle on, a successful login stores the address and password in PlayerPrefs
		// under autoID and autoPW.
		Kit.Tap("AutoLoginTgl");
		Login(mail, "pass3");
		Assert.True(InRoom());
		Assert.Equal(mail, PlayerPrefs.GetString("autoID"));
		Assert.Equal("pass3", PlayerPrefs.GetString("autoPW"));

		var prefs = Engine.PrefsFile;   // the next start of the app, same prefs
		// Reset clears the engine, so the saved prefs file is put back before the next launch is
		// simulated.
		Engine.Reset();
		Engine.PrefsFile = prefs;
		Kit.Wait(1f);                   // the old connection is gone on the server
		Engine.Start("Main");
		Engine.Step();
		// With no tap, Main fills in the stored address, hides the login choice and logs in.
		Assert.Equal(mail, Fld("EmailField"));
		Assert.False(Shown("SelectLoginPnl"));
		Assert.True(InRoom());
		Assert.Equal("Ann", Txt("NicknameText"));

		PlayerPrefs.SetString("autoID", "#test#");   // "#test#" switches to the local login panel
		Engine.Reset();
		Engine.PrefsFile = prefs;
		Engine.Start("Main");
		// The stored address alone opens the local panel within 5 seconds and sets serverType to
		// 1.
		Assert.True(Until(() => Shown("LocalLoginPnl") && !Shown("OnlineLoginPnl"), 5));
		Assert.Equal(1, CommonServerMgr.instance.serverType);
	}

	[Fact]
	public void Job4_NicknameLoginOnlineAndLocal() {
		BootMain();
		Kit.Tap("NickMenuBtn");
		Kit.Type("NickField", "Farmer1");
		Kit.Tap("NickOkBtn");
		// A valid nickname leads to the server picker, not straight into the lobby.
		Assert.True(Shown("ServerSelectPnl"));
		Kit.Tap("Server0Btn");
		Assert.True(InRoom());
		Assert.True(GameObject.Find("SocketIOComponent").GetComponent<SocketIOComponent>().connect);
		Assert.Equal("Farmer1", Txt("NicknameText"));
		// Has the server open room 410001 on server 0 so there is a room to join.
		h.Send("open FarmDefense 0 410001");
		Assert.True(Until(() => Shown("SelectPopup") && Kit.Find("SelectPopup").transform.localScale == Vector3.one));
		Kit.Tap("Server0");
		Assert.True(Until(() => !Shown("SelectPnl") && UnityEngine.Object.FindObjectOfType<RoomManager>().roomUi.localPosition == Vector3.zero));
		Kit.Type("RoomCodeInput", "410001"); Kit.Tap("EnterBtn");
		// The server's log of ConnectRoom must carry the nickname typed earlier.
		Assert.True(h.WaitOutput(@"<- ConnectRoom .*""name"":""Farmer1""", 10));

		BootMain();
		// The address "#test#" with an empty password opens the local login panel instead of
		// signing in.
		Login("#test#", "");
		Assert.True(Shown("LocalLoginPnl"));
		Kit.Type("LocalNickField", "Local1");
		Kit.Tap("LocalLoginBtn");
		Kit.Tap("Server0Btn");
		Assert.True(InRoom());
		Assert.Equal("Local1", Txt("NicknameText"));
		// A local login has no account, so the account line shows the translated GUEST text.
		Assert.Equal(LeanLocalization.GetTranslationText("GUEST"), Kit.Find("AccountId").GetComponent<Text>().text);
	}

	[Theory]
	[InlineData("farm!")]
	[InlineData("farmer123")]
	public void Job4_BadNicknames(string nick) {
		BootMain();
		Kit.Tap("NickMenuBtn");
		Kit.Type("NickField", nick);
		Kit.Tap("NickOkBtn");
		// Each value is refused: the field is emptied, NotNick shows, the server picker stays
		// closed and the OK button works again.
		Assert.Equal("", Fld("NickField"));
		Error("NotNick");
		Assert.False(Shown("ServerSelectPnl"));
		Assert.True(Kit.Find("NickOkBtn").GetComponent<Button>().interactable);
	}

	[Fact]
	public void Job5_GuestLogin() {
		BootMain();
		Kit.Tap("GuestMenuBtn");
		Assert.True(InRoom());
		// A guest gets a generated nickname starting with "Guest" and a tag starting with '#'.
		Assert.StartsWith("Guest", Txt("NicknameText"));
		Assert.StartsWith("#", Kit.Find("AccountTag").GetComponent<Text>().text);
	}

	[Fact]
	public void Job6_SignUpChecksFieldsAndRegisters() {
		string mail = NewMail();
		BootMain();
		Kit.Tap("SignUpBtn");
		Assert.True(Shown("SignUpCanvas"));
		// Each field is typed bad, then good. The outline flags it while the value is rejected and
		// clears once it passes; for example, "pass7" in the check field does not match "pass6".
		foreach (var (field, bad, good) in new[] { ("SignEmailField", "nope", mail), ("SignPwField", "abc", "pass6"),
				("SignPwCheckField", "pass7", "pass6"), ("SignNickField", "new*", "Sam") }) {
			Kit.Type(field, bad);
			Assert.True(Outlined(field), field);
			Kit.Type(field, good);
			Assert.False(Outlined(field), field);
		}
		// A successful sign-up closes the form and carries the new address and password into the
		// login fields.
		Kit.Tap("SignUpOkBtn");
		Assert.True(Until(() => !Shown("SignUpCanvas")));
		Assert.Equal(mail, Fld("EmailField"));
		Assert.Equal("pass6", Fld("PasswordField"));
	}

	[Fact]
	public void Job6_SignUpMistakes() {
		string mail = NewMail();
		Register(mail, "pass1", "Old");
		BootMain();
		Kit.Tap("SignUpBtn");
		// Fill types all four fields and expects the error for the first bad one. Each call below
		// corrects one more field, so the errors come in order: e-mail, password, matching check,
		// nickname, then the existing account.
		void Fill(string m, string pw, string check, string nick, string key, bool back = false) {
			Engine.Run(1.1f);     // the form is locked a second after each Sign up
			Kit.Type("SignEmailField", m); Kit.Type("SignPwField", pw); Kit.Type("SignPwCheckField", check); Kit.Type("SignNickField", nick);
			Kit.Tap("SignUpOkBtn");
			if (back) {           // Back over the error: closing the quit prompt shows the error again
				Assert.True(Until(() => Shown("ErrorText")));
				Kit.Back();
				Assert.True(Until(() => Shown("QuitPnl"), 3));
				Kit.Tap("QuitCloseBtn");
			}
			Error(key);
		}
		Fill("bad", "abc", "x", "a!", "NotEmail");         // the first bad field only
		Fill(mail, "abc", "x", "a!", "NotPwd");
		Fill(mail, "pass1", "pass2", "a!", "NotMatchPwd");
		Fill(mail, "pass1", "pass1", "a!", "SignNotNick");
		// All fields now pass, but this address was registered at the start, so the answer is
		// ExistUser.
		Fill(mail, "pass1", "pass1", "Neo", "ExistUser", back: true);
		Assert.True(Kit.Find("SignUpOkBtn").GetComponent<Button>().interactable);   // its close unlocked the form
	}

	/// <summary>
	/// Waits up to 20 s for the server to log a reset mail to this address, then takes the digits
	/// after "code" from the newest such line. Regex.Escape stops the '.' in the address from
	/// matching any character. If no digits follow, the result is an empty string.
	/// </summary>
	static string ResetCode(Harness h, string mail) {
		Assert.True(h.WaitOutput("mail to " + Regex.Escape(mail) + ": reset code", 20));
		return Regex.Match(h.Output.Last(l => l.Contains("mail to " + mail)), @"code (\d+)").Groups[1].Value;
	}

	[Fact]
	public void Job7_PasswordResetThenLogin() {
		string mail = NewMail();
		Register(mail, "oldpw", "Pat#5");
		BootMain();
		Kit.Tap("PWResetBtn");
		Kit.Type("PwEmailField", mail);
		// Each step reveals the next field only once the previous one is accepted: address, mailed
		// code, new password.
		Kit.Tap("PwEmailBtn");
		string code = ResetCode(h, mail);
		Assert.True(Until(() => Shown("PwCodeField")));
		Kit.Type("PwCodeField", code);
		Kit.Tap("PwCodeBtn");
		Assert.True(Until(() => Shown("PwNewField")));
		Kit.Type("PwNewField", "newpw7");
		Kit.Tap("PwNewBtn");
		Assert.True(Until(() => !Shown("PWResetCanvas")));
		Login(mail, "newpw7");
		Assert.True(InRoom());
	}

	[Fact]
	public void Job7_PasswordResetMistakes() {
		string mail = NewMail();
		Register(mail, "oldpw", "Pat#6");
		BootMain();
		Kit.Tap("PWResetBtn");
		Kit.Type("PwEmailField", "no-mail");
		Kit.Tap("PwEmailBtn");
		Error("AgainEmail");
		Kit.Type("PwEmailField", mail);
		Kit.Tap("PwEmailBtn");
		string code = ResetCode(h, mail);
		Assert.True(Until(() => Shown("PwCodeField")));
		// Guarantees a wrong code: 4321 if the mailed code is 1234, otherwise 1234.
		Kit.Type("PwCodeField", code == "1234" ? "4321" : "1234");
		Kit.Tap("PwCodeBtn");
		Error("IncorrectCode");
		Kit.Type("PwCodeField", code);
		Kit.Tap("PwCodeBtn");
		Assert.True(Until(() => Shown("PwNewField")));
		Kit.Type("PwNewField", "abc");
		Kit.Tap("PwNewBtn");
		// The short new password "abc" is refused with AgainPwd.
		Error("AgainPwd");
	}

	[Fact]
	public void Job8_QuitPanelAndGoogleSignIn() {
		BootMain();
		// Back on Main opens the quit prompt, and closing it must leave neither the prompt nor an
		// error canvas.
		Kit.Back();
		Assert.True(Until(() => Shown("QuitPnl"), 3));
		Kit.Tap("QuitCloseBtn");
		Assert.True(Until(() => !Shown("QuitPnl") && !Shown("ErrorCanvas"), 3));
		Kit.Back();
		Kit.Tap("QuitOkBtn");
		// Confirming sets QuitRequested on the engine, which the test reads instead of exiting.
		Assert.True(Engine.QuitRequested);

		BootMain();
		Kit.Tap("GoogleLoginBtn");
		// The Google button closes the social panel and lands on the nickname panel.
		Assert.True(Until(() => !Shown("SocialPnl") && Shown("NickPnl"), 3));
	}
}
