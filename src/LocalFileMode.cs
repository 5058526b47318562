/// <summary>
/// Whether a local file is created or updated.
/// </summary>
public enum LocalFileMode {
	Create = 0,
	Update = 1,
}
