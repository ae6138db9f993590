// Stand-in: the namespace UnityEngine.UI (Unity UI) that src imports; nothing from it is used.
namespace UnityEngine.UI
{
	public class UnityUI
	{
	}
}
