using UnityEngine;
using System;

/// <summary>
/// Three environment themes, flagged with the Obsolete attribute.
/// </summary>
[Obsolete]
public enum EnvironmentTheme
{
	hills, town, castle
}
