// Stand-in for UnityEngine.SceneManagement (engine not available here): scenes are builders registered by the host.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene {
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
		public string name { get; }
		public int buildIndex { get; }
	}

	public static class SceneManager {
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => Runtime.activeScene;
		public static void LoadScene(int sceneBuildIndex) {
			if (sceneBuildIndex < 0 || sceneBuildIndex >= Runtime.scenes.Count) { Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded."); return; }
			Runtime.pendingScene = sceneBuildIndex;
		}
		public static void LoadScene(string sceneName) {
			int i = Runtime.SceneIndex(sceneName);
			if (i < 0) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings."); return; }
			Runtime.pendingScene = i;
		}
		internal static void FireLoaded(Scene s) {
			if (sceneLoaded == null) return;
			// Handlers always get Single here, since no load takes a mode, while Unity can also
			// load scenes additively.
			foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
				try { h(s, LoadSceneMode.Single); } catch (System.Exception ex) { Runtime.LogException(ex); }
		}
		internal static void ClearLoaded() => sceneLoaded = null;
	}
}
