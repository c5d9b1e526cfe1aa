using System;

/// <summary>
/// Conversions between Unix time stamps and DateTime (UTC).
/// </summary>
public static class cUnixTimeUtility
{
	static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// A time stamp in seconds since 1970 as a DateTime; an unreadable stamp gives the epoch.
	/// </summary>
	public static DateTime ConvertToDateTime(string timeStamp)
	{
		double seconds;
		double.TryParse(timeStamp, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds);
		return UnixEpoch.AddSeconds(seconds);
	}

	public static DateTime AddDateTime(DateTime time, float seconds)
	{
		return time.AddSeconds(seconds);
	}
}
