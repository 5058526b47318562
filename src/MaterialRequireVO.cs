/// <summary>
/// One evolution material entry parsed from JSON, holding a material id and an amount. Its
/// equipment definition is found in the CMS equipment list on first access and then cached.
/// </summary>
public class MaterialRequireVO
{
    public string id;

    private EquipmentInfoVO materialInfo;

    public int amt;

    public EquipmentInfoVO MaterialInfo
    {
        get
        {
            if (materialInfo == null)
            {
                materialInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.equipments.Find(
                    delegate (EquipmentInfoVO material)
                    {
                        return material.id == id;
                    });
            }
            return materialInfo;
        }
    }
}
