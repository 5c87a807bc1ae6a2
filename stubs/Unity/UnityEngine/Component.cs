// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (engine not available here): lifecycle, coroutines, Invoke.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject _gameObject;
		internal bool awoken, started, onEnabled;
		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?.transform;
		public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		internal virtual bool switchedOn => true;
		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
		public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component {
		bool _enabled = true;
		internal override bool switchedOn => _enabled;
		public bool enabled {
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; Runtime.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>
		/// Unity's MonoBehaviour also has StartCoroutine overloads that take a method name as a
		/// string; here only an IEnumerator can be passed, and StopCoroutine likewise has no string
		/// form.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!_gameObject.activeInHierarchy) {
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			return Runtime.StartCoroutine(this, routine);
		}
		public void StopCoroutine(IEnumerator routine) { if (routine == null) throw new NullReferenceException("routine is null"); foreach (var c in Runtime.coroutines) if (c.owner == this && c.root == routine) c.done = true; }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopAllCoroutines() { foreach (var c in Runtime.coroutines) if (c.owner == this) c.done = true; }

		public void Invoke(string methodName, float time) => Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = methodName, due = Time.time + time, rate = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
		public void CancelInvoke() => Runtime.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Runtime.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		public bool IsInvoking(string methodName) => Runtime.invokes.Any(i => i.owner == this && i.method == methodName);
		public bool IsInvoking() => Runtime.invokes.Any(i => i.owner == this);
	}
}
