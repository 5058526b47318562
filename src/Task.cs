using System;

/// <summary>
/// A piece of work handed to a TaskExecutor to run on the main thread.
/// </summary>
public class Task
{
	private readonly Action action;

	public Task(Action action)
	{
		this.action = action;
	}

	public void Execute()
	{
		if (action != null)
		{
			action();
		}
	}
}
