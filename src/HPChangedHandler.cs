/// <summary>
/// HP change callback: sender, new, old and max HP, original change, attack info.
/// </summary>
public delegate void HPChangedHandler(IHealthChanged sender, int newHP, int oldHP, int maxHP, int originalChange, AttackInfo attackSpec);
