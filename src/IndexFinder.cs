using System.Collections.Generic;

/// <summary>
/// Index look-up by value equality.
/// </summary>
public static class IndexFinder
{
	// Index of the first item equal to value, or -1.
	public static int FindIndex<T>(List<T> list, T value)
	{
		var comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < list.Count; i++)
		{
			if (comparer.Equals(list[i], value))
			{
				return i;
			}
		}
		return -1;
	}
}
