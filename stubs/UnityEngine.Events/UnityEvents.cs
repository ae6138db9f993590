// Stand-in: the namespace UnityEngine.Events (Unity engine events) that src imports; nothing from it is used.
namespace UnityEngine.Events
{
	public class UnityEvents
	{
	}
}
