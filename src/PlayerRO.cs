/*
 * Holds a player's state as mapped from JSON by LitJson, and hands the merging of a newer snapshot
 * to PlayerMerger. Parse maps the JSON, then CleanNewPlayerObject strips a null character entry
 * and pushes the server time to TimeManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class PlayerRO {
    public UserRO user;
    public List<PlayerEquipmentRO> equipments;
    public List<PlayerCharacterRO> characters;
    public PlayerCurrencyRO balance;
    public PlayerStatRO stat;
    public List<ClanService.PendingClanInfoVO> clan_pending;
    public List<string> claimed_offers;
    public long? currentTime;
    public List<FriendPlayedLevelVO> played_levels;
    public DateTime? fame_sent_date;
    
    public void UpdatePlayer(PlayerRO newPLayer) {
        if (newPLayer != null) {
            CSharpSingleton<PlayerMerger>.Instance.UpdatePlayer(this, newPLayer);
        }
    }

    public static PlayerRO Parse(string json) {
        PlayerRO newPlayer = null;

        try {
            newPlayer = JsonMapper.ToObject<PlayerRO>(json);
        } catch (JsonException e) {
            Debug.LogError("Problem to parse PlayerRO" + e);
        }

        // On a parse failure newPlayer stays null. The cleanup tolerates that, so Parse returns
        // null rather than throwing.
        CleanNewPlayerObject(newPlayer);

        return newPlayer;
    }
    
    public static void CleanNewPlayerObject(PlayerRO newPlayer)
    {
        if (newPlayer != null)
        {
            if (newPlayer.characters != null) {
                // List.Remove drops only the first null entry.
                newPlayer.characters.Remove(null);
            }
            if (newPlayer.currentTime != null)
            {
                Singleton<TimeManager>.Instance.UpdateTime((long)newPlayer.currentTime);
            }
        }
    }

    public bool IsCurrentPlayer() {
        return this == ApiHandleService<PlayerService>.Instance.player;
    }

    public DateTime FameSentDate
    {
        get
        {
            // With no recorded date the default DateTime is returned, which makes the interval in
            // СanReceiveFame very large.
            if (fame_sent_date != null)
                return fame_sent_date.Value;
            else
                return new DateTime();
        }
    }

    public bool СanReceiveFame()
    {
        return (Singleton<TimeManager>.Instance.GetGameTime() - FameSentDate).TotalHours >= GameConfig.Instance.SendFameDelayHours;
    }
}
