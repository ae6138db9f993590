// Stand-in for UnityEngine.WaitForEndOfFrame (Unity engine): a coroutine resumes after this frame's LateUpdate.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
