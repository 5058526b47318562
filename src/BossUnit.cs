/*
 * Boss opponent type that adds no behaviour beyond OpponentUnit.
 */
using UnityEngine;

public class BossUnit : OpponentUnit
{
	
}
