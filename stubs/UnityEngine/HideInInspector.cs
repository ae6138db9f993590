// Stand-in for UnityEngine.HideInInspector (Unity engine): editor display hint; no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
