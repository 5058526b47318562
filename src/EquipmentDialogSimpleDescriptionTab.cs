/*
 * Holds a simple description tab's title and description text; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentDialogSimpleDescriptionTab : MonoBehaviour
{
	public Text title;
	public Text description;
}
