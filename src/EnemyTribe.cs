using UnityEngine;
///<summary>This just holds the information about enemy tribe enum.</summary>

public enum EnemyTribe
{
	Viking, Samurai, Khan, Minotaur, Witch, Necromancer, Skeleton, Grave, DarkElf
}
