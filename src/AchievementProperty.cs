using System;

/// <summary>
/// A counted quantity that achievements test (levels completed, user level, ...). Every update
/// tells the achievements that count it.
/// </summary>
public class AchievementProperty
{
	public string name;
	public float value;

	public event Action<AchievementProperty> PropertyUpdatedEvent;

	public AchievementProperty(string name)
	{
		this.name = name;
	}

	public void Update(float newValue)
	{
		value = newValue;
		if (PropertyUpdatedEvent != null)
		{
			PropertyUpdatedEvent(this);
		}
	}
}
