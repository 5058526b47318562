using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Times a stretch of work: Start, then Stop logs the time since the matching Start. Starts nest.
/// </summary>
public static class StopWatch
{
	private static readonly Stack<Stopwatch> running = new Stack<Stopwatch>();

	public static void Start()
	{
		running.Push(Stopwatch.StartNew());
	}

	public static void Stop(string label)
	{
		if (running.Count == 0)
		{
			ConsoleLog.LogWarningFormat("StopWatch >> {0} >> Stop without Start", label);
			return;
		}

		Stopwatch watch = running.Pop();
		watch.Stop();
		ConsoleLog.LogFormat("StopWatch >> {0} >> {1} ms", label, watch.ElapsedMilliseconds);
	}
}
