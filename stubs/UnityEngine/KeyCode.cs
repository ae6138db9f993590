// Stand-in for UnityEngine.KeyCode (Unity engine): key identifiers (Unity's values; only the keys in use).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}
}
