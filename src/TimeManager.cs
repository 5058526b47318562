using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's clock: the server's time at the last sync plus the time gone by since. Reads of the
/// clock touch no engine state, so they work off the main thread too. It also counts the player's
/// login days and keeps the session alive by syncing again every timeSyncTimeout seconds.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
	private const string loginDaysFile = "LoginDays";
	private const string lastLoginKey = "last_login_date";
	private const string consecutiveKey = "consecutive_login_days";
	private const string totalKey = "total_login_days";
	private const string dateFormat = "yyyy-MM-dd";

	private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private DateTime serverTime;
	private readonly Stopwatch sinceSync = new Stopwatch();
	private bool isUpdated;

	private Coroutine prolongSessionRoutine;

	#region Game time
	/// <summary>
	/// Takes the server's time as a unix timestamp.
	/// </summary>
	public void UpdateTime(double timestamp)
	{
		lock (sinceSync)
		{
			serverTime = GetDateTimeFromTimestamp(timestamp);
			sinceSync.Reset();
			sinceSync.Start();
			isUpdated = true;
		}
	}

	public bool IsUpdated()
	{
		return isUpdated;
	}

	/// <summary>
	/// The server's time now, in local time; the device's clock until the first sync.
	/// </summary>
	public DateTime GetGameTime()
	{
		lock (sinceSync)
		{
			if (!isUpdated)
			{
				return DateTime.Now;
			}
			return serverTime + sinceSync.Elapsed;
		}
	}

	/// <summary>
	/// A unix timestamp in seconds, or in milliseconds when it is too large for seconds, as local
	/// time.
	/// </summary>
	public DateTime GetDateTimeFromTimestamp(double timestamp)
	{
		if (timestamp > 100000000000d)
		{
			timestamp /= 1000d;
		}
		return epoch.AddSeconds(timestamp).ToLocalTime();
	}

	/// <summary>
	/// Seconds since the unix epoch.
	/// </summary>
	public double GetTimestampFromDateTime(DateTime dateTime)
	{
		return (dateTime.ToUniversalTime() - epoch).TotalSeconds;
	}

	/// <summary>
	/// A span of seconds for display: "2d 5h 3m" in words, else "2d 05:03:10" as a clock.
	/// </summary>
	public string SecToTime(int seconds, bool inWords)
	{
		TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, seconds));
		int days = (int)span.TotalDays;

		if (inWords)
		{
			if (days > 0)
			{
				return string.Format("{0}{1} {2}{3}", days, Util.GetWord("time_day_short", "d"), span.Hours, Util.GetWord("time_hour_short", "h"));
			}
			if (span.Hours > 0)
			{
				return string.Format("{0}{1} {2}{3}", span.Hours, Util.GetWord("time_hour_short", "h"), span.Minutes, Util.GetWord("time_minute_short", "m"));
			}
			return string.Format("{0}{1} {2}{3}", span.Minutes, Util.GetWord("time_minute_short", "m"), span.Seconds, Util.GetWord("time_second_short", "s"));
		}

		string clock = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
		if (days > 0)
		{
			return string.Format("{0}{1} {2}", days, Util.GetWord("time_day_short", "d"), clock);
		}
		return clock;
	}
	#endregion

	#region Login days
	/// <summary>
	/// Counts today's login once: the consecutive count grows when the last login was yesterday and
	/// starts again otherwise, the total grows by one. Both are sent to the backend.
	/// </summary>
	public void SaveLoginDays()
	{
		LocalDataService storage = Singleton<LocalDataService>.Instance;
		string file = LoginDaysFile();
		DateTime today = GetGameTime().Date;

		DateTime lastLogin;
		string lastLoginText = storage.GetStringFromFile(lastLoginKey, file);
		bool hasLastLogin = DateTime.TryParseExact(lastLoginText, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastLogin);
		if (hasLastLogin && lastLogin == today)
		{
			return;
		}

		int consecutive = storage.GetIntFromFile(consecutiveKey, file) ?? 0;
		int total = storage.GetIntFromFile(totalKey, file) ?? 0;

		PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
		if (player != null && player.stat != null)
		{
			total = Math.Max(total, Mathf.FloorToInt(player.stat.total_login_days));
		}

		consecutive = hasLastLogin && (today - lastLogin).Days == 1 ? consecutive + 1 : 1;
		total += 1;

		storage.SetValueToFile(lastLoginKey, today.ToString(dateFormat, CultureInfo.InvariantCulture), file, LocalFileMode.Update);
		storage.SetValueToFile(consecutiveKey, consecutive, file, LocalFileMode.Update);
		storage.SetValueToFile(totalKey, total, file, LocalFileMode.Update);

		if (player != null && player.stat != null)
		{
			player.stat.total_login_days = total;
		}

		LoginService.SaveLoginDays(consecutive, total, null);
	}

	private string LoginDaysFile()
	{
		PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
		return player != null && player.user != null ? loginDaysFile + player.user.uuid : loginDaysFile;
	}
	#endregion

	#region Session
	/// <summary>
	/// Syncs the clock with the server now and again every timeSyncTimeout seconds, which also
	/// keeps the session alive.
	/// </summary>
	public void CallProlongSessionAPI()
	{
		if (prolongSessionRoutine != null)
		{
			StopCoroutine(prolongSessionRoutine);
		}
		prolongSessionRoutine = StartCoroutine(ProlongSessionRoutine());
	}

	private IEnumerator ProlongSessionRoutine()
	{
		while (true)
		{
			Singleton<NetworkManager>.Instance.Send(new APIProlongSession(OnProlongSessionCallback), true);

			float interval = AppConfig.Instance.NetworkSettings.timeSyncTimeout;
			yield return new WaitForSecondsRealtime(interval > 0 ? interval : 1200f);
		}
	}

	private void OnProlongSessionCallback(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		if (result != APIRequestClass.BackendResult.Success)
		{
			ConsoleLog.LogWarningFormat("TimeManager >> ProlongSession >> {0} >> {1}", result, resultData);
			return;
		}

		try
		{
			JsonData json = JsonMapper.ToObject(resultData);
			if (json.Keys.Contains("currentTime"))
			{
				UpdateTime(double.Parse(json["currentTime"].ToString(), CultureInfo.InvariantCulture));
			}
		}
		catch (Exception e)
		{
			ConsoleLog.LogError("TimeManager >> ProlongSession >> " + e.Message);
		}
	}
	#endregion
}
