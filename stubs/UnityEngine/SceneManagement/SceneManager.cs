// Stand-in for UnityEngine.SceneManagement (Unity engine): LoadScene loads the view Scenes/<name> at the start of the
// next frame (Engine), destroying what is not DontDestroyOnLoad.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_Name;
		public string name { get { return m_Name; } }
	}


	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		public static Scene GetActiveScene() { return new Scene { m_Name = Engine.activeScene }; }
	}
}
