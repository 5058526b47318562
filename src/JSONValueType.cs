/// <summary>
/// JSON value kinds, one for each of JSON's six value types.
/// </summary>
public enum JSONValueType {
	String = 0,
	Number = 1,
	Object = 2,
	Array = 3,
	Boolean = 4,
	Null = 5,
}
