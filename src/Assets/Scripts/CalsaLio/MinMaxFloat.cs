/*
 * A serializable float range that draws a random value between its min and max through
 * Random.Range.
 */
using UnityEngine;

namespace CalsaLio.Utils.MinMaxRange
{
	[System.Serializable]
	public struct MinMaxFloat
	{
		public float min;
		public float max;

		public MinMaxFloat(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		public float GetRandomValue()
		{
			return Random.Range(min, max);
		}
	}
}
