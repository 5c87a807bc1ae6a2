// Scene Ep2Game (build index 6): the race (DeokpoManager, DeokpoAnimControl, AnimalObjectCtrl): speed buttons, speed
// and state texts, distance gauge with its icon and markers, ready panel and end popup, GameDataFactory.
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes {
	public static void Ep2Game() {
		var holder = PrefabHolder();
		var root = Kit.Obj("Canvas", null, false); // woken once filled, as a loaded scene
		var r = root.transform;
		var go = Kit.Obj("Deokpo", r);
		Animals(go, holder, Kit.Obj("AnimalView", r).transform, Kit.Obj("BushPos", r).transform);
		var dm = Kit.Add<DeokpoManager>(go);
		var da = Kit.Add<DeokpoAnimControl>(go);
		dm.setSpeed = 5; dm.limitMaxSpeed = 30; dm.limitMinSpeed = -10; dm.gaugeSpeed = 5f;
		dm.stunColor = new Color32(255, 80, 80, 255);

		dm.stateText = Kit.Txt("StateText", r);
		dm.chrText = Kit.Txt("CharText", r);
		dm.gameScoreText = Kit.Txt("ScoreText", r, "0");

		// distance gauge: bar, markers and the runner icon that follows iconPos
		var gauge = Kit.Img("DistanceGauge", r, "Gauge");
		dm.gauge = gauge.gameObject.AddComponent<RectTransform>();
		da.markerAnim = new[] { Kit.Img("ObstacleMarker", r, "Obstacle").gameObject, Kit.Img("GoalMarker", r, "Goal").gameObject };
		dm.iconPos = Kit.Obj("GaugeIconPos", gauge.transform).transform;
		var icon = Kit.Img("GaugeIcon", r, "IconFrame").gameObject;
		dm.icon = icon.transform;
		dm.iconTr = Kit.Obj("IconAnimal", icon.transform).transform;

		// speed text and buttons (revealed after the markers)
		da.spdTAnim = Kit.Obj("SpeedPanel", r);
		dm.curSpdT = Kit.Txt("SpeedText", da.spdTAnim.transform, "0km");
		dm.spdUpBtn = Kit.Btn("SpeedUpBtn", r, dm.SpeedUp, "+");
		dm.spdDownBtn = Kit.Btn("SpeedDownBtn", r, dm.SpeedDown, "-");
		foreach (var o in new[] { da.markerAnim[0], da.markerAnim[1], da.spdTAnim, dm.spdUpBtn.gameObject, dm.spdDownBtn.gameObject, icon })
			o.SetActive(false);

		(dm.readyPnl, da.readyAnim, da.endPopup) = ReadyAndEnd(r, "Ep2");

		DataFactory(r, "FarmEp2");
		root.SetActive(true);
	}

	// The ready panel with its popup and the end popup (both popups closed, scale 0), with the episode's sprites.
	static (GameObject, UiAnimationEditor, UiAnimationEditor) ReadyAndEnd(Transform r, string ep) {
		var pnl = Kit.Obj("ReadyPnl", r);
		var readyPop = Kit.Img("ReadyPopup", pnl.transform, ep + "Ready").gameObject;
		readyPop.transform.localScale = Vector3.zero;
		var ready = Kit.Pop(readyPop, "ready");
		var end = Kit.Img("EndPopup", r, ep + "End").gameObject;
		end.transform.localScale = Vector3.zero;
		return (pnl, ready, Kit.Pop(end, "end"));
	}
}
