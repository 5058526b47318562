/// <summary>
/// Plain value that pairs a unit id with its attack order and an active flag; order defaults to 0
/// and the flag to inactive.
/// </summary>
public struct CoopCharacterAttackOrder
{
    public string iuid;
    public int attackOrder;
    public bool isActive;

    public CoopCharacterAttackOrder(string iuid, int attackOrder = 0 , bool isActive = false)
    {
        this.iuid = iuid;
        this.attackOrder = attackOrder;
        this.isActive = isActive;
    }
    
}
