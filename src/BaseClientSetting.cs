/*
 * Reads and writes per-client settings (a uuid, a Facebook id, a locale and arbitrary keys)
 * through the LocalDataService singleton. Every call names the file given by the subclass's
 * configFileName, and every write uses LocalFileMode.Update. The typed getter falls back to a
 * caller default when nothing is stored. The locale getter writes the default locale back to the
 * file when none is stored.
 */
using System;

public abstract class BaseClientSetting {
	public const string kDefaultLocale = "en_US";

	protected string currentLocale = null;

	protected abstract string configFileName { get; }

	protected BaseClientSetting() {
	}

	public void Init() {
	}


	/// <summary>
	/// Returns -1 when no uuid is stored; the stored value must be a boxed int, or the cast in
	/// GetClientSetting&lt;int&gt; throws.
	/// </summary>
	public int InitialUUID {
		get {
			return GetClientSetting<int>("uuid", -1);
		}
		set {
			SetClientSetting("uuid", value);
		}
	}

	public string InitialFacebookID {
		get {
			return (string)GetClientSetting("fbid");
		}
		set {
			SetClientSetting("fbid", value);
		}
	}

	public void SetClientSetting(string key, string value) {
		Singleton<LocalDataService>.Instance.SetValueToFile(key, value, configFileName, LocalFileMode.Update);
	}

	public void SetClientSetting(string key, int value) {
		Singleton<LocalDataService>.Instance.SetValueToFile(key, value, configFileName, LocalFileMode.Update);
	}

	public void SetClientSetting(string key, float value) {
		Singleton<LocalDataService>.Instance.SetValueToFile(key, value, configFileName, LocalFileMode.Update);
	}

	public void SetClientSetting(string key, double value) {
		Singleton<LocalDataService>.Instance.SetValueToFile(key, value, configFileName, LocalFileMode.Update);
	}

	public void SetClientSetting(string key, bool value) {
		Singleton<LocalDataService>.Instance.SetValueToFile(key, value, configFileName, LocalFileMode.Update);
	}

	public object GetClientSetting(string key) {
		return Singleton<LocalDataService>.Instance.GetValueFromFile(key, configFileName);
	}

	public string GetCurrentLocale() {
		return Singleton<LocalDataService>.Instance.GetStringFromFile("locale", configFileName);
	}

	/// <summary>
	/// The stored object is cast, not converted, so a value stored as another type (a string "5"
	/// read as int) throws InvalidCastException. A null stored value yields defaultValue, which
	/// unboxes cleanly.
	/// </summary>
	public T GetClientSetting<T>(string key, T defaultValue) {
		object value = Singleton<LocalDataService>.Instance.GetValueFromFile(key, configFileName);
		if (value == null) {
			value = defaultValue;
		}

		T retValue = (T)value;
		return retValue;
	}

	/// <summary>
	/// Returns true every time; the result of the write is not checked.
	/// </summary>
	public bool SetGameLocale(string localeCode) {
		Singleton<LocalDataService>.Instance.SetValueToFile("locale", localeCode, configFileName, LocalFileMode.Update);
		return true;
	}

	/// <summary>
	/// A missing or empty locale writes "en_US" back and returns "en_us". A stored value such as
	/// "fr_FR" is read again through GetClientSetting and returned lowercased as "fr_fr".
	/// </summary>
	public string GetGameLocale() {
		string configLocale = Singleton<LocalDataService>.Instance.GetStringFromFile("locale", configFileName);
		if (string.IsNullOrEmpty(configLocale)) {
			configLocale = kDefaultLocale;
			SetClientSetting("locale", configLocale);
		}
		else {
			configLocale = GetClientSetting("locale").ToString();
		}
		return configLocale.ToLower();
	}
}
