/*
 * Keeps the local player's state on a single shared instance. This covers the character and
 * equipment lists parsed from login data, teams by name, helpers, and the stamina, experience and
 * trophy values held in the base class's info; each change raises an event carrying the direction
 * or the old value. Login sections reach ParseExtendUserData from the base class. Characters are
 * also indexed by IUID string, so team pruning, lookups and UpdateCharacter work by id. Teams are
 * static and live apart from the instance, and ClearUserData resets them along with the session,
 * cached content and CMS version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

[Obsolete]
public class UserService : BaseUserService
{
    public delegate void CurrencyExchangeHandler();

    public delegate void ExpChange(int exp, ProgressDirection direction);

    public delegate void RefillStamina();

    public delegate void StaminaChange(int amount, ProgressDirection direction);

    public delegate void TrophyPointChange(int trophyPoint, int oldAmount);

    public delegate void UpdateCharacterHandler(PlayerCharacterRO character, bool isNew);

    public List<PlayerCharacterRO> playerCharacters = new List<PlayerCharacterRO>();
    public List<PlayerEquipmentRO> playerEquipments = new List<PlayerEquipmentRO>();
    /// <summary>
    /// Keyed by the character's IUID as a string. The index is rebuilt on each characters section
    /// and extended by UpdateCharacter.
    /// </summary>
    private Dictionary<string, PlayerCharacterRO> characterInventory = new Dictionary<string, PlayerCharacterRO>();
    public Dictionary<string, HelperPlayerVO> helperInventory = new Dictionary<string, HelperPlayerVO>();

    /// <summary>
    /// Static, so every caller shares one team table keyed by names such as pve or helper.
    /// </summary>
    protected static Dictionary<string, List<TeamCharacterRO>> teams = new Dictionary<string, List<TeamCharacterRO>>();

    public static UserService Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    public static int teamSlots
    {
        get
        {
            return info.team_slots;
        }
        set
        {
            info.team_slots = value;
        }
    }

    public static bool NewUser
    {
        get
        {
            return info.new_user;
        }
    }

    #region Teams

    public static Dictionary<string, List<TeamCharacterRO>> GetTeams()
    {
        return teams;
    }

    /// <summary>
    /// A missing team is created empty and stored, so reading a name also registers it.
    /// </summary>
    public static List<TeamCharacterRO> GetTeam(string teamName = "pve")
    {
        if (teams.ContainsKey(teamName))
        {
            return teams[teamName];
        }
        var team = new List<TeamCharacterRO>();
        teams[teamName] = team;
        return team;
    }

    /// <summary>
    /// Only the pve team is pruned: members whose iuid is no longer in the character inventory are
    /// dropped. The loop walks backward so that RemoveAt does not skip the next entry.
    /// </summary>
    private static void RemoveInvalidMembers()
    {
        var members = GetTeam("pve");
        for (var i = members.Count - 1; i >= 0; i--)
        {
            var member = members[i];
            if (!Instance.characterInventory.ContainsKey(member.iuid.ToString()))
            {
                members.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The pve team is pruned first, whatever team is asked for; a name never seen returns 0
    /// without being created.
    /// </summary>
    public static int GetNumberOfCharactersInTeam(string teamName = "pve")
    {
        var team = 0;
        RemoveInvalidMembers();
        if (teams.ContainsKey(teamName))
        {
            team = teams[teamName].Count;
        }
        return team;
    }

    #endregion

    #region Events

    public event StaminaChange StaminaChangeEvent;

    public event RefillStamina RefillStaminaEvent;

    public event ExpChange ExpChangeEvent;

    public static event CurrencyExchangeHandler SoftCurrency1ExchangedEvent;

    public static event CurrencyExchangeHandler HardCurrencyExchangedEvent;

    public event UpdateCharacterHandler UpdateCharacterEvent;

    public event TrophyPointChange TrophyPointChangeEvent;

    #endregion

    public void SetTeam(List<TeamCharacterRO> newTeams, string teamName = "pve")
    {
        teams[teamName] = newTeams;
    }

    protected override bool ParseExtendUserData(string section, string data)
    {
        switch (section)
        {
            case "characters":
                // The index is cleared before refilling, so characters missing from the new list
                // leave it; null entries stay in the list but are not indexed.
                characterInventory.Clear();
                playerCharacters = JsonMapper.ToObject<List<PlayerCharacterRO>>(data);
                for (var i = 0; i < playerCharacters.Count; i++)
                {
                    var character = playerCharacters[i];
                    if (character != null)
                    {
                        characterInventory[playerCharacters[i].IUID.ToString()] = character;
                    }
                }
                break;
            case "equipments":
                playerEquipments = JsonMapper.ToObject<List<PlayerEquipmentRO>>(data);
                break;
            case "claimed_offers":
                claimedOffers = JsonMapper.ToObject<List<string>>(data);
                break;
            case "currentTime":
                TimeManager.Instance.UpdateTime(double.Parse(data));
                TimeManager.Instance.SaveLoginDays();
                break;
            // The teams section is accepted but not read.
            case "teams":
                break;
        };
        // True is reported for every section, known or not.
        return true;
    }

    [Obsolete]
    public int Stamina { get { return PlayerService.Instance.player.user.Stamina; } }
    public int Exp { get { return info.Exp; } }

    public DateTime staminaStartCountingTime;

    private List<string> claimedOffers;

    private class Nested
    {
        /// <summary>
        /// The empty static constructor keeps the type from being initialized early, so the
        /// instance is created on the first read of Instance.
        /// </summary>
        static Nested() { }
        internal static readonly UserService instance = new UserService();
    }

    public bool isStaminaFull;
    public bool isStaminaUpdated;
    DateTime StaminaNotificationDate;

    public DateTime GetStaminaNotificationDate()
    {
        return StaminaNotificationDate;
    }
    public void SetStaminaNotificationDate(int secondsLeftForFullStamina)
    {
        // Example: 90 seconds to full stamina at game time t gives t plus 90 seconds.
        StaminaNotificationDate = TimeManager.Instance.GetGameTime().AddSeconds(secondsLeftForFullStamina);
    }

    public void UpdateStamina(int stamina)
    {
        ProgressDirection direct;
        // Direction is Down only when a previous value exists and is larger: 10 to 7 is Down,
        // while 7 to 7 or an unset previous value counts as Up.
        if (info.stamina != null && info.stamina > stamina)
        {
            direct = ProgressDirection.Down;
        }
        else
        {
            direct = ProgressDirection.Up;
        }

        info.stamina = stamina;

        if (StaminaChangeEvent != null)
        {
            StaminaChangeEvent(stamina, direct);
        }
    }

    public void AddStamina(int stamina)
    {
        // A negative amount lowers stamina and raises the event with Down.
        int totalStamina = info.Stamina + stamina;
        UpdateStamina(totalStamina);
    }

    public void StaminaNotEnough()
    {
        if (RefillStaminaEvent != null)
        {
            RefillStaminaEvent();
        }
    }

    public void RemoveRefillStaminaListener()
    {
        // Drops every subscriber, not just one.
        RefillStaminaEvent = null;
    }

    public void UpdateTrophyPoint(int trophyPoint)
    {
        // Listeners get the new total first and the old one second.
        int oldPoint = info.Trophies;
        info.trophies = trophyPoint;

        if (TrophyPointChangeEvent != null)
        {
            TrophyPointChangeEvent(trophyPoint, oldPoint);
        }
    }

    public void UpdateExp(int exp)
    {
        ProgressDirection direct;
        // As with stamina, equal values count as Up.
        if (info.Exp > exp)
        {
            direct = ProgressDirection.Down;
        }
        else
        {
            direct = ProgressDirection.Up;
        }

        info.exp = exp;

        if (ExpChangeEvent != null)
        {
            ExpChangeEvent(exp, direct);
        }
    }

    public List<HelperPlayerVO> GetAllHelpers()
    {
        List<HelperPlayerVO> list = new List<HelperPlayerVO>();

        foreach (HelperPlayerVO helper in Instance.helperInventory.Values)
        {
            list.Add(helper);
        }

        return list;
    }

    public PlayerCharacterRO GetLeader()
    {
        var characters = CSharpSingleton<InventoryService>.Instance.GetCharacters();
        // Picks the character with the highest total attack from the inventory service; ties keep
        // inventory order, and an empty list gives null.
        return characters.OrderByDescending(character => character.TotalStats.Attack).FirstOrDefault();
    }

    public HelperPlayerVO GetSelectedHelper()
    {
        // Reading the helper team creates it if absent. Only its first member is used, and that
        // member must also be in helperInventory.
        var team = GetTeam("helper");
        HelperPlayerVO helper = null;
        if (team.Count > 0 && helperInventory.ContainsKey(team[0].iuid.ToString()))
        {
            helper = helperInventory[team[0].iuid.ToString()];
        }

        return helper;
    }

    /// <summary>
    /// Get selected helper CUID
    /// </summary>
    /// <returns>Selected helper CUID</returns>
    public string GetSelectedHelperCUID()
    {
        string cuid = null;
        HelperPlayerVO helper = GetSelectedHelper();
        if (helper != null)
        {
            cuid = helper.character.iuid;
        }

        return cuid;
    }

    public PlayerCharacterRO GetHelperCharacter(string cuid)
    {
        if (helperInventory.ContainsKey(cuid))
        {
            return helperInventory[cuid].character;
        }
        return null;
    }

    public PlayerCharacterRO GetCharacter(string cuid)
    {
        if (characterInventory.ContainsKey(cuid))
            return characterInventory[cuid];
        return null;
    }

    public bool UpdateCharacter(string jsonString)
    {
        var success = true;
        try
        {
            var character = JsonMapper.ToObject<PlayerCharacterRO>(jsonString);

            if (character != null)
            {
                var isNew = false;
                // isNew tells listeners whether this IUID was unknown before; an existing entry is
                // replaced by the parsed one.
                if (!characterInventory.ContainsKey(character.IUID.ToString()))
                {
                    isNew = true;
                }

                characterInventory[character.IUID.ToString()] = character;
                if (UpdateCharacterEvent != null)
                {
                    UpdateCharacterEvent(character, isNew);
                }
            }
            else
            {
                success = false;
            }
        }
        catch (Exception e)
        {
            // Parse errors are logged with the raw text and reported as false instead of being
            // thrown.
            ConsoleLog.LogErrorFormat("Can not parse character data. {0} : data {1}", e.Message, jsonString);
            success = false;
        }
        return success;
    }

    public bool HasEnoughHardCurrency(int amount)
    {
        var hardCurrency = GetHardCurrency();

        // An exact match counts as enough.
        if (hardCurrency >= amount)
            return true;

        return false;
    }

    public void ClearUserData()
    {
        GameContentService.Instance.ClearAllGameContentData();
        SpecialEventService.Instance.ClearEventsData();
        // Overwrites the saved pve team with an empty string.
        LocalDataService.Instance.SetValueToFile("pveTeamKey", string.Empty, "pveTeamData", LocalFileMode.Update);
        AppConfig.Instance.SetCMSVersion(string.Empty);
        NetworkManager.SessionToken = null;
        GetTeams().Clear();
        // Reset along with the rest, so the next session starts with stamina marked as not
        // updated.
        Instance.isStaminaUpdated = false;
    }

    public void ClearDictionaries()
    {
        GameContentService.Instance.ClearDictionaries();
        SpecialEventService.Instance.ClearEventsData();
    }

    public bool HasCharacterByCUID(string cuid)
    {
        return characterInventory.ContainsKey(cuid);
    }

    public bool HasCharacterByCharacterID(string charID)
    {
        var result = false;
        // A linear scan over owned characters that stops at the first matching character id.
        foreach (var character in characterInventory.Values)
        {
            if (character.characterInfo.id == charID)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public bool UpdateCharacterStatistics(string jsonString)
    {
        var success = true;
        try
        {
        }
        catch (Exception e)
        {
            ConsoleLog.LogErrorFormat("Can not parse character data. {0} : data {1}", e.Message, jsonString);
            success = false;
        }
        return success;
    }

    public override int GetTrophyPoints()
    {
        return info.Trophies;
    }

    public void PlaySoftCurrency1Effect()
    {
        // This is a static event, so one subscription hears every effect request.
        if (SoftCurrency1ExchangedEvent != null)
        {
            SoftCurrency1ExchangedEvent();
        }
    }

    public void PlayHardCurrencyEffect()
    {
        if (HardCurrencyExchangedEvent != null)
        {
            HardCurrencyExchangedEvent();
        }
    }
}
