/*
 * Connects one AbilityEntryView to its AbilityEntryTO. Init subscribes to the entry data's
 * selection changes and redraws through UpdateEntry. An entry that starts selected instead raises
 * OnEntrySelected at once, so the list runs its selection logic for it. Clicks on the view,
 * subscribed in Start, become OnEntrySelected calls carrying the entry data.
 */
using UnityEngine;

namespace SelectAbilityDialog
{
    public class AbilitiesListEntryController : MonoBehaviour
    {
        public delegate void OnEntrySelectedHandler(AbilityEntryTO entryInfo);
        public OnEntrySelectedHandler OnEntrySelected;

        public AbilityEntryView abilityView;

        private AbilityEntryTO entryInfo;

        public void RaiseEntrySelectedEvent()
        {
            // Clicks that arrive before Init has set entryInfo are ignored.
            if (this.OnEntrySelected != null && this.entryInfo != null)
            {
                this.OnEntrySelected(this.entryInfo);
            }
        }

        void Start()
        {
            this.abilityView.OnEntryClickedEvent += this.RaiseEntrySelectedEvent;
        }

        public void Init(AbilityEntryTO entryInfo)
        {
            // Subscribed before the selected check, so the list's ChangeSelectedState(true) call
            // in response to InitSelectedEntry redraws this row.
            entryInfo.OnSelectedChangedEvent += this.UpdateEntry;

            if (entryInfo.isSelected)
            {
                this.InitSelectedEntry(entryInfo);
            }
            else
            {
                this.UpdateEntry(entryInfo);
            }
        }

        private void InitSelectedEntry(AbilityEntryTO entryInfo)
        {
            this.entryInfo = entryInfo;
            this.RaiseEntrySelectedEvent();
        }

        private void UpdateEntry(AbilityEntryTO entryInfo)
        {
            this.entryInfo = entryInfo;

            if (entryInfo.playerAbility == null)
            {
                // The placeholder row gets empty sprites; the highlight is driven only for real
                // abilities.
                this.abilityView.SetDefaultEntry();
            }
            else
            {
                this.abilityView.UpdateEntry(entryInfo.playerAbility);
                this.abilityView.ShowHighLight(entryInfo.isSelected);
            }
        }

        void OnDestroy()
        {
            // entryInfo is set by Init, so this unsubscription relies on Init having run before
            // destruction.
            this.entryInfo.OnSelectedChangedEvent -= this.UpdateEntry;
            this.abilityView.OnEntryClickedEvent -= this.RaiseEntrySelectedEvent;
        }
    }
}
