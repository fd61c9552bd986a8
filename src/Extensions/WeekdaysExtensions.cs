using System;
using System.Text;

namespace Platform.Extensions;

public static class WeekdaysExtensions
{
	/// <summary>
	/// Index 0 is Sunday, 6 is Saturday.
	/// </summary>
	public static bool[] GetWeekDays(bool sunday, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday)
	{
		var days = new bool[7];
		if (sunday)
			days[0] = true;
		if (monday)
			days[1] = true;
		if (tuesday)
			days[2] = true;
		if (wednesday)
			days[3] = true;
		if (thursday)
			days[4] = true;
		if (friday)
			days[5] = true;
		if (saturday)
			days[6] = true;
		return days;
	}

	public static string GetWeekDaysAsString(bool sunday, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday)
	{
		var days = GetWeekDays(sunday, monday, tuesday, wednesday, thursday, friday, saturday);

		// Sunday is a 1 in time but 0 in Day (also friday is 5 and saturday is 6)
		days = days.Shift(-1);
		// From here index i stands for DayOfWeek (i + 1) % 7, so 0 is Monday and 6 Sunday.
		var sb = new StringBuilder();

		// Loop through each day that may be in use
		for (var i = 0; i < 7; i++)
		{
			// If this is not on then skip it
			if (!days[i]) continue;

			// Double up seperator
			if (sb.Length != 0) sb.Append(",");

			// Append short day code
			sb.Append(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.GetShortestDayName((DayOfWeek)((i + 1) % 7)));

			// count how many days in sequence from day i
			var count = 0;
			// Runs of three or more collapse to "first-last"; two adjacent days print separately,
			// and runs do not wrap from Sunday to Monday.
			var m = i + 1;

			// count how many other sequences
			while (m < 7 && days[m])
			{
				// Skip days that are set
				m++;
				// count the sequence of days
				count++;
			}

			// If we have more than one day in the sequence output only two days for the first and the last
			if(count < 2) continue;

			// Moves i to the run's last day; the loop's i++ then steps past it.
			i += count; // Miss the days that are counted
			sb.Append("-");

			// Add final day
			sb.Append(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.GetShortestDayName((DayOfWeek)((i + 1) % 7)));
		}

		// No days selected gives an empty string.
		return sb.ToString();
	}
}
