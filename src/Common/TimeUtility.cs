using System;

namespace Belretec.Common
{
	/// <summary>
	/// The client's clock and the Japanese texts of remaining times.
	/// </summary>
	public static class TimeUtility
	{
		/// <summary>
		/// Earlier than any time the game compares with.
		/// </summary>
		public static readonly DateTime AbsolutelyPastTime = DateTime.MinValue;

		public static DateTime GetNow()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Now, cut to whole seconds, as the server keeps its times.
		/// </summary>
		public static DateTime GetNowWithoutMillseconds()
		{
			var now = GetNow();
			return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Kind);
		}

		/// <summary>
		/// Hours and two-digit minutes, for example "1時間05分".
		/// </summary>
		public static string SpanToStringHMMJapanese(this TimeSpan span)
		{
			return string.Format("{0}時間{1:00}分", (int)span.TotalHours, span.Minutes);
		}

		/// <summary>
		/// Whole hours from one hour up ("3時間"), minutes below it ("45分").
		/// </summary>
		public static string SpanToStringHourOrMinuteJapanese(this TimeSpan span)
		{
			if (span.TotalHours >= 1)
			{
				return string.Format("{0}時間", (int)span.TotalHours);
			}
			return string.Format("{0}分", span.Minutes);
		}
	}
}
