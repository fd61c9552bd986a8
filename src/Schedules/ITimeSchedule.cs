/*
 * A recurring schedule: optional date bounds, an optional daily time window, and which weekdays
 * are enabled.
 */
using System;

namespace Platform.Schedules
{
	public interface ITimeSchedule
	{
		DateTimeOffset? StartDate { get; }
		DateTimeOffset? UntilDate { get; }

		TimeSpan? StartTime { get; }
		TimeSpan? UntilTime { get; }

		bool IsDayEnabled(DayOfWeek day);
	}
}
