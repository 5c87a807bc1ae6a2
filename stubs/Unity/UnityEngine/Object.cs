// Stand-in for UnityEngine.Object (engine not available here): names, destroyed-equals-null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		string _name;
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) && Dead(b) || ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => Dead(this) ? "null" : $"{name} ({GetType().Name})";

		public static void Destroy(Object obj) { if (!Dead(obj)) Runtime.destroyQueue.Add(obj); }
		public static void DestroyImmediate(Object obj) { if (!Dead(obj)) Runtime.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) {
			var go = (target as GameObject) ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.dontDestroy = true;
		}

		/// <summary>
		/// Only GameObjects and components can be copied here, so any other Object, such as a
		/// Sprite, throws as if it were null, while Unity also clones assets.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object => Runtime.Clone(original, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Runtime.Clone(original, parent, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Runtime.Clone(original, null, (position, rotation));

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Runtime.FindActive(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Runtime.FindActive(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) {
			var found = Runtime.FindActive(type).ToList();
			var arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}
}
