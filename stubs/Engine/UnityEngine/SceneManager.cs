// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's table at the end of the frame.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return true; } }
	}

	public static class SceneManager
	{
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static void LoadScene(string sceneName) { Runtime.LoadScene(sceneName); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Runtime.LoadScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			Runtime.LoadScene(sceneName);
			return new AsyncOperation();
		}
		public static Scene GetActiveScene() { return new Scene { name = Runtime.ActiveScene }; }
		internal static void Loaded(string name) { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
	}
}
