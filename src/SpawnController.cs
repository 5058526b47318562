/*
 * Places spawned objects at indexed spawn points and empties those points. PositionGameObject
 * parents the object under the point at its local origin and, for characters, combines its scale
 * with the slot's scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnController : MonoBehaviour 
{
    public List<Transform> spawnPoints = new List<Transform>();
    
    public void PositionGameObject(GameObject obj, int index, UnitSlot slot, bool isCharacter)
    {
        
        // The index must be within spawnPoints. Passing false keeps the object's local transform
        // values instead of preserving its world position.
        obj.transform.SetParent(spawnPoints[index], false);
        obj.transform.localPosition = Vector3.zero;

        if (isCharacter)
        {
            Vector3 spriteScale = slot.gameObject.transform.localScale;
		    Vector3 scaledScale = obj.transform.localScale;

		    // The scales multiply per component; for example, object scale (2,2,1) with slot scale
		    // (-1,1,1) gives (-2,2,1).
		    obj.transform.localScale = Vector3.Scale(scaledScale, spriteScale);
        }
    }

    public void ClearSpawnPoints()
    {
        foreach (Transform transform in spawnPoints)
        {
            Util.EraseList(transform);
        }
    }
}
