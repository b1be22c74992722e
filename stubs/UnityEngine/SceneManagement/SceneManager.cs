// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and Scene (the engine is not rebuilt):
// a scene is the builder registered with Host.RegisterScene under its name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		private readonly string sceneName;

		internal Scene(string name)
		{
			sceneName = name;
		}

		public string name { get { return sceneName ?? ""; } }
	}

	public static class SceneManager
	{
		internal static Scene active;

		public static Scene GetActiveScene()
		{
			return active;
		}

		// Called during a frame, the load happens at the end of that frame, as in Unity; outside a frame, at once.
		public static void LoadScene(string sceneName)
		{
			Host.LoadScene(sceneName);
		}
	}
}
