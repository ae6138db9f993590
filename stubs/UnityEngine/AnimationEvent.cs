// Stand-in for UnityEngine.AnimationEvent (Unity engine): a message an animation clip sends at a time.
using System;

namespace UnityEngine
{
	/// <summary>In a prefab: { "time": 0.7, "function": "MatchAnimEnd" } plus an optional stringParameter, floatParameter or intParameter.</summary>
	[Serializable]
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;

		/// <summary>The prefab's key for functionName.</summary>
		public string function
		{
			get { return functionName; }
			set { functionName = value; }
		}
	}
}
