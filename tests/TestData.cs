using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using GameServerStub;
using UnityEngine;
using Xunit;

// Each test is a new start of the app on the same device folder: the game keeps the first data
// path it is given for the life of the app, and what one test leaves there, in the backend
// services' shared instances or in the Facebook SDK must not reach the next.
static class TestData
{
	public static readonly string Folder = Path.Combine(Path.GetTempPath(), "london-tests-" + Environment.ProcessId);

	// A new start of the app, with the stand-in servers started afresh on free ports.
	public static GameServer NewStart(Action<ServerSettings> configure = null)
	{
		EngineHost.Reset();
		if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
		FB.Reset();
		foreach (Type service in typeof(PlayerService).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(ApiHandleService<>)))
			service.BaseType.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// The clan notices bind to the clan service once for the app's life (static): a new start binds them afresh.
		typeof(ClanMessagesFeedbackEmiter).GetField("isInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		((System.Collections.Generic.Queue<Action>)typeof(ClanMessagesFeedbackEmiter).GetField("feedbackQueue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		ServerSettings settings = Boot.ServerSettings();
		settings.httpPort = settings.chatPort = settings.lobbyPort = settings.networkPort = 0;
		if (configure != null) configure(settings);
		return GameServer.Start(settings);
	}
}

// The touch screen as the tests use it: objects by the end of their path as the host's screen
// prints it, taps, and play until something holds.
static class TouchScreen
{
	public static void RunUntilScene(string scene)
	{
		for (int second = 0; second < 300 && Application.loadedLevelName != scene; second++) EngineHost.Run(1f);
	}

	// Frames until the condition holds, letting real time pass for the sockets; at most 10 s.
	public static void RunUntil(Func<bool> done)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 10)
		{
			EngineHost.Run(0.1f);
			System.Threading.Thread.Sleep(10);
		}
	}

	// The last active object whose path ends with the given names
	// (e.g. "tabButtonsContainer/TabButton(Clone)[1]").
	public static GameObject Find(string pathEnd)
	{
		return Program.Objects().LastOrDefault(go =>
		{
			string path = Program.PathOf(go.transform);
			return path == pathEnd || path.EndsWith("/" + pathEnd, StringComparison.Ordinal);
		});
	}

	public static void Tap(string pathEnd)
	{
		Assert.True(EngineHost.Click(Find(pathEnd)), "nothing to tap at " + pathEnd + "\n" + Program.ScreenText());
		EngineHost.Run(1f);
	}

	public static void Tap(Component c)
	{
		Assert.True(c != null && EngineHost.Click(c.gameObject), "nothing to tap at " + (c == null ? "null" : c.name));
		EngineHost.Run(1f);
	}

	public static void Tap(GameObject go)
	{
		Tap(go == null ? null : go.transform);
	}

	// Android's Back key, pressed for one frame, then a second of play.
	public static void PressBack()
	{
		Input.KeysDown.Add(KeyCode.Escape);
		EngineHost.Frame();
		Input.KeysDown.Remove(KeyCode.Escape);
		EngineHost.Run(1f);
	}
}
