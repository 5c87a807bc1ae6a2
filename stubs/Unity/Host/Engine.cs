// The host's API for the Unity stand-in (not part of Unity): scenes, the frame loop, input, records and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityHost {
	public static class Engine {
		public static List<string> Records = new List<string>();
		public static List<string> LogLines = new List<string>();
		public static Action<string> LogSink = Console.WriteLine;
		public static bool QuitRequested;
		internal static readonly Dictionary<string, UnityEngine.Object> resources = new Dictionary<string, UnityEngine.Object>();

		static string prefsFile, dataPath;
		public static string PrefsFile {
			get => prefsFile ?? Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".farmpad-prefs.json");
			set => prefsFile = value;
		}
		public static string DataPath {
			get => dataPath ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? AppContext.BaseDirectory.TrimEnd('/', '\\');
			set => dataPath = value;
		}
		public static string ActiveSceneName => Runtime.activeScene.name;

		public static void RegisterScene(string name, Action build) => Runtime.scenes.Add((name, build));
		public static void RegisterResource(string path, UnityEngine.Object obj) => resources[path] = obj;

		public static void Reset() {
			socket.io.Socket.CloseAll();
			Runtime.Reset();
			lock (Records) Records.Clear();
			lock (LogLines) LogLines.Clear();
			QuitRequested = false;
		}
		public static void Start(string sceneNameOrIndex = null) {
			int i = sceneNameOrIndex == null ? 0 : int.TryParse(sceneNameOrIndex, out var n) ? n : Runtime.SceneIndex(sceneNameOrIndex);
			if (i < 0 || i >= Runtime.scenes.Count) throw new ArgumentException("no scene " + sceneNameOrIndex);
			Runtime.LoadNow(i);
		}
		public static void Step(float dt = 1f / 60f) => Runtime.Step(dt);
		public static void Run(float seconds, float dt = 1f / 30f) { for (float t = 0; t < seconds - dt / 2; t += dt) Step(dt); }
		public static bool RunUntil(Func<bool> cond, float timeoutSeconds = 10f, float dt = 1f / 30f, bool realTime = true) {
			for (float t = 0; ; t += dt) {
				if (cond()) return true;
				if (t >= timeoutSeconds) return false;
				Step(dt);
				if (realTime) Thread.Sleep(TimeSpan.FromSeconds(dt));
			}
		}
		public static void Quit() => Runtime.Quit();   // the host is closing: OnApplicationQuit once (also sent at the end of a frame after Application.Quit)
		public static void Post(Action a) => Runtime.posted.Enqueue(a);
		public static void PressKey(KeyCode k) => Runtime.keysPending.Add(k);

		public static void PointerDown(GameObject go) {
			foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(UnityEngine.Object.FindObjectOfType<EventSystem>()));
		}
		public static void PointerUp(GameObject go) {
			foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData(UnityEngine.Object.FindObjectOfType<EventSystem>()));
		}

		public static IEnumerable<GameObject> AllObjects() {
			var level = Runtime.objects.Where(g => g.transform.parent == null).ToList();
			while (level.Count > 0) {
				foreach (var g in level) yield return g;
				level = level.SelectMany(g => Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).gameObject)).ToList();
			}
		}

		public static string Redirect(string url) {
			var server = new Uri(Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:3000");
			var u = new UriBuilder(url) { Scheme = server.Scheme, Host = server.Host, Port = server.Port };
			return u.Uri.AbsoluteUri;
		}

		internal static void Record(string line) { lock (Records) Records.Add(line); }
		internal static void Log(string line) {
			lock (LogLines) { LogLines.Add(line); if (LogLines.Count > 2000) LogLines.RemoveRange(0, LogLines.Count - 2000); }
			LogSink?.Invoke(line);
		}
	}
}
