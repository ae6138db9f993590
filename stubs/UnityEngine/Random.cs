// Stand-in for UnityEngine.Random (Unity engine): the game only names it in a using alias, so no member is needed.
namespace UnityEngine
{
	public static class Random
	{
	}
}
