// Stand-in for Facebook.Unity.HideUnityDelegate (Facebook SDK): called when a Facebook view covers the game.
namespace Facebook.Unity
{
	public delegate void HideUnityDelegate(bool isUnityShown);
}
