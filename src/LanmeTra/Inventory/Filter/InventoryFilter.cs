/*
 * Decides whether a player item may be picked for selling: it must exist, be unlocked, belong to
 * no team and not be the player's leader, compared by IUID ignoring case.
 */
using System;
using UnityEngine;
using LanmeTra;

namespace LanmeTra.Inventory.Filter {
    public class InventoryFilter {
        public static bool IsSellSelectionAllow(PlayerItemRO character) {
            return character != null
                && character.lockState != PlayerItemRO.LockType.Locked
                && (CSharpSingleton<TeamService>.Instance.IsInAnyTeam(character.IUID) == false)
                && !character.IUID.Equals(ApiHandleService<PlayerService>.Instance.player.user.leader, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
