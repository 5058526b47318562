using System;
using System.Collections.Generic;

/// <summary>
/// The player's account as the backend sends it in "user". Nullable fields are absent from
/// partial answers, so PlayerMerger touches only what an answer carries; the properties read them
/// with their defaults.
/// </summary>
public class UserRO
{
	public int uuid;
	public string access_token;
	public string username;
	public string facebook_id;
	public string fb_id;
	public string clan_id;
	public bool new_user;
	public int team_slots;
	public int? stamina;
	/// <summary>
	/// When stamina last had its stored value; it regenerates from then on.
	/// </summary>
	public DateTime? stamina_timestamp;
	public int? exp;
	public int? trophies;
	public int? character_capacity;
	public int? equipment_capacity;
	public string leader;
	public List<TeamRO> teams;
	public string avid;
	public string gcid;
	public string gpid;
	public string android_token;
	public string ios_token;
	public string email;
	public string gender;
	public string photo;
	public string updated_at;

	private FacebookPlayerRO facebookPlayer;

	public int Exp
	{
		get { return exp ?? 0; }
	}

	public int Trophies
	{
		get { return trophies ?? 0; }
	}

	public int CharacterCapacity
	{
		get { return character_capacity ?? 0; }
	}

	public int EquipmentCapacity
	{
		get { return equipment_capacity ?? 0; }
	}

	/// <summary>
	/// The highest user level whose experience this user has reached.
	/// </summary>
	public int Level
	{
		get
		{
			UserLevelVO userLevel = GetUserLevelVO();
			return userLevel != null ? userLevel.user_level : 1;
		}
	}

	public int MaxStamina
	{
		get
		{
			UserLevelVO userLevel = GetUserLevelVO();
			return userLevel != null ? userLevel.max_stamina : 0;
		}
	}

	/// <summary>
	/// The stored stamina plus one point for every SecondsToRegenOneStamina since its timestamp,
	/// up to the maximum; stamina already above the maximum stays as it is.
	/// </summary>
	public int Stamina
	{
		get
		{
			int storedStamina = stamina ?? 0;
			int maxStamina = MaxStamina;
			int secondsPerStamina = GameConfig.Instance.SecondsToRegenOneStamina;
			if (storedStamina >= maxStamina || stamina_timestamp == null || secondsPerStamina <= 0)
			{
				return storedStamina;
			}

			double elapsed = (Singleton<TimeManager>.Instance.GetGameTime() - stamina_timestamp.Value).TotalSeconds;
			if (elapsed <= 0)
			{
				return storedStamina;
			}
			long regenerated = (long)(elapsed / secondsPerStamina);
			return (int)Math.Min(maxStamina, storedStamina + regenerated);
		}
	}

	public bool IsStaminaFull
	{
		get { return Stamina >= MaxStamina; }
	}

	/// <summary>
	/// When regeneration fills the stamina bar; now when it is full already.
	/// </summary>
	public DateTime FullStaminaDateTime
	{
		get
		{
			DateTime now = Singleton<TimeManager>.Instance.GetGameTime();
			int storedStamina = stamina ?? 0;
			if (IsStaminaFull || stamina_timestamp == null)
			{
				return now;
			}
			int missing = MaxStamina - storedStamina;
			return stamina_timestamp.Value.AddSeconds((double)missing * GameConfig.Instance.SecondsToRegenOneStamina);
		}
	}

	public PlayerCharacterRO Leader
	{
		get
		{
			if (string.IsNullOrEmpty(leader))
			{
				return null;
			}
			return CSharpSingleton<InventoryService>.Instance.GetItem(leader) as PlayerCharacterRO;
		}
	}

	/// <summary>
	/// This user as a Facebook player: its Facebook id and name, and the avatar loaded from them.
	/// </summary>
	public FacebookPlayerRO FacebookPlayer
	{
		get
		{
			if (facebookPlayer == null)
			{
				facebookPlayer = new FacebookPlayerRO();
				facebookPlayer.id = !string.IsNullOrEmpty(facebook_id) ? facebook_id : fb_id;
				facebookPlayer.name = username;
			}
			return facebookPlayer;
		}
	}

	public UserRO Clone()
	{
		return (UserRO)MemberwiseClone();
	}

	private UserLevelVO GetUserLevelVO()
	{
		CMSinfoVO cmsInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo;
		if (cmsInfo == null || cmsInfo.user_level == null)
		{
			return null;
		}

		UserLevelVO result = null;
		int userExp = Exp;
		foreach (UserLevelVO userLevel in cmsInfo.user_level)
		{
			if (userLevel.exp_required <= userExp && (result == null || userLevel.user_level > result.user_level))
			{
				result = userLevel;
			}
		}
		return result;
	}
}
