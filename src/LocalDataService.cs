/*
 * Keeps small files under Util.GetDataPath. A value file is one JSON object that maps each key to
 * an entry holding a type tag and a value. A setter tags the value's type and rewrites the file
 * through SetValue. GetValueFromFile casts the value back by its tag, and the typed getters accept
 * either that type or a string that parses to it. A serializable file holds one object mapped by
 * LitJson's JsonMapper. Every write and most reads go through one shared lock.
 */
using System;
using System.IO;
using LitJson;

/// <summary>
/// Small files under the data path. A value file holds keys with typed values, so a value comes
/// back as the type it was stored as; a serializable file holds one object as JSON.
/// </summary>
public class LocalDataService : Singleton<LocalDataService>
{
	/// <summary>
	/// Each entry is an object with these two keys, for example {"type":"int","value":3}.
	/// </summary>
	private const string typeKey = "type";
	private const string valueKey = "value";

	/// <summary>
	/// The lock is static, so it is shared by every instance. A read-modify-write in SetValue
	/// therefore cannot lose a key written at the same moment by another call.
	/// </summary>
	private static readonly object fileLock = new object();

	#region Value files

	public void SetValueToFile(string key, string value, string fileName, LocalFileMode mode)
	{
		SetValue(key, "string", value, fileName, mode);
	}

	public void SetValueToFile(string key, int value, string fileName, LocalFileMode mode)
	{
		SetValue(key, "int", value, fileName, mode);
	}

	public void SetValueToFile(string key, float value, string fileName, LocalFileMode mode)
	{
		// JsonData keeps doubles, not floats, so the value is widened here. The "float" tag lets
		// GetValueFromFile narrow it back, so 1.5f returns as 1.5f.
		SetValue(key, "float", (double)value, fileName, mode);
	}

	public void SetValueToFile(string key, double value, string fileName, LocalFileMode mode)
	{
		SetValue(key, "double", value, fileName, mode);
	}

	public void SetValueToFile(string key, bool value, string fileName, LocalFileMode mode)
	{
		SetValue(key, "bool", value, fileName, mode);
	}

	/// <summary>
	/// The stored value as the type it was stored as, or null when the file or key is missing.
	/// </summary>
	public object GetValueFromFile(string key, string fileName)
	{
		lock (fileLock)
		{
			JsonData entries = ReadValues(fileName);
			// A missing file, unreadable JSON, a root that is not an object, and a missing key all
			// give null.
			if (entries == null || !entries.Keys.Contains(key))
			{
				return null;
			}

			JsonData entry = entries[key];
			JsonData value = entry[valueKey];
			// A key stored with a null value reads back as null.
			if (value == null)
			{
				return null;
			}

			// An unknown tag falls through to the string cast.
			switch (entry[typeKey].ToString())
			{
			case "int":
				return (int)value;
			case "float":
				return (float)(double)value;
			case "double":
				return (double)value;
			case "bool":
				return (bool)value;
			default:
				return (string)value;
			}
		}
	}

	public string GetStringFromFile(string key, string fileName)
	{
		object value = GetValueFromFile(key, fileName);
		// The invariant culture turns a stored double 1.5 into "1.5" whatever the device locale
		// is.
		return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	public int? GetIntFromFile(string key, string fileName)
	{
		object value = GetValueFromFile(key, fileName);
		// A stored float or double gives null here, not a truncated int. For example "42" gives
		// 42, but 3.0 gives null.
		if (value is int)
		{
			return (int)value;
		}

		int result;
		if (value is string && int.TryParse((string)value, out result))
		{
			return result;
		}
		return null;
	}

	public bool? GetBoolFromFile(string key, string fileName)
	{
		object value = GetValueFromFile(key, fileName);
		if (value is bool)
		{
			return (bool)value;
		}

		bool result;
		// bool.TryParse ignores case, so "true" and "False" both parse.
		if (value is string && bool.TryParse((string)value, out result))
		{
			return result;
		}
		return null;
	}

	private void SetValue(string key, string type, object value, string fileName, LocalFileMode mode)
	{
		lock (fileLock)
		{
			// Update adds or replaces one key in the existing entries. Any other mode starts from
			// an empty object, so the file then holds only this key.
			JsonData entries = mode == LocalFileMode.Update ? ReadValues(fileName) : null;
			if (entries == null)
			{
				entries = new JsonData();
				entries.SetJsonType(JsonType.Object);
			}

			JsonData entry = new JsonData();
			entry[typeKey] = type;
			entry[valueKey] = value == null ? null : new JsonData(value);
			entries[key] = entry;

			// The whole file is rewritten on every set.
			WriteFile(fileName, entries.ToJson());
		}
	}

	private JsonData ReadValues(string fileName)
	{
		string text = ReadFile(fileName);
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}

		try
		{
			JsonData entries = JsonMapper.ToObject(text);
			// A damaged or non-object file counts as empty, so the next Update write replaces it
			// with just the new key.
			return entries.IsObject ? entries : null;
		}
		catch (JsonException e)
		{
			ConsoleLog.LogErrorFormat("LocalDataService >> {0} is not readable: {1}", fileName, e.Message);
			return null;
		}
	}

	#endregion

	#region Serializable files

	public void SaveSerializableToFile<T>(T data, string fileName)
	{
		lock (fileLock)
		{
			// This replaces any earlier content of the file.
			WriteFile(fileName, JsonMapper.ToJson(data));
		}
	}

	/// <summary>
	/// The stored object, or the type's default when there is no file.
	/// </summary>
	public T LoadSerializableFromFile<T>(string fileName)
	{
		string text;
		// Only the read holds the lock; parsing runs outside it.
		lock (fileLock)
		{
			text = ReadFile(fileName);
		}

		if (string.IsNullOrEmpty(text))
		{
			// A missing or empty file gives default(T), which is null for classes and 0 for
			// numbers.
			return default(T);
		}
		return JsonMapper.ToObject<T>(text);
	}

	#endregion

	#region Files

	public bool IsFileExist(string fileName)
	{
		// This check takes no lock.
		return File.Exists(GetFilePath(fileName));
	}

	public void DeleteFile(string fileName)
	{
		lock (fileLock)
		{
			string path = GetFilePath(fileName);
			// Deleting a missing file does nothing.
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}

	private string GetFilePath(string fileName)
	{
		return Util.GetDataPath(fileName);
	}

	private string ReadFile(string fileName)
	{
		string path = GetFilePath(fileName);
		// A missing file gives null, which callers treat the same as empty text.
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	private void WriteFile(string fileName, string text)
	{
		string path = GetFilePath(fileName);
		// Creates the parent folders, so a fileName with subfolders works on the first write.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	#endregion
}
