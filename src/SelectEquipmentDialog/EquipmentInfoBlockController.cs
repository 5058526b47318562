/*
 * Shares context for the equipment details panel. Init stores the parent dialog, the player and
 * the currently equipped item, which the view reads through its properties. UpdateInfo passes a
 * newly chosen item to OnInfoWasUpdatedEvent, where the view redraws.
 */
using SelectEquipmentDialog;
using UnityEngine;

namespace SelectEquipmentDialog
{
    public class EquipmentInfoBlockController : MonoBehaviour
    {
        public LondonBaseDarkDialog parentDialog { get; private set; }
        public PlayerRO player { get; private set; }
        public PlayerEquipmentRO currentEquipment { get; private set; }

        public delegate void OnInfoWasUpdatedHadnler(PlayerEquipmentRO equipment);
        /// <summary>
        /// A public delegate field rather than an event; the view subscribes with += in its Awake.
        /// </summary>
        public OnInfoWasUpdatedHadnler OnInfoWasUpdatedEvent;

        public void RaiseInfoWasUpdatedEvent(PlayerEquipmentRO equipment)
        {
            if (this.OnInfoWasUpdatedEvent != null)
            {
                this.OnInfoWasUpdatedEvent(equipment);
            }
        }

        public void UpdateInfo(PlayerEquipmentRO equipment)
        {
            this.RaiseInfoWasUpdatedEvent(equipment);
        }

        /// <summary>
        /// Must run before the view compares stats or opens the info dialog, since both read these
        /// properties.
        /// </summary>
        public void Init(LondonBaseDarkDialog parentDialog, PlayerRO player, PlayerEquipmentRO currentEquipment)
        {
            this.parentDialog = parentDialog;
            this.player = player;
            this.currentEquipment = currentEquipment;
        }
    }
}
