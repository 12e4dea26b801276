// Stand-in for Unity's scene loading (UnityEngine.SceneManagement and AsyncOperation): scenes are built by
// code that the host registers under their names; loads and unloads take effect at the end of a frame.
using System;
using StandIn;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		/// <summary>
		/// Only a name here; Unity's Scene also has buildIndex, path and isLoaded.
		/// </summary>
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.RequestScene(sceneName, mode, false);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.RequestScene(sceneName, mode, true);
		public static AsyncOperation UnloadSceneAsync(string sceneName) => Host.RequestScene(sceneName, LoadSceneMode.Additive, true, true);

		internal static void OnLoaded(string name, LoadSceneMode mode) => sceneLoaded?.Invoke(new Scene { name = name }, mode);
	}
}
