/*
 * Exposes named flags kept through BaseClientSetting in the file named ClientSetting, each reading
 * false until it is set. The generic setter picks the base overload by the value's runtime type.
 * One instance is created on first use through the nested class.
 */
using System;

/// <summary>
/// The game's settings on this device, kept in one local file.
/// </summary>
public class ClientSetting : BaseClientSetting
{
	protected override string configFileName
	{
		get { return "ClientSetting"; }
	}

	public bool IsMusicMuted
	{
		get { return GetClientSetting<bool>("music_muted", false); }
		set { SetClientSetting("music_muted", value); }
	}

	public bool IsFxMuted
	{
		get { return GetClientSetting<bool>("fx_muted", false); }
		set { SetClientSetting("fx_muted", value); }
	}

	public bool IsDoubleSpeedOn
	{
		get { return GetClientSetting<bool>("double_speed", false); }
		set { SetClientSetting("double_speed", value); }
	}

	public bool WasClanUnlocked
	{
		get { return GetClientSetting<bool>("clan_unlocked", false); }
		set { SetClientSetting("clan_unlocked", value); }
	}

	public void SetClientSetting<T>(string key, T value)
	{
		object boxed = value;
		if (boxed is int)
		{
			base.SetClientSetting(key, (int)boxed);
		}
		else if (boxed is float)
		{
			base.SetClientSetting(key, (float)boxed);
		}
		else if (boxed is double)
		{
			base.SetClientSetting(key, (double)boxed);
		}
		else if (boxed is bool)
		{
			base.SetClientSetting(key, (bool)boxed);
		}
		else
		{
			// Any other type is stored as its invariant-culture string, so a decimal 1.5 is saved
			// as "1.5" whatever the device's locale, and null gives an empty string.
			base.SetClientSetting(key, Convert.ToString(boxed, System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	#region Singleton
	public static ClientSetting Instance
	{
		get { return Nested.instance; }
	}

	private ClientSetting()
	{
	}

	private class Nested
	{
		/// <summary>
		/// The empty static constructor keeps the instance from being created before Instance is
		/// first read.
		/// </summary>
		static Nested() { }
		internal static readonly ClientSetting instance = new ClientSetting();
	}
	#endregion
}
