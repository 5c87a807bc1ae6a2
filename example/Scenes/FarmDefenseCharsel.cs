// Scene FarmDefenseCharsel (build index 3): the animal pick and ready screen (SelectManager, SelectCharacterOnServer,
// FarmSelAnimationCtrl), the ten icons "<index>_<Name>", the model and name plate, the ready button and the vote result.
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes {
	/// <summary>
	/// Builds the pick screen under an inactive root, so every reference below is assigned before
	/// any component on it wakes.
	/// </summary>
	public static void FarmDefenseCharsel() {
		var root = Kit.Obj("Canvas", null, false); // woken once filled, as a loaded scene
		var r = root.transform;
		var bg = Kit.Img("Background", r);
		var titles = new GameObject[3];
		string[] games = { "FarmDefense", "Ep2", "Ep3" };
		// One title per game, in the same order as the three background sprites given to
		// SelectManager; all start hidden.
		for (int g = 0; g < 3; g++) titles[g] = Kit.Img("Title" + games[g], r, "Title" + games[g]).gameObject;
		foreach (var t in titles) t.SetActive(false);

		// character frame: model, name plate and name bar
		var frame = Kit.Obj("CharFrame", r);
		Kit.Pop(frame, "chrFrame");
		var nameBar = Kit.Img("NameBar", frame.transform, "NameBar");
		var chrObj = Kit.Add<CharacterObj>(Kit.Obj("Model", frame.transform));
		// Index i of the models, the name plates and the icons below all refer to AnimalNames[i],
		// so the ten arrays must stay in that order.
		for (int i = 0; i < 10; i++) chrObj.chrObjs[i] = Animal(i, chrObj.transform);
		var chrName = Kit.Add<CharacterName>(Kit.Obj("NamePlate", frame.transform));
		chrName.chrName = new Image[10];
		for (int i = 0; i < 10; i++) chrName.chrName[i] = Kit.Img("Name" + AnimalNames[i], chrName.transform, "Name" + AnimalNames[i]);
		var ready = Kit.Img("ReadyImg", frame.transform, "ReadyMark").gameObject;
		ready.SetActive(false);

		// the ten animal icons: highlight (mine) and taken (another phone's) marks
		var icons = Kit.Obj("Icons", r);
		var sc = Kit.Add<SelectCharacterOnServer>(Kit.Obj("SelectCharacterOnServer", r));
		sc.characterIcon = new System.Collections.Generic.List<GameObject>();
		sc.characterSelect = new System.Collections.Generic.List<GameObject>();
		sc.otheruserSelect = new System.Collections.Generic.List<GameObject>();
		for (int i = 0; i < 10; i++) {
			// Icon names are the index, an underscore and the animal name; for i = 3 that is "3_"
			// followed by AnimalNames[3].
			string n = i + "_" + AnimalNames[i];
			var b = Kit.Btn(n, icons.transform);
			b.GetComponent<Image>().sprite = Kit.Spr("Icon" + AnimalNames[i]);
			var sel = Kit.Add<SelectableCharacter>(b.gameObject);
			b.onClick.AddListener(sel.SelectThisCharacter);
			Kit.Add<Animator>(b.gameObject);
			Kit.Pop(b.gameObject, "animal");
			sc.characterIcon.Add(b.gameObject);
			// characterIcon, characterSelect and otheruserSelect are parallel lists: entry i of
			// each belongs to the same icon, and both marks are that icon's hidden children.
			sc.characterSelect.Add(Kit.Img(n + "_Mine", b.transform, "SelectedFrame").gameObject);
			sc.otheruserSelect.Add(Kit.Img(n + "_Taken", b.transform, "TakenMark").gameObject);
			sc.characterSelect[i].SetActive(false);
			sc.otheruserSelect[i].SetActive(false);
		}
		sc.chrNameBar = nameBar;

		// ready button, its messages and the loading image
		var btnReady = Kit.Btn("ReadyBtn", r);
		Kit.Add<Animator>(btnReady.gameObject);
		Kit.Pop(btnReady.gameObject, "readybtn");
		var loading = Kit.Img("LoadingImg", r, "Loading").gameObject;
		loading.SetActive(false);
		// A sprite-only button that hides itself on tap and starts hidden, for one-off messages.
		GameObject Notice(string name, string sprite) { // closes on tap
			var b = Kit.Btn(name, r);
			b.GetComponent<Image>().sprite = Kit.Spr(sprite);
			b.onClick.AddListener(() => b.gameObject.SetActive(false));
			b.gameObject.SetActive(false);
			return b.gameObject;
		}
		var sm = Kit.Add<SelectManager>(Kit.Obj("SelectManager", r));
		sm.chrObj = chrObj; sm.chrName = chrName; sm.imgLoading = loading; sm.imgReady = ready;
		sm.imgAlReady = Notice("AlreadyImg", "Already");
		sm.imgNotSelect = Notice("NotSelectedImg", "NotSelected");
		sm.btnReady = btnReady;
		sm.sprReady = Kit.Spr("Ready"); sm.sprNoReady = Kit.Spr("NoReady");
		sm.backGroundImg = bg;
		sm.backGroundSpr = new[] { Kit.Spr("BgFarmDefense"), Kit.Spr("BgEp2"), Kit.Spr("BgEp3") };
		sm.titleImg = titles;

		// vote result (headset vote), popped in when the vote is over
		var vote = Kit.Obj("VoteCanvas", r);
		sc.voteCanvas = vote;
		sc.votePnl = Kit.Obj("VotePnl", vote.transform);
		sc.countdown = Kit.Txt("Countdown", sc.votePnl.transform);
		var result = Kit.Img("VoteResultPnl", vote.transform, "VoteResult").gameObject;
		// At scale 0 Kit.Print skips the panel and all its children until the "voteResult" pop
		// grows it.
		result.transform.localScale = Vector3.zero;
		sc.voteResultPnl = result;
		sc.resultText = Kit.Txt("VoteResultText", result.transform);
		var fa = Kit.Add<FarmSelAnimationCtrl>(Kit.Obj("FarmSelAnimationCtrl", r));
		fa.voteResult = Kit.Pop(result, "voteResult");
		// The close button runs FarmSelAnimationCtrl.offVoteResult, which only exists once fa is
		// added above.
		sc.voteCloseBtn = Kit.Btn("VoteCloseBtn", result.transform, fa.offVoteResult, "OK").gameObject;
		sc.voteCloseBtn.SetActive(false);

		// Waking the root last runs every component's startup together, with all their fields
		// already filled.
		root.SetActive(true);
	}
}
