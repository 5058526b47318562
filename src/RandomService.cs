using System;

/// <summary>
/// The game's random numbers. One seeded sequence serves every caller, so a level played with the
/// same seed (and co-op players sharing one) rolls the same outcomes. The key names the caller.
/// </summary>
public class RandomService : CSharpSingleton<RandomService>
{
	private readonly object randomLock = new object();
	private int seed;
	private Random random;

	public float lastRandomNumber;

	public RandomService()
	{
		Seed = Environment.TickCount;
	}

	public int Seed
	{
		get { return seed; }
		set
		{
			lock (randomLock)
			{
				seed = value;
				random = new Random(value);
			}
		}
	}

	/// <summary>
	/// From min up to but not including max; min when the range is empty.
	/// </summary>
	public int Range(string key, int min, int max)
	{
		int result;
		lock (randomLock)
		{
			result = max > min ? random.Next(min, max) : min;
			lastRandomNumber = result;
		}
		return result;
	}

	/// <summary>
	/// From min to max.
	/// </summary>
	public float Range(string key, float min, float max)
	{
		float result;
		lock (randomLock)
		{
			result = min + (float)random.NextDouble() * (max - min);
			lastRandomNumber = result;
		}
		return result;
	}
}
