// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): a load ends the old scene's objects
// (not DontDestroyOnLoad ones) at the end of a frame and builds the new one from the host's scene table (Stubs.Engine).
using Stubs;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };

		public static void LoadScene(string sceneName) => Engine.LoadSceneLater(sceneName).progress = 0.9f;

		// Progress climbs to 0.9 over two frames; the scene changes once allowSceneActivation is set.
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneLater(sceneName);
	}
}
