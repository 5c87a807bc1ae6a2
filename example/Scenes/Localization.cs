// The "LeanLocalization" object with its PriveVan.LeanLocalizationResourceLoader, as the scene holding it is saved: the
// editor's tooling fills the [GetComponent] fields and its two context-menu commands ("Get Localization Langauge",
// "Get Localization Resource") ran before saving, so the sprite phrases of Resources/LocalizationResources (Ready,
// NoReady) are in its Phrases. Kept across scenes (DestroyAll on logout clears it with the other managers).
using System.Collections.Generic;
using Lean.Localization;
using PriveVan;
using static Kit;

static partial class Scenes {
	public static LeanLocalizationResourceLoader Localization() {
		var go = Obj("LeanLocalization");
		var loc = Add<LeanLocalization>(go);
		loc.Languages = new List<string> { "English", "Korean" };
		var loader = Add<LeanLocalizationResourceLoader>(go);
		loader.fileLangauge = new List<string> { "_en", "_ko" };   // file names: <phrase>_en.png, <phrase>_ko.png
		GetComponentAttribute.Fill(loader);
		loader.getLangauges();
		loader.getResource();
		DontDestroyOnLoadManager.DontDestroyOnLoad(go);
		return loader;
	}
}
