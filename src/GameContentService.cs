using System.Collections.Generic;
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
    /// Null when the CMS holds no pattern with that id.
    /// </summary>
    public ObstaclePatternVO GetObstaclePattern(string patternId)
    {
        List<ObstaclePatternVO> patterns = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.obstacle_patterns;
        if (patterns == null)
        {
            return null;
        }
        return patterns.Find(pattern => pattern.id == patternId);
    }

    /// <summary>
    /// The base information of a CMS character: its look, element and what evolving it takes
    /// (the maximum grade and level). Null for an unknown id.
    /// </summary>
    public CharBaseInfoVO GetCharBaseInfo(string charId)
    {
        CharacterInfoVO character = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.characters.Find(c => c.id == charId);
        if (character == null)
        {
            return null;
        }

        CharBaseInfoVO baseInfo = new CharBaseInfoVO();
        baseInfo.id = character.id;
        baseInfo.src = character.src;
        baseInfo.element_type = character.elemental;
        baseInfo.max_level = character.max_level;
        baseInfo.grade_required_for_evolution = character.max_stars;
        baseInfo.sc1_required_for_evolution = character.sc1_required_for_evolution;
        baseInfo.next_evolution = character.next_evolution;
        return baseInfo;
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
