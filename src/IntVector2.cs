using System;

/// <summary>
/// A board position or offset: column x, row y.
/// </summary>
[Serializable]
public struct IntVector2
{
	public int x;
	public int y;

	public static readonly IntVector2 zero = new IntVector2(0, 0);

	public IntVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Steps between the ends along the board's rows and columns.
	/// </summary>
	public int ApproximateMagnitude
	{
		get { return Math.Abs(x) + Math.Abs(y); }
	}

	public static IntVector2 operator +(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x + b.x, a.y + b.y);
	}

	public static IntVector2 operator -(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x - b.x, a.y - b.y);
	}

	public static bool operator ==(IntVector2 a, IntVector2 b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(IntVector2 a, IntVector2 b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is IntVector2 && this == (IntVector2)obj;
	}

	public override int GetHashCode()
	{
		return x * 397 ^ y;
	}

	public override string ToString()
	{
		return string.Format("({0}, {1})", x, y);
	}
}
