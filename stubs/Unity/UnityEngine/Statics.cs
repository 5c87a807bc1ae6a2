// Stand-in for UnityEngine's static services (engine not available here): Time, Input, Application, Screen, Debug, Resources, Handheld.
using System;
using System.IO;
using System.Linq;
using UnityHost;

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1;
		internal static void Advance(float dt) {
			deltaTime = dt * timeScale; time += deltaTime; realtimeSinceStartup += dt;
			smoothDeltaTime = smoothDeltaTime == 0 ? deltaTime : smoothDeltaTime * 0.8f + deltaTime * 0.2f;
		}
		internal static void Reset() { time = deltaTime = smoothDeltaTime = realtimeSinceStartup = 0; timeScale = 1; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input {
		public static bool GetKey(KeyCode key) => Runtime.keysNow.Contains(key);
	}

	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

	public static class Application {
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// The platform is fixed to LinuxPlayer here, whatever machine runs the code, while Unity
		/// reports the real one.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static string dataPath => Engine.DataPath;
		public static void Quit() { Engine.Record("quit"); Engine.QuitRequested = true; }
		public static void OpenURL(string url) => Engine.Record("open url " + url);
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
	public static class Screen { public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting; }

	public static class Handheld { public static void Vibrate() => Engine.Record("vibrate"); }

	public enum TouchScreenKeyboardType { Default = 0 }
	public class TouchScreenKeyboard {
		public bool done { get; set; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { Engine.Record("keyboard open"); return new TouchScreenKeyboard(); }
	}

	public static class Debug {
		public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Engine.Log("warning: " + message);
		public static void LogError(object message) => Engine.Log("error: " + message);
	}

	public static class Resources {
		public static T Load<T>(string path) where T : Object {
			if (Engine.resources.TryGetValue(path, out var o)) return o as T;
			// Apart from resources registered with the host, only Sprite requests are looked up on
			// disk, and a found file becomes an empty Sprite carrying just its name; Unity loads
			// any asset type from Resources folders.
			if (!typeof(T).IsAssignableFrom(typeof(Sprite))) return null;
			var full = Path.Combine(Engine.DataPath, "Resources", path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
			return file == null ? null : new Sprite(Path.GetFileNameWithoutExtension(file)) as T;
		}
		public static void UnloadUnusedAssets() { }
	}
}
