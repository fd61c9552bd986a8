/*
 * Walks an exception and its InnerException chain, outermost first, rendering each as message
 * lines numbered by depth, followed by its indented stack-trace lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Platform.Extensions
{
	public static class ExceptionExtensions
	{
		public static IEnumerable<Exception> GetList(this Exception ex)
		{
			while (ex != null)
			{
				yield return ex;
				ex = ex.InnerException;
			}
		}


		public static IEnumerable<string> GetText(this Exception ex)
		{
			return ex.GetList().SelectMany((e, i) => e.Message.SplitLines(true).FormatList("{0:00}. ", i + 1)
				.Concat(e.StackTrace.SplitLines(true).FormatList(" ")));
		}
	}
}
