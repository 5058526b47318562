using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs tasks scheduled from any thread on the main thread, in order, at its next Update.
/// </summary>
public class TaskExecutor : MonoBehaviour
{
	private readonly Queue<Task> tasks = new Queue<Task>();

	public void ScheduleTask(Task task)
	{
		lock (tasks)
		{
			tasks.Enqueue(task);
		}
	}

	void Update()
	{
		while (true)
		{
			Task task;
			lock (tasks)
			{
				if (tasks.Count == 0)
				{
					return;
				}
				task = tasks.Dequeue();
			}
			task.Execute();
		}
	}
}
