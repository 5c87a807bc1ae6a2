// Stand-in for UnityEngine's GameObject (engine not available here): components, activation, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool _activeSelf = true, dontDestroy;
		internal Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			// Every object gets a RectTransform here, while Unity gives a new GameObject a plain
			// Transform unless it is made under a Canvas or given UI components.
			_transform = new RectTransform();
			Runtime.Attach(this, _transform);
			Runtime.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => _transform;
		/// <summary>
		/// Any string is accepted here; in Unity, setting a tag that is not defined in the
		/// project's tag list throws a UnityException.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => !destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			if (_activeSelf == value || destroyed) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			Runtime.HierarchyChanged(this, before);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			Runtime.Attach(this, c);
			Runtime.Added(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Runtime.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>() {
			for (var t = _transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}

		/// <summary>
		/// The whole name is compared here, so a path such as "Parent/Child" finds nothing, whereas
		/// Unity's GameObject.Find treats a name containing '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Runtime.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		public void SendMessage(string methodName) => SendMessage(methodName, null);
		public void SendMessage(string methodName, object value) {
			if (!activeInHierarchy) return;
			bool found = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) found |= Runtime.Call(c, methodName, value, true);
			if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
		}
	}
}
