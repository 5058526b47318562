using UnityEngine;
using LitJson;
public class GameContentService : BaseGameContentService
{
    /// <summary>
    /// Lazy singleton: the instance is built on first access to Instance.
    /// </summary>
    class Nested
    {
        internal static readonly GameContentService instance = new GameContentService();
        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static Nested()
        {
        }
    }

    public static GameContentService Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    /// <summary>
    /// Base data is cleared first, then the dictionaries.
    /// </summary>
    public override void ClearAllGameContentData()
    {
        ConsoleLog.Log("GameContentService >> ClearAllGameContentData()");
        base.ClearAllGameContentData();
        ClearDictionaries();
        
    }

    public override void ClearDictionaries()
    {
        base.ClearDictionaries();
    }
}
