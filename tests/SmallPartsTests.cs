// Issue 11, jobs 28-29: the localization resource loader and slider argument, and the small views (AfterRound,
// DynamicScrollRect, LoadingAnimCtrl, MessageBlink, SansungBullet) and the panels' queued pops and slides
// (UiAnimationEditor), built with Kit as their scenes build them.
using System.IO;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class SmallPartsTests {
	// Inactive while its fields are filled (as a scene is loaded), then switched on.
	static T Part<T>(string name, System.Action<T> fill) where T : Component {
		var go = Kit.Obj(name, null, false);
		var c = Kit.Add<T>(go);
		fill(c);
		go.SetActive(true);
		return c;
	}

	[Fact]
	public void Job28_LoaderGivesLanguagesSpritePhrasesAndTheSliderArgument() {
		Harness.Boot("Main");
		LeanLocalization.CurrentLanguage = "English";
		var loader = Scenes.Localization();
		Assert.Equal(new[] { "English", "Korean" }, loader.langaugeList);
		Assert.Matches(@"^\(\d{6}\) \d\d:\d\d:\d\d$", loader.saveDateTime);
		Assert.Equal("NoReady_en", LeanLocalization.GetTranslationObject("NoReady").name);
		LeanLocalization.CurrentLanguage = "Korean";
		Assert.Equal("Ready_ko", LeanLocalization.GetTranslationObject("Ready").name);
		LeanLocalization.CurrentLanguage = "English";
		SceneManager.LoadScene("FarmDefenseCharsel");
		Engine.Run(0.3f);
		Assert.Equal("Ready_en", Object.FindObjectOfType<SelectManager>().btnReady.GetComponent<Image>().sprite.name);

		var empty = Directory.CreateTempSubdirectory().FullName;   // no Resources/LocalizationResources there
		Engine.DataPath = empty;
		try { loader.getResource(); } finally { Engine.DataPath = null; }
		Assert.Equal("Error", loader.saveDateTime);
		// fewer file suffixes than languages: the languages that have one still get their sprites
		loader.fileLangauge = new System.Collections.Generic.List<string> { "_en" };
		loader.getResource();
		Assert.Equal("Ready_en", LeanLocalization.GetTranslationObject("Ready").name);

		// slider value as the text's argument: at start and on change (the scene wires onValueChanged)
		loader.GetComponent<LeanLocalization>().AddPhrase("Volume").Translations.Add(new LeanTranslation { Language = "English", Text = "Volume {0}" });
		var text = Part<Text>("VolumeText", t => Kit.Add<LeanLocalizedTextArgs>(t.gameObject).PhraseName = "Volume");
		var slider = Kit.Sld("VolumeSlider", null);
		slider.value = 0.5f;
		var arg = Part<LeanSliderToArg>("SliderToArg", a => { a.Slider = slider; a.LocalizedTextArgs = text.GetComponent<LeanLocalizedTextArgs>(); });
		slider.onValueChanged.AddListener(arg.OnValueChanged);
		Assert.Equal("Volume 0.5", text.text);
		slider.value = 0.25f;
		Assert.Equal("Volume 0.25", text.text);
	}

	[Fact]
	public void Job29_SmallViews() {
		Harness.Boot("Start");
		// AfterRound: one view only
		var ar = Part<AfterRound>("AfterRound", a => { a.vr = Kit.Obj("VR"); a.phone = Kit.Obj("Phone"); });
		ar.IsVR(true);
		Assert.True(ar.vr.activeSelf && !ar.phone.activeSelf);
		ar.IsVR(false);
		Assert.True(!ar.vr.activeSelf && ar.phone.activeSelf);

		// DynamicScrollRect: content = 2 x 1 views, each page one view
		var ds = Part<DynamicScrollRect>("Scroll", d => {
			((RectTransform)d.transform).sizeDelta = new Vector2(1080, 600);
			d.content = (RectTransform)Kit.Obj("Content", d.transform).transform;
			d.contentValues = new[] { (RectTransform)Kit.Obj("P1", d.content).transform, (RectTransform)Kit.Obj("P2", d.content).transform };
			d.widthX = 2;
		});
		Engine.Step();
		Assert.Equal(new Vector2(2160, 600), ds.content.sizeDelta);
		Assert.All(ds.contentValues, p => Assert.Equal(new Vector2(1080, 600), p.sizeDelta));

		// LoadingAnimCtrl: Run on each animal every time it is enabled
		var la = Part<LoadingAnimCtrl>("Loading", l => l.animals = new[] { Kit.Add<Animator>(Kit.Obj("Goat")).gameObject, Kit.Add<Animator>(Kit.Obj("Pig")).gameObject });
		la.gameObject.SetActive(false);
		la.gameObject.SetActive(true);
		Assert.Equal(2, Engine.Records.Count(r => r == "trigger Run (Goat)"));

		// MessageBlink: fades in to full and out again while enabled; off when disabled
		var img = Part<Image>("Msg", i => { Kit.Add<Button>(i.gameObject); Kit.Add<MessageBlink>(i.gameObject); });
		float top = 0, after = 1;
		for (int i = 0; i < 120; i++) { Engine.Step(1f / 30f); if (top == 1f) after = System.Math.Min(after, img.color.a); top = System.Math.Max(top, img.color.a); }
		Assert.True(top == 1f && after < 0.5f);
		img.gameObject.SetActive(false);
		Assert.False(img.enabled || img.GetComponent<Button>().enabled);

		// SansungBullet (started as SansungManger.StartSign starts it): from the target up to the "Gauge" collider,
		// hidden on the hit, again 0.5 s later, until stopped
		var gauge = Kit.Add<BoxCollider2D>(Kit.Obj("Gauge"));
		gauge.tag = "Gauge"; gauge.size = new Vector2(200, 100); gauge.transform.localPosition = new Vector3(0, 300, 0);
		var b = Part<SansungBullet>("Bullet", s => { s.tr = s.transform; s.bulletImg = Kit.Add<Image>(s.gameObject); Kit.Add<BoxCollider2D>(s.gameObject).size = new Vector2(10, 10); });
		var from = new Vector3(0, -100, 0);
		b.StartFireBullet(from);
		Engine.Run(1.9f);
		Assert.True(!b.bulletImg.enabled && b.tr.localPosition == from);
		Assert.True(Engine.RunUntil(() => b.bulletImg.enabled, 1f, realTime: false));
		float top2 = 0;
		Assert.True(Engine.RunUntil(() => { top2 = System.Math.Max(top2, b.tr.localPosition.y); return !b.bulletImg.enabled; }, 1f, realTime: false));
		Assert.True(top2 >= 245f && top2 < 400f);   // stopped at the gauge, short of the path's end
		Assert.True(Engine.RunUntil(() => b.bulletImg.enabled, 1f, realTime: false));
		b.StopFireBullet();
		Engine.Run(3f);
		Assert.True(!b.fire && !b.bulletImg.enabled);

		// UiAnimationEditor (a panel's pop and slide as Kit sets them): requests made while another pop or slide runs
		var pnl = Kit.Obj("Pnl");
		var pop = Kit.Pop(pnl);
		pop.popUpUiPlay();
		Engine.Step(1f / 30f);
		pop.popDownUiPlay();                         // queued behind the pop-up, then the panel is hidden and shown again
		pnl.SetActive(false); pnl.SetActive(true);
		Engine.Run(1f);
		pop.btn_popDownSetActiveFalse(pnl);          // a later close still plays and hides the panel
		Assert.True(Engine.RunUntil(() => !pnl.activeSelf, 2f, realTime: false));
		var mv = Kit.Move(Kit.Obj("Slide"), new Vector3(100, 0, 0));
		mv.moveForwardUiPlay();
		Engine.Run(0.1f);
		var at = Vector3.one;
		mv.executeMethodAfterMove(() => at = mv.moveObj.localPosition, reverse: true);   // the action waits for the slide back
		Engine.Run(1f);
		Assert.Equal(Vector3.zero, at);
		mv.moveForwardUiPlay();
		Engine.Run(0.1f);
		mv.moveUiReversePlay(); mv.moveForwardUiPlay();   // both queued: back, then out again
		Engine.Run(1.5f);
		Assert.Equal(new Vector3(100, 0, 0), mv.moveObj.localPosition);
	}
}
