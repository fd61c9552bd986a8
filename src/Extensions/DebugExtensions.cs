/*
 * Forwards a composite format string and its arguments to Debug.WriteLine.
 */
using System.Diagnostics;

namespace Platform.Extensions;

public static class DebugExtensions
{
	public static void WriteLine(string format, params object[] args)
	{
		Debug.WriteLine(format, args);
	}
}
