using System.Collections.Generic;

/// <summary>
/// Converts generic collections to other collection shapes.
/// </summary>
public static class GenericTooer
{
	// The keys in the dictionary's enumeration order.
	public static TKey[] DictionaryKeysToArray<TKey, TValue>(Dictionary<TKey, TValue> dict)
	{
		var keys = new TKey[dict.Count];
		dict.Keys.CopyTo(keys, 0);
		return keys;
	}
}
