// The example host's toolkit: builds scene objects in code (as a scene file would) and plays the user's part
// (tap, type, press, release, Back, wait) on the engine stand-in; Print gives the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHost;

public static class Kit {
	// ---- building ----
	public static GameObject Obj(string name, Transform parent = null, bool active = true) {
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		if (!active) go.SetActive(false);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	public static Text Txt(string name, Transform parent, string text = "") {
		var t = Add<Text>(Obj(name, parent));
		t.text = text;
		return t;
	}

	public static Image Img(string name, Transform parent, string sprite = null) {
		var i = Add<Image>(Obj(name, parent));
		if (sprite != null) i.sprite = Spr(sprite);
		return i;
	}

	// A button with an Image; a label goes into a child Text named "Text", as Unity's default button.
	public static Button Btn(string name, Transform parent, UnityAction onClick = null, string label = null) {
		var go = Obj(name, parent);
		Add<Image>(go);
		var b = Add<Button>(go);
		if (onClick != null) b.onClick.AddListener(onClick);
		if (label != null) Txt("Text", go.transform, label);
		return b;
	}

	// An input field with its child "Text" (textComponent) and "Placeholder", as Unity's default field.
	public static InputField Field(string name, Transform parent) {
		var go = Obj(name, parent);
		Add<Image>(go);
		var f = Add<InputField>(go);
		f.textComponent = Txt("Text", go.transform);
		f.placeholder = Txt("Placeholder", go.transform);
		return f;
	}

	public static Toggle Tgl(string name, Transform parent, bool isOn = false, UnityAction<bool> onChange = null) {
		var go = Obj(name, parent);
		Add<Image>(go);
		var t = Add<Toggle>(go);
		t.isOn = isOn;
		if (onChange != null) t.onValueChanged.AddListener(onChange);
		return t;
	}

	public static Slider Sld(string name, Transform parent) { return Add<Slider>(Obj(name, parent)); }
	public static Scrollbar Bar(string name, Transform parent) { return Add<Scrollbar>(Obj(name, parent)); }

	// The editor on go with that AnimName (one is added if none), so Pop and Move with one name share an editor.
	static UiAnimationEditor Editor(GameObject go, string animName) {
		foreach (var e in go.GetComponents<UiAnimationEditor>()) if (e.AnimName == animName) return e;
		var u = go.AddComponent<UiAnimationEditor>();
		u.AnimName = animName;
		return u;
	}

	// Pop on go itself: grows to 1.1 and settles at 1 (about 10 ticks), pop-down shrinks to 0 likewise.
	public static UiAnimationEditor Pop(GameObject go, string animName = null) {
		var u = Editor(go, animName);
		u.popUiOn = true; u.popUiObj = go.transform;
		u.popSpd = 0.1f; u.popAccel = 1.05f; u.popHighlightSize = 0.1f;
		u.popUpSize = 1f; u.popDownSize = 0f; u.popStartDelay = 0f; u.popRepeatDelay = 0.02f;
		return u;
	}

	// Move of go from where it is now to arrive (local position), in 0.25 s; reverse goes back to where it is now.
	public static UiAnimationEditor Move(GameObject go, Vector3 arrive, string animName = null) {
		var u = Editor(go, animName);
		u.moveUiOn = true; u.moveObj = (RectTransform)go.transform;
		u.arrivePos = arrive; u.moveUiSpd = 4f; u.moveUiStartDelay = 0f;
		u.moveFowardCurve = AnimationCurve.Linear(0, 0, 1, 1);
		u.backupStartPos = u.moveObj.localPosition; // Awake ran before these were set
		return u;
	}

	public static Sprite Spr(string name) { return new Sprite(name); }
	public static AudioClip Clip(string name) { return new AudioClip(name); }

	// ---- the user's part ----
	// The active object of that name; when several share it, the one under the newest root (the current scene's
	// before DontDestroyOnLoad ones from earlier scenes), then the shallowest.
	public static GameObject Find(string name) {
		var all = Engine.AllObjects().ToList();
		var roots = all.Where(g => g.transform.parent == null).ToList();
		GameObject best = null;
		int bestRoot = -1;
		foreach (var g in all)
			if (g.name == name && g.activeInHierarchy) {
				int r = roots.IndexOf(g.transform.root.gameObject);
				if (r > bestRoot) { best = g; bestRoot = r; }
			}
		return best;
	}

	static GameObject Need(string name) {
		var go = Find(name);
		if (go == null) Console.WriteLine("no active object named " + name);
		return go;
	}

	static void Frames() { for (int i = 0; i < 3; i++) Engine.Step(1f / 30f); }

	public static void Tap(string name) {
		var go = Need(name);
		if (go == null) return;
		var b = go.GetComponent<Button>();
		var t = go.GetComponent<Toggle>();
		if (b != null && b.enabled && b.interactable) b.onClick.Invoke();
		else if (t != null && t.enabled && t.interactable) t.isOn = !t.isOn;
		else Console.WriteLine(name + " can't be tapped" + (b != null || t != null ? " (locked)" : ""));
		Frames();
	}

	public static void Type(string name, string text) {
		var go = Need(name);
		if (go == null) return;
		var f = go.GetComponent<InputField>();
		if (f == null || !f.enabled || !f.interactable) { Console.WriteLine(name + " is not an input field that takes text"); return; }
		f.text = text;
		f.onEndEdit.Invoke(f.text);
		Frames();
	}

	public static void Press(string name) {
		var go = Need(name);
		if (go == null) return;
		Engine.PointerDown(go);
		Frames();
	}

	public static void Release(string name) {
		var go = Need(name);
		if (go == null) return;
		Engine.PointerUp(go);
		Frames();
	}

	public static void Back() {
		Engine.PressKey(KeyCode.Escape);
		Engine.Step(1f / 30f);
		Frames();
	}

	// Runs frames in real time, so that the server's answers arrive meanwhile.
	public static void Wait(float seconds) {
		Engine.RunUntil(() => Engine.QuitRequested, seconds, FrameTime(), true);
	}

	// One frame's time at Application.targetFrameRate (30 frames a second when it is not set).
	public static float FrameTime() {
		int fps = Application.targetFrameRate;
		return 1f / (fps > 0 ? fps : 30);
	}

	// ---- the screen ----
	public static string Print() {
		var sb = new StringBuilder();
		sb.Append("== ").Append(Engine.ActiveSceneName).Append(" ==\n");
		foreach (var go in Engine.AllObjects().ToList())
			if (go != null && go.transform.parent == null) Node(go, 0, sb);
		lock (Engine.Records) {
			foreach (var r in Engine.Records) sb.Append("> ").Append(r).Append('\n');
			Engine.Records.Clear();
		}
		return sb.ToString();
	}

	static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
	static string Q(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }

	static bool Shown(Graphic g) { return g != null && g.enabled; }

	// Adds the lines of go and its shown descendants; returns whether anything was added.
	static bool Node(GameObject go, int depth, StringBuilder sb) {
		if (!go.activeSelf || go.transform.localScale.x == 0f) return false;
		var items = new List<string>();
		bool leafOnly = false; // children are folded into this line (inputs; labels of buttons and toggles)
		var txt = go.GetComponent<Text>();
		var img = go.GetComponent<Image>();
		var btn = go.GetComponent<Button>();
		var tgl = go.GetComponent<Toggle>();
		var fld = go.GetComponent<InputField>();
		var sld = go.GetComponent<Slider>();
		var bar = go.GetComponent<Scrollbar>();
		if (fld != null) {
			items.Add("[" + go.name + ": " + fld.text + "]" + (fld.interactable ? "" : " x"));
			leafOnly = true;
		}
		if (btn != null) items.Add("(" + go.name + (btn.enabled && btn.interactable ? "" : " x") + ")");
		if (tgl != null) items.Add((tgl.isOn ? "[x] " : "[ ] ") + go.name + (tgl.enabled && tgl.interactable ? "" : " x"));
		if (fld == null && Shown(txt) && !string.IsNullOrEmpty(txt.text)) items.Add(Q(txt.text));
		if (fld == null && Shown(img) && img.sprite != null)
			items.Add("<" + img.sprite.name + (img.color.a < 1f ? " a=" + F(img.color.a) : "") + (img.fillAmount < 1f ? " fill=" + F(img.fillAmount) : "") + ">");
		if (sld != null) items.Add("slider " + go.name + "=" + F(sld.value));
		if (bar != null) items.Add("scrollbar " + go.name + "=" + F(bar.value));
		var kids = new List<GameObject>();
		for (int i = 0; i < go.transform.childCount; i++) kids.Add(go.transform.GetChild(i).gameObject);
		if ((btn != null || tgl != null) && kids.All(IsLabel)) {
			foreach (var k in kids)
				if (k.activeSelf && Shown(k.GetComponent<Text>()) && k.GetComponent<Text>().text != "") items.Add(Q(k.GetComponent<Text>().text));
			leafOnly = true;
		}
		var sub = new StringBuilder();
		bool any = false;
		if (!leafOnly) foreach (var k in kids) any |= Node(k, depth + 1, sub);
		if (items.Count == 0 && !any) return false;
		sb.Append(' ', depth * 2).Append(any ? go.name + "/" : "").Append(any && items.Count > 0 ? " " : "").Append(string.Join(" ", items)).Append('\n');
		sb.Append(sub);
		return true;
	}

	static bool IsLabel(GameObject k) { return k.transform.childCount == 0 && k.GetComponents<Component>().Count(c => !(c is Transform)) == 1 && k.GetComponent<Text>() != null; }
}
