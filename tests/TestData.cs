using System.IO;

// One data folder for every test, emptied before each: the game keeps the first data path it is
// given for the life of the app, and what one test leaves there must not reach the next.
static class TestData
{
	public static readonly string Folder = Path.Combine(Path.GetTempPath(), "london-tests-" + System.Environment.ProcessId);

	public static void Clear()
	{
		if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
	}
}
