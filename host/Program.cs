// The start: plays the Unity player. Starts the stand-in servers, loads the first scene and runs
// frames; standard input is the touch screen, one command a line:
//   click <object path> | type <object path> <text> | drag <object path> <object path> | key <KeyCode> | pause | resume | wait <seconds> | screen | quit
// usage: Host [--tutorial-done] [--join[=settings file]] [data folder]   (default: ~/.london, or a temp folder);
// --tutorial-done: the stand-in server holds a player who has finished the tutorial, and this
// device logs in as that player (else the device's player, or a new one).
// --join: a second game that uses the stand-in servers another host started (their settings' ports).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static class Program
	{
		// Seconds of play after a touch, for what it opens to settle.
		const float Settle = 1f;

		public static int Main(string[] args)
		{
			string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			bool tutorialDone = args.Contains("--tutorial-done");
			string join = args.FirstOrDefault(a => a == "--join" || a.StartsWith("--join="));
			string[] given = args.Where(a => a != "--tutorial-done" && a != join).ToArray();
			string dataPath = given.Length > 0 ? given[0] : Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, ".london");
			ServerSettings settings = Boot.ServerSettings(join != null && join.Length > 7 ? join.Substring(7) : null);
			using (GameServer server = join != null ? GameServer.Join(settings) : GameServer.Start(settings))
			{
				Boot.Start(dataPath, server, tutorialDone ? Boot.PlayerWithTutorialDone(server) : -1);
				RunBoot();
				string line;
				while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
				{
					string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length == 0) continue;
					string arg = words.Length > 1 ? words[1] : "";
					switch (words[0])
					{
					case "click":
						Console.WriteLine(EngineHost.Click(Resolve(arg)) ? "> clicked " + arg : "> nothing to click at " + arg);
						EngineHost.Run(Settle);
						break;
					case "type":
						int space = arg.IndexOf(' ');
						string path = space < 0 ? arg : arg.Substring(0, space);
						Console.WriteLine(EngineHost.Type(Resolve(path), space < 0 ? "" : arg.Substring(space + 1)) ? "> typed into " + path : "> no input field at " + path);
						EngineHost.Run(Settle);
						break;
					case "drag":
						string[] ends = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
						Console.WriteLine(ends.Length == 2 && Drag(Resolve(ends[0]), Resolve(ends[1])) ? "> dragged " + arg : "> nothing to drag at " + arg);
						EngineHost.Run(Settle);
						break;
					case "key":
						KeyCode key;
						if (!Enum.TryParse(arg, true, out key)) { Console.WriteLine("> no key " + arg); break; }
						Input.KeysDown.Add(key);
						EngineHost.Frame();
						Input.KeysDown.Remove(key);
						Console.WriteLine("> pressed " + key);
						EngineHost.Run(Settle);
						break;
					case "pause":
					case "resume":
						EngineHost.Pause(words[0] == "pause");
						Console.WriteLine(words[0] == "pause" ? "> the app went to the background" : "> the app came back");
						EngineHost.Run(Settle);
						break;
					case "wait":
						float seconds;
						EngineHost.Run(float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) ? seconds : Settle);
						break;
					case "screen":
						Console.Write(ScreenText());
						break;
					case "quit":
						return 0;
					default:
						Console.WriteLine("> commands: click <path>, type <path> <text>, drag <path> <path>, key <KeyCode>, pause, resume, wait <seconds>, screen, quit");
						break;
					}
				}
			}
			return 0;
		}

		// Runs the loaders until they hand over to a playing scene or ask something (a dialog other than
		// a loader), at most ten minutes of play.
		static void RunBoot()
		{
			for (int second = 0; second < 600; second++)
			{
				string scene = Application.loadedLevelName;
				if (scene != Scenes.InBuild[0] && scene != "GameLoader" && scene != "") return;
				if (Dialogs().Any(d => !Is(d, "InfinityBaseLoaderModal"))) return;
				EngineHost.Run(1f);
			}
		}

		// A finger on the first object's place on the screen, moved to the second's and lifted: the
		// mouse as the game reads it, through the main camera.
		public static bool Drag(GameObject from, GameObject to)
		{
			if (from == null || to == null || Camera.main == null) return false;
			Vector3 a = Camera.main.WorldToScreenPoint(from.transform.position), b = Camera.main.WorldToScreenPoint(to.transform.position);
			Input.mousePosition = a;
			Input.KeysDown.Add(KeyCode.Mouse0);
			Input.KeysHeld.Add(KeyCode.Mouse0);
			EngineHost.Frame();
			for (int i = 1; i <= 10; i++)
			{
				Input.mousePosition = Vector3.Lerp(a, b, i / 10f);
				EngineHost.Frame();
			}
			Input.KeysHeld.Remove(KeyCode.Mouse0);
			Input.KeysUp.Add(KeyCode.Mouse0);
			EngineHost.Frame();
			return true;
		}

		#region Screen
		static IEnumerable<MonoBehaviour> Dialogs()
		{
			return Objects().SelectMany(go => go.GetComponents<MonoBehaviour>()).Where(mb => mb.isActiveAndEnabled && Is(mb, "InfinityDialogAbstractClass"));
		}

		// The host names the game's classes instead of using them, so that it builds whatever the game leaves out.
		static bool Is(MonoBehaviour mb, string typeName)
		{
			for (Type t = mb.GetType(); t != null; t = t.BaseType)
				if (t.Name == typeName) return true;
			return false;
		}

		public static IEnumerable<GameObject> Objects()
		{
			Stack<Transform> open = new Stack<Transform>(EngineHost.Roots.Select(go => go.transform).Reverse());
			while (open.Count > 0)
			{
				Transform t = open.Pop();
				if (!t.gameObject.activeInHierarchy) continue;
				yield return t.gameObject;
				for (int i = t.childCount - 1; i >= 0; i--) open.Push(t.GetChild(i));
			}
		}

		// The scene, the open dialogs, then each active text and each control that a touch reaches, by path
		// (a control outside any canvas, in the world, with its place).
		public static string ScreenText()
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			s.AppendLine("scene " + Application.loadedLevelName);
			foreach (MonoBehaviour dialog in Dialogs()) s.AppendLine("dialog " + dialog.GetType().Name + " " + PathOf(dialog.transform));
			foreach (GameObject go in Objects())
			{
				Text text = go.GetComponent<Text>();
				if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) s.AppendLine("text   " + PathOf(go.transform) + " \"" + text.text.Replace("\n", "\\n") + "\"");
				Selectable control = go.GetComponent<Selectable>();
				if (control == null || !control.enabled || !control.IsInteractable() || !EngineHost.CanTouch(go)) continue;
				if (control is InputField) s.AppendLine("input  " + PathOf(go.transform) + " \"" + ((InputField)control).text + "\"");
				else if (control is Toggle) s.AppendLine("toggle " + PathOf(go.transform) + (((Toggle)control).isOn ? " on" : " off"));
				else s.AppendLine((control is Button ? "button " : "slider ") + PathOf(go.transform) + (go.GetComponentInParent<Canvas>() == null ? " at " + go.transform.position : ""));
			}
			return s.ToString();
		}

		// Root/Child/Child; a name that siblings share gets its number among them: Row[1].
		public static string PathOf(Transform t)
		{
			string part = t.name;
			IEnumerable<Transform> siblings = t.parent != null ? Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild) : EngineHost.Roots.Select(go => go.transform);
			List<Transform> same = siblings.Where(x => x.name == t.name).ToList();
			if (same.Count > 1) part += "[" + same.IndexOf(t) + "]";
			return t.parent != null ? PathOf(t.parent) + "/" + part : part;
		}

		static GameObject Resolve(string path)
		{
			IEnumerable<Transform> level = EngineHost.Roots.Select(go => go.transform);
			Transform found = null;
			foreach (string part in path.Trim().Trim('/').Split('/'))
			{
				string name = part;
				int index = 0, open = part.LastIndexOf('[');
				if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) name = part.Substring(0, open);
				found = level.Where(x => x.name == name).Skip(index).FirstOrDefault();
				if (found == null) return null;
				Transform parent = found;
				level = Enumerable.Range(0, parent.childCount).Select(parent.GetChild);
			}
			return found == null ? null : found.gameObject;
		}
		#endregion
	}
}
