using System;
using UnityEngine;

/// <summary>
/// Typed accessors over keyed configuration values. Each property names its key and, where given,
/// the value used when the key is absent.
/// </summary>
public class GameConfig : BaseGameConfig
{
	public static GameConfig Instance {
		get
		{
			// Nested's static field is initialised by the runtime the first time Instance is read.
			// That makes creation lazy, and the runtime's type initialisation guarantees it
			// happens once even across threads.
			return Nested.instance;
		}
	}

	/// <summary>
	/// Holding the instance in a nested class keeps construction from running when other static
	/// members of GameConfig are touched.
	/// </summary>
	private class Nested
	{
		internal static readonly GameConfig instance = new GameConfig ();
	}

	/// <summary>
	/// This Configuration is similar to building an enum.
	/// This is public so that it can be viewed/modified
	/// as seen fit.
	/// don't forget mark this values are hardcoded when you need to change it!
	/// </summary>

	#region field keys
	private long PLAYER_INITIAL_SC_1;
	private long PLAYER_INITIAL_HC_1;
	private string PLAYER_TUTORIAL_TEAM;
	private string PLAYER_TUTORIAL_LEVEL;
	private string PLAYER_INITIAL_TEAM;
	private string PLAYER_INITIAL_SELECTED_TEAM;
	private int GACHA_DEFAULT_INITIAL_GRADE;
	private string TUTORIAL_SELECT_CHAR_TO_UPDATE;
	private string TUTORIAL_SELECT_TEAMMATE;
	private string LAST_TUTORIAL_ID;
	// Price
	private int GACHA_SINGLE_PRICE;
	private int GACHA_MULTIPLE_PRICE;
	private int CONTINUE_PRICE;
	private int STAMINA_REFILL_PRICE;
	// Slots
	private int TEAM_SLOTS_DEFAULT;
	private int TEAM_SLOT_1_UNLOCK_EARLY_PRICE;
	private int TEAM_SLOT_2_UNLOCK_EARLY_PRICE;
	private int TEAM_SLOT_3_UNLOCK_EARLY_PRICE;
	private int TEAM_SLOT_4_UNLOCK_EARLY_PRICE;
	private int TEAM_SLOT_5_UNLOCK_EARLY_PRICE;
	private int TEAM_SLOT_1_UNLOCKS_AT_LEVEL;
	private int TEAM_SLOT_2_UNLOCKS_AT_LEVEL;
	private int TEAM_SLOT_3_UNLOCKS_AT_LEVEL;
	private int TEAM_SLOT_4_UNLOCKS_AT_LEVEL;
	private int TEAM_SLOT_5_UNLOCKS_AT_LEVEL;
	private int TEAM_SLOT_1_UNLOCKS_NORMALLY_SC1_PRICE;
	private int TEAM_SLOT_2_UNLOCKS_NORMALLY_SC1_PRICE;
	private int TEAM_SLOT_3_UNLOCKS_NORMALLY_SC1_PRICE;
	private int TEAM_SLOT_4_UNLOCKS_NORMALLY_SC1_PRICE;
	private int TEAM_SLOT_5_UNLOCKS_NORMALLY_SC1_PRICE;
	// Stamina
	private int SECONDS_TO_REGEN_ONE_STAMINA;
	private int STAMINA_SEND_AMOUNT;
	private int STAMINA_SEND_AMOUNT_LIMIT_PER_FRIEND_PER_DAY;
	private int DAILY_STAMINA_CLAIM_LIMIT_PER_DAY;
	private int STAMINA_CLAIM_EXPIRATION_IN_HOURS;

	// Critical hit damage multiplier
	private float CRITICAL_HIT_DAMAGE_MULTIPLIER;
	
	// Critical hit stun duration mulitplier
	private float CRITICAL_HIT_STUN_DURATION_MULTIPLIER;
	
	// Number of waves added after continuing
	private int CONTINUE_EXTRA_WAVES;
	
	// Boss weakspot damage mulitplier
	private int BOSS_WEAK_POINT_MULTIPLIER;

	// Percentage of deviation to play with other players chests
	private float CHEST_VALUE_DEVIATION_PERCENTAGE;
	
	// The array of combo damage modifier
	private string COMBO_DAMAGE_MODIFIER;
	
	// The element advantage that increases attack damage
	private float ELEMENT_MATCH_MULTIPLIER;
	
	// The element disadvantage or mismatch that decreases attack damage
	private float ELEMENT_MISMATCH_MULTIPLIER;
	
	// Characters damage multiplier when under berserk status
	private float BERSERK_DAMAGE_MULTIPLIER;
	
	// The maximum number of queued abilities
	private int MAX_QUEUED_ABILITIES;

	// Reward from out of game when earned flame through Out-Of-Game system
	// out of game currency type is softcurrency1	
	private int REWARD_CROWN_HC1;

	// Check reward for Facebook friends invitation.
	private int FACEBOOK_INVITE_REWARD;

	// Check reward if connect to Facebook HC1
	private int FACEBOOK_CONNECT_REWARD_HC1;

	// Check reward if connect to Facebook SC1
	private int FACEBOOK_CONNECT_REWARD_SC1;

	// number of gacha that a player will get when draw multiple times
	private int GACHA_MULTIPLE_QUANTITY;

	// Power up's multiplier values
	private float POWERUP_HEART_SMALL_MULTIPLIER;
	private float POWERUP_HEART_LARGE_MULTIPLIER;
	private float POWERUP_SWORD_SMALL_MULTIPLIER;
	private float POWERUP_SHIELD_SMALL_MULTIPLIER;
	
	// Helpers
	private int MAX_HELPERS_TO_DISPLAY;
	private int MAX_FRIEND_HELPERS_TO_DISPLAY;
	private int MAX_HELPERS_TO_DISPLAY_FRONTEND;
	private int MAX_FRIEND_HELPERS_TO_DISPLAY_FRONTEND;
	private int MINIMUM_STARS_REQUIRED_AS_HELPER_FROM_STRANGERS;
	private int DAYS_REQUIRED_AS_ACTIVE_PLAYERS;
	private string FAKE_HELPERS;
	
	// Clan
	private string TROPHY_REQ_STEPS;
	private int MAX_CLAN_MEMBERS_SIZE;
	private int CLAN_CREATE_PRICE;
	private int LEVEL_UNLOCK_CLAN;

	// Chat
	private string CHAT_MESSAGE_FORMAT;
	private string CHAT_DEFAULT_ROOM;

	private float DAILY_TROPHY_DECAY;
	private float SCORE_MULTIPLIER;

	// URLs
	private string PRIVACY_URL;
	private string SUPPORT_URL;

	// Feedback
	private string SUPPORT_SUBJECT;

	// The level of the player to be released
	// This is temporary feature to implement
	// only tutorial visible at the early stage of the game
	private int RELEASED_LEVEL;

	// The number of days ahead of when SPECIAL EVENTS should appear
	private int SPECIAL_EVENTS_VISIBILITY_IN_DAYS_AHEAD;

	// Total number of fake friends
	private int TOTAL_NUMBER_OF_FAKE_FRIENDS;

	// Total number of friends to display
	//e.g. 20 will only dice up to 20 friends
	private int TOTAL_NUMBER_OF_FRIENDS_TO_DISPLAY;

	// Total number of fake friends to display in the Friend List
	private int TOTAL_NUMBER_OF_FAKE_FRIENDS_TO_DISPLAY;

	// Url to call particular countries that registered in the top up server api
	private string TOPUP_URL;

	// Minimum level to open the top up web only for thailand atm
	private int TOPUP_MIN_LEVEL;

	private string TOPUP_COUNTRIES;

	// Display rate us dialog when player reaches certain level in map
	private int DISPLAY_RATE_US_DIALOG_AT_MAP_LEVEL;
	
	// Rate us dialog message interval express in Days
	private int RATE_US_DIALOG_SHOW_DAYS_INTERVAL;

	private string GOOGLE_PLAY_STORE;
	private string APP_STORE;

	// If attack element against main character that you are playing and other team memeber has
	// sametype, attack harder
	private float SAMETYPE_MULTIPLIER;

	// If attack element against main character that you are playing and other team member has
	// the same character
	private float MAXLV_MULTIPLIER;

	// Out Of Game parameters

	// Max capacity of character inventory at creation
	private int CHAR_INV_MAX_CAPACITY_DEFAULT;

	// Max capacity of equipment inventory at creation
	private int EQUIP_INV_MAX_CAPACITY_DEFAULT;

	// Character inventory limit when upgrading character max capacity
	private int CHAR_INV_MAX_CAPACITY_UPGRADE_LIMIT;
	
	// Equipment inventory limit when upgrading character max capacity
	private int EQUIP_INV_MAX_CAPACITY_UPGRADE_LIMIT;

	// Character inventory upgrade amount
	private int CHAR_INV_MAX_CAPACITY_EXPAND_AMOUNT;
	
	// Equipment inventory upgrade amount
	private int EQUIP_INV_MAX_CAPACITY_EXPAND_AMOUNT;

	// character inventory max capacity upgrade price in HC1
	private int CHAR_INV_MAX_CAPACITY_EXPAND_HC1_PRICE;
	
	// equipment inventory max capacity upgrade price in HC1
	private int EQUIP_INV_MAX_CAPACITY_EXPAND_HC1_PRICE;

	// minimum damage lucky multiplier
	private float MIN_DAMAGE_LUCK_MULTIPLIER;
	
	// maximum damage lucky multiplier
	private float MAX_DAMAGE_LUCK_MULTIPLIER;
	
	// minimum damage
	private int MIN_DAMAGE;
	
	// minimum defense
	private int MIN_DEFENSE;
	
	// critical damage chance
	private float CRITICAL_DAMAGE_CHANCE;
	
	// critical damage multiplier
	private float CRITICAL_DAMAGE_MULTIPLIER;
	
	// block chance
	private float BLOCK_CHANCE;
	
	// block damage reduction
	private float BLOCK_DAMAGE_REDUCTION;
	
	private float DIMINISHING_RETURN_RATE;
	
	private float CRITICAL_MAX_CHANCE;

	private string CHANGE_ABILITY_COST_CURRENCY_TYPE;
	private int CHANGE_ABILITY_COST_CURRENCY_AMOUNT;

	private float FUSION_BONUS_1_BONUS_MULTIPLIER;
	private float FUSION_BONUS_1_BONUS_PERCENT;

	#endregion

	#region field getter/setting
	/// <summary>
	///  for querying the player tutorial team
	/// </summary>
	public string PlayerTutorialTeam
	{
		get
		{
			return GetStringConfig("PLAYER_TUTORIAL_TEAM");
		}
	}

	/// <summary>
	///  for querying the player tutorial level
	/// </summary>
	public string PlayerTutorialLevel
	{
		get
		{
			return GetStringConfig("PLAYER_TUTORIAL_LEVEL");
		}
	}

	public string[] PlayerInitialSelectedTeam { 
		get
		{
			string stringTeamKey = GetStringConfig("PLAYER_INITIAL_SELECTED_TEAM");
			// A missing or empty value returns null, not an empty array, so callers must
			// null-check.
			if (string.IsNullOrEmpty(stringTeamKey))
				return null;
			
			// Entries are not trimmed, so "a, b" yields " b" as the second key.
			string[] teamKeys = stringTeamKey.Split(',');
			if (teamKeys.Length == 0)
				teamKeys = null;
			
			return teamKeys;
		}
	}
	
	/// <summary>
	/// The tutorial select character.
	/// </summary>
	/// <value>The the key.</value>
	public string TutorialSelectCharacter
	{
		get
		{
			return GetStringConfig("TUTORIAL_SELECT_CHAR_TO_UPDATE");
		}
	}
	
	/// <summary>
	/// The tutorial select teammate.
	/// </summary>
	/// <value>The the key.</value>
	public string TutorialSelectTeammate
	{
		get
		{
			return GetStringConfig("TUTORIAL_SELECT_TEAMMATE", "F44-12");
		}
	}
	
	public string TutorialGachaEvent
	{
		get
		{
			return GetStringConfig("TUTORIAL_GACHA_EVENT", "gacha_char_tutorial");
		}
	}
	
	/// <summary>
	/// The tutorial select equip character.
	/// </summary>
	/// <value>The the key.</value>
	public string TutorialSelectCharacterToEquip
	{
		get
		{
			return GetStringConfig("TUTORIAL_SET_EQUIP_TO_CHARACTER", "F23-14");
		}
	}
	
	/// <summary>
	/// The tutorial select character to upgrade.
	/// </summary>
	/// <value>The the key.</value>
	public string TutorialSelectCharacterToUpgrade
	{
		get
		{
			return GetStringConfig("TUTORIAL_UPGRADE_CHARACTER", "F23-14");
		}
	}
	
	public string TutorialSelectMaterialToUpgrade
	{
		get
		{
			return GetStringConfig("TUTORIAL_UPGRADE_MATERIAL", "F12-22");
		}
	}
	
	public string TutorialHelperUsername
	{
		get
		{
			return GetStringConfig("TUTORIAL_HELPER_USERNAME", "Borock The Berserker");
		}
	}
	
	public string LastTutorialId
	{
		get
		{
			return GetStringConfig("LAST_TUTORIAL_ID", "finish_tutorial");
		}
	}

	/// <summary>
	/// The price of unlocking slot #1 immediately.
	/// </summary>
	/// <value>The team slot1 unlock early price.</value>
	public int TeamSlot1UnlockEarlyPrice
	{
		get
		{
			// A missing key yields a price of 0. The same holds for the other four early-unlock
			// prices.
			return GetIntConfig("TEAM_SLOT_1_UNLOCK_EARLY_PRICE", 0);
		}
	}

	/// <summary>
	/// The price of unlocking slot #2 immediately.
	/// </summary>
	/// <value>The team slot2 unlock early price.</value>
	public int TeamSlot2UnlockEarlyPrice
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_2_UNLOCK_EARLY_PRICE", 0);
		}
	}

	/// <summary>
	/// The price of unlocking slot #3 immediately.
	/// </summary>
	/// <value>The team slot3 unlock early price.</value>
	public int TeamSlot3UnlockEarlyPrice
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_3_UNLOCK_EARLY_PRICE", 0);
		}
	}

	/// <summary>
	/// The price of unlocking slot #4 immediately.
	/// </summary>
	/// <value>The team slot4 unlock early price.</value>
	public int TeamSlot4UnlockEarlyPrice
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_4_UNLOCK_EARLY_PRICE", 0);
		}
	}

	/// <summary>
	/// The price of unlocking slot #5 immediately.
	/// </summary>
	/// <value>The team slot5 unlock early price.</value>
	public int TeamSlot5UnlockEarlyPrice
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_5_UNLOCK_EARLY_PRICE", 0);
		}
	}

	/// <summary>
	/// Time elapsed in seconds to recover 1 Stamina
	/// </summary>
	public int SecondsToRegenOneStamina
	{
		get
		{
			// A missing key yields 0 seconds per stamina point, so this key is expected to be set.
			return GetIntConfig("SECONDS_TO_REGEN_ONE_STAMINA", 0);
		}
	}

	/// <summary>
	/// The price of a single gacha.
	/// </summary>
	[Obsolete("Gacha Event makes this useless since we're loading the price in each event's config.csv sheet instead.", true)]
	public int GachaSinglePrice
	{
		get
		{
			return GetIntConfig("GACHA_SINGLE_PRICE", 0);
		}
	}

	/// <summary>
	/// The price of a multiple gacha.
	/// </summary>
	[Obsolete("Gacha Event makes this useless since we're loading the price in each event's config.csv sheet instead.", true)]
	public int GachaMultiplePrice
	{
		get
		{
			return GetIntConfig("GACHA_MULTIPLE_PRICE", 0);
		}
	}

	/// <summary>
	/// The quantity of a multiple gacha.
	/// </summary>
	/// <value>The gacha quantity mutliple.</value>
	public int GachaMultipleQuantity
	{
		get
		{
			// No default is passed, so the result for a missing key is decided by the base
			// overload, not by this class.
			return GetIntConfig("GACHA_MULTIPLE_QUANTITY");
		}
	}
	
	/// <summary>
	/// The price of a continue battle after losing.
	/// </summary>
	public int ContinuePrice
	{
		get
		{
			return GetIntConfig("CONTINUE_PRICE", 0);
		}
	}

	/// <summary>
	/// The price of a stamina refill.
	/// </summary>
	public int StaminaRefillPrice
	{
		get
		{
			return GetIntConfig("STAMINA_REFILL_PRICE", 0);
		}
	}

	/// <summary>
	/// The level required to unlock slot #1.
	/// </summary>
	/// <value>The team slot1 unlock at level.</value>
	public int TeamSlot1UnlocksAtLevel
	{
		get
		{
			// No default is passed here or for the other slot levels and normal SC1 prices. A
			// missing key gets whatever the base overload returns.
			return GetIntConfig("TEAM_SLOT_1_UNLOCKS_AT_LEVEL");
		}
	}
	
	/// <summary>
	/// The level required to unlock slot #2.
	/// </summary>
	/// <value>The team slot2 unlock at level.</value>
	public int TeamSlot2UnlocksAtLevel
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_2_UNLOCKS_AT_LEVEL");
		}
	}
	
	/// <summary>
	/// The level required to unlock slot #3.
	/// </summary>
	/// <value>The team slot3 unlock at level.</value>
	public int TeamSlot3UnlocksAtLevel
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_3_UNLOCKS_AT_LEVEL");
		}
	}
	
	/// <summary>
	/// The level required to unlock slot #4.
	/// </summary>
	/// <value>The team slot4 unlock at level.</value>
	public int TeamSlot4UnlocksAtLevel
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_4_UNLOCKS_AT_LEVEL");
		}
	}
	
	/// <summary>
	/// The level required to unlock slot #5.
	/// </summary>
	/// <value>The team slot5 unlock at level.</value>
	public int TeamSlot5UnlocksAtLevel
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_5_UNLOCKS_AT_LEVEL");
		}
	}

	/// <summary>
	/// The price of unlocking slot #1 normally, at the normal level process.
	/// </summary>
	/// <value>The team slot1 unlocks normally SC1 price.</value>
	public int TeamSlot1UnlocksNormallySC1Price
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_1_UNLOCKS_NORMALLY_SC1_PRICE");
		}
	}

	/// <summary>
	/// The price of unlocking slot #2 normally, at the normal level process.
	/// </summary>
	/// <value>The team slot2 unlocks normally SC1 price.</value>
	public int TeamSlot2UnlocksNormallySC1Price
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_2_UNLOCKS_NORMALLY_SC1_PRICE");
		}
	}

	/// <summary>
	/// The price of unlocking slot #3 normally, at the normal level process.
	/// </summary>
	/// <value>The team slot3 unlocks normally SC1 price.</value>
	public int TeamSlot3UnlocksNormallySC1Price
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_3_UNLOCKS_NORMALLY_SC1_PRICE");
		}
	}

	/// <summary>
	/// The price of unlocking slot #4 normally, at the normal level process.
	/// </summary>
	/// <value>The team slot4 unlocks normally SC1 price.</value>
	public int TeamSlot4UnlocksNormallySC1Price
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_4_UNLOCKS_NORMALLY_SC1_PRICE");
		}
	}

	/// <summary>
	/// The price of unlocking slot #5 normally, at the normal level process.
	/// </summary>
	/// <value>The team slot5 unlocks normally SC1 price.</value>
	public int TeamSlot5UnlocksNormallySC1Price
	{
		get
		{
			return GetIntConfig("TEAM_SLOT_5_UNLOCKS_NORMALLY_SC1_PRICE");
		}
	}

	/// <summary>
	/// Amount of stamina a friend can send at a time
	/// </summary>
	public int StaminaSendAmount
	{
		get
		{
			return GetIntConfig("STAMINA_SEND_AMOUNT");
		}
	}

	/// <summary>
	/// The amount of reward from inviting friends to play via Facebook
	/// </summary>
	public int FacebookInviteReward
	{
		get
		{
			return GetIntConfig("FACEBOOK_INVITE_REWARD");
		}
	}

	/// <summary>
	/// Amount of extra waves after the player pays to continue losing battle
	/// </summary>
	public int ContinueExtraWaves
	{
		get
		{
			return GetIntConfig("CONTINUE_EXTRA_WAVES");
		}
	}

	/// <summary>
	/// Percentage of chest value deviation
	/// </summary>
	/// <value>The chest value deviation percentage.</value>
	public float ChestValueDeviationPercentage {
		get
		{
			// Only a strictly positive value is accepted. A missing, zero or negative value falls
			// back to 0.1, so a deviation of zero cannot be configured through this key. The key
			// is read twice, once to test it and once to return it.
			if(GetFloatConfig("CHEST_VALUE_DEVIATION_PERCENTAGE", 0) > 0)
				return GetFloatConfig("CHEST_VALUE_DEVIATION_PERCENTAGE", 0);

			return 0.1F;
		}
	}

	/// <summary>
	/// Gets the critical hit damage mulitplier.
	/// </summary>
	public float CriticalHitDamageMultiplier
	{
		get
		{ 
			// Default 0 here, unlike CriticalDamageMultiplier's 1.5. A missing key makes any
			// multiplication by this value zero.
			return GetFloatConfig("CRITICAL_HIT_DAMAGE_MULTIPLIER", 0f); 
		}
	}

	/// <summary>
	/// Gets the critical hit stun duration mulitplier.
	/// </summary>
	public float CriticalHitStunDurationMultiplier
	{
		get
		{ 
			return GetFloatConfig("CRITICAL_HIT_STUN_DURATION_MULTIPLIER", 0f); 
		}
	}

	/// <summary>
	/// Gets the boss weak point damage mulitplier.
	/// </summary>
	public float BossWeakPointMultiplier
	{
		get
		{ 
			// The default of 0 means a missing key zeroes any damage multiplied by it.
			return GetFloatConfig("BOSS_WEAK_POINT_MULTIPLIER", 0f); 
		}
	}

	/// <summary>
	/// Gets the combo damage modifier.
	/// </summary>
	/// <value>The combo damage modifier.</value>
	public string ComboDamageModifier {
		get {
			return GetStringConfig("COMBO_DAMAGE_MODIFIER");
		}
	}

	/// <summary>
	/// Gets the element match multiplier.
	/// </summary>
	/// <value>The element match multiplier.</value>
	public float ElementMatchMultiplier {
		get {
			// With the defaults, a hit of 100 becomes 130 when elements match.
			return GetFloatConfig("ELEMENT_MATCH_MULTIPLIER", 1.3f);
		}
	}

	/// <summary>
	/// Gets the element mismatch multiplier.
	/// </summary>
	/// <value>The element mismatch multiplier.</value>
	public float ElementMismatchMultiplier {
		get {
			// With the defaults, a hit of 100 becomes 70 when elements mismatch.
			return GetFloatConfig("ELEMENT_MISMATCH_MULTIPLIER", 0.7f);
		}
	}

	/// <summary>
	/// Gets the power up's small heart multiplier.
	/// </summary>
	/// <value>The power up's small heart multiplier.</value>
	public float PowerupHeartSmallMultiplier {
		get {
			// The four power-up multipliers all default to 0 when their keys are missing.
			return GetFloatConfig("POWERUP_HEART_SMALL_MULTIPLIER", 0f);
		}
	}
	/// <summary>
	/// Gets the power up's large heart multiplier.
	/// </summary>
	/// <value>The power up's large heart multiplier.</value>
	public float PowerupHeartLargeMultiplier {
		get {
			return GetFloatConfig("POWERUP_HEART_LARGE_MULTIPLIER", 0f);
		}
	}
	/// <summary>
	/// Gets the power up's small sword multiplier.
	/// </summary>
	/// <value>The power up's small sword multiplier.</value>
	public float PowerupSwordSmallMultiplier {
		get {
			return GetFloatConfig("POWERUP_SWORD_SMALL_MULTIPLIER", 0f);
		}
	}
	/// <summary>
	/// Gets the power up's small shield multiplier.
	/// </summary>
	/// <value>The power up's small shield multiplier.</value>
	public float PowerupShieldSmallMultiplier {
		get {
			return GetFloatConfig("POWERUP_SHIELD_SMALL_MULTIPLIER", 0f);
		}
	}

	/// <summary>
	/// Gets the maximum number of clan members.
	/// </summary>
	/// <value>The max number clan members.</value>
	public int MaxNumberClanMembers
	{
		get
		{
			return GetIntConfig ("MAX_CLAN_MEMBERS_SIZE");
		}
	}
	
	/// <summary>
	/// Gets the trophy requirement steps to raise clan tier.
	/// </summary>
	/// <value>The trophy requirement steps seperater char: ,</value>
	public string[] TrophyRequirementSteps {
		get {
			// Splitting an empty or missing value returns one empty string, not an empty array, so
			// callers always see a length of at least 1. Entries are not trimmed.
			return GetStringConfig("TROPHY_REQ_STEPS", string.Empty).Split(',');
		}
	}
	
	/// <summary>
	/// Gets the price to create a clan which is for HC1 currency.
	/// </summary>
	/// <value>The clan create price.default 2000</value>
	public int ClanCreatePrice
	{
		get
		{
			// The price is in HC1 currency. A missing key falls back to 2000.
			return GetIntConfig ("CLAN_CREATE_PRICE", 2000);
		}
	}

	/// <summary>
	/// Gets the level unlock clan which the clan can be joined/created
	/// </summary>
	/// <value>The level unlock clan.default 5</value>
	public int LevelUnlockClan
	{
		get
		{
			// Player level from which clans can be joined or created. The default is 5.
			return GetIntConfig ("LEVEL_UNLOCK_CLAN", 5);
		}
	}

	/// <summary>
	/// Gets the chat message format.
	/// </summary>
	/// <value>The chat message format.</value>
	public string ChatMessageFormat
	{
		get
		{
			return GetStringConfig("CHAT_MESSAGE_FORMAT");
		}
	}

	/// <summary>
	/// Gets the name of the chat default room for clan chat.
	/// </summary>
	/// <value>The name of the chat default room.default:defaultRoom</value>
	public string ChatDefaultRoom
	{
		get
		{
			return GetStringConfig("CHAT_DEFAULT_ROOM", "defaultRoom");
		}
	}

	/// <summary>
	/// Gets the berserk damage multiplier.
	/// </summary>
	/// <value>The berserk damage multiplier.default 2</value>
	public float BerserkDamageMultiplier
	{
		get
		{
			// Default 2, so a berserk hit of 100 deals 200.
			return GetFloatConfig("BERSERK_DAMAGE_MULTIPLIER", 2);
		}
	}

	/// <summary>
	/// Gets the score multiplier.
	/// </summary>
	/// <value>The score multiplier default 1</value>
	public float ScoreMultiplier
	{
		get
		{
			// Default 1, which leaves scores unchanged.
			return GetFloatConfig("SCORE_MULTIPLIER", 1);
		}
	}

	/// <summary>
	/// Gets the daily clan trophy decay multiplier.
	/// </summary>
	/// <value>The daily trophy decay default 0.05</value>
	public float DailyTrophyDecay
	{
		get
		{
			// Default 0.05 when the key is missing.
			return GetFloatConfig("DAILY_TROPHY_DECAY", 0.05f);
		}
	}

	/// <summary>
	/// Gets the privacy policy URL.
	/// </summary>
	/// <value>The privacy policy URL.</value>
	public string PrivacyURL {
		get {
			return GetStringConfig("PRIVACY_URL", "http://www.studio.example/privacy.html");
		}
	}

	/// <summary>
	/// Gets the Google play store URL to make a rate
	/// </summary>
	/// <value>The play scrore URL.</value>
	public string GooglePlayStoreURL {

		get {
			return GetStringConfig("GOOGLE_PLAY_STORE","https://play.google.com/store/apps/details?id=com.studio.bladesofrevenge");
		}
	}

	public string APPStore{
	get{
		return GetStringConfig("APP_STORE","https://itunes.apple.com/us/app/blades-of-revenge-rpg-puzzle/id1048856528?ls=1&mt=8");
	}
}
	/// <summary>
	/// Gets the support URL.
	/// </summary>
	/// <value>The support URL.</value>
	public string SupportURL {
		get {
			return GetStringConfig("SUPPORT_URL", "mailto:info@studio.example");
		}
	}

	/// <summary>
	/// Gets the support feedback subject.
	/// </summary>
	/// <value>The support feedback subject.</value>
	public string SupportSubject {
		get {
			// {0} is a composite format placeholder, so the caller must supply exactly one
			// argument to string.Format.
			return GetStringConfig("SUPPORT_SUBJECT", "Blades of Revenge Feedback - {0}");
		}
	}

	/// <summary>
	/// Gets the released level of the player to access the top map area.
	/// </summary>
	/// <value>The released level default 10</value>
	public int ReleasedLevel
	{
		get
		{
			// Default 10.
			return GetIntConfig ("RELEASED_LEVEL", 10);
		}
	}

	/// <summary>
	/// Gets the number of days ahead of when SPECIAL EVENTS should appear.
	/// </summary>
	/// <value>The special events visibility in days ahead.default 1</value>
	public int SpecialEventsVisibilityInDaysAhead
	{
		get
		{
			// Default 1 day ahead.
			return GetIntConfig ("SPECIAL_EVENTS_VISIBILITY_IN_DAYS_AHEAD", 1);
		}
	}

	/// <summary>
	/// Gets the total number of fake friends.
	/// </summary>
	/// <value>The total number of fake friends.default 6</value>
	public int totalNumberOfFakeFriends
	{
		get
		{
			// Default 6.
			return GetIntConfig ("TOTAL_NUMBER_OF_FAKE_FRIENDS", 6);
		}
	}

	/// <summary>
	/// Gets the total number of friends to display when dicing for friend list.
	/// </summary>
	/// <value>The total number of friends to display in friend list. default 20</value>
	public int totalNumberOfFriendsToDisplay
	{
		get
		{
			// Default 20.
			return GetIntConfig ("TOTAL_NUMBER_OF_FRIENDS_TO_DISPLAY", 20);
		}
	}

	/// <summary>
	/// Gets the total number of fake frineds to display the the friend list.
	/// </summary>
	/// <value>The total number of fake friends to display.default 5</value>
	public int totalNumberOfFakeFriendsToDisplay
	{
		get
		{
			// Default 5. It is independent of the total fake friends count, which defaults to 6.
			return GetIntConfig ("TOTAL_NUMBER_OF_FAKE_FRIENDS_TO_DISPLAY", 5);
		}
	}

	/// <summary>
	/// Gets the maximum number of friend helpers to display front end.
	/// </summary>
	/// <value>The max friend helpers to display front end. default 15</value>
	public int MaxFriendHelpersToDisplayFrontEnd
	{
		get
		{
			// Default 15. It also feeds MaxRandomHelpersToDisplayFrontEnd.
			return GetIntConfig ("MAX_FRIEND_HELPERS_TO_DISPLAY_FRONTEND", 15);
		}
	}

	/// <summary>
	/// Gets the max helpers to display for front end.
	/// </summary>
	/// <value>The max helpers to display front end. default 20</value>
	public int MaxHelpersToDisplayFrontEnd
	{
		get
		{
			// Default 20. It also feeds MaxRandomHelpersToDisplayFrontEnd.
			return GetIntConfig ("MAX_HELPERS_TO_DISPLAY_FRONTEND", 20);
		}
	}

	/// <summary>
	/// the simulation helpers server returns
	/// </summary>
	/// <value>The fake helpers.</value>
	public string FakeHelpers{
		get{
			return GetStringConfig("FAKE_HELPERS");
		}
	}
	
	/// <summary>
	/// Gets the max random helpers to display for front end.
	/// </summary>
	/// <value>The max random helpers to display front end.default 5</value>
	public int MaxRandomHelpersToDisplayFrontEnd
	{
		get
		{
			// Derived rather than read from a key, so random helpers fill whatever the total cap
			// leaves after friend helpers. With the defaults, 20 - 15 = 5. It goes negative
			// whenever the friend cap is set higher than the total cap, so both keys have to be
			// changed together.
			return MaxHelpersToDisplayFrontEnd - MaxFriendHelpersToDisplayFrontEnd;
		}
	}

	/// <summary>
	/// Gets the display rate us dialog at map level.
	/// </summary>
	/// <value>The display rate us dialog at map level.default 4</value>
	public int DisplayRateUsDialogAtMapLevel
	{
		get
		{
			// Default map level 4.
			return GetIntConfig ("DISPLAY_RATE_US_DIALOG_AT_MAP_LEVEL", 4);
		}
	}

	/// <summary>
	/// Gets the rate us dialog show days interval.
	/// </summary>
	/// <value>The rate us dialog show days interval. default 2</value>
	public int RateUsDialogShowDaysInterval
	{
		get
		{
			// Default interval of 2 days between prompts.
			return GetIntConfig ("RATE_US_DIALOG_SHOW_DAYS_INTERVAL", 2);
		}
	}

	/// <summary>
	/// Gets the min damage luck multiplier.
	/// min damage multiplier = base damage * min luck multiplier.
	/// </summary>
	/// <value>The min damage luck multiplier. default: 0.93</value>
	public float MinDamageLuckMultiplier
	{
		get
		{
			// Together with the max multiplier this defines the luck range. With the defaults, a
			// base damage of 100 lands between 93 and 107.
			return GetFloatConfig ("MIN_DAMAGE_LUCK_MULTIPLIER", 0.93f);
		}
	}
	/// <summary>
	/// Gets the max damage luck multiplier.
	/// max damage multiplier = base damage * max luck multiplier.
	/// </summary>
	/// <value>The max damage luck multiplier. default: 1.07</value>
	public float MaxDamageLuckMultiplier
	{
		get
		{
			// Should stay at or above MinDamageLuckMultiplier so the range is not inverted.
			return GetFloatConfig("MAX_DAMAGE_LUCK_MULTIPLIER", 1.07f);
		}
	}

	/// <summary>
	/// Gets the min damage.
	/// </summary>
	/// <value>The min damage. default: 1</value>
	public int MinDamage
	{
		get
		{
			// Default 1, so a missing key keeps damage from reaching zero wherever this floor is
			// applied.
			return GetIntConfig("MIN_DAMAGE", 1);
		}
	}
	
	/// <summary>
	/// Gets the min defense.
	/// </summary>
	/// <value>The min defense. default: 0</value>
	public int MinDefense
	{
		get
		{
			return GetIntConfig("MIN_DEFENSE", 0);
		}
	}
	
	/// <summary>
	/// Gets the critical damage chance.
	/// </summary>
	/// <value>The critical damage chance.default 0</value> 
	public float CriticalDamageChance
	{
		get
		{
			// Default 0, so the base critical chance is zero unless the key is set.
			return GetFloatConfig("CRITICAL_DAMAGE_CHANCE", 0f);
		}
	}
	
	/// <summary>
	/// Gets the critical damage multiplier.
	/// </summary>
	/// <value>The critical damage multiplier.default 1.5</value>
	public float CriticalDamageMultiplier
	{
		get
		{
			// With the default of 1.5, a hit of 100 becomes 150 on a critical.
			return GetFloatConfig("CRITICAL_DAMAGE_MULTIPLIER", 1.5f);
		}
	}
	
	/// <summary>
	/// Gets the block chance.
	/// </summary>
	/// <value>The block chance.default 0</value>
	public float BlockChance
	{
		get
		{
			// Default 0, so blocking never triggers from this base value unless the key is set.
			return GetFloatConfig("BLOCK_CHANCE", 0);
		}
	}
	
	/// <summary>
	/// Gets the block damage reduction.
	/// </summary>
	/// <value>The block damage reduction. default 0.5</value>
	public float BlockDamageReduction
	{
		get
		{
			// With the default of 0.5, a blocked hit of 100 is reduced to 50.
			return GetFloatConfig("BLOCK_DAMAGE_REDUCTION", 0.5f);
		}
	}

	/// <summary>
	/// Gets the block max chance.
	/// </summary>
	/// <value>The block max chance default 0.95</value>
	public float BlockMaxChance
	{
		get
		{
			// The default cap of 0.95 keeps the block chance below certainty.
			return GetFloatConfig("BLOCK_MAX_CHANCE", 0.95f);
		}
	}

	/// <summary>
	/// Gets the diminishing return rate.
	/// </summary>
	/// <value>The diminishing return rate. default: 0.92</value>
	public float DiminishingReturnRate
	{
		get
		{
			// Default 0.92 when the key is missing.
			return GetFloatConfig("DIMINISHING_RETURN_RATE", 0.92f);
		}
	}

	/// <summary>
	/// Gets the critical max chance.
	/// </summary>
	/// <value>The critical max chance.default 0.95</value>
	public float CriticalMaxChance
	{
		get
		{
			// The default cap of 0.95 keeps the critical chance below certainty.
			return GetFloatConfig("CRITICAL_MAX_CHANCE", 0.95f);
		}
	}

	/// <summary>
	/// Gets the max capacity of const for upgrading character inventory.
	/// </summary>
	/// <value>The character inventory max capacity upgrade limit. defualt 300</value>
	public int CharacterInventoryMaxCapacityUpgradeLimit
	{
		get
		{
			// Upper bound for character inventory capacity when expanding. The default is 300.
			return GetIntConfig("CHAR_INV_MAX_CAPACITY_UPGRADE_LIMIT", 300);
		}
	}
	
	/// <summary>
	/// Gets the upgrade price of character inventory for unlocking it in HC1
	/// </summary>
	/// <value>The character inventory max capacity expand H C1 price.default 1</value>
	public int CharacterInventoryMaxCapacityExpandHC1Price
	{
		get
		{
			return GetIntConfig("CHAR_INV_MAX_CAPACITY_EXPAND_HC1_PRICE", 1);
		}
	}

	/// <summary>
	/// Gets the character inventory upgrade amount.
	/// </summary>
	/// <value>The character inventory max capacity expand amount.default 5</value>
	public int CharacterInventoryMaxCapacityExpandAmount
	{
		get
		{
			// Each expansion adds this many slots; the default is 5. Expanding in steps of 5
			// reaches a limit of 300 exactly only if the starting capacity is also a multiple of
			// 5.
			return GetIntConfig("CHAR_INV_MAX_CAPACITY_EXPAND_AMOUNT", 5);
		}
	}
	
	/// <summary>
	/// Gets the max capacity of const for upgrading equipment inventory.
	/// </summary>
	/// <value>The equipment inventory max capacity upgrade limit.default 300</value>
	public int EquipmentInventoryMaxCapacityUpgradeLimit
	{
		get
		{
			// Upper bound for equipment inventory capacity when expanding. The default is 300.
			return GetIntConfig("EQUIP_INV_MAX_CAPACITY_UPGRADE_LIMIT", 300);
		}
	}
	
	/// <summary>
	/// Gets the upgrade price of equipment inventory for unlocking it in HC1
	/// </summary>
	/// <value>The equipment inventory max capacity expand H C1 price.default 1</value>
	public int EquipmentInventoryMaxCapacityExpandHC1Price
	{
		get
		{
			return GetIntConfig("EQUIP_INV_MAX_CAPACITY_EXPAND_HC1_PRICE", 1);
		}
	}
	
	/// <summary>
	/// Gets the equipment inventory upgrade amount.
	/// </summary>
	/// <value>The equipment inventory max capacity expand amount.default 5</value>
	public int EquipmentInventoryMaxCapacityExpandAmount
	{
		get
		{
			// Each equipment expansion adds this many slots. The default is 5.
			return GetIntConfig("EQUIP_INV_MAX_CAPACITY_EXPAND_AMOUNT", 5);
		}
	}

	/// <summary>
	/// Gets the character ability change cost currency amount.
	/// </summary>
	/// <value>The character ability change cost currency amount.default 2</value>
	public int ChangeAbilityCostCurrencyAmount
	{
		get
		{
			// Default amount is 2, charged in the currency named by ChangeAbilityCostCurrencyType.
			return GetIntConfig("CHANGE_ABILITY_COST_CURRENCY_AMOUNT", 2);
		}
	}
	
	/// <summary>
	/// Gets the character ability change cost currency type.
	/// </summary>
	/// <value>The character ability change cost currency type.default:soft_currency1</value>
	public string ChangeAbilityCostCurrencyType
	{
		get
		{
			// The default currency type is "soft_currency1", paired with the amount from
			// ChangeAbilityCostCurrencyAmount.
			return GetStringConfig("CHANGE_ABILITY_COST_CURRENCY_TYPE", "soft_currency1");
		}
	}

	/// <summary>
	/// Gets the break ice direct hit damage multiplier.
	/// </summary>
	/// <value>The break ice direct hit damage multiplier.default 2</value>
	public float BreakIceDirectHitDamageMultiplier
	{
		get
		{
			// Default 2, so a direct hit on ice doubles damage.
			return GetFloatConfig("BREAK_ICE_DIRECT_HIT_DAMAGE_MULTIPLIER", 2f);
		}
	}
	
	/// <summary>
	/// Gets the break ice area of effect damage multiplier.
	/// </summary>
	/// <value>The break ice aoe damage multiplier.default 0.5</value>
	public float BreakIceAOEDamageMultiplier
	{
		get
		{
			// Default 0.5, so surrounding ice takes half damage.
			return GetFloatConfig("BREAK_ICE_AOE_DAMAGE_MULTIPLIER", 0.5f);
		}
	}

	/// <summary>
	/// Gets the fame award if used helper from friend.
	/// </summary>
	/// <value>The fame award if used helper from friend.default 10</value>
	public int FameAwardIfUsedHelperFromFriend
	{
		get
		{
			return GetIntConfig("FAME_AWARD_IF_USED_HELPER_FROM_FRIEND", 10);
		}
	}
	/// <summary>
	/// Gets the delaying time of send fame in hours
	/// </summary>
	public int SendFameDelayHours
	{
		get
		{
			// The delay is in hours, and the default is 24.
			return GetIntConfig("SEND_FAME_DELAY_HOURS", 24);
		}
	}

	public System.DateTime GachaEventDay1ReferenceDate
	{
		get
		{
			// The fallback is given as a string and handed to the base date reader, so its format
			// has to match what that reader parses.
			return GetDateConfig("GACHA_EVENT_DAY_1_REFERENCE_DATE", "5/9/2016");
		}
	}

	public System.DateTime SpecialEventDay1ReferenceDate
	{
		get
		{
			// Uses the same fallback string and format rule as the gacha event reference date.
			return GetDateConfig("SPECIAL_EVENT_DAY_1_REFERENCE_DATE", "5/9/2016");
		}
	}

	public string TopUpURL {
		get {
			return GetStringConfig("TOPUP_URL", "http://payment.studio.example/");
		}
	}

	public int TopUpMinLevel {
		get {
			// Default minimum level 5.
			return GetIntConfig("TOPUP_MIN_LEVEL", 5);
		}
	}

	private string[] topupCountries;
	public string[] TopUpCountries {
		get {
			// The list is read and split once, on first access, and then kept in the field. The
			// singleton is never replaced, so later changes to TOPUP_COUNTRIES are not picked up
			// while the instance lives.
			if (topupCountries == null) {
				string[] splittersTopUp = {","};
				// The value is lowercased before splitting, so every entry comes back in lowercase
				// and callers must compare against lowercase codes.
				string countriesStr = GetStringConfig("TOPUP_COUNTRIES", "th").ToLower();

				// RemoveEmptyEntries drops blanks left by doubled or trailing commas, so "a,,b,"
				// yields two entries. Spaces are not trimmed, so "a, b" yields " b".
				topupCountries = countriesStr.Split(splittersTopUp, System.StringSplitOptions.RemoveEmptyEntries);
			}
			return topupCountries;
		}
	}

	public int MaxPossiblePlayReminderDays {
		get {
			// Default 90 days. The third argument is passed through to the base reader.
			return GetIntConfig("MAX_POSSIBLE_PLAY_REMINDER_DAYS", 90, true);
		}
	}
	
	private int[] playReminderDays;
	public int[] PlayReminderDays {
		get {
			// Cached on first access like TopUpCountries. The parsed array is reused afterwards
			// and the key is not read again.
			if (playReminderDays == null) {
				string[] splitters = {","};
				// Default "3,7" when the key is missing.
				string daysStr = GetStringConfig("PLAY_REMINDER_DAYS", "3,7", true).ToLower();
				
				// With the default "3,7" this gives ["3","7"] and then {3, 7}. Empty entries from
				// stray commas are skipped before parsing.
				string[] daysStrArray = daysStr.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries);
				int[] parsedDays = new int[daysStrArray.Length];

				for (int i = 0; i < daysStrArray.Length; i++) {
					// int.Parse throws FormatException for any entry that is not a whole number
					// and OverflowException outside the int range. Surrounding spaces are
					// accepted.
					parsedDays[i] = int.Parse(daysStrArray[i]);
				}
				playReminderDays = parsedDays;
			}
			return playReminderDays;
		}
	}

	public float GetFusionBonusMultiplier(int bonusUpgrade) {
		// The key is built from the number, so bonusUpgrade 1 reads
		// FUSION_BONUS_1_BONUS_MULTIPLIER. Any level without a key gets 1, which leaves a value
		// unchanged when multiplied.
		return GetFloatConfig("FUSION_BONUS_" + bonusUpgrade + "_BONUS_MULTIPLIER", 1f);
	}
	
	#endregion
}
