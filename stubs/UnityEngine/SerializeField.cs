// Stand-in for UnityEngine.SerializeField (Unity engine): a non-public field that is saved and copied by Instantiate.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
