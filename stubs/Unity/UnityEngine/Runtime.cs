// Stand-in for the Unity player loop (engine not available here): object registry, messages, frame, scenes. Driven by UnityHost.Engine.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	internal static class Runtime {
		internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		internal static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		internal static int building, frame, pendingScene = -1;
		internal static Scene activeScene = new Scene(null, -1);
		internal static bool quitSent;

		// ---- messages (found by reflection, any access, inherited) ----
		static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> methodCache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
		static MethodInfo Find(Type t, string name, int args) => methodCache.GetOrAdd((t, name, args), k => {
			for (var x = k.Item1; x != null && x != typeof(MonoBehaviour); x = x.BaseType) {
				var m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(mi => mi.Name == k.Item2 && mi.GetParameters().Length == k.Item3);
				if (m != null) return m;
			}
			return null;
		});
		internal static bool Call(Component c, string name, object arg = null, bool anyForm = false) {
			var t = c.GetType();
			var m = !anyForm ? Find(t, name, arg == null ? 0 : 1) : arg == null ? Find(t, name, 0) ?? Find(t, name, 1) : Find(t, name, 1) ?? Find(t, name, 0);
			if (m == null) return false;
			try {
				var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && c is MonoBehaviour mb && name == "Start") mb.StartCoroutine(e);
			} catch (TargetInvocationException ex) { LogException(ex.InnerException); }
			catch (ArgumentException ex) { LogException(ex); }
			return true;
		}
		internal static void LogException(Exception ex) => Debug.LogError($"{ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");

		// ---- objects and lifecycle ----
		internal static void Attach(GameObject go, Component c) { c._gameObject = go; go.components.Add(c); }
		internal static void Added(Component c) { if (building == 0 && c.gameObject.activeInHierarchy) Wake(c); }
		static void Wake(Component c) {
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
			if (!c.destroyed && c.switchedOn && !c.onEnabled && c.gameObject.activeInHierarchy) { c.onEnabled = true; Call(c, "OnEnable"); }
		}
		static void Sleep(Component c) {
			if (!c.onEnabled) return;
			c.onEnabled = false;
			Call(c, "OnDisable");
		}
		internal static IEnumerable<GameObject> Subtree(GameObject go) {
			yield return go;
			foreach (var ch in go.transform.children.ToArray()) foreach (var g in Subtree(ch.gameObject)) yield return g;
		}
		internal static void Activate(GameObject root) {
			foreach (var g in Subtree(root).ToList())
				foreach (var c in g.components.ToArray()) Wake(c);
		}
		internal static void HierarchyChanged(GameObject go, bool before) {
			if (building > 0 || go.destroyed) return;
			bool after = go.activeInHierarchy;
			if (!before && after) Activate(go);
			else if (before && !after)
				foreach (var g in Subtree(go).ToList()) {
					foreach (var c in g.components.ToArray()) Sleep(c);
					foreach (var co in coroutines) if (co.owner != null && co.owner.gameObject == g) co.done = true;
				}
		}
		internal static void EnabledChanged(Behaviour b) {
			if (building > 0 || b.destroyed || b.gameObject == null) return;
			if (b.enabled) Wake(b); else Sleep(b);
		}
		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				var all = Subtree(go).ToList();
				if (go.activeInHierarchy) foreach (var g in all) foreach (var c in g.components.ToArray()) Sleep(c);
				foreach (var g in all) foreach (var c in g.components.ToArray()) if (c.awoken && !c.destroyed) { c.awoken = false; Call(c, "OnDestroy"); }
				go.transform._parent?.children.Remove(go.transform);
				go.transform._parent = null;
				foreach (var g in all) {
					objects.Remove(g); g.destroyed = true;
					foreach (var c in g.components) Gone(c);
				}
			} else if (o is Component c && !(c is Transform)) {
				Sleep(c);
				if (c.awoken) Call(c, "OnDestroy");
				c.gameObject.components.Remove(c);
				Gone(c);
			}
		}
		static void Gone(Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour mb) {
				foreach (var co in coroutines) if (co.owner == mb) co.done = true;
				invokes.RemoveAll(i => i.owner == mb);
			}
		}

		internal static IEnumerable<Object> FindActive(Type type) =>
			objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => type == typeof(GameObject) ? new Object[] { g } :
				g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>());

		// ---- Instantiate: copy the hierarchy, remap references inside it ----
		internal static T Clone<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? at) where T : Object {
			var srcGo = (original as GameObject) ?? (original as Component)?.gameObject;
			if (srcGo == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try {
				copy = CopyTree(srcGo, map);
				copy.name = srcGo.name + "(Clone)";
				foreach (var kv in map.ToArray()) if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
				if (parent != null) copy.transform.SetParent(parent, false);
				if (at != null) { copy.transform.position = at.Value.pos; copy.transform.rotation = at.Value.rot; }
			} finally { building--; }
			if (building == 0 && copy.activeInHierarchy) Activate(copy);
			return (T)map[original];
		}
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name) { tag = src.tag };
			go._activeSelf = src._activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components) if (!(c is Transform) && !c.destroyed) {
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(go, n);
				map[c] = n;
			}
			foreach (var ch in src.transform.children) CopyTree(ch.gameObject, map).transform.SetParent(go.transform, false);
			var t = go.transform; var s = src.transform;
			t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
			if (t is RectTransform rt && s is RectTransform rs) rt.sizeDelta = rs.sizeDelta;
			return go;
		}
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			if (src is Transform) return;
			if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
			var engine = typeof(Object).Assembly;
			for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = t.Assembly == engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly;
					if (serialized) f.SetValue(dst, Remap(f.GetValue(src), map));
				}
		}
		static object Remap(object v, Dictionary<Object, Object> map) {
			switch (v) {
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case UnityEventBase e: return e.Copy();
				case Array a when a.GetType().GetElementType().IsSubclassOf(typeof(Object)) || a.GetType().GetElementType() == typeof(Object): {
					var n = (Array)a.Clone();
					for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
					return n;
				}
				case Array a: return a.Clone();
				case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>): {
					var n = (IList)Activator.CreateInstance(l.GetType());
					foreach (var x in l) n.Add(x is Object ? Remap(x, map) : x);
					return n;
				}
				// Fields holding plain class instances, or collections other than arrays and List,
				// keep the same reference as the original here; Unity's Instantiate copies
				// serializable class instances by value and leaves fields it cannot serialize,
				// such as dictionaries, at their initial values.
				default: return v;
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) return null;
			var co = new Coroutine { owner = owner, root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		static void Advance(Coroutine co) {
			while (!co.done) {
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); } catch (Exception ex) { LogException(ex); co.done = true; return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); if (co.stack.Count == 0) { co.done = true; return; } continue; }
				var y = top.Current;
				co.frame = frame;
				co.wait = y;
				if (y is WaitForSeconds ws) co.until = Time.time + ws.seconds;
				else if (y is IEnumerator e && !(y is CustomYieldInstruction)) { co.wait = null; co.stack.Push(e); continue; }
				return;
			}
		}
		static bool Ready(Coroutine co) {
			if (co.frame >= frame) return false;
			switch (co.wait) {
				case WaitForEndOfFrame _: return false;
				case WaitForSeconds _: return Time.time >= co.until;
				case CustomYieldInstruction c: return !c.keepWaiting;
				case Coroutine other: return other.done;
				default: return true;
			}
		}
		static void RunCoroutines(bool endOfFrame) {
			foreach (var co in coroutines.ToArray()) {
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool ready;
				try { ready = endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co); } catch (Exception ex) { LogException(ex); co.done = true; continue; }
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- scenes ----
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
		internal static void LoadNow(int index) {
			pendingScene = -1;
			foreach (var g in objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) DestroyNow(g);
			activeScene = new Scene(scenes[index].name, index);
			int first = objects.Count;
			building++;
			try { scenes[index].build(); } catch (Exception ex) { LogException(ex); } finally { building--; }
			foreach (var g in objects.ToList()) if (g.transform.parent == null && g.activeInHierarchy) Activate(g);
			SceneManager.FireLoaded(activeScene);
		}

		// ---- the frame ----
		internal static void Step(float dt) {
			frame++;
			Time.Advance(dt);
			keysNow.Clear(); keysNow.UnionWith(keysPending); keysPending.Clear();
			var all = objects.ToArray();
			foreach (var g in all) foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.started && !mb.destroyed && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
			// network events reach their handlers after Start, as a plug-in hands them out in its Update
			while (posted.TryDequeue(out var a)) { try { a(); } catch (Exception ex) { LogException(ex); } }
			Triggers();
			foreach (var g in all.Reverse()) foreach (var c in g.components.ToArray())   // newest objects first
				if (c is MonoBehaviour mb && mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, "Update");
			foreach (var i in invokes.ToArray()) {
				if (!invokes.Contains(i) || Time.time < i.due) continue;
				if (i.rate < 0) invokes.Remove(i); else i.due += i.rate;
				if (!Call(i.owner, i.method)) Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.method} couldn't be called.");
			}
			RunCoroutines(false);
			RunCoroutines(true);
			foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingScene >= 0) LoadNow(pendingScene);
			if (UnityHost.Engine.QuitRequested) Quit();
			keysNow.Clear();
		}

		internal static void Quit() {
			if (quitSent) return;
			quitSent = true;
			foreach (var g in objects.ToArray()) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour && c.awoken && g.activeInHierarchy) Call(c, "OnApplicationQuit");
		}

		/// <summary>
		/// Only enabled BoxCollider2D pairs on different GameObjects are tested, as axis-aligned
		/// rectangles with rotation ignored, and only OnTriggerEnter2D is sent; Unity needs a
		/// trigger collider and a Rigidbody2D on at least one side and also sends OnTriggerStay2D
		/// and OnTriggerExit2D.
		/// </summary>
		static void Triggers() {
			var cols = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
					if (cols[i].gameObject != cols[j].gameObject && cols[i].WorldRect().Overlaps(cols[j].WorldRect())) now.Add((cols[i], cols[j]));
			foreach (var p in now) if (!touching.Contains(p)) {
				foreach (var c in p.Item1.gameObject.components.ToArray()) if (c is MonoBehaviour) Call(c, "OnTriggerEnter2D", p.Item2);
				foreach (var c in p.Item2.gameObject.components.ToArray()) if (c is MonoBehaviour) Call(c, "OnTriggerEnter2D", p.Item1);
			}
			touching.Clear(); touching.UnionWith(now);
		}

		internal static void Reset() {
			foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); touching.Clear();
			keysNow.Clear(); keysPending.Clear();
			while (posted.TryDequeue(out _)) { }
			pendingScene = -1; frame = 0; quitSent = false;
			activeScene = new Scene(null, -1);
			Time.Reset();
			SceneManager.ClearLoaded();
		}
	}
}
