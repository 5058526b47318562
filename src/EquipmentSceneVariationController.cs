/*
 * Places an equipment model according to its item type. The SceneVariation property picks the
 * first non-null variation whose itemType matches. Whenever itemType differs from the last applied
 * value, Update copies that variation's local position, rotation and scale onto equipmentObject.
 */
using UnityEngine;
using System;

public class EquipmentSceneVariationController : MonoBehaviour
{

    [Header("Variation")]
    public EquipmentInfoVO.ItemType itemType;

    public EquipmentSceneVariation[] sceneVariations;

    public GameObject equipmentObject;

    /// <summary>
    /// Item type whose placement was last applied; it changes only when a matching variation is
    /// applied.
    /// </summary>
    private EquipmentInfoVO.ItemType itemTypeDirtyCheck;

    /// <summary>
    /// Linear scan that returns null when no variation matches; with duplicate item types, the
    /// earliest entry wins.
    /// </summary>
    public EquipmentSceneVariation SceneVariation
    {
        get
        {
            EquipmentSceneVariation sceneVariation = null;

            for (int i = 0; i < sceneVariations.Length; i++)
            {
                if (sceneVariations[i] != null && this.itemType == sceneVariations[i].itemType)
                {
                    sceneVariation = sceneVariations[i];
                    break;
                }
            }

            return sceneVariation;
        }
    }

    void Update()
    {
        if (equipmentObject == null) return;

        EquipmentSceneVariation sceneVariation = this.SceneVariation;

        // When no variation matches, the last applied type is left unchanged, so the lookup is
        // tried again every frame.
        if (this.itemTypeDirtyCheck != this.itemType && sceneVariation != null)
        {
            this.itemTypeDirtyCheck = this.itemType;

            equipmentObject.transform.localPosition = sceneVariation.localPosition;
            equipmentObject.transform.localEulerAngles = sceneVariation.localEulerAngles;
            equipmentObject.transform.localScale = sceneVariation.localScale;
        }


    }


}

[Serializable]
public class EquipmentSceneVariation
{

    public EquipmentInfoVO.ItemType itemType;

    public Vector3 localPosition;

    public Vector3 localEulerAngles;

    public Vector3 localScale;
}
