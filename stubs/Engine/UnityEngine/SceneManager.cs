// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's table at the end of the frame.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>
		/// Unity also loads by build index; here only by name.
		/// </summary>
		public static void LoadScene(string sceneName) { Runtime.LoadScene(sceneName); }
		public static Scene GetActiveScene() { return new Scene { name = Runtime.ActiveScene }; }
	}
}
