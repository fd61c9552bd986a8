/*
 * Checks how weekly time schedules become week rosters and concrete periods. ToRosters turns a
 * schedule into rosters, each a start and end measured from the start of a week whose day 0 is
 * Sunday, as the Roster helper builds them. The rosters then answer whether a moment is active and
 * how long until or since a change, and CreateSchedules expands them into dated periods within a
 * span.
 */
using System;
using System.Globalization;
using System.Linq;
using Platform.Extensions;
using Platform.Schedules;
using Xunit;

namespace Platform.Tests;

public class ScheduleTests
{
	static readonly DateTimeOffset Monday = new DateTimeOffset(2024, 1, 8, 0, 0, 0, TimeSpan.Zero);

	static TimeSchedule WorkingDays() => new TimeSchedule
	{
		StartTime = TimeSpan.FromHours(9), UntilTime = TimeSpan.FromHours(17),
		Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true,
	};

	/// <summary>
	/// Offsets count from Sunday midnight: Monday 9:00 is 1 day plus 9 hours, 33 hours.
	/// </summary>
	static TimeWeekRoster Roster(DayOfWeek day, int startHour, int untilHour) => new TimeWeekRoster
	{
		StartMinute = TimeSpan.FromDays((int)day) + TimeSpan.FromHours(startHour),
		UntilMinute = TimeSpan.FromDays((int)day) + TimeSpan.FromHours(untilHour),
	};

	[Fact]
	public void WorkingDaysScheduleIsActiveAndTimedFromTheTimeOfDay()
	{
		var rosters = new ITimeSchedule[] { WorkingDays() }.ToRosters(Monday).ToList();
		var at = Monday.AddHours(10);

		Assert.Equal(5, rosters.Count);
		Assert.True(rosters[0].IsActiveAt(at));
		Assert.False(rosters[0].IsActiveAt(Monday.AddHours(8)));
		// At 10:00 the day ends at 17:00, seven hours ahead, and began at 9:00, one hour back; the
		// whole list gives the same answers.
		Assert.Equal(TimeSpan.FromHours(7), rosters[0].GetDurationUntilNextChange(at));
		Assert.Equal(TimeSpan.FromHours(1), rosters[0].GetDurationSinceLastChange(at));
		Assert.Equal(TimeSpan.FromHours(7), rosters.GetDurationUntilNextChange(at));
		Assert.Equal(TimeSpan.FromHours(1), rosters.GetDurationSinceLastChange(at));
	}

	[Fact]
	public void OvernightScheduleWrapsTheWeek()
	{
		var schedule = new TimeSchedule { StartTime = TimeSpan.FromHours(22), UntilTime = TimeSpan.FromHours(6), Saturday = true };
		var rosters = new ITimeSchedule[] { schedule }.ToRosters(Monday).ToList();
		var sunday = Monday.AddDays(6);

		// The 22:00 to 06:00 range on Saturday crosses the end of the Sunday-based week, so it
		// comes back as two rosters.
		Assert.Equal(2, rosters.Count);
		Assert.Contains(rosters, r => r.IsActiveAt(sunday.AddHours(3)));
		// An hour before Sunday midnight is Saturday 23:00, inside the overnight range.
		Assert.Contains(rosters, r => r.IsActiveAt(sunday.AddHours(-1)));
		Assert.DoesNotContain(rosters, r => r.IsActiveAt(sunday.AddHours(7)));
	}

	[Fact]
	public void MergeAdjecentsJoinsTouchingRostersAndPeriodsInAnyOrder()
	{
		// The middle roster is listed last, so merging must not rely on input order.
		var rosters = new ITimeWeekRoster[] { Roster(DayOfWeek.Monday, 9, 12), Roster(DayOfWeek.Monday, 14, 17), Roster(DayOfWeek.Monday, 12, 14) }
			.MergeAdjecents().ToList();
		var periods = new ITimePeriod[]
		{
			new TimePeriod { StartDate = Monday.AddHours(9), UntilDate = Monday.AddHours(12) },
			new TimePeriod { StartDate = Monday.AddHours(14), UntilDate = Monday.AddHours(17) },
			new TimePeriod { StartDate = Monday.AddHours(12), UntilDate = Monday.AddHours(14) },
		}.MergeAdjecents().ToList();

		var roster = Assert.Single(rosters);
		Assert.Equal(Roster(DayOfWeek.Monday, 9, 17).StartMinute, roster.StartMinute);
		Assert.Equal(Roster(DayOfWeek.Monday, 9, 17).UntilMinute, roster.UntilMinute);
		var period = Assert.Single(periods);
		Assert.Equal(Monday.AddHours(9), period.StartDate);
		Assert.Equal(Monday.AddHours(17), period.UntilDate);
	}

	[Fact]
	public void CreateSchedulesGivesAPeriodPerWorkingDayWithinTheSpanKeepingTheOffset()
	{
		var rosters = new ITimeSchedule[] { WorkingDays() }.ToRosters(Monday).ToList();
		var start = new DateTimeOffset(2024, 1, 8, 0, 0, 0, TimeSpan.FromHours(2));

		var week = rosters.CreateSchedules(start, TimeSpan.FromDays(7)).OrderBy(p => p.StartDate).ToList();
		Assert.Equal(5, week.Count);
		Assert.All(week, p => Assert.True(p.StartDate < p.UntilDate));
		// Periods keep the +02:00 offset of the start, and the 9:00 and 17:00 bounds are read in
		// that local time.
		Assert.All(week, p => Assert.Equal(TimeSpan.FromHours(2), p.StartDate.Offset));
		Assert.Equal(start.AddHours(9), week[0].StartDate);
		Assert.Equal(start.AddDays(4).AddHours(17), week[4].UntilDate);

		// A span from Wednesday 12:00 lasting two days ends Friday 12:00, so the first and last
		// periods are clipped to those bounds.
		var middle = rosters.CreateSchedules(start.AddDays(2).AddHours(12), TimeSpan.FromDays(2)).OrderBy(p => p.StartDate).ToList();
		Assert.Equal(new[] { start.AddDays(2).AddHours(12), start.AddDays(3).AddHours(9), start.AddDays(4).AddHours(9) }, middle.Select(p => p.StartDate));
		Assert.Equal(start.AddDays(4).AddHours(12), middle[2].UntilDate);

		// Starting Sunday midnight and lasting 7.5 days, the span takes the full first Sunday and
		// the next Sunday only until 12:00.
		var sundays = new ITimeWeekRoster[] { Roster(DayOfWeek.Sunday, 9, 17) }.CreateSchedules(Monday.AddDays(-1), TimeSpan.FromDays(7.5)).ToList();
		Assert.Equal(new[] { Monday.AddDays(-1).AddHours(9), Monday.AddDays(6).AddHours(9) }, sundays.Select(p => p.StartDate));
		Assert.Equal(Monday.AddDays(6).AddHours(12), sundays[1].UntilDate);
	}

	[Fact]
	public void WeekdaysSummaryJoinsRunsAndShiftRotates()
	{
		var culture = CultureInfo.CurrentUICulture;
		CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
		try
		{
			// Sunday is the first argument; five consecutive days become a range, two stay a list,
			// and Sunday is printed after Saturday.
			Assert.Equal("Mo-Fr", WeekdaysExtensions.GetWeekDaysAsString(false, true, true, true, true, true, false));
			Assert.Equal("Mo,Tu", WeekdaysExtensions.GetWeekDaysAsString(false, true, true, false, false, false, false));
			Assert.Equal("Sa,Su", WeekdaysExtensions.GetWeekDaysAsString(true, false, false, false, false, false, true));
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
		// Shift rotates: -1 moves one place left, and 4 acts as 4 mod 3, one place right.
		Assert.Equal(new[] { 2, 3, 1 }, new[] { 1, 2, 3 }.Shift(-1));
		Assert.Equal(new[] { 3, 1, 2 }, new[] { 1, 2, 3 }.Shift(4));
	}
}
