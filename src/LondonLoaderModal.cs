/// <summary>
/// Loader modal built from the LondonLoader prefab, attached to a given dialog set with optional
/// content, or created standalone.
/// </summary>
public class LondonLoaderModal : InfinityBaseLoaderModal {

    public static LondonLoaderModal Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonLoaderModal>("LondonLoader", ds, contentPrefab);
    }

    public static LondonLoaderModal Init()
    {
        return Init<LondonLoaderModal>("LondonLoader", string.Empty);
    }

}
