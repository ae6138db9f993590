// Stand-in for Facebook.Unity.Utilities (Facebook SDK): string helpers.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class Utilities
	{
		public static string ToCommaSeparateList(this IEnumerable<string> list)
		{
			return list == null ? string.Empty : string.Join(",", list);
		}
	}
}
