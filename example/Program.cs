/*
 * Builds a Monday-to-Friday 09:00–17:00 schedule, turns it into rosters for a moment taken from
 * the first argument or the clock, and prints whether any roster is active then and how long until
 * the next change. It then parses a semicolon-separated parameter string, reads one value, sets
 * another and prints the re-encoded string.
 */
using System;
using System.Linq;
using Platform.Net;
using Platform.Schedules;

// A Mon-Fri 09:00-17:00 schedule, looked at the time given as argument (or now)
var at = args.Length > 0 ? DateTimeOffset.Parse(args[0]) : DateTimeOffset.Now;
var schedule = new TimeSchedule
{
	StartTime = TimeSpan.FromHours(9), UntilTime = TimeSpan.FromHours(17),
	Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true,
};
// ToList reads the rosters into a list once, so both queries below work on the same list.
var rosters = new ITimeSchedule[] { schedule }.ToRosters(at).ToList();
Console.WriteLine($"At {at:yyyy-MM-dd HH:mm zzz} the schedule is {(rosters.Any(r => r.IsActiveAt(at)) ? "active" : "inactive")}, next change in {rosters.GetDurationUntilNextChange(at)}");

// A parameter list, decoded, edited and encoded back
var parameters = new Parameters("charset=utf-8;q=0.5");
Console.WriteLine($"charset is {parameters["charset"]}");
parameters.SetParameter("q", "1");
Console.WriteLine(parameters.Encode());

class Parameter : NetParameter
{
	public Parameter(NetStringReader reader) : base(reader) { }
	public Parameter(string name, string value) : base(name, value) { }
}

/// <summary>
/// Sets the separator to ';' and provides the Parameter factories that the generic list base needs.
/// </summary>
class Parameters : NetParameters<Parameter>
{
	public Parameters(string source) : base(source) { }
	protected override char Seperator => ';';
	protected override NetListSeperationType Seperation => NetListSeperationType.Seperated;
	protected override Parameter CreateListItem(NetStringReader reader) => new Parameter(reader);
	protected override Parameter CreateParameter(string name, string value) => new Parameter(name, value);
}
