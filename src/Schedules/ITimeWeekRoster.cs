/*
 * A roster's settable bounds: optional start and until dates and minute offsets.
 */
using System;

namespace Platform.Schedules
{
	public interface ITimeWeekRoster
	{
		DateTimeOffset? StartDate { get; set; }
		DateTimeOffset? UntilDate { get; set; }
		TimeSpan? StartMinute { get; set; }
		TimeSpan? UntilMinute { get; set; }
	}
}
