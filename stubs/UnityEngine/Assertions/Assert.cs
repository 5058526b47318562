// Stand-in for UnityEngine.Assertions.Assert: a failed assertion is logged, as in a player build.
namespace UnityEngine.Assertions
{
	/// <summary>
	/// Unlike Unity, whose assert methods are compiled only where UNITY_ASSERTIONS is defined,
	/// these always run.
	/// </summary>
	public static class Assert
	{
		public static bool raiseExceptions = false;

		static void Fail(string message)
		{
			if (raiseExceptions) throw new AssertionException(message);
			Debug.LogError("Assertion failed: " + message);
		}

		public static void IsTrue(bool condition) { if (!condition) Fail("Value was False"); }
		public static void IsTrue(bool condition, string message) { if (!condition) Fail(message); }
		public static void IsFalse(bool condition) { if (condition) Fail("Value was True"); }
		public static void IsFalse(bool condition, string message) { if (condition) Fail(message); }
		public static void IsNull<T>(T value) where T : class { if (value != null) Fail("Value was not Null"); }
		public static void IsNull<T>(T value, string message) where T : class { if (value != null) Fail(message); }
		public static void IsNotNull<T>(T value) where T : class { if (value == null) Fail("Value was Null"); }
		public static void IsNotNull<T>(T value, string message) where T : class { if (value == null) Fail(message); }
		public static void AreEqual<T>(T expected, T actual) { if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " Actual: " + actual); }
		public static void AreEqual<T>(T expected, T actual, string message) { if (!Equals(expected, actual)) Fail(message); }
		public static void AreNotEqual<T>(T expected, T actual) { if (Equals(expected, actual)) Fail("Values are equal: " + actual); }
		public static void AreNotEqual<T>(T expected, T actual, string message) { if (Equals(expected, actual)) Fail(message); }
	}

	public class AssertionException : System.Exception
	{
		public AssertionException(string message) : base(message) { }
	}
}
