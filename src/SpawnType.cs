/// <summary>
/// Spawn order: first-in-first-out or random.
/// </summary>
public enum SpawnType {
	FIFO = 0,
	RandomSpawn = 1,
}
