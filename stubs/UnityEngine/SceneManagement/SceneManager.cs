// Stands in for UnityEngine.SceneManagement: scenes are the host's registered builders (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null; } }
	}

	public static class SceneManager
	{
		/// Single: destroys every root not kept by DontDestroyOnLoad, then builds the scene's roots; Additive keeps them.
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName, mode); }
		/// Done at the end of the frame.
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation { _mode = mode };
			Engine.QueueSceneOp(sceneName, op);
			return op;
		}
		/// Destroys the roots that scene built, at the end of the frame.
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation { _unload = true };
			Engine.QueueSceneOp(sceneName, op);
			return op;
		}
		public static Scene GetActiveScene() { return new Scene { name = Engine._activeScene }; }
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal SceneManagement.LoadSceneMode _mode;
		internal bool _unload;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}
