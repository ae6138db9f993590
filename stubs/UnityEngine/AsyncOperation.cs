// Stand-in for UnityEngine.AsyncOperation (Unity engine): progress of a scene load; a coroutine can wait for it.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }

		public float progress { get; internal set; }

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
		}
	}
}
