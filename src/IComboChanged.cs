/*
 * Exposes an OnComboChanged event typed by the ComboChangedHandler delegate.
 */
using UnityEngine;

public interface IComboChanged
{
	event ComboChangedHandler OnComboChanged;
}
