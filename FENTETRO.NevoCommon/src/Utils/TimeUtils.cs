using System;
using System.Globalization;

namespace FENTETRO.NevoCommon.Utils
{
	/// <summary>
	/// Date and time helpers of the programme guide: time-slot rounding, elapsed seconds for the
	/// logs and the "yyyy?MM?dd?HH?mm" keys of the airing cache.
	/// </summary>
	public static class TimeUtils
	{
		/// <summary>
		/// Seconds passed since start, measured on the local clock as DateTime.Now is.
		/// </summary>
		public static double Elapsed(this DateTime start)
		{
			return (DateTime.Now - start).TotalSeconds;
		}

		/// <summary>
		/// True when both times fall on the same calendar day; the time of day is ignored.
		/// </summary>
		public static bool IsSameDate(DateTime first, DateTime second)
		{
			return first.Date == second.Date;
		}

		/// <summary>
		/// Rounds down to the last whole multiple of the given minutes, counted from midnight, so
		/// 30 gives hh:00 or hh:30 and 60 the full hour; seconds are dropped and the Kind is kept.
		/// </summary>
		public static DateTime RoundDownTo(this DateTime time, int minutes)
		{
			if (minutes <= 0)
			{
				return time;
			}

			long interval = TimeSpan.FromMinutes(minutes).Ticks;
			return new DateTime(time.Ticks - time.Ticks % interval, time.Kind);
		}

		/// <summary>
		/// Writes year, month, day, hour and minute with the separator between them, e.g.
		/// "2014_01_09_18_30" for "_"; ParseYYYYMMDDHHMM reads it back.
		/// </summary>
		public static string FormatYYYYMMDDHHMM(DateTime time, string separator)
		{
			return time.ToString(GetFormat(separator), CultureInfo.InvariantCulture);
		}

		public static DateTime ParseYYYYMMDDHHMM(string text, string separator)
		{
			return DateTime.ParseExact(text, GetFormat(separator), CultureInfo.InvariantCulture);
		}

		private static string GetFormat(string separator)
		{
			// The separator is quoted so characters such as ':' or '/' are taken literally.
			string s = string.IsNullOrEmpty(separator) ? string.Empty : "'" + separator + "'";
			return "yyyy" + s + "MM" + s + "dd" + s + "HH" + s + "mm";
		}
	}
}
