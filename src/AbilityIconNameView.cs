/*
 * Shows an ability's name beside an icon that Awake builds from the "AbilityButton" prefab and
 * stretches to fill abilityIconWrapper. SetAbility fills both parts and toggles the whole object
 * on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityIconNameView : MonoBehaviour
{
    public GameObject abilityIconWrapper;
    public Text abilityName;
    public AbilityEntryView abilityIcon;

    void Awake()
    {
        // The public field is replaced here by the spawned instance, so any value assigned to it
        // before Awake is overwritten.
        this.abilityIcon = Util.CreatePrefab<AbilityEntryView>("AbilityButton", abilityIconWrapper.transform);
        Util.FitRectTransformToParent(this.abilityIcon.GetComponent<RectTransform>());

        // Turns off the wrapper's own Image so only the spawned icon is drawn.
        this.abilityIconWrapper.GetComponent<Image>().enabled = false;
    }

    public void SetAbility(AbilityVO ability)
    {
        // A null ability hides the whole view; a later valid ability shows it again.
        if (ability == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);
        this.abilityName.text = ability.Name;
        this.abilityIcon.UpdateEntry(ability);
    }
}
