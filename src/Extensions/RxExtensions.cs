/*
 * Awaits a set of tasks in completion order until one result passes the condition, then cancels
 * the supplied token source and waits for the remaining tasks, returning whether any result
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace Platform.Extensions;

public static class RxExtensions
{
	/// <param name="condition">condition test to see if we should continue</param>
	public static async Task<bool> WhenAnyResult<TResult>(this IEnumerable<Task<TResult>> tasks, Func<TResult, bool> condition, CancellationTokenSource cancelation)
	{
		var remainingTasks = new HashSet<Task<TResult>>( tasks );
		var success = false;

		try
		{
			while (remainingTasks.Any() && !success)
			{
				var result = await Task.WhenAny(remainingTasks);
				remainingTasks.Remove(result);
				if (condition(result.Result))
					success = true;
			}

			// cancell all of the remaining tasks
			cancelation.Cancel();
			// If a remaining task ends cancelled, this await throws TaskCanceledException, which
			// the catch below absorbs so the success flag is still returned.
			await Task.WhenAll( remainingTasks );
		}
		catch (TaskCanceledException)
		{
			DebugExtensions.WriteLine( @"Task[] WhenAnyResult was Canceled with result {0}", success );
		}
		return success;
	}
}
