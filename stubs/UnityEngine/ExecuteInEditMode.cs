// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): editor hint; no effect in the player.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
