/*
 * Holds an optional date and time-of-day window plus one switch per weekday. IsDayEnabled maps a
 * DayOfWeek to its switch.
 */
using System;

namespace Platform.Schedules
{
	public class TimeSchedule : ITimeSchedule
	{
		public DateTimeOffset? StartDate { get; set; }
		public DateTimeOffset? UntilDate { get; set; }

		public TimeSpan? StartTime { get; set; }
		public TimeSpan? UntilTime { get; set; }

		public bool Sunday { get; set; }
		public bool Monday { get; set; }
		public bool Tuesday { get; set; }
		public bool Wednesday { get; set; }
		public bool Thursday { get; set; }
		public bool Friday { get; set; }
		public bool Saturday { get; set; }

		/// <summary>
		/// A value outside the seven defined DayOfWeek members, such as a cast integer, falls to
		/// the default branch and counts as disabled.
		/// </summary>
		public bool IsDayEnabled(DayOfWeek day)
		{
			switch (day)
			{
				case DayOfWeek.Sunday:
					return Sunday;
				case DayOfWeek.Monday:
					return Monday;
				case DayOfWeek.Tuesday:
					return Tuesday;
				case DayOfWeek.Wednesday:
					return Wednesday;
				case DayOfWeek.Thursday:
					return Thursday;
				case DayOfWeek.Friday:
					return Friday;
				case DayOfWeek.Saturday:
					return Saturday;
				default:
					return false;
			}
		}
	}
}
