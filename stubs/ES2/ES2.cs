// Stand-in for ES2 (Easy Save 2): the library's entry class; here only its "initialised" flag.
public static class ES2
{
	/// <summary>Set once the type table has been filled (ES2Init does this at start).</summary>
	public static bool initialised = false;
}
