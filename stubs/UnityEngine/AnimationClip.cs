// Stand-in for UnityEngine.AnimationClip (Unity engine): a named clip with its length and events (no curves).
namespace UnityEngine
{
	/// <summary>In a prefab, inside an Animation's "clips": { "name": "State3Left", "length": 0.8, "events": [ ... ] }.</summary>
	public sealed class AnimationClip : Object
	{
		/// <summary>In seconds.</summary>
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}
}
