// Stands in for UnityEngine.SceneManagement: scenes are the host's registered builders (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName); }
		/// Done at the end of the frame.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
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
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool _unload;
	}
}
