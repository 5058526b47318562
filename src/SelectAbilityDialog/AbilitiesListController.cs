/*
 * Builds the selectable list of a character's abilities and tracks a single selected entry. Init
 * picks a layout by count: two or more abilities get one entry each, one ability gets its entry
 * plus an empty placeholder and a notice, and none gets just the placeholder with a different
 * notice. Each entry is an "AbilityButton" prefab with an AbilitiesListEntryController added.
 * Selections come back through OnSelectedChanged, which flips the old and new entries' state and
 * raises OnAbilitySelectedEvent with the ability and whether it is already equipped.
 */
using SelectAbilityDialog;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SelectAbilityDialog
{
    public class AbilitiesListController : MonoBehaviour
    {
        public GameObject abilityList;
        public Text noticeText;
        public delegate void OnAbilitySelectedHandler(PlayerAbilityClusterRO playerAbility, bool isCharacterAlreadyHasSameAbility = false);
        /// <summary>
        /// Subscribers must be attached before Init, because an equipped ability selects itself
        /// while its entry is being created.
        /// </summary>
        public event OnAbilitySelectedHandler OnAbilitySelectedEvent;

        /// <summary>
        /// The entry currently shown as selected; null until the first selection.
        /// </summary>
        private AbilityEntryTO selectedEntry;
        private List<AbilityEntryTO> abilityEntries;

        private void OnSelectedChanged(AbilityEntryTO newEntry)
        {
            // Selecting the entry that is already selected does nothing, so the event is not
            // raised again.
            if (this.selectedEntry != newEntry)
            {
                if (this.selectedEntry != null)
                {
                    // Deselecting the old entry fires its OnSelectedChangedEvent, which redraws
                    // that row without the highlight.
                    this.selectedEntry.ChangeSelectedState(false);
                }

                if (newEntry != null)
                {
                    newEntry.ChangeSelectedState(true);
                }

                this.selectedEntry = newEntry;

                if (OnAbilitySelectedEvent != null)
                {
                    // The placeholder row has no ability to equip, so it reports a null ability as if
                    // already equipped, which keeps the change button off.
                    bool isCharacterAlreadyHasSameAbility = newEntry.playerAbility == null || newEntry.playerAbility.equiped;
                    OnAbilitySelectedEvent(newEntry.playerAbility, isCharacterAlreadyHasSameAbility);
                }
            }
        }

        public void Init(List<PlayerAbilityClusterRO> abilities)
        {
            // Example: a list of 3 abilities creates 3 entries and hides the notice; a list of 1
            // creates that entry plus a placeholder row.
            if (abilities.Count > 1)
            {
                this.SetALotAbilitiesMode(abilities);
            }

            if (abilities.Count == 1)
            {
                this.SetOneAbilityMode(abilities[0]);
            }

            if (abilities.Count == 0)
            {
                this.SetNoOneAbilityMode();
            }
        }

        private void InstantinateAbilityEntry(PlayerAbilityClusterRO ability)
        {
            var entryView = Util.CreatePrefab<AbilityEntryView>("AbilityButton", this.abilityList.transform);
            var listEntryController = entryView.gameObject.AddComponent<AbilitiesListEntryController>();

            listEntryController.abilityView = entryView;

            AbilityEntryTO entryInfo = new AbilityEntryTO(ability);
            // Subscribed before Init so that an equipped ability, which raises its selection
            // inside Init, reaches OnSelectedChanged.
            listEntryController.OnEntrySelected += OnSelectedChanged;
            listEntryController.Init(entryInfo);
        }

        private void SetALotAbilitiesMode(List<PlayerAbilityClusterRO> abilities)
        {
            this.noticeText.gameObject.SetActive(false);

            foreach(var ability in abilities)
            {
                this.InstantinateAbilityEntry(ability);
            }
        }

        private void SetOneAbilityMode(PlayerAbilityClusterRO ability)
        {
            this.noticeText.gameObject.SetActive(true);
            this.noticeText.text = Util.GetWord("notice_default_skills", "There are your default skills. \n You can find more skills from items!");

            this.InstantinateAbilityEntry(ability);
            // A null ability produces the empty placeholder row.
            this.InstantinateAbilityEntry(null);
        }

        private void SetNoOneAbilityMode()
        {
            this.noticeText.gameObject.SetActive(true);
            this.noticeText.text = Util.GetWord("notice_no_skills", "You do not has any skills! \n You can find more skills from items!");

            this.InstantinateAbilityEntry(null);
        }
    }
}
