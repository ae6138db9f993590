// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes that the host
// registered with Player.RegisterScene.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Raised after a scene is built and its objects got Awake/OnEnable.</summary>
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			sceneLoaded?.Invoke(scene, mode);
		}

		internal static void ClearHandlers()
		{
			sceneLoaded = null;
		}

		public static Scene GetActiveScene()
		{
			return Runtime.activeScene;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		/// <summary>
		/// Single: destroys every object not kept by DontDestroyOnLoad, then builds the scene; Additive: only
		/// builds it. Called during a frame, the load happens at the start of the next frame, as in Unity;
		/// called between frames (by the host or a test), at once.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			int index = Runtime.SceneIndex(sceneName);
			if (index >= 0)
				Runtime.RequestLoad(index, mode, null, !Runtime.inFrame);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		/// <summary>The load happens at the start of a following frame; the operation is done then.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			int index = Runtime.SceneIndex(sceneName);
			if (index < 0)
				return null;
			var operation = new AsyncOperation();
			Runtime.RequestLoad(index, mode, operation, false);
			return operation;
		}
	}
}
