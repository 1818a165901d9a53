/*
 * Serializable optional color: Color returns the stored value only when hasValue is set.
 */
using UnityEngine;

namespace CalsaLio.Utils
{
	[System.Serializable]
	public struct NullableColor
	{
		[SerializeField]
		bool hasValue;
		[SerializeField]
		Color color;

		public Color? Color => hasValue ? color : default(Color?);
	}
}
