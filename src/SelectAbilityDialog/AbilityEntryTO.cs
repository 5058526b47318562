/*
 * Holds the selection state for one row of the ability list, shared between the list controller
 * and the row's entry controller. A row starts selected when its ability is already equipped.
 * ChangeSelectedState stores the new state and notifies subscribers so the row can redraw.
 */
namespace SelectAbilityDialog
{
    public class AbilityEntryTO
    {
        public delegate void OnSelectedChangedHandler(AbilityEntryTO sender);
        public event OnSelectedChangedHandler OnSelectedChangedEvent;

        public PlayerAbilityClusterRO playerAbility;
        public bool isSelected;

        /// <summary>
        /// A null ability marks the placeholder row, which starts unselected.
        /// </summary>
        public AbilityEntryTO(PlayerAbilityClusterRO playerAbility)
        {
            if (playerAbility == null)
            {
                this.isSelected = false;
            }
            else
            {
                this.isSelected = playerAbility.equiped;
            }

            this.playerAbility = playerAbility;
        }

        public void ChangeSelectedState(bool isSelected)
        {
            this.isSelected = isSelected;

            if (this.OnSelectedChangedEvent != null)
            {
                this.OnSelectedChangedEvent(this);
            }
        }
    }
}
