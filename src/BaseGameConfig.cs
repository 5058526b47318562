/*
 * Keeps game config key/value pairs in one static dictionary shared by every subclass instance.
 * ProcessConfigs fills it from the CMSinfoService game_config list, and ClearConfigs empties it.
 * The typed getters read that dictionary and return a caller default for missing keys, usually
 * logging a warning. SetConfigValue does something different: it copies values onto the subclass's
 * public instance fields, matched by name through reflection, and parses strings into numeric
 * field types. The getters see CMS values only after ProcessConfigs has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

public abstract class BaseGameConfig {
	protected BaseGameConfig() {

	}

	/// <summary>
	/// Static, so clearing or filling it affects every config object at once.
	/// </summary>
	private static Dictionary<string, object> gameConfigs = new Dictionary<string, object>();

	public static void ClearConfigs() {
		gameConfigs.Clear();
	}

	public static void ProcessConfigs() {
		var cField = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.game_config;

		// A later entry with the same key overwrites an earlier one, and entries with a null key
		// are skipped. Null values are stored.
		for (int i = 0; i < cField.Count; i++) {
			if (cField[i].key != null) {
				gameConfigs[cField[i].key] = cField[i].value;
			}
		}
	}

	public int GetIntConfig(string key, int defaultValue = 0, bool noLog = false) {
		if (gameConfigs.ContainsKey(key)) {
			// This is an unboxing cast, so it works only if the stored object is a boxed int; a
			// stored string or long throws. GetGameConfigInt parses text instead.
			return (int)gameConfigs[key];
		}
		else {
			if (!noLog) {
				ConsoleLog.LogWarningFormat("GetGameConfig : {0} is not found.", key);
			}
			return defaultValue;
		}
	}

	/// <summary>
	/// Null when the key is missing or its value is not a whole number.
	/// </summary>
	public int? GetGameConfigInt(string key) {
		int value;
		// The value is parsed as invariant-culture text, so "42" yields 42, while "4.2", "" or a
		// null value yields null.
		if (gameConfigs.ContainsKey(key) && gameConfigs[key] != null && int.TryParse(gameConfigs[key].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
			return value;
		}
		return null;
	}

	public DateTime GetDateConfig(string key, string defaultValue) {
		string s = GetStringConfig(key, defaultValue);
		DateTime time = DateTime.MinValue;
		try {
			// A string that cannot be parsed leaves time at DateTime.MinValue and logs a warning
			// instead of throwing.
			time = Convert.ToDateTime(s, DateTimeFormatInfo.InvariantInfo);
		} catch (Exception) {
			ConsoleLog.LogWarningFormat("Malformed : {0} is not found.", key);
		}
		return time;
	}

	public float GetFloatConfig(string key, float defaultValue = 0f) {
		if (gameConfigs.ContainsKey(key)) {
			// Routing the value through an invariant string lets a stored double, int or numeric
			// string parse alike: 1.5 becomes "1.5", then 1.5f. A null value becomes an empty
			// string, and float.Parse throws on it.
			return float.Parse(Convert.ToString(gameConfigs[key], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}
		else {
			ConsoleLog.LogWarningFormat("GetGameConfig : {0} is not found.", key);
			return defaultValue;
		}
	}

	public string GetStringConfig(string key, string defaultValue = null, bool noLog = false) {
		// A key whose value is null counts as missing and returns defaultValue.
		if (gameConfigs.ContainsKey(key) && gameConfigs[key] != null) {
			return gameConfigs[key].ToString();
		}
		else {
			if (!noLog) {
				ConsoleLog.LogWarningFormat("GetGameConfig : {0} is not found.", key);
			}
			return defaultValue;
		}
	}

	public void SetConfigValue(IEnumerable<GameConfigVO> configList) {
		if (configList == null) {
			return;
		}

		foreach (var config in configList) {
			if (config == null) {
				continue;
			}

			SetConfigValue(config);
		}
	}

	public void SetConfigValue(GameConfigVO config) {
		this.SetConfigValue(config.key, config.value);
	}

	/// <summary>
	/// Only a public instance field whose name equals the key is set. Properties and unknown keys
	/// return silently.
	/// </summary>
	public void SetConfigValue(string key, object value) {
		try {
			if (string.IsNullOrEmpty(key)) {
				return;
			}

			FieldInfo field = this.GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance);

			if (field == null) {
				return;
			}

			object tempValue = value;
			// Conversion happens only when the runtime type differs from the field type. These
			// parses use the current culture, not the invariant one. Any other field type receives
			// the value unconverted, so SetValue throws and the catch below logs it.
			if (value != null && value.GetType() != field.FieldType) {
				// convert!

				string strValue = value.ToString();
				if (field.FieldType == typeof(int)) {
					tempValue = int.Parse(strValue);
				}
				else if (field.FieldType == typeof(long)) {
					tempValue = long.Parse(strValue);
				}
				else if (field.FieldType == typeof(double)) {
					tempValue = double.Parse(strValue);
				}
				else if (field.FieldType == typeof(decimal)) {
					tempValue = decimal.Parse(strValue);
				}
				else if (field.FieldType == typeof(float)) {
					tempValue = float.Parse(strValue);
				}
			}

			field.SetValue(this, tempValue, BindingFlags.Public | BindingFlags.Instance, null, null);
		} catch (Exception ex) {
			if (key == null) {
				key = string.Empty;
			}
			if (value == null) {
				value = string.Empty;
			}

			ConsoleLog.LogError("GameConfig::setConfigValue(\"" + key + "\",\"" + value + "\"):" + ex.Message);
		}
	}
}
