// Issue 10, jobs 26-27: the Connect screen (network check, room code, game panels, carousel, ReMain, quit and the
// studio's page) through the example's Connect scene and the stand-in server.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHost;
using Xunit;
using static Flow;

public class ConnectTests : IClassFixture<Harness> {
	readonly Harness h;
	public ConnectTests(Harness h) { this.h = h; }

	static ConnectManager M => ConnectManager.instance;
	static void Connected() { Harness.Boot("Connect"); Assert.True(Until(() => M.connect)); }

	// The built example as a child process (AppQuit kills its process); stdin stays open, so only the app ends it.
	static int RunExample(params string[] lines) {
		var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
		psi.ArgumentList.Add("Connect");
		psi.Environment["PLAYER_PREFS"] = Path.Combine(Path.GetTempPath(), "farmpad-test-" + Guid.NewGuid().ToString("N") + ".json");
		using var p = Process.Start(psi);
		p.OutputDataReceived += (s, e) => { };
		p.BeginOutputReadLine();
		foreach (var l in lines) p.StandardInput.WriteLine(l);
		p.StandardInput.Flush();
		bool exited = p.WaitForExit(40000);
		if (!exited) p.Kill(true);
		Assert.True(exited, "the example did not quit");
		return p.ExitCode;
	}

	[Fact]
	public void Job26_ConnectionEnablesStartAndMakesThePlayer() {
		Connected();
		Assert.False(M.loadingT.gameObject.activeSelf);
		Assert.True(M.touch.activeSelf && M.startBtn.interactable);
		Assert.True(PlayerManager.instance != null && PlayerManager.instance.idx == -1 && PlayerManager.instance.room == "");
		Engine.Run(5.5f);
		Assert.False(M.failPnl.activeSelf);
	}

	[Fact]
	public void Job26_FailuresAndRefusals() {
		// server down: the failure panel after 5 s; its quit button ends the app (a process of its own)
		h.Stop();
		try {
			Harness.Boot("Connect");
			Engine.Run(4.5f);
			Assert.False(M.failPnl.activeSelf);
			Engine.Run(1f);
			Assert.True(M.failPnl.activeSelf);
			Assert.NotEqual(0, RunExample("wait 8", "tap FailQuitBtn"));   // killed, not the normal end (0)
		} finally { h.Restart(); }

		// under six characters Connect stays locked; a wrong code shows the room error, which closes again
		Connected();
		Kit.Tap("StartBtn");
		Assert.True(Until(() => Kit.Find("RoomNumField") != null));
		Kit.Type("RoomNumField", "12345");
		Assert.False(M.connectBtn.interactable);
		Kit.Type("RoomNumField", "000000");
		Kit.Tap("ConnectBtn");
		Assert.True(Until(() => Kit.Find("RoomErrorPnl") != null && M.connectBtn.interactable));
		Kit.Tap("RoomErrorCloseBtn");
		Assert.True(Until(() => Kit.Find("RoomErrorPnl") == null, 5));
	}

	[Fact]
	public void Job27_RoomCodePanelsCarouselReMainAndWebPage() {
		Connected();
		var cp = M.connectPnl.transform;
		Kit.Tap("StartBtn");
		Assert.True(Until(() => !M.startPanel.activeSelf && M.roomNumIn.gameObject.activeSelf, 5));
		Assert.Equal(Vector3.zero, cp.localPosition);

		// carousel: to page 2 by itself after 3 s; toggles; a long drag turns the page, a short one snaps back
		Engine.Run(3.4f);
		Assert.True(M.scrollBar.value == 1f && M.toggles[1].isOn && M.togleNotCheck[0].enabled);
		Kit.Tap("Page1Tgl");
		Assert.Equal(0f, M.scrollBar.value);
		Kit.Press("Carousel"); Engine.Run(1f); Kit.Release("Carousel");
		Assert.True(M.scrollBar.value == 1f && M.toggles[1].isOn);
		Kit.Press("Carousel"); Kit.Release("Carousel");
		Assert.True(M.scrollBar.value == 1f && M.toggles[1].isOn);

		// MSDefense room: sansung panel slides in; exit asks, leaves the room and slides back
		h.Send("open MSDefense 0 314159");
		Assert.True(h.WaitOutput("room 314159 opened", 5));
		Kit.Type("RoomNumField", "314159");
		Kit.Tap("ConnectBtn");
		Assert.True(Until(() => M.connectUiAnim.title[0].activeSelf));
		Assert.True(M.sansungPnl.activeSelf && cp.localPosition.x == 1080f);
		Assert.Equal("SansungExit", M.exitImage.sprite.name);
		Assert.Equal("SansungResult", M.selResultImage.sprite.name);
		Assert.Equal("314159", PlayerManager.instance.room);
		Kit.Tap("SansungExitBtn");
		Kit.Tap("ExitYesBtn");
		Assert.True(h.WaitOutput("left room 314159", 10));
		Assert.True(Until(() => cp.localPosition == Vector3.zero && !M.connectUiAnim.connectPnlAnim.isMovingOn));
		Assert.Equal(-1, PlayerManager.instance.idx);
		Assert.False(M.connectUiAnim.clickblock.activeSelf);

		// DPDefense room: the deokpo panel
		h.Send("open DPDefense 0 271828");
		Assert.True(h.WaitOutput("room 271828 opened", 5));
		Kit.Type("RoomNumField", "271828");
		Kit.Tap("ConnectBtn");
		Assert.True(Until(() => M.connectUiAnim.title[1].activeSelf));
		Assert.True(M.deokpoPnl.activeSelf && cp.localPosition.x == -1080f && M.exitImage.sprite.name == "DeokpoExit");

		// back from a game with backMain: the screen is rebuilt past the start panel, carousel running
		PlayerManager.instance.backMain = true;
		SceneManager.LoadScene("Connect");
		Engine.Run(0.2f);
		Assert.True(!M.startPanel.activeSelf && M.roomNumIn.gameObject.activeSelf && M.connectBtn.gameObject.activeSelf);
		Assert.True(M.connect && M.corAutoScroll != null && !M.connectUiAnim.logo.activeSelf);
		Assert.False(PlayerManager.instance.backMain);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<SocketIOComponent>());

		// the studio's page (credits on the start panel) opens and quits
		Assert.NotEqual(0, RunExample("tap CreditsBtn", "wait 0.5", "tap StudioWebBtn"));
	}
}
