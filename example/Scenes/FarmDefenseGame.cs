// Scene FarmDefenseGame (build index 4): the lane controller (SocketButton with AnimalObjectCtrl, EnemyAnim and the
// eat sound), lane buttons "0".."2" (ButtonC), state/score/name texts, stun gauge, phone/HMD/end panels, GameDataFactory.
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes {
	public static void FarmDefenseGame() {
		var holder = PrefabHolder();
		var root = Kit.Obj("Canvas", null, false); // woken once filled, as a loaded scene
		var r = root.transform;
		var view = Kit.Obj("AnimalView", r).transform;
		var bushPos = Kit.Obj("BushPos", r).transform;

		var go = Kit.Obj("SocketButton", r);
		Animals(go, holder, view, bushPos);
		Kit.Add<EnemyAnim>(go);
		Kit.Add<AudioSource>(go).clip = Kit.Clip("EatLoop");
		var sb = Kit.Add<SocketButton>(go);
		sb.upColor32 = new Color32(255, 255, 255, 255);
		sb.downColor32 = new Color32(150, 150, 150, 255);

		var lanes = Kit.Obj("Lanes", r);
		sb.objs = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			var b = Kit.Btn(i.ToString(), lanes.transform);
			b.GetComponent<Image>().sprite = Kit.Spr("Lane");
			var c = Kit.Add<ButtonC>(b.gameObject);
			c.upC32 = sb.upColor32; c.dwnC32 = sb.downColor32;
			sb.objs[i] = b.gameObject;
		}
		sb.stateTxt = Kit.Txt("StateText", r);
		sb.scoreText = Kit.Txt("ScoreText", r, "0");
		sb.chrText = Kit.Txt("CharText", r);

		// stun gauge: its pips light one by one while it is enabled
		var gauge = Kit.Obj("StunGauge", r);
		var pips = Kit.Obj("StunGaugeImg", gauge.transform);
		for (int i = 0; i < 19; i++) Kit.Img("StunPip" + i, pips.transform, "StunPip").gameObject.SetActive(false);
		var stunText = Kit.Txt("StunText", gauge.transform).gameObject;
		var sg = gauge.AddComponent<StunGauge>();
		sg.stunDelay = 7f; sg.stunImg = pips; sg.stunText = stunText;
		sb.stunCnt = sg;

		sb.pnlPhone = Kit.Img("PhonePanel", r, "WaitHeadset").gameObject;
		sb.pnlHMD = Kit.Img("HMDPanel", r, "HeadsetView").gameObject;
		sb.pnlEnd = Kit.Img("EndPanel", r, "GameEnd").gameObject;

		DataFactory(r, "FarmDefense");
		root.SetActive(true);
	}

	// A GameDataFactory with its serialized (private) gameName filled, as the scene file does.
	static void DataFactory(Transform r, string game) {
		var f = Kit.Add<GameDataFactory>(Kit.Obj("GameDataFactory", r));
		typeof(GameDataFactory).GetField("gameName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(f, game);
	}
}
