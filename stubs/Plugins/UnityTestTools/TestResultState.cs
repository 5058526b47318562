/*
 * Stand-in for Unity Test Tools (UnityTest): the state of a test result that the game's
 * ITestResult reports.
 */
namespace UnityTest {
	public enum TestResultState {
		Inconclusive,
		NotRunnable,
		Skipped,
		Ignored,
		Success,
		Failure,
		Error,
		Cancelled
	}
}
