// Stand-in for UnityEngine.PlayerPrefs: keys kept in a JSON-like text file in the data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefsException : System.Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public static class PlayerPrefs
	{
		// One entry a line: <kind> <key length> <key><value>, kind i/f/s; strings escaped.
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(EngineHost.DataPath, "playerprefs.txt"); } }

		internal static void Load()
		{
			s_Values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				if (line.Length < 3) continue;
				char kind = line[0];
				int space = line.IndexOf(' ', 2);
				if (space < 0) continue;
				int len;
				if (!int.TryParse(line.Substring(2, space - 2), out len) || space + 1 + len > line.Length) continue;
				string key = Unescape(line.Substring(space + 1, len));
				string value = line.Substring(space + 1 + len);
				if (kind == 'i') s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (kind == 'f') s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else s_Values[key] = Unescape(value);
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_Values)
			{
				string key = Escape(kv.Key);
				string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is int ? ((int)kv.Value).ToString(CultureInfo.InvariantCulture)
					: kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
					: Escape((string)kv.Value);
				sb.Append(kind).Append(' ').Append(key.Length).Append(' ').Append(key).Append(value).Append('\n');
			}
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(FilePath, sb.ToString());
		}

		/// <summary>
		/// Each set, DeleteKey and DeleteAll writes the whole file at once in this stub; Unity
		/// keeps changes in memory until Save or a normal quit.
		/// </summary>
		public static void SetInt(string key, int value) { s_Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { s_Values[key] = value; Save(); }
		public static void SetString(string key, string value) { s_Values[key] = value ?? ""; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_Values.Remove(key); Save(); }
		public static void DeleteAll() { s_Values.Clear(); Save(); }
	}
}
