// The example's start: the Start scene's splash, then its touch message opens Main; the Connect scene starts on its own.
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class HostTests : IClassFixture<Harness> {
	[Fact]
	public void SplashThenTouchOpensMain() {
		Harness.Boot("Start");
		Engine.Step();
		Assert.False(Kit.Find("TouchMsg").GetComponent<Button>().interactable);
		Assert.True(Engine.RunUntil(() => Kit.Find("TouchMsg").GetComponent<Button>().interactable, 60, realTime: false));
		Kit.Tap("TouchMsg");
		Assert.True(Engine.RunUntil(() => Engine.ActiveSceneName == "Main", 10));
	}

	[Fact]
	public void ConnectSceneStarts() {
		Harness.Boot("Connect");
		Engine.Run(1);
		Assert.Equal("Connect", Engine.ActiveSceneName);
		Assert.NotNull(Object.FindObjectOfType<ConnectManager>());
	}
}
