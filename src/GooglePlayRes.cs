/// <summary>
/// Constant achievement identifiers, one field per achievement. Each field name is lower snake
/// case, and each value is ACHIEVEMENT_ID_ followed by the upper-case name without its achievement_
/// prefix. Because they are const, the values are compiled into every caller, so any assembly that
/// uses them must be rebuilt after a value changes. Names that belong to the same series are
/// scattered through the list rather than kept together.
/// </summary>
public static class GooglePlayRes {
	/// <summary>
	/// Service series: commendable, distinguished and extraordinary.
	/// </summary>
	public const string achievement_extraordinary_service = "ACHIEVEMENT_ID_EXTRAORDINARY_SERVICE";
	/// <summary>
	/// Trainer series: trainer, dedicated trainer and master trainer.
	/// </summary>
	public const string achievement_trainer = "ACHIEVEMENT_ID_TRAINER";
	/// <summary>
	/// Maxed-out series: maxed out, even more maxed out and extremely maxed out.
	/// </summary>
	public const string achievement_even_more_maxed_out = "ACHIEVEMENT_ID_EVEN_MORE_MAXED_OUT";
	public const string achievement_dedicated_trainer = "ACHIEVEMENT_ID_DEDICATED_TRAINER";
	/// <summary>
	/// Regional series: desert, northern and eastern each come in fighter, slayer and vanquisher
	/// forms.
	/// </summary>
	public const string achievement_desert_vanquisher = "ACHIEVEMENT_ID_DESERT_VANQUISHER";
	/// <summary>
	/// Wealth series: millionaire and billionaire.
	/// </summary>
	public const string achievement_billionaire = "ACHIEVEMENT_ID_BILLIONAIRE";
	public const string achievement_northern_vanquisher = "ACHIEVEMENT_ID_NORTHERN_VANQUISHER";
	/// <summary>
	/// Rarity series: rare, super rare and ultra super rare.
	/// </summary>
	public const string achievement_ultra_super_rare = "ACHIEVEMENT_ID_ULTRA_SUPER_RARE";
	public const string achievement_eastern_slayer = "ACHIEVEMENT_ID_EASTERN_SLAYER";
	public const string achievement_eastern_vanquisher = "ACHIEVEMENT_ID_EASTERN_VANQUISHER";
	public const string achievement_summit = "ACHIEVEMENT_ID_SUMMIT";
	public const string achievement_starting_a_new_journey = "ACHIEVEMENT_ID_STARTING_A_NEW_JOURNEY";
	public const string achievement_fat_pouch = "ACHIEVEMENT_ID_FAT_POUCH";
	public const string achievement_apex = "ACHIEVEMENT_ID_APEX";
	public const string achievement_northern_fighter = "ACHIEVEMENT_ID_NORTHERN_FIGHTER";
	public const string achievement_desert_fighter = "ACHIEVEMENT_ID_DESERT_FIGHTER";
	public const string achievement_extremely_maxed_out = "ACHIEVEMENT_ID_EXTREMELY_MAXED_OUT";
	public const string achievement_eastern_fighter = "ACHIEVEMENT_ID_EASTERN_FIGHTER";
	public const string achievement_maxed_out = "ACHIEVEMENT_ID_MAXED_OUT";
	public const string achievement_top_class = "ACHIEVEMENT_ID_TOP_CLASS";
	public const string achievement_kingslayer = "ACHIEVEMENT_ID_KINGSLAYER";
	public const string achievement_master_trainer = "ACHIEVEMENT_ID_MASTER_TRAINER";
	public const string achievement_distinguished_service = "ACHIEVEMENT_ID_DISTINGUISHED_SERVICE";
	public const string achievement_desert_slayer = "ACHIEVEMENT_ID_DESERT_SLAYER";
	public const string achievement_veteran_fighter = "ACHIEVEMENT_ID_VETERAN_FIGHTER";
	public const string achievement_northern_slayer = "ACHIEVEMENT_ID_NORTHERN_SLAYER";
	public const string achievement_millionaire = "ACHIEVEMENT_ID_MILLIONAIRE";
	public const string achievement_master_of_arms = "ACHIEVEMENT_ID_MASTER_OF_ARMS";
	public const string achievement_commendable_service = "ACHIEVEMENT_ID_COMMENDABLE_SERVICE";
	public const string achievement_rare = "ACHIEVEMENT_ID_RARE";
	public const string achievement_full_of_experience = "ACHIEVEMENT_ID_FULL_OF_EXPERIENCE";
	public const string achievement_getting_stronger = "ACHIEVEMENT_ID_GETTING_STRONGER";
	public const string achievement_super_rare = "ACHIEVEMENT_ID_SUPER_RARE";
}
