/*
 * Evaluates weekly time windows, counted in minutes from Sunday midnight and further bounded by
 * optional absolute start and until dates, and turns day-based schedules into such windows.
 * ToRosters expands each enabled weekday of an ITimeSchedule into one window, or two when it wraps
 * past the week's end, and MergeAdjecents can then fuse windows that overlap. IsActiveAt tests a
 * single instant. The duration methods find the time to the next or since the last boundary, using
 * private helpers that step forward or back by one week. CreateSchedules projects windows onto
 * concrete periods within a requested range.
 */
namespace Platform.Schedules
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    public static class TimeRosterExtensions
    {
        #region Constants and Fields

        /// <summary>
        /// Minutes in one day (24 × 60) and in one week (7 × 1440); week-relative minute values run
        /// from 0 at Sunday midnight up to MinutesPerWeek.
        /// </summary>
        public const int MinutesPerDay = 1440;
        public const int MinutesPerWeek = 10080;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true only when the instant lies in the half-open date range [StartDate,
        /// UntilDate) and its week minute lies in [StartMinute, UntilMinute); a missing bound is
        /// not checked, so a roster with no bounds is always active.
        /// </summary>
        public static bool IsActiveAt(this ITimeWeekRoster roster, DateTimeOffset? date = null)
        {
            var now = date ?? DateTimeOffset.Now;
            // Subtracting the time of day and then DayOfWeek whole days (Sunday is 0) lands on
            // Sunday 00:00 in the value's own offset; for Tuesday 09:30 that gives a week minute
            // of 2 × 1440 + 570 = 3450.
            var weekstart = now - now.TimeOfDay - TimeSpan.FromMinutes((int)now.DayOfWeek * MinutesPerDay);
            var minutes = now - weekstart;
            if (roster.StartDate.HasValue)
                if (roster.StartDate.Value > now)
                    return false;
            if (roster.UntilDate.HasValue)
                if (roster.UntilDate.Value <= now)
                    return false;
            if (roster.StartMinute.HasValue)
                if (roster.StartMinute.Value > minutes)
                    return false;
            if (roster.UntilMinute.HasValue)
                if (roster.UntilMinute.Value <= minutes)
                    return false;
            return true;
        }

        /// <summary>
        /// Same minute-window test as IsActiveAt but without StartDate and UntilDate; the duration
        /// methods use it to ask whether a date threshold itself falls inside the weekly window, in
        /// which case the threshold is the change point.
        /// </summary>
        static bool IsActiveWithinWeekSchedule(this ITimeWeekRoster roster, DateTimeOffset date)
        {
            var weekstart = date - date.TimeOfDay - TimeSpan.FromMinutes((int)date.DayOfWeek * MinutesPerDay);
            var minutes = date - weekstart;
            if (roster.StartMinute.HasValue)
                if (roster.StartMinute.Value > minutes)
                    return false;
            if (roster.UntilMinute.HasValue)
                if (roster.UntilMinute.Value <= minutes)
                    return false;
            return true;
        }

        /// <summary>
        /// Returns the time until the roster next changes, or null when no further change can be
        /// found. When state is true it looks for the next start, and when false for the next end;
        /// left null, it defaults to the inverse of IsActiveAt, so an inactive roster measures to
        /// its next start.
        /// </summary>
        public static TimeSpan? GetDurationUntilNextChange(this ITimeWeekRoster roster, DateTimeOffset? date = null, bool? state = null)
        {
            var now = date ?? DateTimeOffset.Now;
            // Once the until date has passed, no further change is possible.
            if (roster.UntilDate.HasValue && now > roster.UntilDate.Value)
                return null;
            state = state ?? !roster.IsActiveAt(now);
            // A window covering the whole week (start at or before minute 0, end at or past
            // MinutesPerWeek) never changes on the weekly table, so only the absolute dates can
            // produce a change.
            if ((roster.StartMinute == null || roster.StartMinute <= TimeSpan.Zero) && (roster.UntilMinute == null || roster.UntilMinute >= TimeSpan.FromMinutes(MinutesPerWeek)))
            {
                // daily
                if (state.Value)
                {
                    // get duration to start
                    if (roster.StartDate.HasValue && now < roster.StartDate)
                        return roster.StartDate - now;
                }
                if (!state.Value)
                {
                    // get duration to end
                    if (roster.UntilDate.HasValue && now < roster.UntilDate)
                        return roster.UntilDate - now;
                }
                return null;
            }
            // weekly table
            if (state.Value)
            {
                TimeSpan? duration = null;
                if (roster.StartDate == null || now >= roster.StartDate)
                    // without pending start threshold
                    duration = roster.GetDurationUptoNextStartMinute(now);
                else if (roster.IsActiveWithinWeekSchedule(roster.StartDate.Value))
                    // with start threshold within week schedule
                    duration = roster.StartDate - now;
                else
                {
                    // with start threshold outside week schedule
                    duration = roster.GetDurationUptoNextStartMinute(roster.StartDate.Value);
                    // When the start date falls outside the window, the first opening is the next
                    // start minute after that date, so the wait is the gap from now to the start
                    // date plus the gap from there to that start minute.
                    if (duration != null)
                        duration = duration + (roster.StartDate.Value - now);
                }

                // A start that would fall after the until date cannot happen, so null is returned
                // in that case.
                if (roster.UntilDate == null || duration == null || now + duration.Value <= roster.UntilDate.Value)
                    return duration;
                return null;
            }
            // To find the next end, the next until minute is measured from now, or from the start
            // date while that is still pending, because the roster cannot end before it begins.
            TimeSpan? duration2 = null;
            if (roster.StartDate == null || now >= roster.StartDate)
                // without pending start threshold
                duration2 = roster.GetDurationUptoNextUntilMinute(now);
            else
            {
                // with pending start threshold
                duration2 = roster.GetDurationUptoNextUntilMinute(roster.StartDate.Value);
                if (duration2 != null)
                    duration2 = duration2 + (roster.StartDate.Value - now);
            }

            // If the next weekly end is not before the until date, the until date cuts the roster
            // short instead, but that counts as a change only when the roster would be inside its
            // window at the until date.
            if (roster.UntilDate == null || duration2 == null || now + duration2.Value < roster.UntilDate.Value)
                return duration2;
            if (roster.IsActiveWithinWeekSchedule(roster.UntilDate.Value))
                return roster.UntilDate - now;
            return null;
        }

        /// <summary>
        /// Mirror of GetDurationUntilNextChange looking backwards: the time since the last start
        /// when state is true, or since the last end when false. The default here is IsActiveAt
        /// itself, not its inverse, so state true means active in this method. Returns null before
        /// the start date, when nothing can have happened yet.
        /// </summary>
        public static TimeSpan? GetDurationSinceLastChange(this ITimeWeekRoster roster, DateTimeOffset? date = null, bool? state = null)
        {
            var now = date ?? DateTimeOffset.Now;
            if (roster.StartDate.HasValue && now < roster.StartDate)
                return null;
            state = state ?? roster.IsActiveAt(now);
            // As in the forward method, a window covering the whole week leaves the absolute dates
            // as the only possible change points.
            if ((roster.StartMinute == null || roster.StartMinute <= TimeSpan.Zero) && (roster.UntilMinute == null || roster.UntilMinute >= TimeSpan.FromMinutes(MinutesPerWeek)))
            {
                // daily
                if (state.Value)
                {
                    // get duration since last state change
                    if (roster.StartDate.HasValue && now >= roster.StartDate)
                        return now - roster.StartDate.Value;
                }
                if (!state.Value)
                {
                    // get duration since last state change
                    if (roster.UntilDate.HasValue && now >= roster.UntilDate)
                        return now - roster.UntilDate.Value;
                }
                return null;
            }
            // weekly table
            if (state.Value)
            {
                TimeSpan? duration = null;
                // After the until date the roster stays as it was at that moment, so the last
                // start is sought from the until date and the time elapsed since then is added.
                if (roster.UntilDate == null || now < roster.UntilDate)
                    // without passed until threshold
                    duration = roster.GetDurationSinceLastStartMinute(now);
                else
                {
                    // with passed until threshold
                    duration = roster.GetDurationSinceLastStartMinute(roster.UntilDate.Value);
                    if (duration != null)
                        duration = duration + (now - roster.UntilDate.Value);
                }

                // A last start found before the start date never took place; the start date itself
                // is then the start, provided it lies inside the window.
                if (roster.StartDate == null || duration == null || now - duration.Value >= roster.StartDate.Value)
                    return duration;
                if (roster.IsActiveWithinWeekSchedule(roster.StartDate.Value))
                    return now - roster.StartDate.Value;
                return null;
            }
            TimeSpan? duration2 = null;
            // To find the last end: if the until date has passed and lies inside the window, it is
            // the end; if it lies outside, the last weekly end before it is used, plus the time
            // elapsed since the until date.
            if (roster.UntilDate == null || now < roster.UntilDate)
                // without passed until threshold
                duration2 = roster.GetDurationSinceLastUntilMinute(now);
            else if (roster.IsActiveWithinWeekSchedule(roster.UntilDate.Value))
                // with until threshold within week schedule
                duration2 = now - roster.UntilDate.Value;
            else
            {
                // with until threshold outside week schedule
                duration2 = roster.GetDurationSinceLastUntilMinute(roster.UntilDate.Value);
                if (duration2 != null)
                    duration2 = duration2 + (now - roster.UntilDate.Value);
            }

            // An end found before the start date never took place, so no change is reported.
            if (roster.StartDate == null || duration2 == null || now - duration2.Value >= roster.StartDate.Value)
                return duration2;
            return null;
        }

        /// <summary>
        /// Returns the time from date to the next occurrence of StartMinute, which is Sunday
        /// midnight when it is null; for a start minute within the week the result lies in (0, one
        /// week], and a date exactly on the start waits a full week. Example: Monday 10:00 is
        /// minute 2040; with StartMinute 600 the start has passed, so it moves to 10680, giving
        /// 8640 minutes.
        /// </summary>
        static TimeSpan? GetDurationUptoNextStartMinute(this ITimeWeekRoster roster, DateTimeOffset date)
        {
            var start = date - date.TimeOfDay - TimeSpan.FromMinutes((int)date.DayOfWeek * MinutesPerDay);
            if (roster.StartMinute.HasValue)
                start += roster.StartMinute.Value;
            if (date >= start)
                start += TimeSpan.FromMinutes(MinutesPerWeek);
            return start - date;
        }

        /// <summary>
        /// Same as the start-minute helper but for UntilMinute, with Sunday midnight as the target
        /// when UntilMinute is null.
        /// </summary>
        static TimeSpan? GetDurationUptoNextUntilMinute(this ITimeWeekRoster roster, DateTimeOffset date)
        {
            var until = date - date.TimeOfDay - TimeSpan.FromMinutes((int)date.DayOfWeek * MinutesPerDay);
            if (roster.UntilMinute.HasValue)
                until += roster.UntilMinute.Value;
            if (date >= until)
                until += TimeSpan.FromMinutes(MinutesPerWeek);
            return until - date;
        }

        /// <summary>
        /// Returns the time elapsed since the latest occurrence of StartMinute at or before date; a
        /// start minute later in the current week is taken from the previous week, so a date
        /// exactly on the start gives zero.
        /// </summary>
        static TimeSpan? GetDurationSinceLastStartMinute(this ITimeWeekRoster roster, DateTimeOffset date)
        {
            var start = date - date.TimeOfDay - TimeSpan.FromMinutes((int)date.DayOfWeek * MinutesPerDay);
            if (roster.StartMinute.HasValue)
                start += roster.StartMinute.Value;
            if (date < start)
                start -= TimeSpan.FromMinutes(MinutesPerWeek);
            return date - start;
        }

        /// <summary>
        /// Backward counterpart for UntilMinute, with the same week step and the same fallback to
        /// Sunday midnight.
        /// </summary>
        static TimeSpan? GetDurationSinceLastUntilMinute(this ITimeWeekRoster roster, DateTimeOffset date)
        {
            var until = date - date.TimeOfDay - TimeSpan.FromMinutes((int)date.DayOfWeek * MinutesPerDay);
            if (roster.UntilMinute.HasValue)
                until += roster.UntilMinute.Value;
            if (date < until)
                until -= TimeSpan.FromMinutes(MinutesPerWeek);
            return date - until;
        }

        /// <summary>
        /// now is fixed before the deferred Select runs, so every roster is evaluated at the same
        /// instant; the same state is passed to each roster, and when it is null each roster
        /// derives its own default.
        /// </summary>
        public static IEnumerable<TimeSpan?> GetDurationsUntilNextChange(this IEnumerable<ITimeWeekRoster> periods, DateTimeOffset? date = null, bool? state = null)
        {
            var now = date ?? DateTimeOffset.Now;
            return periods.Select(s => s.GetDurationUntilNextChange(now, state));
        }

        /// <summary>
        /// The soonest change across all rosters; null results are ignored, and the result is null
        /// if no roster reports a value or the collection is empty.
        /// </summary>
        public static TimeSpan? GetDurationUntilNextChange(this IEnumerable<ITimeWeekRoster> periods, DateTimeOffset? date = null, bool? state = null)
        {
            var now = date ?? DateTimeOffset.Now;
            return Min(GetDurationsUntilNextChange(periods, now, state).ToArray());
        }

        public static IEnumerable<TimeSpan?> GetDurationsSinceLastChange(this IEnumerable<ITimeWeekRoster> periods, DateTimeOffset? date = null, bool? state = null)
        {
            var now = date ?? DateTimeOffset.Now;
            return periods.Select(s => s.GetDurationSinceLastChange(now, state));
        }

        /// <summary>
        /// Smallest time since a change across all rosters, ignoring null results in the same way.
        /// </summary>
        public static TimeSpan? GetDurationSinceLastChange(this IEnumerable<ITimeWeekRoster> periods, DateTimeOffset? date = null, bool? state = null)
        {
            var now = date ?? DateTimeOffset.Now;
            return Min(GetDurationsSinceLastChange(periods, now, state).ToArray());
        }

        /// <summary>
        /// Expands each schedule into week-minute rosters, one per enabled weekday, copying its
        /// start and until dates; schedules whose until date is before now are skipped. As this is
        /// an iterator, now is read when enumeration begins, not when the method is called.
        /// </summary>
        public static IEnumerable<ITimeWeekRoster> ToRosters(this IEnumerable<ITimeSchedule> periods, DateTimeOffset? date = null)
        {
            var now = date ?? DateTimeOffset.Now;
            foreach (var period in periods)
            {
                if (period.UntilDate.HasValue)
                    if (period.UntilDate.Value < now)
                        continue;

                for (var weekday = 0; weekday<7; weekday++)
                    if (period.IsDayEnabled((DayOfWeek)weekday))
                    {
                        var roster = new TimeWeekRoster();
                        roster.StartDate = period.StartDate;
                        roster.UntilDate = period.UntilDate;
                        // Missing times mean the whole day, from midnight to minute 1440.
                        roster.StartMinute = period.StartTime ?? TimeSpan.Zero;
                        roster.UntilMinute = period.UntilTime ?? TimeSpan.FromMinutes(TimeRosterExtensions.MinutesPerDay);

                        // An until time earlier than the start time runs past midnight into the
                        // next day, so 22:00 to 06:00 becomes minutes 1320 to 1800.
                        if (roster.UntilMinute < roster.StartMinute)
                            roster.UntilMinute += TimeSpan.FromMinutes(TimeRosterExtensions.MinutesPerDay);

                        // Both bounds are shifted to the weekday's place in the week, with Sunday
                        // at offset 0.
                        roster.StartMinute += TimeSpan.FromMinutes(weekday*TimeRosterExtensions.MinutesPerDay);
                        roster.UntilMinute += TimeSpan.FromMinutes(weekday * TimeRosterExtensions.MinutesPerDay);

                        // A Saturday window running past midnight exceeds the week, so it is cut
                        // at MinutesPerWeek and the remainder wraps to Sunday. Example: Saturday
                        // 22:00 to 06:00 gives 9960 to 10440, which is yielded as 9960 to 10080
                        // and 0 to 360. A window ending exactly at 10080 is not split.
                        if (roster.UntilMinute.Value.TotalMinutes > TimeRosterExtensions.MinutesPerWeek)
                        {
                            var roster2 = new TimeWeekRoster();
                            roster2.StartDate = period.StartDate;
                            roster2.UntilDate = period.UntilDate;
                            roster2.StartMinute = TimeSpan.Zero;
                            roster2.UntilMinute = roster.UntilMinute - TimeSpan.FromMinutes(TimeRosterExtensions.MinutesPerWeek);
                            roster.UntilMinute = TimeSpan.FromMinutes(TimeRosterExtensions.MinutesPerWeek);
                            yield return roster;
                            yield return roster2;
                        }
                        else
                            yield return roster;
                    }
            }
        }

        /// <summary>
        /// Fuses rosters with equal StartDate and UntilDate whose minute windows overlap or touch,
        /// by widening the earlier roster and dropping the later one. The widening changes the
        /// caller's roster objects, and the yielded items are those same objects. A null minute
        /// makes the lifted comparisons false, so it neither blocks a merge nor replaces a bound.
        /// </summary>
        public static IEnumerable<ITimeWeekRoster> MergeAdjecents(this IEnumerable<ITimeWeekRoster> rosters)
        {
            var result = rosters.ToList();
            for (var i = 0; i < result.Count; i++)
            {
                var roster = result[i];
                for (int j = i+1; j < result.Count; j++)
                {
                    if (result[j].StartDate != result[i].StartDate) continue;
                    if (result[j].UntilDate != result[i].UntilDate) continue;
                    if (result[j].StartMinute > result[i].UntilMinute) continue;
                    if (result[j].UntilMinute < result[i].StartMinute) continue;
                    if (result[j].StartMinute < result[i].StartMinute)
                        result[i].StartMinute = result[j].StartMinute;
                    if (result[j].UntilMinute > result[i].UntilMinute)
                        result[i].UntilMinute = result[j].UntilMinute;
                    result.RemoveAt(j);
                    // Setting j back to i restarts the scan after the loop increment, because the
                    // widened window may now reach rosters that were passed over before.
                    j = i;
                }
                yield return roster;
            }
            yield break;
        }

        /// <summary>
        /// Same merging for concrete periods, comparing only their date ranges: periods that
        /// overlap or share an endpoint become one spanning period, again by changing the first
        /// period in place.
        /// </summary>
        public static IEnumerable<ITimePeriod> MergeAdjecents(this IEnumerable<ITimePeriod> rosters)
        {
            var result = rosters.ToList();
            for (var i = 0; i < result.Count; i++)
            {
                var roster = result[i];
                for (int j = i+1; j < result.Count; j++)
                {
                    if (result[j].StartDate > result[i].UntilDate) continue;
                    if (result[j].UntilDate < result[i].StartDate) continue;
                    if (result[j].StartDate < result[i].StartDate)
                        result[i].StartDate = result[j].StartDate;
                    if (result[j].UntilDate > result[i].UntilDate)
                        result[i].UntilDate = result[j].UntilDate;
                    result.RemoveAt(j);
                    j = i;
                }
                yield return roster;
            }
            yield break;
        }

        #endregion

        /// <summary>
        /// These helpers drop null entries and return the smallest or largest remaining value, or
        /// null when none remain; Min(null, 5 min, 3 min) gives 3 minutes.
        /// </summary>
        public static DateTimeOffset? Min(params DateTimeOffset?[] dates)
        {
            return dates.Where(d => d.HasValue).OrderBy(d => d.Value).FirstOrDefault();
        }

        public static DateTimeOffset? Max(params DateTimeOffset?[] dates)
        {
            return dates.Where(d => d.HasValue).OrderByDescending(d => d.Value).FirstOrDefault();
        }

        public static TimeSpan? Min(params TimeSpan?[] times)
        {
            return times.Where(d => d.HasValue).OrderBy(d => d.Value).FirstOrDefault();
        }

        public static TimeSpan? Max(params TimeSpan?[] times)
        {
            return times.Where(d => d.HasValue).OrderByDescending(d => d.Value).FirstOrDefault();
        }

        /// <summary>
        /// Turns rosters into concrete periods within start to start + duration, making one
        /// candidate per roster for each calendar week that touches the range. Each candidate is
        /// intersected with the roster's own dates and with the range, and empty intersections are
        /// dropped.
        /// </summary>
        public static IEnumerable<ITimePeriod> CreateSchedules(this IEnumerable<ITimeWeekRoster> rosters, DateTimeOffset start, TimeSpan duration)
        {
            var until = start + duration;
            var weekstart = start - start.TimeOfDay - TimeSpan.FromMinutes((int)start.DayOfWeek * MinutesPerDay);
            // weekuntil is the Sunday midnight after until's day. Example: a Wednesday 00:00 start
            // with a ten-day duration ends on the Saturday of the following week; weekuntil is the
            // next day, so the loop produces two weekly offsets.
            var weekuntil = until - until.TimeOfDay + TimeSpan.FromMinutes((7 - (int)until.DayOfWeek) * MinutesPerDay);
            foreach (var roster in rosters)
            {
                // Rosters lying wholly outside the range are skipped; a null date compares false
                // and so never causes a skip.
                if (roster.StartDate >= until) continue;
                if (roster.UntilDate < start) continue;
                // Missing minutes mean the whole week.
                var startminute = roster.StartMinute ?? TimeSpan.Zero;
                var untilminute = roster.UntilMinute ?? TimeSpan.FromMinutes(MinutesPerWeek);
                for (var offset = weekstart; offset < weekuntil; offset += TimeSpan.FromMinutes(TimeRosterExtensions.MinutesPerWeek))
                {
                    // offset plus minute and the range bounds are never null, so Max and Min
                    // always return a value here; a null roster date drops out of the comparison.
                    var period = new TimePeriod
                    {
                        StartDate = Max(offset + startminute, roster.StartDate, start).Value,
                        UntilDate = Min(offset + untilminute, roster.UntilDate, until).Value,
                    };
                    if (period.StartDate < period.UntilDate)
                        yield return period;
                }
            }
        }
    }
}
