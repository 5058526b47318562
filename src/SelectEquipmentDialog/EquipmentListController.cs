/*
 * A MonoBehaviour whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

namespace SelectEquipmentDialog
{
    public class EquipmentListController : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
