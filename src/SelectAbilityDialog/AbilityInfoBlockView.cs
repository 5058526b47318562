/*
 * Holds the text fields of the ability details panel and writes an ability's name, title and
 * description into them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SelectAbilityDialog
{
    public class AbilityInfoBlockView : MonoBehaviour
    {
        public GameObject abilityIconWrapper;
        public Text abilityName;
        public Text abilityTitle;
        public Text abilityDescription;

        public void UpdateAbility(AbilityVO ability)
        {
            // A null ability leaves the previous texts untouched.
            if (ability == null)
            {
                return;
            }

            this.abilityName.text = ability.Name;
            this.abilityTitle.text = ability.Title;
            this.abilityDescription.text = ability.Description;
        }
    }
}
