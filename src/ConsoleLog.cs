using UnityEngine;

/// <summary>
/// The game's log: every message goes through here to the engine's log.
/// </summary>
public static class ConsoleLog
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogFormat(string format, params object[] args)
	{
		Debug.LogFormat(format, args);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogWarningFormat(string format, params object[] args)
	{
		Debug.LogWarningFormat(format, args);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	public static void LogErrorFormat(string format, params object[] args)
	{
		Debug.LogErrorFormat(format, args);
	}
}
