// Stand-in for ES2TypeManager (Easy Save 2): the table of ES2Types by System.Type.
using System;
using System.Collections.Generic;

public static class ES2TypeManager
{
	public static Dictionary<Type, ES2Type> types = new Dictionary<Type, ES2Type>
	{
		{ typeof(float), new ES2_float() },
		{ typeof(string), new ES2_string() }
	};

	/// <summary>The registered ES2Type of the given type; throws when none is registered.</summary>
	public static ES2Type GetES2Type(Type type)
	{
		ES2Type es2Type;
		if (types == null || !types.TryGetValue(type, out es2Type))
			throw new NotSupportedException("ES2: type " + type.FullName + " is not supported; register an ES2Type for it.");
		return es2Type;
	}
}
