/// <summary>
/// Splits a duration in seconds into the parts the game shows. The clock parts are two digits
/// ("05"); the totals are whole numbers of that unit, at least two digits, so 3725 s reads
/// GetTotalHours "01", GetMinutes "02", GetSeconds "05" and GetTotalMinutes "62". Days and hours
/// of a long total (AccountView) are plain numbers. Negative durations count as 0.
/// </summary>
public static class TimeConverter
{
	private const long Minute = 60;
	private const long Hour = 60 * Minute;
	private const long Day = 24 * Hour;

	public static string GetSeconds(long t)
	{
		return (Positive(t) % Minute).ToString("D2");
	}

	public static string GetMinutes(long t)
	{
		return (Positive(t) / Minute % 60).ToString("D2");
	}

	// Hours within the day.
	public static string GetHours(long t)
	{
		return (Positive(t) / Hour % 24).ToString();
	}

	public static string GetDays(long t)
	{
		return (Positive(t) / Day).ToString();
	}

	public static string GetTotalMinutes(long t)
	{
		return (Positive(t) / Minute).ToString("D2");
	}

	public static string GetTotalHours(long t)
	{
		return (Positive(t) / Hour).ToString("D2");
	}

	private static long Positive(long t)
	{
		return t < 0 ? 0 : t;
	}
}
