// Scene Ep3Game (build index 7): the wall run (SansungManger, SansungAnimControl, SansungIconControl,
// SansungChrAnimControl, SansungBullet): lanes "Lane0".."Lane2", the field with the player icon, wall HP pips, texts,
// ready panel and end popup, GameDataFactory.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The lanes' event triggers of the scene file: pointer down/up call SansungManger.ClickButtonDown/Up(lane).
class LaneTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public int lane;
	public void OnPointerDown(PointerEventData e) { SansungManger.instance.ClickButtonDown(lane); }
	public void OnPointerUp(PointerEventData e) { SansungManger.instance.ClickButtonUp(lane); }
}

static partial class Scenes {
	public static void Ep3Game() {
		var holder = PrefabHolder();
		var root = Kit.Obj("Canvas", null, false); // woken once filled, as a loaded scene
		var r = root.transform;
		var go = Kit.Obj("Sansung", r);
		Animals(go, holder, Kit.Obj("AnimalView", r).transform, Kit.Obj("BushPos", r).transform);
		var sm = Kit.Add<SansungManger>(go);
		var sa = Kit.Add<SansungAnimControl>(go);
		sm.stateText = Kit.Txt("StateText", r);
		sm.chrText = Kit.Txt("CharText", r);
		sm.gameScoreText = Kit.Txt("ScoreText", r, "0");

		// field: lane origins, fire places, the wall target and the player icon
		var field = Kit.Obj("Field", r).transform;
		Transform Place(string n, float x, float y) { var t = Kit.Obj(n, field).transform; t.localPosition = new Vector3(x, y, 0); return t; }
		var ic = Kit.Add<SansungIconControl>(Kit.Obj("IconControl", r));
		ic.origins = new Transform[3]; sm.firePos = new Transform[3];
		for (int i = 0; i < 3; i++) { ic.origins[i] = Place("Origin" + i, -200 + 200 * i, -300); sm.firePos[i] = Place("Fire" + i, -200 + 200 * i, 200); }
		ic.origin = ic.origins[1];
		ic.originPos = Place("OriginPos", 0, -300);
		ic.sansungTarget = Place("WallTarget", 0, 500);
		ic.playerIcon = Kit.Img("PlayerIcon", field, "PlayerIcon").transform;
		ic.playerIcon.localPosition = ic.originPos.localPosition;
		sm.iconTr = Kit.Obj("IconAnimal", ic.playerIcon).transform;
		ic.explo = Kit.Img("Explosion", field, "Explosion").gameObject;
		ic.explo.SetActive(false);
		ic.iconSpeed = 1000f; ic.flySpeed = 1200f; ic.returnSpeed = 1200f;
		sm.iconControl = ic;

		var ca = Kit.Add<SansungChrAnimControl>(Kit.Obj("ChrAnim", r));
		ca.firePos = Kit.Obj("ShotPos", ca.transform).transform;
		ca.shotEffect = Kit.Obj("ShotEffect", ca.transform, false);
		sm.stateAnim = ca;

		// lanes, wired through their event triggers
		var lanes = Kit.Obj("Lanes", r);
		sa.btns = lanes;
		sm.buttons = new Button[3];
		for (int i = 0; i < 3; i++) {
			sm.buttons[i] = Kit.Btn("Lane" + i, lanes.transform);
			sm.buttons[i].GetComponent<Image>().sprite = Kit.Spr("Lane");
			Kit.Add<LaneTrigger>(sm.buttons[i].gameObject).lane = i;
		}

		// wall HP: ten pips and "+N" beyond ten
		sm.vrHps = Kit.Obj("WallHp", r).transform;
		for (int i = 0; i < 10; i++) Kit.Img("HpPip" + i, sm.vrHps, "HpOff");
		sm.hpPointSpr = new[] { Kit.Spr("HpLost"), Kit.Spr("HpUnused"), Kit.Spr("HpFull") };
		sm.hpMorePointText = Kit.Txt("HpMoreText", r);
		sm.hpMorePointText.gameObject.SetActive(false);
		sa.fallGauge = new Image[0];
		sa.fallGaugeObj = Kit.Obj("FallGauge", r, false);

		var bullet = Kit.Obj("Bullet", field);
		var sbu = Kit.Add<SansungBullet>(bullet);
		sbu.tr = bullet.transform;
		sbu.bulletImg = Kit.Add<Image>(bullet);
		sbu.bulletImg.sprite = Kit.Spr("Bullet");
		sbu.bulletImg.enabled = false;
		sm.bullet = sbu;
		Kit.Add<BoxCollider2D>(bullet).size = new Vector2(10, 10);
		var gauge = Kit.Add<BoxCollider2D>(Place("Gauge", 0, 800).gameObject);   // the wall gauge the bullet hits
		gauge.tag = "Gauge"; gauge.size = new Vector2(200, 100);

		(sm.readyPnl, sa.readyPopup, sa.endPopup) = ReadyAndEnd(r, "Ep3");

		DataFactory(r, "FarmEp3");
		root.SetActive(true);
	}
}
