// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a scene registered by the host (Player.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(string name, int buildIndex)
		{
			this.name = name;
			this.buildIndex = buildIndex;
		}

		public string name { get; }

		/// <summary>The order in which the host registered the scene; -1 before any scene is loaded.</summary>
		public int buildIndex { get; }
	}
}
