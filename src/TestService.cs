public partial class TestService
{
    private string cmsData;

    public static TestService Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    public void Init()
    {
        GameContentService.Instance.Init(CMSService.Instance.Decompressed(cmsData));
    }

    /// <summary>
    /// Holds the single instance. Its static constructor runs on the first read of Instance, so the
    /// service is built then and only once.
    /// </summary>
    private class Nested
    {
        internal static readonly TestService instance;

        static Nested()
        {
            instance = new TestService();
        }
    }
}
