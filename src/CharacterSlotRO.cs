/*
 * Base slot with a fill state; assigning a non-null slot_cms_id calls the virtual SetSlotInfo,
 * which subclasses override to load their slot info, and Clone makes a shallow copy.
 */
using UnityEngine;

public class CharacterSlotRO
{
    public SlotState slot_state;
    public enum SlotState { Empty = 0, Fill = 1, Blocked = 2 }
    public int? slot_cms_id{
        set{
            if(value.HasValue){
                SetSlotInfo(value.Value);
            }
        }
    }

    protected virtual void SetSlotInfo(int slot_id)
    {
        //override this method
    }

    public virtual CharacterSlotRO Clone()
    {
       return this.MemberwiseClone() as CharacterSlotRO;
    }
}
