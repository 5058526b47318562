/*
 * Raises OnHPChanged with new, old and max HP, and raises OnHPSet.
 */
using UnityEngine;

public interface IHealthChanged
{
	event HPChangedHandler OnHPChanged;
	event OnHPSetHandler OnHPSet;
}
