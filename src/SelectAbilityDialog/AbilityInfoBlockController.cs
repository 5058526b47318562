/*
 * Fills the details panel for the selected ability. Awake spawns a non-clickable "AbilityButton"
 * icon without an equip marker inside the view's icon wrapper. UpdateInfo then redraws that icon
 * and the text fields.
 */
using SelectAbilityDialog;
using UnityEngine;

namespace SelectAbilityDialog
{
    public class AbilityInfoBlockController : MonoBehaviour
    {
        public AbilityInfoBlockView abilityInfoView;

        private AbilityEntryView abilityIcon;

        private void Awake()
        {
            this.InstantiateAbilityIcon();
        }

        public void UpdateInfo(PlayerAbilityClusterRO ability, bool isCharacterAlreadyHasSameAbility)
        {
            this.abilityIcon.UpdateEntry(ability);

            // For a null selection the icon is reset, but the view keeps its previous texts
            // because UpdateAbility ignores null.
            this.abilityInfoView.UpdateAbility(ability != null ? ability.ability : null);
        }

        private void InstantiateAbilityIcon()
        {
            this.abilityIcon = Util.CreatePrefab<AbilityEntryView>("AbilityButton", this.abilityInfoView.abilityIconWrapper.transform);
            Util.FitRectTransformToParent(this.abilityIcon.GetComponent<RectTransform>());
            this.abilityIcon.IsClickable = false;
            this.abilityIcon.ShowEquipIcon = false;
        }
    }
}
