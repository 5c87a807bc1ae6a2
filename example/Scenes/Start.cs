// Start scene: the splash images (BlinkSplashImage) over the title, and the blinking touch message whose button loads Main.
using UnityEngine;
using static Kit;

static partial class Scenes {
	public static void Start() {
		var root = Obj("StartCanvas", null, false);
		Img("Title", root.transform, "Title");
		var sc = Add<SceneController>(Obj("SceneController", root.transform));
		var touch = Btn("TouchMsg", root.transform, () => sc.setNextScene(SceneController.Main));
		touch.GetComponent<UnityEngine.UI.Image>().sprite = Spr("TouchToStart");
		Add<MessageBlink>(touch.gameObject);
		// The splash images, drawn over the rest; BlinkSplashImage reverses their order so image 0 is on top.
		var splash = Add<BlinkSplashImage>(Obj("Splash", root.transform));
		splash.splashImgList = new[] { Img("Splash1", splash.transform, "Splash1"), Img("Splash2", splash.transform, "Splash2") };
		splash.delayTime = new[] { 1f, 1f };
		splash.rate = new[] { 0.01f, 0.01f }; // alpha -0.01 a tick: each fade takes about 100 frames
		splash.conected = new[] { true, true };
		root.SetActive(true);
	}
}
