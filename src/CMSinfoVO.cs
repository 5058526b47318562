/*
 * Holds the whole parsed configuration. LitJson maps each JSON key onto the public field of the
 * same name, so field names must match the server's keys exactly. Most fields are typed lists. The
 * JsonData fields keep their sections unparsed, for consumers to read as raw JSON.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// A field whose key is absent from the JSON stays null, so readers must check it before use.
/// </summary>
public class CMSinfoVO
{
    public List<GameConfigVO> game_config;
    public List<WordVO> char_name;
    public List<WordVO> equipments_name;
    public List<WordVO> equipments_description;
    public List<ElementAbilityVO> element_abilities;
    public List<EquipmentInfoVO> equipments;
	public List<CharacterInfoVO> characters;
	public List<EnemyInfoVO> enemies;
	public List<AbilityVO> abilities;
	public List<AbilityLogicVO> ability_logic;
    public List<DailyRewardVO> daily_reward;
    public List<AssetTypeVO> asset_type;
    public List<LevelVO> levels;
    public List<LevelsDropListVO> levels_drop_list;
    public List<ObstaclePatternVO> obstacle_patterns;
    public List<EquipmentSlotInfoVO> equipment_slot;
    public List<AbilitySlotInfoVO> ability_slot;
    public List<WordVO> element_abilities_name;
    public List<WordVO> abilities_name;
    public List<WordVO> abilities_description;
    public List<GachaEventVO> gacha_events;
    public List<GachaEventCharVO> gacha_events_char;
    public List<SpecialEventsRaw> special_events;
    public List<ChestPoolFilterVO> chest_pool_char;
    public List<ChestPoolFilterVO> chest_pool_equips;
    public List<IAPVO> iap_product;
    public List<IAPSpecialOfferVO> iap_special_offers;
    public List<TopupMilestoneVO> milestones;
    public List<PromotionPackVO> packages;
    /// <summary>
    /// Conversations and the names, descriptions and scouting text for levels, events, milestones
    /// and packages arrive as raw JsonData entries.
    /// </summary>
    public List<JsonData> conversations;
    public List<JsonData> levels_name;
    public List<JsonData> levels_description;
    public List<JsonData> levels_scouting;
    public List<JsonData> special_events_name;
    public List<JsonData> special_events_description;
    public List<JsonData> milestones_name;
    public List<JsonData> milestones_description;
    public List<JsonData> packages_name;
    public List<JsonData> packages_description;
    public List<BaseOfferVO> base_offers_banner;
    /// <summary>
    /// CMSinfoService sorts this list by level after loading.
    /// </summary>
    public List<UserLevelVO> user_level;
    public List<HardCurrencyExchangeVO> hard_currency_exchange;
    public List<CurrencyExchangeProductVO> currency_product;
    /// <summary>
    /// tutorial and game_word are single JsonData values, not lists.
    /// </summary>
    public JsonData tutorial;
    public List<AchievementVO> achievement_detail;
    public JsonData game_word;
}
