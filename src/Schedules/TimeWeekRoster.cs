/*
 * Plain settable holder of optional start and until dates and times, with no logic.
 */
using System;

namespace Platform.Schedules
{
	public class TimeWeekRoster : ITimeWeekRoster
	{
		public DateTimeOffset? StartDate { get; set; }
		public DateTimeOffset? UntilDate { get; set; }
		public TimeSpan? StartMinute { get; set; }
		public TimeSpan? UntilMinute { get; set; }
	}
}
