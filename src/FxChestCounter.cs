using UnityEngine;
using UnityEngine.UI;

namespace BRARIDEX.UI
{
	/// <summary>
	/// HUD counter of collected chests; a new value is written to the text and bursts the particles.
	/// </summary>
	public class FxChestCounter : MonoBehaviour
	{
		public Text counter;
		public ParticleSystem particles;

		private int counterValue;

		public int CounterValue
		{
			get { return counterValue; }
		}

		public void SetCounterValue(int value)
		{
			counterValue = value;
			counter.text = value.ToString();

			if (particles != null)
			{
				particles.Play();
			}
		}
	}
}
