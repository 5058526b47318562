using System;
using System.IO;
using System.Linq;
using System.Reflection;

// Each test is a new start of the app on the same device folder: the game keeps the first data
// path it is given for the life of the app, and what one test leaves there, in the backend
// services' shared instances or in the Facebook SDK must not reach the next.
static class TestData
{
	public static readonly string Folder = Path.Combine(Path.GetTempPath(), "london-tests-" + Environment.ProcessId);

	public static void Clear()
	{
		if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
		FB.Reset();
		foreach (Type service in typeof(PlayerService).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(ApiHandleService<>)))
			service.BaseType.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}
}
