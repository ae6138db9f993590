// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine; yield it to wait until it ends.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		// Scheduling state, kept by StandIn.Runtime.
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		/// <summary>Made by Invoke: not stopped by deactivation or StopAllCoroutines.</summary>
		internal bool isInvoke;
		internal WaitKind wait;
		internal double resumeAt;
		internal Func<bool> until;
		internal long yieldFrame, yieldPhase;

		internal enum WaitKind { NextFrame, Seconds, EndOfFrame, Until }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}
}
