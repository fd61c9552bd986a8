/*
 * Checks the exception helpers, task racing, the file logger, delegate commands and assembly
 * paths. ExceptionHandler reports through static events, so the exception test attaches handlers
 * only for its own calls and removes them in finally; the logger test writes into a fresh
 * temporary folder named by a GUID and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Configuration;
using Platform.Behaviors;
using Platform.Extensions;
using Platform.Logging;
using Xunit;

namespace Platform.Tests;

public class PlatformTests
{
	[Fact]
	public void ExceptionsAreNumberedCaughtIgnoredAndRetried()
	{
		// Each exception in the inner chain gets a two-digit number, outer first.
		Assert.Equal(new[] { "01. outer", "02. inner" }, new Exception("outer", new Exception("inner")).GetText());

		var caught = new List<Exception>();
		var ignored = new List<Exception>();
		void OnCaught(object sender, ErrorEventArgs e) => caught.Add(e.GetException());
		void OnIgnored(object sender, ErrorEventArgs e) => ignored.Add(e.GetException());
		ExceptionHandler.Exception += OnCaught;
		ExceptionHandler.Ignored += OnIgnored;
		try
		{
			Assert.True(ExceptionHandler.Catch(this, () => { }));
			// Catch returns false when the action throws and raises Exception; Ignore raises
			// Ignored instead.
			Assert.False(ExceptionHandler.Catch(this, () => throw new InvalidOperationException("one")));
			Assert.False(ExceptionHandler.LockAndCatch(this, () => throw new InvalidOperationException("two")));
			ExceptionHandler.Ignore(this, () => throw new InvalidOperationException("three"));
		}
		finally
		{
			ExceptionHandler.Exception -= OnCaught;
			ExceptionHandler.Ignored -= OnIgnored;
		}
		Assert.Equal(new[] { "one", "two" }, caught.Select(e => e.Message));
		Assert.Equal("three", Assert.Single(ignored).Message);

		var calls = 0;
		// The action throws on calls 1 and 2 and returns 3 on call 3, so three attempts suffice.
		Assert.Equal(3, ExceptionHandler.Retry(3, 0, () => ++calls < 3 ? throw new IOException() : calls));
		calls = 0;
		Assert.Throws<IOException>(() => ExceptionHandler.Retry(3, 1, () => { calls++; throw new IOException(); }));
		// The first argument counts all attempts, not retries after the first, and an IOException
		// is rethrown once they run out.
		Assert.Equal(3, calls);
	}

	static async Task<int> After(int milliseconds, int result, CancellationToken token)
	{
		await Task.Delay(milliseconds, token);
		return result;
	}

	[Fact]
	public async Task FirstMatchingTaskWinsAndTheOthersAreCancelled()
	{
		using var cancelation = new CancellationTokenSource();
		var tasks = new[] { After(10, 5, CancellationToken.None), After(60000, 5, cancelation.Token) };
		// The first task, not tied to the token, matches after 10 ms; the other task, which uses
		// the token, ends up cancelled.
		Assert.True(await tasks.WhenAnyResult(r => r == 5, cancelation));
		Assert.True(tasks[1].IsCanceled);

		using var none = new CancellationTokenSource();
		// Neither 1 nor 2 matches, so the result is false.
		Assert.False(await new[] { Task.FromResult(1), After(10, 2, none.Token) }.WhenAnyResult(r => r == 5, none));
	}

	[Fact]
	public void FileLogAppendsTimeStampedLines()
	{
		var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		var section = new ConfigurationBuilder()
			.AddInMemoryCollection(new Dictionary<string, string> { ["Logging:Path"] = folder })
			.Build()
			.GetSection("Logging");
		try
		{
			SimpleFileLogger.WriteLine(section, "first {0}", 1);
			SimpleFileLogger.WriteLine(section, "second");
			var lines = File.ReadAllLines(Path.Combine(folder, "LoggingErrors.log"));
			Assert.Equal(2, lines.Length);
			// The timestamp carries five fractional digits, and the arguments are formatted into
			// the message.
			Assert.Matches(@"^\d\d-\d\d-\d{4} \d\d.\d\d.\d\d\.\d{5} first 1$", lines[0]);
			Assert.EndsWith(" second", lines[1]);
		}
		finally
		{
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void CommandsExecuteAndRaiseCanExecuteChanged()
	{
		var runs = 0;
		var allowed = false;
		var raised = 0;
		ICommand command = new DelegateCommand(() => runs++, () => allowed);
		command.CanExecuteChanged += (s, e) => raised++;
		Assert.False(command.CanExecute(null));
		allowed = true;
		((IDelegateCommand)command).RaiseCanExecuteChanged();
		Assert.True(command.CanExecute(null));
		command.Execute(null);
		Assert.Equal(1, runs);
		// Execute does not raise CanExecuteChanged; only the explicit raise counted.
		Assert.Equal(1, raised);
		Assert.True(((ICommand)new DelegateCommand(() => { })).CanExecute(null));

		var values = new List<int>();
		ICommand typed = new DelegateCommand<int>(values.Add, v => v > 0);
		typed.CanExecuteChanged += (s, e) => raised++;
		Assert.True(typed.CanExecute(1));
		Assert.False(typed.CanExecute(0));
		// A null parameter cannot be an int, so CanExecute is false, yet Execute(null) still runs
		// the action with 0.
		Assert.False(typed.CanExecute(null));
		typed.Execute(7);
		typed.Execute(null);
		((IDelegateCommand)typed).RaiseCanExecuteChanged();
		Assert.Equal(new[] { 7, 0 }, values);
		// raised is shared by both commands, so one raise each gives 2.
		Assert.Equal(2, raised);
	}

	[Fact]
	public void AssemblyLocationNamesItsFileAndFolder()
	{
		var assembly = typeof(StringExtensions).Assembly;
		Assert.Equal(Path.GetFullPath(assembly.Location), assembly.GetFullPath());
		Assert.Equal(Path.GetDirectoryName(assembly.Location), assembly.GetFolder());
	}
}
