/// <summary>
/// Chance-based stats: critical hit and block, then immunities to individual status effects, to
/// attack and defence reduction, and to debuffs in general.
/// </summary>
public enum ChanceTypes {
	CriticalHit = 0,
	Block = 1,
	PoisonImmunity = 2,
	BurnImmunity = 3,
	BlindImmunity = 4,
	StunImmunity = 5,
	FreezeImmunity = 6,
	DiseaseImmunity = 7,
	SilenceImmunity = 8,
	DispelImmunity = 9,
	AttackReductionImmunity = 10,
	DefenseReductionImmunity = 11,
	DebuffImmunity = 12,
}
