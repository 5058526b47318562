/*
 * Details panel for equipment in the selection dialog. Awake spawns an "EquipmentButton" icon,
 * shows the empty prompt, subscribes UpdateEquipment to the controller and wires the info button.
 * Each chosen item then fills the name, the three stat comparisons, the first ability and the
 * icon, while the player, parent dialog and current item come from the controller. The info button
 * hides the parent dialog and opens a details dialog for the last item stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SelectEquipmentDialog
{
    public class EquipmentInfoBlockView : MonoBehaviour
    {
        public GameObject equipmentContainer;

        public EquipmentInfoBlockController controller;

        public GameObject equipmentIconWrapper;
        public Text equipemntName;

        public StatController attack;
        public StatController hp;
        public StatController defense;

        public AbilityIconNameView abilityBlock;

        public Button infoButton;

        private PlayerEquipmentRO equipment;
        private EquipmentButton equipmentIcon;

        private PlayerEquipmentRO currentEquipment
        {
            get
            {
                return this.controller.currentEquipment;
            }
        }

        private PlayerRO player
        {
            get
            {
                return this.controller.player;
            }
        }

        private LondonBaseDarkDialog parentDialog
        {
            get
            {
                return this.controller.parentDialog;
            }
        }

        public void UpdateEquipment(PlayerEquipmentRO equipment)
        {
            // Null hides the stats container and shows a prompt, and leaves the previously stored
            // equipment in place.
            if (equipment == null)
            {
                this.equipmentContainer.SetActive(false);
                this.equipemntName.text = Util.GetWord("select_new_item", "Select item to equip");
                return;
            }
            else
            {
                if (!this.equipmentContainer.activeSelf)
                {
                    this.equipmentContainer.SetActive(true);
                }
            }

            this.equipment = equipment;
            this.equipemntName.text = equipment.equipmentInfo.Name;

            // Nullable values stand for "nothing equipped", so each stat controller receives null
            // as the current value when the slot is empty.
            int? currentAttack = null;
            int? currentHitpoint = null;
            int? currentDefense = null;

            if (this.currentEquipment != null)
            {
                currentAttack = this.currentEquipment.TotalStats.Attack;
                currentHitpoint = this.currentEquipment.TotalStats.hitPoint;
                currentDefense = this.currentEquipment.TotalStats.Defense;
            }

            this.attack.UpdateStat(currentAttack, equipment.TotalStats.Attack);
            this.hp.UpdateStat(currentHitpoint, equipment.TotalStats.hitPoint);
            this.defense.UpdateStat(currentDefense, equipment.TotalStats.Defense);

            // Items without abilities pass null, which hides the ability block.
            this.abilityBlock.SetAbility(this.GetAbility(equipment));

            equipmentIcon.SetItem(equipment);
            equipmentIcon.sortingType = (int)EquipmentSortingOptions.sort_star;
        }

        private AbilityVO GetAbility(PlayerEquipmentRO equipment)
        {
            AbilityVO ability = null;

            // Only the first ability is shown; missing info or an empty list gives null.
            if (equipment != null && equipment.equipmentInfo != null && equipment.equipmentInfo.Abilities.Count > 0)
            {
                ability = equipment.equipmentInfo.Abilities[0];
            }

            return ability;
        }

        void Awake()
        {
            this.InstantiateEquipmentIcon();

            // controller must already be assigned on this object when Awake runs.
            this.controller.OnInfoWasUpdatedEvent += this.UpdateEquipment;

            this.infoButton.onClick.RemoveAllListeners();
            this.infoButton.onClick.AddListener(() => { OpenEquipmentInfoDialog(); });
        }

        private void InstantiateEquipmentIcon()
        {
            this.equipmentIcon = Util.CreatePrefab<EquipmentButton>("EquipmentButton", equipmentIconWrapper.transform);
            Util.FitRectTransformToParent(this.equipmentIcon.GetComponent<RectTransform>());
            // Starts in the empty state before any item arrives.
            this.UpdateEquipment(null);
        }

        private void OpenEquipmentInfoDialog()
        {
            // The details dialog is created inside the callback passed to Hide and uses the
            // parent's dialog set.
            parentDialog.Hide(() =>
            {
                var equipDetailsDialog = LondonEquipmentDialog.Init(parentDialog.dialogSet, this.player, this.equipment);
                equipDetailsDialog.Show();
            });
        }
    }
}
